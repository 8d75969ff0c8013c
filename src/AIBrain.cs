/*
 * Runs the shared physics-step loop for an enemy built from a blade and a handle body. Awake
 * locates the player, the emotions display and this enemy type's settings source, then asks the
 * subclass for its first state. Each FixedUpdate applies the current movement and the optional
 * additional movement, then the wall and fragment avoidance pushes if those options are on. It
 * ends by calling the subclass CheckState, which picks the movements, setting indices and timers
 * for the next step.
 */
using System;
using UnityEngine;

public abstract class AIBrain : MonoBehaviour
{
    public const int WallLayerId = 9;
    
    public Rigidbody2D Blade;
    public Rigidbody2D Handle;
    
    public EnemyTypes EnemyType;
    
    protected EmotionsController Emotions;
    
    protected SettingsSaver EnemySettingsManager;

    /// <summary>
    /// Subclasses set these in CheckState. CurrentSettings[0] is also the setting index that scales
    /// the wall-avoidance push.
    /// </summary>
    protected AIMovement CurrentMovement;
    protected int[] CurrentSettings;
    protected float[] CurrentAdditionals;
    
    
    /// <summary>
    /// EnemySettingsManager must resolve for this EnemyType, or Awake throws. Subclasses that
    /// override Awake should call this first, since they read the manager it sets.
    /// </summary>
    protected virtual void Awake()
    {
        if (Player == null)
        {
            Player = FindObjectOfType<SwordController>();
        }
        
        if (Emotions == null)
        {
            Emotions = Blade.GetComponentInChildren<EmotionsController>();
        }
        
        EnemySettingsManager = SettingsManager.GetManagerForEnemy(EnemyType);
        
        if (EnemySettingsManager == null)
        {
            throw new Exception("No such Settings Manager for "+Enum.GetName(typeof(EnemyTypes),EnemyType));
        }
        
        // The subclass CheckState runs here before the rest of the subclass Awake, so it can use
        // only what was set above: Player, Emotions and the settings manager.
        CheckState();
    }
    
    
    protected AIMovement AdditionalMovement;
    protected int[] AdditionalSettings;
    protected float[] AdditionalAdditionals;
    
    protected SwordController Player;
    
    protected void FixedUpdate()
    {
        // Returning early also skips CheckState, so timers that advance there stay frozen while
        // the game is stopped.
        if (MainGameManager.State == MainGameManager.GameState.Stop)
        {
            return;
        }
        
        if (CurrentMovement != null)
        {
            CurrentMovement.ProcessFrameBehaviour(
                Blade,
                Handle,
                Player,
                EnemySettingsManager,
                CurrentSettings,
                CurrentAdditionals
            );
        }

        if (AdditionalMovement != null)
        {
            AdditionalMovement.ProcessFrameBehaviour(
                Blade,
                Handle,
                Player,
                EnemySettingsManager,
                AdditionalSettings,
                AdditionalAdditionals
            );
        }

        if (SettingsManager.GetBoolValue(SettingType.AIAvoidanceOn))
        {
            AvoidWallsMutator();
        }

        if (SettingsManager.GetBoolValue(SettingType.FragsAvoidanceOn))
        {
            FragAvoidanceMutator();
        }

        // CheckState runs after this step's movements, so any state change it makes takes effect
        // on the next physics step.
        CheckState();
    }

    private void FragAvoidanceMutator()
    {
        // Pushes the handle away from every "EnemyHandle" collider within the radius, one
        // full-strength push per collider. A collider at the handle's exact position gives a zero
        // direction, which normalizes to zero and adds no force.
        var overlapping = Physics2D.OverlapCircleAll(Handle.transform.position, SettingsManager.GetFloatValue(SettingType.FragsAvoidanceDistance));
        foreach (var col in overlapping)
        {
            if (col.gameObject.CompareTag("EnemyHandle"))
            {
                var direction = Handle.transform.position - col.transform.position;
                Handle.AddForce(direction.normalized * SettingsManager.GetFloatValue(SettingType.FragsAvoidanceForce));
            }
        }
    }
    
    private void AvoidWallsMutator()
    {
        var dist = SettingsManager.GetFloatValue(SettingType.AIAvoidanceDistance);
        var move = Vector3.zero;
        // Casts 30-unit rays in four directions against the wall layer. Each wall hit closer than
        // dist adds one unit of push away from it. For example, a wall 2 units left and one 1 unit
        // above, with dist 3, give move (1, -1, 0). That sum is not normalized, so the diagonal
        // push is about 1.41 times as strong.
        var left = Physics2D.Linecast(Handle.transform.position, (Vector2)Handle.transform.position + Vector2.left * 30, 1 << LayerMask.NameToLayer("Wall"));
        var right = Physics2D.Linecast(Handle.transform.position, (Vector2)Handle.transform.position + Vector2.right * 30, 1 << LayerMask.NameToLayer("Wall"));
        var up = Physics2D.Linecast(Handle.transform.position, (Vector2)Handle.transform.position + Vector2.up * 30, 1 << LayerMask.NameToLayer("Wall"));
        var down = Physics2D.Linecast(Handle.transform.position, (Vector2)Handle.transform.position + Vector2.down * 30, 1 << LayerMask.NameToLayer("Wall"));

        if (left && left.distance < dist)
        {
            move += Vector3.right;
        }

        if (right && right.distance < dist)
        {
            move += Vector3.left;
        }

        if (up && up.distance < dist)
        {
            move += Vector3.down;
        }

        if (down && down.distance < dist)
        {
            move += Vector3.up;
        }

        // No push when the subclass has cleared CurrentSettings, because the force comes from the
        // setting at CurrentSettings[0].
        if (!move.Equals(Vector3.zero) && CurrentSettings != null)
        {
            Handle.AddForce(move * EnemySettingsManager.GetSettingValue(CurrentSettings[0]));
        }
    }
    
    protected abstract void CheckState();

    /// <summary>
    /// Returns value × (1 + cycle × multiplier). For example, value 10, cycle 2 and multiplier 0.5
    /// give 10 + 10 × 2 × 0.5 = 20.
    /// </summary>
    protected float ParameterUpdatedWithCycleNumber(float value)
    {
        return value + value * SettingsManager.CurrentCycle * SettingsManager.WaveMultiplier;
    }
}

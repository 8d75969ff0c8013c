/*
 * Drives a crossbow enemy through four states: MoveToPlayer, Waiting, GoAway and Reload, then back
 * to MoveToPlayer. CheckState runs every physics step from the base class. It assigns the movement
 * assets and setting indices for the active state and advances timers by the fixed step. Each
 * state draws random thresholds or durations once on entry, using -1 as the "not yet drawn" mark,
 * and resets them when it leaves. The shot fires in Waiting, once the wait has elapsed and the
 * blade is within 2 degrees of facing the player.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
 
public class AIHumanCrossbowBrain : AIBrain
{
    public AIMMoveToPlayer MoveToAction;
    public AIMMoveAway MoveAwayAction;
    public AIMMoveAroundPlayer WaitAction;
    public AIMAim AimAction;

    [Header("Arrow object")] 
    public SpriteRenderer Arrow;
    public GameObject ArrowPrefab;

    [SerializeField]
    CrossbowStates currentState;

    protected override void Awake()
    {
        base.Awake();

        
        var crossbowHealth = GetComponent<SwordHealth>();

        // Maximum health comes from setting 175, scaled up by the current cycle.
        crossbowHealth.MaxHealth = ParameterUpdatedWithCycleNumber(EnemySettingsManager.GetSettingValue(175));
        crossbowHealth.ResetHealth(false);
        
        // base.Awake has already run CheckState with whatever state was serialized. This line
        // forces the machine to start from MoveToPlayer.
        currentState = CrossbowStates.MoveToPlayer;
    }

    private void Update()
    {
        // Settings are re-read every frame, so changes to them apply at once. Blade and handle
        // share the drag settings 173 and 174, but each has its own mass.
        Blade.mass = EnemySettingsManager.GetSettingValue(171);
        Blade.drag =  EnemySettingsManager.GetSettingValue(173);
        Blade.angularDrag = EnemySettingsManager.GetSettingValue(174);

        Handle.mass = EnemySettingsManager.GetSettingValue(172);
        Handle.drag = EnemySettingsManager.GetSettingValue(173);
        Handle.angularDrag = EnemySettingsManager.GetSettingValue(174); 
    }

    private float waitTimer;
    private float reloadTimer;
    /// <summary>
    /// A negative value means "draw a new random value on the next check". Each state resets its
    /// value to -1 when it leaves.
    /// </summary>
    private float WaitingDuration = -1;
    private float ClosingDistance = -1;
    private float ReloadDuration = -1;
    
    protected override void CheckState()
    {
        var direction = Handle.transform.position - Player.transform.position;
        switch (currentState)
        {
            case CrossbowStates.MoveToPlayer:
            {
                CurrentMovement = MoveToAction;
                CurrentSettings = new int[] { 167/*AIMoveToPlayerForce*/, };
                
                if (ClosingDistance < 0)
                {
                    ClosingDistance = Random.Range(EnemySettingsManager.GetSettingValue(160),EnemySettingsManager.GetSettingValue(161));
                }

                // Squared distance is compared to the drawn threshold, so no square root is taken.
                if (direction.sqrMagnitude <= ClosingDistance)
                {
                    currentState = CrossbowStates.Waiting;
                    Emotions.ShowEmotion(EmotionsController.Emotion.Attacking, 0);
                    // Re-entering at once lets the new state assign its movement in this same
                    // step.
                    CheckState();
                }
                break;
            }
            case CrossbowStates.Waiting:
            {
                AdditionalMovement = AimAction;
                AdditionalSettings = new int[] { 
                    168/*AIModAimForce*/, 
                    
                }; 
                
                // Backs away inside the band's inner limit and closes in beyond its outer limit.
                // Between the two, CurrentMovement keeps whatever was last assigned.
                if (direction.sqrMagnitude <= EnemySettingsManager.GetSettingValue(160) /*AIClosingTreshold*/)
                {
                    CurrentMovement = MoveAwayAction;
                    CurrentSettings = new int[] { 167/*AIMoveToPlayerForce*/, };
                }
                else if (direction.sqrMagnitude > EnemySettingsManager.GetSettingValue(161)/*AIStayAwayTreshold*/)
                {
                    CurrentMovement = MoveToAction;
                    CurrentSettings = new int[] { 167/*AIMoveToPlayerForce*/, };
                }
                
                if (WaitingDuration < 0)
                {
                    WaitingDuration = Random.Range(EnemySettingsManager.GetSettingValue(169), EnemySettingsManager.GetSettingValue(170));
                }

                // Gives the angle from the handle toward the player, offset by 90 degrees and
                // wrapped into (-180, 180]. For example, a player straight to the right gives
                // atan2(0, d) = 0, so the angle is 90. A player to the left gives 180 + 90 = 270,
                // which wraps to -90.
                var aimAngle = Mathf.Atan2(- direction.y, - direction.x) * Mathf.Rad2Deg + 90;

                if (aimAngle > 180)
                {
                    aimAngle -= 360;
                }
                
                float deltaAngle = Mathf.DeltaAngle(Blade.rotation, aimAngle);
                
                // Both conditions must hold. After the wait elapses, the timer keeps growing until
                // the aim is within 2 degrees.
                if (waitTimer >= WaitingDuration && Mathf.Abs(deltaAngle) <= 2f)
                {
                    currentState = CrossbowStates.GoAway;
                    waitTimer = 0;
                    Shoot();
                    AdditionalMovement = null;
                    AdditionalSettings = null;
                    CurrentAdditionals = null;

                    // ClosingDistance is cleared so that GoAway draws its own retreat distance
                    // from settings 163 and 164.
                    ClosingDistance = -1;
                    WaitingDuration = -1;
                    
                    Emotions.ShowEmotion(EmotionsController.Emotion.Default, 0);

                    CheckState();
                }
                else
                {
                    waitTimer += Time.fixedDeltaTime;
                }
                break;
            }
            case CrossbowStates.GoAway:
            {
                CurrentMovement = MoveAwayAction;
                CurrentSettings = new int[] { 167/*AIMoveToPlayerForce*/, };
                
                if (ClosingDistance < 0)
                {
                    ClosingDistance = Random.Range(EnemySettingsManager.GetSettingValue(163), EnemySettingsManager.GetSettingValue(164));
                }

                // The retreat ends once the squared distance reaches the drawn value. Reload then
                // starts with its timer at zero.
                if (direction.sqrMagnitude >= ClosingDistance)
                {
                    currentState = CrossbowStates.Reload;
                    ClosingDistance = -1;
                    reloadTimer = 0;
                    CheckState();
                }
                break;
            }
            case CrossbowStates.Reload:
            {
                // With no movement and no settings, the wall push is also skipped, so the body
                // only drifts and takes the fragment push.
                CurrentMovement = null;
                CurrentSettings = null;
                
                if (ReloadDuration < 0)
                {
                    ReloadDuration = Random.Range(EnemySettingsManager.GetSettingValue(165), EnemySettingsManager.GetSettingValue(166));
                }
                
                if (reloadTimer >= ReloadDuration / 2)
                {
                    Arrow.enabled = true;
                }
                
                if (reloadTimer >= ReloadDuration)
                {
                    currentState = CrossbowStates.MoveToPlayer;
                    ReloadDuration = -1;
                    reloadTimer = 0;
                    CheckState();
                }
                else
                {
                    reloadTimer += Time.fixedDeltaTime;
                }
                break;
            }
        }
    }
    
    private void Shoot()
    {
        // The new arrow copies the loaded sprite's position and rotation, then the sprite is
        // hidden. The arrow's damage is setting 176, scaled by cycle.
        var arrow = Instantiate(ArrowPrefab, Arrow.transform.position, Arrow.transform.rotation).GetComponent<ArrowController>();
        Arrow.enabled = false;
        
        arrow.GetComponent<BladeController>().Damage = ParameterUpdatedWithCycleNumber(EnemySettingsManager.GetSettingValue(176));
        arrow.shooterEmotion = Emotions;
        
        // The direction is not normalized, so a farther player gets a stronger shot. For example,
        // 4 units at setting 162 = 2 gives a force of 8.
        var force = Player.transform.position - Handle.transform.position;
        arrow.Fire(force * EnemySettingsManager.GetSettingValue(162)/*AIShotForce*/);
    }
    
    private enum CrossbowStates
    {
        MoveToPlayer,
        Waiting,
        GoAway,
        Reload
    }
}

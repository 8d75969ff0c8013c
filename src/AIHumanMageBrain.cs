/*
 * Runs a ranged caster that holds itself within a distance band around the player and fires a
 * spell after a random cooldown. In MoveToDistance it backs away when too close, approaches when
 * too far and otherwise stands still, while an extra circling movement runs throughout; the
 * cooldown counts only while it is inside the band. Once the cooldown elapses, Attack plays the
 * spawn particles for ShotDuration, then Shoot creates a spell aimed at the player and the cycle
 * restarts in the same tick. Update copies the physics settings onto both bodies every frame.
 */
using UnityEngine;

public class AIHumanMageBrain : AIBrain
{
    [SerializeField]
    private MageStates currentState;

    private float waitTimer;
    private float attackTimer;
    /// <summary>
    /// -1 means not yet drawn; a random cooldown is drawn in MoveToDistance and cleared when the
    /// attack starts.
    /// </summary>
    private float ReloadDuration = -1;

    public AIMMoveToPlayer MoveToAction;
    public AIMMoveAway MoveFromAction;
    public AIMMoveAroundPlayer MoveAroundAction;

    [Header("Spell object")]
    public GameObject SpellPrefab;
    public ParticleSystem SpellSpawn;

    private MageSettingsManager Manager => (MageSettingsManager)EnemySettingsManager;

    protected override void Awake()
    {
        base.Awake();
        var health = GetComponent<SwordHealth>();
        health.MaxHealth = ParameterUpdatedWithCycleNumber(Manager.GetSettingValue(MageSettingType.E_H_MAGE_Health));
        health.ResetHealth();
        currentState = MageStates.MoveToDistance;
    }

    enum MageStates
    {
        MoveToDistance, Attack
    }

    private void Update()
    {
        Blade.mass = Manager.GetSettingValue(MageSettingType.E_H_MAGE_BodyMass);
        Blade.drag = Manager.GetSettingValue(MageSettingType.E_H_MAGE_LinearDrag);
        Blade.angularDrag = Manager.GetSettingValue(MageSettingType.E_H_MAGE_AngularDrag);

        Handle.mass = Manager.GetSettingValue(MageSettingType.E_H_MAGE_HeadMass);
        Handle.drag = Manager.GetSettingValue(MageSettingType.E_H_MAGE_LinearDrag);
        Handle.angularDrag = Manager.GetSettingValue(MageSettingType.E_H_MAGE_AngularDrag);
    }

    protected override void CheckState()
    {
        // Points from the player to the handle; only its squared length is used here.
        var distance = Handle.transform.position - Player.transform.position;
        switch (currentState)
        {
            case MageStates.MoveToDistance:
                AdditionalMovement = MoveAroundAction;
                AdditionalSettings = new int[] { 196 };
                if (ReloadDuration < 0)
                {
                    ReloadDuration = Random.Range(Manager.GetSettingValue(MageSettingType.E_H_MAGE_CooldownMin), Manager.GetSettingValue(MageSettingType.E_H_MAGE_CooldownMax));
                }
                var moveCorrectly = false;
                // Both band limits are compared with the squared distance, so holding the mage
                // between 3 and 5 units takes settings of 9 and 25.
                if (distance.sqrMagnitude <= Manager.GetSettingValue(MageSettingType.E_H_MAGE_FirstDistanceMin))
                {
                    CurrentMovement = MoveFromAction;
                    CurrentSettings = new int[]
                    {
                        196
                    };
                }
                else if (distance.sqrMagnitude > Manager.GetSettingValue(MageSettingType.E_H_MAGE_FirstDistanceMax))
                {
                    CurrentMovement = MoveToAction;
                    CurrentSettings = new int[]
                    {
                        196
                    };
                }
                else
                {
                    CurrentMovement = null;
                    CurrentSettings = null;
                    moveCorrectly = true;
                }

                // Time spent outside the band doesn't count toward the cooldown, so while the mage
                // is still repositioning, the spell is delayed.
                if(moveCorrectly)
                {
                    if (waitTimer >= ReloadDuration)
                    {
                        currentState = MageStates.Attack;
                        waitTimer = 0;
                        // The circling extra movement is dropped for the attack; MoveToDistance
                        // sets it again on its next tick.
                        AdditionalMovement = null;
                        AdditionalSettings = null;
                        ReloadDuration = -1;
                        Emotions.ShowEmotion(EmotionsController.Emotion.Attacking);
                        CheckState();
                    }
                    else
                    {
                        waitTimer += Time.fixedDeltaTime;
                    }
                }

                break;
            case MageStates.Attack:
                CurrentMovement = null;
                CurrentSettings = null;
                // Attack runs on every tick; this check keeps the particles from restarting each
                // time.
                if (!SpellSpawn.isPlaying)
                {
                    SpellSpawn.Play();
                }
                if (attackTimer >= Manager.GetSettingValue(MageSettingType.E_H_MAGE_ShotDuration))
                {
                    // The shot aims from handle to player at the moment the charge ends, not where
                    // the player was when it began.
                    Shoot(Player.transform.position - Handle.transform.position);
                    attackTimer = 0;
                    currentState = MageStates.MoveToDistance;
                    Emotions.ShowEmotion(EmotionsController.Emotion.Default);
                    CheckState();
                }
                else
                {
                    attackTimer += Time.fixedDeltaTime;
                }
                break;
        }
    }

    private void Shoot(Vector3 direction)
    {
        var spell = Instantiate(SpellPrefab, SpellSpawn.transform.position, SpellSpawn.transform.rotation);
        var controller = spell.GetComponent<SpellController>();
        controller.shooterEmotion = Emotions;
        // Speed, explosion force and explosion size come straight from the settings; only damage
        // and stun pass through ParameterUpdatedWithCycleNumber.
        controller.Shoot(direction.normalized, Manager.GetSettingValue(MageSettingType.E_H_MAGE_ShotSpeed), ParameterUpdatedWithCycleNumber(Manager.GetSettingValue(MageSettingType.E_H_MAGE_Damage)), ParameterUpdatedWithCycleNumber(Manager.GetSettingValue(MageSettingType.E_H_MAGE_StunDuration))
            , Manager.GetSettingValue(MageSettingType.E_H_MAGE_SpellExplosionForce), Manager.GetSettingValue(MageSettingType.E_H_MAGE_SpellExplosionSize));
        // The particles stop once the spell is out, so the next Attack's isPlaying check starts
        // them again.
        SpellSpawn.Stop();
    }
}

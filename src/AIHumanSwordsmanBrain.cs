/*
 * Runs a melee enemy through a loop of approach, spinning attack and retreat, with all tuning read
 * by numeric setting ids from the base settings manager. MoveToPlayer moves in until it is within
 * a randomly drawn squared distance, and Attack runs the rotating attack for a fixed time.
 * Cooldown then retreats or hovers for a fixed time before the next approach. Each transition
 * calls CheckState again, so the new state acts in the same tick.
 */
using UnityEngine;

public class AIHumanSwordsmanBrain : AIBrain
{
    private SwordsmanStates currentState;

    private float attackTimer;
    private float cooldownTimer;
    /// <summary>
    /// Shared by MoveToPlayer and Cooldown, with -1 meaning not drawn; each state draws from its
    /// own pair of settings, and both exits reset it.
    /// </summary>
    private float ClosingDistance = -1;

    public AIMMoveToPlayer MoveToAction;
    public AIMRotateAttack AttackAction;
    public AIMMoveAway CooldownAction;

    protected override void Awake()
    {
        base.Awake();
        var health = GetComponent<SwordHealth>();
        health.MaxHealth = ParameterUpdatedWithCycleNumber(EnemySettingsManager.GetSettingValue(112));
        health.ResetHealth();
        currentState = SwordsmanStates.Cooldown;
        // The first cooldown starts part way through. With a full cooldown of 4, the timer starts
        // between 2 and 4, so the first approach comes after 0 to 2 seconds of fixed time.
        cooldownTimer = Random.Range(EnemySettingsManager.GetSettingValue(102) / 2, EnemySettingsManager.GetSettingValue(102));
    }

    enum SwordsmanStates
    {
        MoveToPlayer, Attack, Cooldown
    }

    private void Update()
    {
        Blade.mass = EnemySettingsManager.GetSettingValue(108);
        Blade.drag = EnemySettingsManager.GetSettingValue(110);
        Blade.angularDrag = EnemySettingsManager.GetSettingValue(111);

        Handle.mass = EnemySettingsManager.GetSettingValue(109);
        Handle.drag = EnemySettingsManager.GetSettingValue(110);
        Handle.angularDrag = EnemySettingsManager.GetSettingValue(111);

        // Blade damage is refreshed every frame together with the physics values.
        Blade.GetComponent<BladeController>().Damage = ParameterUpdatedWithCycleNumber(EnemySettingsManager.GetSettingValue(113));
    }

    protected override void CheckState()
    {
        switch (currentState)
        {
            case SwordsmanStates.MoveToPlayer:
                CurrentMovement = MoveToAction;
                CurrentSettings = new int[]
                {
                    105
                };
                if (ClosingDistance < 0)
                {
                    ClosingDistance = Random.Range(EnemySettingsManager.GetSettingValue(100), EnemySettingsManager.GetSettingValue(101));
                }
                // The squared distance is compared, so a drawn value of 9 triggers the attack
                // within 3 units.
                if ((Handle.transform.position - Player.transform.position).sqrMagnitude <= ClosingDistance)
                {
                    currentState = SwordsmanStates.Attack;
                    ClosingDistance = -1;
                    Emotions.ShowEmotion(EmotionsController.Emotion.Attacking);
                    CheckState();
                }
                break;
            case SwordsmanStates.Attack:
                CurrentMovement = AttackAction;
                CurrentSettings = new int[]{
                    106
                };
                if (attackTimer >= EnemySettingsManager.GetSettingValue(107))
                {
                    currentState = SwordsmanStates.Cooldown;
                    attackTimer = 0;
                    Emotions.ShowEmotion(EmotionsController.Emotion.Default);
                    CheckState();
                }
                else
                {
                    attackTimer += Time.fixedDeltaTime;
                }
                break;
            case SwordsmanStates.Cooldown:
                if (ClosingDistance < 0)
                {
                    ClosingDistance = Random.Range(EnemySettingsManager.GetSettingValue(103), EnemySettingsManager.GetSettingValue(104));
                }
                // Once far enough, the movement action is dropped and, instead of retreating
                // further, the handle is pushed up each tick with half the value of setting 105 as
                // force.
                if ((Handle.transform.position - Player.transform.position).sqrMagnitude >= ClosingDistance)
                {
                    CurrentMovement = null;
                    Handle.AddForce(Vector2.up * EnemySettingsManager.GetSettingValue(105) /2);
                }
                else
                {
                    CurrentMovement = CooldownAction;
                    CurrentSettings = new int[]
                    {
                        105
                    };
                }
                // The cooldown ends on time whether or not the swordsman reached its retreat
                // distance.
                if (cooldownTimer >= EnemySettingsManager.GetSettingValue(102))
                {
                    currentState = SwordsmanStates.MoveToPlayer;
                    cooldownTimer = 0;
                    ClosingDistance = -1;
                    CheckState();
                }
                else
                {
                    cooldownTimer += Time.fixedDeltaTime;
                }
                break;
        }
    }
}

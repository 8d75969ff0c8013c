/*
 * Runs a stabbing enemy through approach, circling wait, aim and a straight stab. MoveToPlayer
 * closes to a randomly drawn squared distance, and WaitForAttack holds the thief in the band
 * between settings 130 and 131 by backing off, closing in or circling until a random wait ends.
 * Aiming runs the aim action for a fixed time, then Attack stabs along a direction captured on its
 * first tick and returns to MoveToPlayer. Each transition calls CheckState again so the new state
 * acts in the same tick, and Update copies the physics and blade damage settings every frame.
 */
using UnityEngine;

public class AIHumanThiefBrain : AIBrain
{
    [SerializeField]
    private ThiefStates currentState;

    private float attackTimer;
    private float waitTimer;
    private float WaitingDuration = -1;
    /// <summary>
    /// -1 means not drawn. MoveToPlayer draws it, and it is cleared only when WaitForAttack ends,
    /// so the next MoveToPlayer draws again.
    /// </summary>
    private float ClosingDistance = -1;

    public AIMMoveToPlayer MoveToAction;
    public AIMMoveAway MoveAwayAction;
    public AIMMoveAroundPlayer WaitAction;

    private float aimTimer;
    /// <summary>
    /// Vector3.zero doubles as "not captured"; Attack fills it on its first tick and clears it on
    /// exit.
    /// </summary>
    private Vector3 AttackDirection = Vector3.zero;

    public AIMAim AimAction;
    public AIMStabAttack AttackAction;

    protected override void Awake()
    {
        base.Awake();
        var health = GetComponent<SwordHealth>();
        health.MaxHealth = ParameterUpdatedWithCycleNumber(EnemySettingsManager.GetSettingValue(143));
        health.ResetHealth();
        currentState = ThiefStates.MoveToPlayer;
    }

    enum ThiefStates
    {
        MoveToPlayer, WaitForAttack, Aiming, Attack
    }

    private void Update()
    {
        Blade.mass = EnemySettingsManager.GetSettingValue(139);
        Blade.drag = EnemySettingsManager.GetSettingValue(141);
        Blade.angularDrag = EnemySettingsManager.GetSettingValue(142);

        Handle.mass = EnemySettingsManager.GetSettingValue(140);
        Handle.drag = EnemySettingsManager.GetSettingValue(141);
        Handle.angularDrag = EnemySettingsManager.GetSettingValue(142);

        Blade.GetComponent<BladeController>().Damage = ParameterUpdatedWithCycleNumber(EnemySettingsManager.GetSettingValue(144));
    }

    protected override void CheckState()
    {
        var distance = Handle.transform.position - Player.transform.position;
        switch (currentState)
        {
            case ThiefStates.MoveToPlayer:
                CurrentMovement = MoveToAction;
                CurrentSettings = new int[]
                {
                    132
                };
                if (ClosingDistance < 0)
                {
                    ClosingDistance = Random.Range(EnemySettingsManager.GetSettingValue(130), EnemySettingsManager.GetSettingValue(131));
                }
                // Squared distances again: a drawn value of 16 switches to waiting within 4 units.
                if (distance.sqrMagnitude <= ClosingDistance)
                {
                    currentState = ThiefStates.WaitForAttack;
                    CheckState();
                }
                break;
            case ThiefStates.WaitForAttack:

                // The drawn closing distance lies between these same two settings, so on arrival
                // the thief is at or inside the band's outer edge.
                if (distance.sqrMagnitude <= EnemySettingsManager.GetSettingValue(130))
                {
                    CurrentMovement = MoveAwayAction;
                    CurrentSettings = new int[]
                    {
                        132
                    };
                }
                else if (distance.sqrMagnitude > EnemySettingsManager.GetSettingValue(131))
                {
                    CurrentMovement = MoveToAction;
                    CurrentSettings = new int[]
                    {
                        132
                    };
                }
                else
                {
                    CurrentMovement = WaitAction;
                    CurrentSettings = new int[]
                    {
                        132
                    };
                }
                // The wait timer runs whichever of the three movements is chosen, so backing off
                // or closing in doesn't delay the attack.
                if (WaitingDuration < 0)
                {
                    WaitingDuration = Random.Range(EnemySettingsManager.GetSettingValue(135), EnemySettingsManager.GetSettingValue(136));
                }
                if (waitTimer >= WaitingDuration)
                {
                    currentState = ThiefStates.Aiming;
                    // The aim timer is zeroed on entering Aiming as well as on leaving it.
                    aimTimer = 0;
                    waitTimer = 0;
                    ClosingDistance = -1;
                    WaitingDuration = -1;
                    CheckState();
                }
                else
                {
                    waitTimer += Time.fixedDeltaTime;
                }
                break;
            case ThiefStates.Aiming:
                CurrentMovement = AimAction;
                CurrentSettings = new int[]{
                    138
                };
                if (aimTimer >= EnemySettingsManager.GetSettingValue(137))
                {
                    currentState = ThiefStates.Attack;
                    aimTimer = 0;
                    Emotions.ShowEmotion(EmotionsController.Emotion.Attacking);
                    CheckState();
                }
                else
                {
                    aimTimer += Time.fixedDeltaTime;
                }
                break;
            case ThiefStates.Attack:


                if (AttackDirection.Equals(Vector3.zero))
                {
                    // Captured from the blade, not the handle, and kept for the whole stab, so the
                    // stab holds one direction even if the player moves. If the player sits
                    // exactly on the blade, the vector stays zero and is captured again next tick.
                    AttackDirection = Player.transform.position - Blade.transform.position;
                }

                CurrentMovement = AttackAction;
                CurrentSettings = new int[]
                {
                    133
                };

                // The direction goes to the stab action as two floats, x then y, without
                // normalizing.
                CurrentAdditionals = new float[]
                {
                    AttackDirection.x, AttackDirection.y
                };

                // After the stab the thief goes straight back to approaching, not to waiting.
                if (attackTimer >= EnemySettingsManager.GetSettingValue(134))
                {
                    currentState = ThiefStates.MoveToPlayer;
                    attackTimer = 0;
                    AttackDirection = Vector3.zero;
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
}

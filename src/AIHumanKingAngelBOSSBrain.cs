/*
 * Drives the king angel boss as a state machine. Each CheckState call runs one tick of the current
 * state: it sets the movement actions and their setting ids and advances that state's timer by one
 * fixed timestep. On a transition it switches currentState and calls itself again, so the new
 * state acts in the same tick. Waiting hands control to ChooseAttack after a random delay, which
 * picks the laser, the wing volley, the slash or, after a set number of attacks, the two-phase
 * super hit, and every attack ends back in Waiting. Timers and the -1 duration sentinel are shared
 * between states, so each exit resets them, while Update re-applies physics and damage settings
 * every frame and the wing methods tween the wings with DOTween.
 */
using DG.Tweening;
using UnityEngine;

public class AIHumanKingAngelBOSSBrain : AIBrain
{
    [SerializeField]
    private KingAngelStates currentState;

    /// <summary>
    /// Shared by Waiting, ShootWings, SuperHitPrepare and SuperHit; each exit from those states
    /// zeroes it, so the next state starts counting from 0.
    /// </summary>
    private float waitTimer;
    /// <summary>
    /// -1 means no duration drawn yet. Waiting draws a random one and ShootWings takes the cooldown
    /// setting, and both put back -1 on exit so the next visit draws afresh.
    /// </summary>
    private float WaitingDuration = -1;
    private float laserChargeTimer;
    private float slashTimer;

    /// <summary>
    /// Counts attacks picked by ChooseAttack without the withoutHit flag; it is cleared when the
    /// super hit is chosen.
    /// </summary>
    private int hitsCount;
    /// <summary>
    /// Set once the approaching slash comes within range; from then on the slash timer runs and the
    /// direction re-picks stop.
    /// </summary>
    private bool GotClose;
    /// <summary>
    /// Splits SuperHit into its striking phase (false) and its recovery phase (true).
    /// </summary>
    private bool Rest;

    public AIMMoveAroundCenter MoveAroundCenterAction;
    public AIMLeftRightMove LeftRightLaserMove;
    public AIMRotateAttack SlashAttackAction;
    public AIMMoveToPlayer MoveToPlayerAction;


    [Header("Spell object")]
    public GameObject ArrowPrefab;


    [Header("Boss object")]
    public GameObject LeftWing;
    public GameObject RightWing;

    public Transform ArrowSpawnPoint;

    public BeamController LaserBeam;
    public GameObject LaserChargeEffect;
    public SuperBlade SuperBlade;

    /// <summary>
    /// Casts the base settings manager; a manager of another type throws InvalidCastException on
    /// first use, which happens in Awake.
    /// </summary>
    private KingAngelSettingsManager Manager => (KingAngelSettingsManager)EnemySettingsManager;

    protected override void Awake()
    {
        base.Awake();
        var health = GetComponent<SwordHealth>();
        // Health, like every damage value here, goes through ParameterUpdatedWithCycleNumber
        // before use; the boss then starts in Waiting.
        health.MaxHealth = ParameterUpdatedWithCycleNumber(Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_Health));
        health.ResetHealth();
        currentState = KingAngelStates.Waiting;
    }

    enum KingAngelStates
    {
        Waiting, ShootWings, Slash, PrepareToLaser, Laser, SuperHitPrepare, SuperHit
    }

    private void Update()
    {
        // Physics values are copied from the settings every frame, so a changed setting reaches
        // both bodies by the next frame. Blade and head share linear and angular drag but each has
        // its own mass.
        Blade.mass = Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_BodyMass);
        Blade.drag = Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_LinearDrag);
        Blade.angularDrag = Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_AngularDrag);

        Handle.mass = Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_HeadMass);
        Handle.drag = Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_LinearDrag);
        Handle.angularDrag = Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_AngularDrag);

        // Blade and laser damage are refreshed here as well; slash and wing damage are instead set
        // when those attacks run.
        Blade.GetComponent<BladeController>().Damage = ParameterUpdatedWithCycleNumber(Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_BladeDamage));
        LaserBeam.Damage = ParameterUpdatedWithCycleNumber(Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_LaserDamage));
    }

    protected override void CheckState()
    {
        // Points from the handle to the player; its normalized form picks the laser sweep side and
        // ends the laser when the player rises above the handle.
        var distance = Player.transform.position - Handle.transform.position;
        var direction = distance.normalized;
        switch (currentState)
        {
            case KingAngelStates.Waiting:
                // SuperHit is the only state that calls MakeMortal, and every return to Waiting
                // calls this again.
                GetComponent<SwordHealth>().MakeImmportalFor(-1);
                CurrentMovement = MoveAroundCenterAction;
                CurrentSettings = new int[] { 231, 230 };
                CurrentAdditionals = null;
                // SuperHit's striking phase disables this spring; Waiting and the recovery phase
                // enable it again.
                Blade.GetComponent<SpringJoint2D>().enabled = true;
                if (WaitingDuration < 0)
                {
                    WaitingDuration = Random.Range(Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_WaitingMin), Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_WaitingMax));
                }
                // When the wait ends, ChooseAttack sets the next state, the sentinel and timer are
                // cleared for it, and the recursive call runs that state's first tick at once.
                if (waitTimer >= WaitingDuration)
                {
                    ChooseAttack();
                    WaitingDuration = -1;
                    waitTimer = 0;
                    Emotions.ShowEmotion(EmotionsController.Emotion.Attacking);
                    CheckState();
                }
                else
                {
                    waitTimer += Time.fixedDeltaTime;
                }
                break;
            case KingAngelStates.PrepareToLaser:
                CurrentMovement = MoveAroundCenterAction;
                CurrentSettings = new int[]
                {
                    247
                };
                CurrentAdditionals = new float[]
                {
                    1
                };
                LaserChargeEffect.SetActive(true);
                // Charge time counts only while this state runs. When the charge completes, the
                // effect is hidden and Laser takes over in the same tick.
                if (laserChargeTimer >= Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_LaserChargeDuration))
                {
                    currentState = KingAngelStates.Laser;
                    LaserChargeEffect.SetActive(false);
                    laserChargeTimer = 0;
                    CheckState();
                }
                else
                {
                    laserChargeTimer += Time.fixedDeltaTime;
                }
                break;
            case KingAngelStates.Laser:
                CurrentMovement = LeftRightLaserMove;
                CurrentSettings = new int[]
                {
                    249
                };
                // The sweep side follows where the player is: at or right of the handle sends no
                // extras, left of it sends a single 1.
                if (direction.x >= 0)
                {
                    CurrentAdditionals = null;
                }
                else
                {
                    CurrentAdditionals = new float[]
                    {
                        1
                    };
                }

                // This check keeps the beam activation and the wing-closing tween from restarting
                // every tick, so they run once on entering the laser.
                if (!LaserBeam.gameObject.activeInHierarchy)
                {
                    LaserBeam.gameObject.SetActive(true);
                    CloseWings();
                }

                LaserChargeEffect.SetActive(false);

                // The laser ends only when the player is above the handle with a normalized y of
                // at least 0.1. For example, direction (0.99, 0.14) ends it and (0.99, 0.05) does
                // not.
                if (direction.y >= 0.1f)
                {
                    currentState = KingAngelStates.Waiting;
                    LaserBeam.gameObject.SetActive(false);
                    Emotions.ShowEmotion(EmotionsController.Emotion.Default);
                    OpenWings();
                    CheckState();
                }
                break;
            case KingAngelStates.ShootWings:
                CurrentMovement = MoveAroundCenterAction;
                CurrentSettings = new int[] { 231, 230 };
                CurrentAdditionals = null;
                if (WaitingDuration < 0)
                {
                    // Unlike Waiting, the delay before the volley is a fixed cooldown setting
                    // rather than a random range.
                    WaitingDuration = Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_WingsCooldown);
                }
                if (waitTimer >= WaitingDuration)
                {
                    // The volley fires first, then the next attack is picked; that pick counts
                    // toward the super hit like any other.
                    ShootWings();
                    ChooseAttack();
                    WaitingDuration = -1;
                    waitTimer = 0;
                    Emotions.ShowEmotion(EmotionsController.Emotion.Attacking, 2);
                    CheckState();
                }
                else
                {
                    waitTimer += Time.fixedDeltaTime;
                }
                break;
            case KingAngelStates.Slash:
                SuperBlade.gameObject.SetActive(true);
                // Slash damage and stun are refreshed on every Slash tick while the super blade is
                // shown.
                SuperBlade.Damage = ParameterUpdatedWithCycleNumber(Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_SlashDamage));
                SuperBlade.StunDuration = ParameterUpdatedWithCycleNumber(Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_SlashStunDuration));

                // Once close, the rotating slash runs as an additional movement on top of the
                // approach set below, for SlashDuration of fixed time, and then the boss returns
                // to Waiting.
                if (GotClose)
                {
                    AdditionalMovement = SlashAttackAction;
                    AdditionalSettings = new int[] {242 };
                    AdditionalAdditionals = null;

                    if (slashTimer >= Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_SlashDuration))
                    {
                        currentState = KingAngelStates.Waiting;
                        slashTimer = 0;
                        Emotions.ShowEmotion(EmotionsController.Emotion.Default);
                        AdditionalMovement = null;
                        AdditionalSettings = null;
                        AdditionalAdditionals = null;
                        GotClose = false;
                        SuperBlade.gameObject.SetActive(false);
                        CheckState();
                        break;
                    }
                    else
                    {
                        slashTimer += Time.fixedDeltaTime;
                    }
                }
                else
                {
                    // Until the boss gets close, the attack is re-picked every tick with
                    // withoutHit set, so these re-picks neither count toward nor trigger the super
                    // hit.
                    ChooseAttack(true);
                    // A re-pick that leaves the slash hides the super blade and runs the new state
                    // in this same tick.
                    if (currentState != KingAngelStates.Slash)
                    {
                        SuperBlade.gameObject.SetActive(false);
                        CheckState();
                        break;
                    }
                }

                CurrentMovement = MoveToPlayerAction;

                CurrentSettings = new int[]
                {
                    241
                };
                CurrentAdditionals = null;

                // SlashDistance is compared with the squared distance, so a setting of 4 means
                // within 2 units.
                if (distance.sqrMagnitude < Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_SlashDistance))
                {
                    GotClose = true;
                }
                break;
            case KingAngelStates.SuperHitPrepare:
                CurrentMovement = MoveAroundCenterAction;
                CurrentSettings = new int[]
                {
                    252
                };
                CurrentAdditionals = new float[]
                {
                    1
                };
                // SuperHitPrepare reuses waitTimer. When the charge completes, the laser is
                // switched on and the wings tween into their super hit pose before SuperHit runs
                // in the same tick.
                if (waitTimer >= Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_SuperChargeDuration))
                {
                    waitTimer = 0;
                    Emotions.ShowEmotion(EmotionsController.Emotion.Attacking);

                    if (!LaserBeam.gameObject.activeInHierarchy)
                    {
                        LaserBeam.gameObject.SetActive(true);
                        RemoveWings();
                    }

                    currentState = KingAngelStates.SuperHit;
                    CheckState();
                }
                else
                {
                    waitTimer += Time.fixedDeltaTime;
                }
                break;
            case KingAngelStates.SuperHit:
                // Called on every SuperHit tick in both phases; the immortal call in Waiting
                // follows once recovery ends.
                GetComponent<SwordHealth>().MakeMortal();
                if(Rest)
                {
                    CurrentMovement = MoveAroundCenterAction;
                    CurrentSettings = new int[]
                    {
                        252
                    };
                    CurrentAdditionals = new float[]
                    {
                        1
                    };
                    Blade.GetComponent<SpringJoint2D>().enabled = true;
                    Handle.constraints = RigidbodyConstraints2D.FreezeRotation;
                    // Mathf.Lerp clamps its factor to 1. With a 0.02 step the rotation keeps 40%
                    // of its angle each tick (90 to 36 to 14.4), and with a step of 1/30 or longer
                    // it snaps straight to 0.
                    Handle.rotation = Mathf.Lerp(Handle.rotation, 0, 30 * Time.fixedDeltaTime);

                    // Recovery lasts SuperRestoreDuration, counted from the 0 left by the striking
                    // phase.
                    if(waitTimer >= Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_SuperRestoreDuration))
                    {
                        waitTimer = 0;
                        currentState = KingAngelStates.Waiting;
                        Rest = false;
                        CheckState();
                        break;
                    }
                }
                else
                {
                    // The strike uses the slash action as the main movement, with the blade spring
                    // off and the handle fully frozen.
                    CurrentMovement = SlashAttackAction;
                    CurrentSettings = new int[]
                    {
                        254
                    };

                    CurrentAdditionals = null;
                    Blade.GetComponent<SpringJoint2D>().enabled = false;
                    Handle.constraints = RigidbodyConstraints2D.FreezeAll;
                    if (waitTimer >= Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_SuperHitDuration))
                    {
                        waitTimer = 0;
                        Emotions.ShowEmotion(EmotionsController.Emotion.Default);
                        Rest = true;


                        LaserBeam.gameObject.SetActive(false);
                        OpenWings();
                        // Leaving by break skips the increment below, so the recovery phase starts
                        // its count at 0.
                        break;
                    }
                }
                // One increment serves both phases; the recovery exit also breaks before reaching
                // it.
                waitTimer += Time.fixedDeltaTime;
                break;
        }
    }

    /// <summary>
    /// Sets currentState for the next attack. Unless withoutHit is set, reaching
    /// AttacksBeforeSuperHit counted attacks chooses SuperHitPrepare and resets the count; with a
    /// setting of 3, three picks count 1, 2, 3 and the fourth starts the super hit without
    /// counting. Otherwise the player's direction from the arrow spawn point decides: below gives
    /// the laser, far to either side (|x| &gt; 0.6) gives the wing volley, and anything else gives
    /// the slash. For example, (−0.8, 0.6) fires wings and (0.3, 0.95) slashes.
    /// </summary>
    protected void ChooseAttack(bool withoutHit = false)
    {
        if (hitsCount >= Manager.GetIntSettingValue(KingAngelSettingType.E_H_KINGA_AttacksBeforeSuperHit) && !withoutHit)
        {
            currentState = KingAngelStates.SuperHitPrepare;
            hitsCount = 0;
            return;
        }
            
        var direction = Player.transform.position - ArrowSpawnPoint.position;
        var normalized = direction.normalized;
        // The below test runs first, so a player low and far to the side, such as (−0.9, −0.44),
        // still gets the laser.
        if (normalized.y < 0)
        {
            currentState = KingAngelStates.PrepareToLaser;
        }
        else if (normalized.x > 0.6f || normalized.x < -0.6f)
        {
            currentState = KingAngelStates.ShootWings;
        }
        else if (normalized.y >= 0)
        {
            currentState = KingAngelStates.Slash;
        }
        // Side-based picks are counted too; only the slash re-picks skip the count.
        if(!withoutHit)
        {
            hitsCount++;
        }
    }

    private void CloseWings()
    {
        // Killing running tweens first stops any tween still on a wing from fighting the new
        // one-second move.
        LeftWing.transform.DOKill();
        RightWing.transform.DOKill();
        LeftWing.transform.DOLocalMoveX(-0.35f, 1);
        RightWing.transform.DOLocalMoveX(0.35f, 1);
    }

    private void RemoveWings()
    {
        LeftWing.transform.DOKill();
        RightWing.transform.DOKill();
        // The two-argument Vector3 leaves z at 0, both in this local position and in the scale
        // target below; the wings also turn by 30 and −30 degrees about z.
        LeftWing.transform.DOLocalMove(new Vector3(-0.28f, 0.11f), 1);
        RightWing.transform.DOLocalMove(new Vector3(0.28f, 0.11f), 1);

        LeftWing.transform.DOLocalRotateQuaternion(Quaternion.Euler(new Vector3(0, 0, 30)), 1);
        RightWing.transform.DOLocalRotateQuaternion(Quaternion.Euler(new Vector3(0, 0, -30)), 1);

        LeftWing.transform.DOScale(new Vector3(0.7f, 0.7f), 1);
        RightWing.transform.DOScale(new Vector3(0.7f, 0.7f), 1);
    }

    private void OpenWings()
    {
        // Both wings go back through their TransformController; this follows the end of the laser
        // and of the super hit strike.
        LeftWing.GetComponent<TransformController>().ResetToDefault(true, 1);

        RightWing.GetComponent<TransformController>().ResetToDefault(true, 1);
    }

    private void ShootWings()
    {
        // The multiplier widens the spread by one step after every pair, so the arrows fan out
        // symmetrically around the aimed one.
        var multiplier = 1;

        // The count setting is a float compared with an int index, so a fractional count rounds
        // up; for example, 2.5 fires three arrows.
        for (int i = 0; i < Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_WingsCount); i++)
        {
            var arrow = CreateWingArrow();
            var direction = Player.transform.position - ArrowSpawnPoint.position;
            float angle = 0;
            // Arrow 0 aims straight at the player. Odd indices turn by +angle×multiplier and even
            // ones by −angle×multiplier, which then raises the multiplier. With an angle of 15 and
            // five arrows, the turns are 0, 15, −15, 30 and −30 degrees.
            if (i > 0)
            {
                if (i % 2 == 0)
                {
                    angle = -Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_WingsAngle) * multiplier;
                    multiplier++;
                }
                else
                {
                    angle = Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_WingsAngle) * multiplier;
                }
                direction = Quaternion.AngleAxis(angle, Vector3.forward) * direction;
            }


            direction.Normalize();

            // Vector3.Angle is unsigned, so the sign is taken from the side the arrow flies to, to
            // rotate the sprite toward it.
            var sign = direction.x > 0 ? -1 : 1;

            // Each arrow starts four units out along its own direction from the spawn point.
            arrow.transform.position += direction * 4;
            // For example, a direction straight to the right gives 90 degrees and sign −1, so the
            // arrow turns −90 degrees about z.
            arrow.transform.Rotate(Vector3.forward, Vector3.Angle(Vector3.up, direction) * sign);

            arrow.Fire(direction * Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_WingsShootSpeed));
        }
    }

    private ArrowController CreateWingArrow()
    {
        // The arrow takes the spawn point's position and rotation; ShootWings then offsets and
        // turns it.
        var arrow = Instantiate(ArrowPrefab, ArrowSpawnPoint.position, ArrowSpawnPoint.rotation);
        var controller = arrow.GetComponent<ArrowController>();

        // Damage, shooter emotions and lifetime are set on each arrow from the settings before the
        // caller fires it.
        controller.GetComponent<BladeController>().Damage = ParameterUpdatedWithCycleNumber(Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_WingsDamage));
        controller.shooterEmotion = Emotions;
        controller.GetComponent<BottomDestroyer>().AliveTime = Manager.GetSettingValue(KingAngelSettingType.E_H_KINGA_WingsShootDuration);
        return controller;
    }
}

/*
 * Builds the game's two scenes in code and restarts the game from a clean state. Register gives
 * Host one builder method per scene name, and Start resets Host, the game's static fields and the
 * command state before loading the loading scene. Start then runs frames until BuildGame has set
 * Manager. BuildGame creates the managers first, then the camera, shared prefabs, player sword,
 * enemy prefabs, arena and UI, and finally connects the managers to all of them. The static
 * properties and the Screens list BuildGame fills are what Commands.State reads, and they describe
 * the most recent build.
 */
using System.Collections.Generic;
using System.Reflection;
using Cinemachine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Unity's part of the start: registers the game's two scenes and builds them from blank named
/// placeholders, wired as the game's scene would wire them (no scene or prefab file is written).
/// The world is in units (camera at the origin, orthographic size 7), the UI in screen pixels
/// (1920 x 1080).
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Scene names are the keys for both Host.RegisterScene and Host.LoadScene, so each name must
    /// match between those calls.
    /// </summary>
    public const string LoadingScene = "loading";
    public const string GameSceneName = "SWORDS_GAME";

    // What the last build of SWORDS_GAME made, for `state` and for tests.
    public static MainGameManager Manager { get; private set; }
    /// <summary>
    /// Each of these properties is set only inside BuildGame. Start clears Manager but none of the
    /// others, so between a Start and the next build they still point at the previous build's
    /// objects.
    /// </summary>
    public static WavesManager Waves { get; private set; }
    public static BaseSwordManipulator Player { get; private set; }
    public static SwordHealth PlayerHealth { get; private set; }
    public static SwordController PlayerControl { get; private set; }
    public static HeadController PlayerHead { get; private set; }
    public static StunController PlayerStun { get; private set; }
    public static ComboController Combo { get; private set; }

    /// <summary>The screens `state` reports, in the order it lists them.</summary>
    public static readonly List<GameObject> Screens = new List<GameObject>();

    /// <summary>
    /// Anchor at the middle of the parent rect, used for the centred UI pieces passed to Ui.
    /// </summary>
    private static readonly Vector2 Center = new Vector2(0.5f, 0.5f);

    // The game's static fields with their first values (ResetStatics).
    private static Dictionary<FieldInfo, object> firstValues;

    /// <summary>Registers both scenes and the shader names the game asks for.</summary>
    public static void Register()
    {
        // Each builder runs when its scene name is loaded. BuildLoading handles the loading scene
        // and BuildGame handles SWORDS_GAME.
        Host.RegisterScene(LoadingScene, BuildLoading);
        Host.RegisterScene(GameSceneName, BuildGame);
        // The wheel's material, and the bloom shader the post-processing MaterialFactory builds.
        Host.RegisterShader("Standard");
        // Props uses Shader.Find("Standard") for the wheel material, so that shader name has to be
        // registered before BuildGame runs.
        Host.RegisterShader("Hidden/Post FX/Bloom");
    }

    /// <summary>
    /// A new start: resets the host (PlayerPrefs are read back from the file) and the game's static
    /// fields (a new start is a new process), registers the scenes, loads the loading scene and runs
    /// frames until SWORDS_GAME stands and has had its Start.
    /// </summary>
    public static void Start()
    {
        // Register is called later in this method, after the reset, so its registrations are made
        // on the host as it stands after Host.Reset.
        Host.Reset();
        ResetStatics();
        // The UI offsets and sizes in BuildGame are in pixels for this 1920 x 1080 screen. For
        // example, the pause button sits 100 px in from the top-right corner.
        Host.SetScreenSize(1920, 1080);
        // Manager is the flag the loop below waits on. Clearing it makes the loop wait for a fresh
        // build instead of seeing the previous one.
        Manager = null;
        // BuildGame clears Screens as well. This clear only empties the list before the new build,
        // so `state` cannot report screens from an old scene.
        Screens.Clear();
        // Drops any finger left down by touch and replaces the MaterialFactory, so no command
        // state carries over from an earlier start.
        Commands.Reset();
        Register();
        Host.LoadScene(LoadingScene);
        // At most 10 frames. The loop stops on the first frame after which BuildGame has set
        // Manager. If the game scene is not built within 10 frames, Start still returns with
        // Manager null, and State then prints that the scene is not loaded.
        for (int i = 0; i < 10 && Manager == null; i++)
        {
            Host.Frame();
        }
        // One more frame always runs after the loop, including when the loop ended on the frame
        // that built the scene.
        Host.Frame();
    }

    /// <summary>
    /// Sets every static field of the game's scripts back to its first value, read at the first start
    /// (before any script ran).
    /// </summary>
    private static void ResetStatics()
    {
        // The snapshot is taken only on the first call. Later starts reuse it, so the first call
        // has to come before any game code changes a static field, or the changed values become
        // the ones restored.
        if (firstValues == null)
        {
            firstValues = new Dictionary<FieldInfo, object>();
            // Walks every type in the assembly that declares MainGameManager and collects its
            // static fields.
            foreach (var type in typeof(MainGameManager).Assembly.GetTypes())
            {
                // Open generic types are skipped. Their static fields exist only per constructed
                // type, so reflection cannot read or write them here.
                if (type.ContainsGenericParameters)
                {
                    continue;
                }
                // DeclaredOnly makes each field come from exactly one type, the one that declares
                // it, so inherited statics are not collected again through every derived class.
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Constants and readonly statics are left alone. A readonly static that holds
                    // a list or other object keeps that same object, including whatever was added
                    // to it since.
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        // For reference types, the snapshot holds the same object, not a copy. If
                        // that object is changed later, restoring the field puts back the changed
                        // object. Value types are boxed copies, so they return to their first
                        // value.
                        firstValues[field] = field.GetValue(null);
                    }
                }
            }
        }
        // Writes every recorded field back, including fields that never changed.
        foreach (var pair in firstValues)
        {
            pair.Key.SetValue(null, pair.Value);
        }
    }

    /// <summary>
    /// The loading scene contains only one object, which carries the MainLoadingController.
    /// </summary>
    private static void BuildLoading()
    {
        Make("LoadingController", null).AddComponent<MainLoadingController>();
    }

    /// <summary>
    /// Builds the game scene in dependency order: an object is created before anything that stores
    /// a reference to it. Managers, camera and shared prefabs come first, then the swords, the
    /// arena and the UI, and the managers' references are filled in last.
    /// </summary>
    private static void BuildGame()
    {
        // Clearing here keeps Screens limited to this build's objects, also when SWORDS_GAME is
        // built again without Start.
        Screens.Clear();

        // Shared assets: the movements are ScriptableObject assets, one of each kind.
        var moveTo = ScriptableObject.CreateInstance<AIMMoveToPlayer>();
        var moveAway = ScriptableObject.CreateInstance<AIMMoveAway>();
        var moveAround = ScriptableObject.CreateInstance<AIMMoveAroundPlayer>();
        var moveAroundCenter = ScriptableObject.CreateInstance<AIMMoveAroundCenter>();
        var leftRight = ScriptableObject.CreateInstance<AIMLeftRightMove>();
        var aim = ScriptableObject.CreateInstance<AIMAim>();
        var rotateAttack = ScriptableObject.CreateInstance<AIMRotateAttack>();
        var stabAttack = ScriptableObject.CreateInstance<AIMStabAttack>();

        // The manager object comes first: SlowMoManager.Instance must stand before the layout
        // panel's OnEnable, and WavesManager spawns wave 1 from its Awake.
        var managerObject = Make("GameManager", null);
        managerObject.AddComponent<AnalyticsManager>();
        // MainGameManager, WavesManager, the settings, slow-motion and sound managers all sit on
        // the one GameManager object.
        var manager = managerObject.AddComponent<MainGameManager>();
        var waves = managerObject.AddComponent<WavesManager>();
        var appSettings = managerObject.AddComponent<ApplicationSettingsManager>();
        var slowMo = managerObject.AddComponent<SlowMoManager>();
        var sounds = managerObject.AddComponent<SoundsManager>();
        Make("AdsManager", managerObject.transform).AddComponent<AdsManager>();
        // The settings manager gets a mixer named MainMixer for the sound toggle to act on.
        appSettings.soundsMixer = new AudioMixer { name = "MainMixer" };
        // A single AudioSource on the manager object is the button click sound. Every button made
        // by MakeButton also gets a UISoundButton.
        var click = managerObject.AddComponent<AudioSource>();
        click.clip = AudioClip.Placeholder("ButtonClick");
        sounds.ButtonSoundSource = click;
        // Manager is assigned partway through the build. It is the value Start's loop checks
        // between frames.
        Manager = manager;
        Waves = waves;

        // Camera and Cinemachine.
        var cameraObject = Make("MainCamera", null, 0, 0, -10);
        cameraObject.tag = "MainCamera";
        var camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 7;
        var shaker = cameraObject.AddComponent<ShakeCameraEffect>();
        cameraObject.AddComponent<CameraManager>().Shaker = shaker;
        // The virtual camera starts at the same position as the main camera. SlowMoManager gets it
        // as VMCamera.
        var vcam = Make("VirtualCamera", null, 0, 0, -10).AddComponent<CinemachineVirtualCamera>();
        ((CinemachineFramingTransposer)vcam.Body).m_GroupFramingSize = 0.5f;
        slowMo.VMCamera = vcam;
        var targetGroup = Make("TargetGroup", null).AddComponent<CinemachineTargetGroup>();
        // Eight target slots. Only slot 0 (the player) is filled here, and WavesManager receives
        // the group through waves.TargetGroup.
        targetGroup.m_Targets = new CinemachineTargetGroup.Target[8];

        // Shared prefabs: death pieces, projectiles, marker.
        var deadHead = PiecePrefab("DeadHead", "DeadHeadSprite");
        var deadBlade = PiecePrefab("DeadBlade", "DeadBladeSprite");
        var deadHandle = PiecePrefab("DeadHandle", "DeadHandleSprite");
        // Blood bursts are removed after 2 s and explosions after 1 s, by BottomDestroyer's
        // AliveTime.
        var blood = ParticlesPrefab("BloodBurst", 2);
        var arrowPrefab = ArrowPrefab();
        var explosionPrefab = ParticlesPrefab("SpellExplosion", 1);
        // The explosion prefab is completed before SpellPrefab stores it as the spell's
        // SpellExplosionPrefab.
        explosionPrefab.AddComponent<ExplosionController>();
        var spellPrefab = SpellPrefab(explosionPrefab);
        var markerPrefab = Host.CreatePrefab("EnemyMarker");
        // The marker is a UI element. It gets a RectTransform so its size can be set in pixels: a
        // 60 x 60 px image.
        markerPrefab.AddComponent<RectTransform>();
        ((RectTransform)markerPrefab.transform).sizeDelta = new Vector2(60, 60);
        markerPrefab.AddComponent<Image>().sprite = Sprite.Placeholder("MarkerSprite");
        markerPrefab.AddComponent<EnemiesMarkers>();

        // The player's sword.
        var player = Make("PlayerSword", null);
        var manipulator = player.AddComponent<BaseSwordManipulator>();
        var health = player.AddComponent<SwordHealth>();
        var stun = player.AddComponent<StunController>();
        // The handle sits 1 unit below the root and the blade sits at the root. The blade's joints
        // (BladeBody) are anchored at local y -0.8, which is 0.2 units above the handle's centre.
        var handle = Make("PlayerHandle", player.transform, 0, -1);
        handle.tag = "PlayerHandle";
        Draw(handle, "PlayerHandleSprite");
        // The handle body has gravity 0, and the SwordController on the handle drives it.
        var handleBody = Float(handle);
        handle.AddComponent<CircleCollider2D>().radius = 0.3f;
        var control = handle.AddComponent<SwordController>();
        handle.AddComponent<RigibodyLimiter>();
        var blade = Make("PlayerBlade", player.transform);
        blade.tag = "PlayerBlade";
        var bladeBody = BladeBody(blade, "PlayerBladeSprite", handleBody);
        // The "Player" prefix names the effect children PlayerSparks, PlayerSpriteSparks and
        // PlayerSwoosh.
        var bladeController = BladeParts(blade, "Player");
        var hitSound = blade.AddComponent<RandomSoundPlayer>();
        hitSound.Sounds = new[] { AudioClip.Placeholder("BladeHit1"), AudioClip.Placeholder("BladeHit2"), AudioClip.Placeholder("BladeHit3") };
        blade.AddComponent<AudioSource>();
        blade.AddComponent<RigibodyLimiter>();
        // The head goes on the blade, 0.2 units above its centre, tagged PlayerHead.
        var head = Head(blade, "Player", "PlayerHead");
        var stabBlade = Make("PlayerStabBlade", blade.transform);
        var stabCollider = stabBlade.AddComponent<CircleCollider2D>();
        stabCollider.isTrigger = true;
        // The trigger circle and the stab centre both sit 1.2 units up the blade, so the centre
        // the controller uses is the middle of the hit area.
        stabCollider.radius = 0.8f;
        stabCollider.offset = new Vector2(0, 1.2f);
        Draw(stabBlade, "StabBladeSprite");
        var stabController = stabBlade.AddComponent<StabBladeController>();
        stabController.center = Make("PlayerStabCenter", stabBlade.transform, 0, 1.2f).transform;
        stabController.WavesManager = waves;
        // The stab blade starts inactive. The SwordController and PowerButtons get it as
        // StabBlade.
        stabBlade.SetActive(false);
        var prepareEffect = Make("PrepareEffect", blade.transform);
        // The prepare effect starts in ColorHelper.ClearWhite and inactive. PowerButtons gets it
        // as PrepareEffectObject.
        Draw(prepareEffect, "PrepareEffectSprite").color = ColorHelper.ClearWhite();
        prepareEffect.SetActive(false);
        // The joystick target starts on the handle's spot. The joypad's DoubleJoystickController
        // moves it, and SwordController gets it as JoystickTarget.
        var joystickTarget = Make("JoystickTarget", player.transform, 0, -1);
        Draw(joystickTarget, "JoystickTargetSprite").color = ColorHelper.ClearWhite();

        manipulator.Handle = handleBody;
        manipulator.Blade = bladeBody;
        manipulator.Connection = blade.GetComponent<HingeJoint2D>();
        health.IsPlayer = true;
        health.Head = head;
        DeathPieces(health, deadHead, deadBlade, deadHandle, blood);
        // The stun controller gets a new empty post-processing profile of its own.
        stun.ppFilter = ScriptableObject.CreateInstance<PostProcessingProfile>();
        stun.Shaker = shaker;
        control.Blade = bladeBody;
        control.JoystickTarget = joystickTarget.transform;
        control.WaveManager = waves;
        control.Health = health;
        control.StunController = stun;
        control.Head = head;
        control.StabBlade = stabBlade;
        // Publishes the player's parts for `state`: health, position, immortal and stunned are
        // read through these properties.
        Player = manipulator;
        PlayerHealth = health;
        PlayerControl = control;
        PlayerHead = head;
        PlayerStun = stun;

        // CinemachineTargetGroup.Target is a struct, so this is a copy. Without writing it back on
        // the last line of this group, the player would never enter the group.
        var playerSlot = targetGroup.m_Targets[0];
        playerSlot.target = handle.transform;
        playerSlot.weight = 1;
        playerSlot.radius = 2;
        targetGroup.m_Targets[0] = playerSlot;

        // The other controls' sword (DoubleSwordController), off to the left of the arena.
        var doubleSword = Make("DoubleSword", null, -16, 0);
        var doubleHandle = Make("DoubleSwordHandle", doubleSword.transform, 0, -1);
        Draw(doubleHandle, "DoubleSwordHandleSprite");
        var doubleHandleBody = Float(doubleHandle);
        doubleHandle.AddComponent<CircleCollider2D>().radius = 0.3f;
        doubleHandle.AddComponent<RigibodyLimiter>();
        var doubleBlade = Make("DoubleSwordBlade", doubleSword.transform);
        var doubleBladeBody = BladeBody(doubleBlade, "DoubleSwordBladeSprite", doubleHandleBody);
        doubleBlade.AddComponent<RigibodyLimiter>();
        // The move-stick and double-stick targets both start on the DoubleSword's handle.
        // NewJoystickController moves the first and the DoubleStick's joystick moves the second.
        var moveTarget = Make("MoveStickTarget", doubleSword.transform, 0, -1);
        var directionTarget = Make("DoubleStickTarget", doubleSword.transform, 0, -1);
        var doubleController = doubleHandle.AddComponent<DoubleSwordController>();
        doubleController.Blade = doubleBladeBody;
        doubleController.JoystickTarget = moveTarget.transform;
        doubleController.DirectionTarget = directionTarget.transform;
        doubleController.mass = doubleHandleBody;
        // The floating stick's target has no parent and starts at world (0, -1), the player's
        // handle position.
        var floatingTarget = Make("FloatingStickTarget", null, 0, -1);

        // Enemy prefabs.
        var swordsman = EnemyPrefab("Swordsman", deadHead, deadBlade, deadHandle, blood, out _);
        var swordsmanBrain = swordsman.AddComponent<AIHumanSwordsmanBrain>();
        Brain(swordsmanBrain, swordsman, EnemyTypes.Swordsman);
        swordsmanBrain.MoveToAction = moveTo;
        swordsmanBrain.AttackAction = rotateAttack;
        swordsmanBrain.CooldownAction = moveAway;

        var thief = EnemyPrefab("Thief", deadHead, deadBlade, deadHandle, blood, out _);
        var thiefBrain = thief.AddComponent<AIHumanThiefBrain>();
        Brain(thiefBrain, thief, EnemyTypes.Thief);
        thiefBrain.MoveToAction = moveTo;
        thiefBrain.MoveAwayAction = moveAway;
        thiefBrain.WaitAction = moveAround;
        thiefBrain.AimAction = aim;
        thiefBrain.AttackAction = stabAttack;

        // The crossbow, mage and king keep their blade from the out parameter, because their extra
        // parts hang on it.
        var crossbow = EnemyPrefab("Crossbow", deadHead, deadBlade, deadHandle, blood, out var crossbowBlade);
        var crossbowBrain = crossbow.AddComponent<AIHumanCrossbowBrain>();
        Brain(crossbowBrain, crossbow, EnemyTypes.Crossbow);
        crossbowBrain.MoveToAction = moveTo;
        crossbowBrain.MoveAwayAction = moveAway;
        crossbowBrain.WaitAction = moveAround;
        crossbowBrain.AimAction = aim;
        // The aim (AIMAim, the 2° check) turns the blade's handle end to the player and the arrow
        // flies from there along handle to player: it sits past the handle, clear of the crossbow.
        crossbowBrain.Arrow = Draw(Make("CrossbowLoadedArrow", crossbowBlade.transform, 0, -1.8f), "ArrowSprite");
        crossbowBrain.ArrowPrefab = arrowPrefab;

        var mage = EnemyPrefab("Mage", deadHead, deadBlade, deadHandle, blood, out var mageBlade);
        var mageBrain = mage.AddComponent<AIHumanMageBrain>();
        Brain(mageBrain, mage, EnemyTypes.Mage);
        mageBrain.MoveToAction = moveTo;
        mageBrain.MoveFromAction = moveAway;
        mageBrain.MoveAroundAction = moveAround;
        mageBrain.SpellPrefab = spellPrefab;
        // The spell flies along handle to player: it starts just past the handle's end (on that
        // line), clear of the mage's own blade.
        mageBrain.SpellSpawn = Make("MageSpellSpawn", mageBlade.transform, 0, -1.5f).AddComponent<ParticleSystem>();

        var king = EnemyPrefab("KingAngel", deadHead, deadBlade, deadHandle, blood, out var kingBlade);
        var kingBrain = king.AddComponent<AIHumanKingAngelBOSSBrain>();
        Brain(kingBrain, king, EnemyTypes.KingAngel);
        kingBrain.MoveAroundCenterAction = moveAroundCenter;
        kingBrain.LeftRightLaserMove = leftRight;
        kingBrain.SlashAttackAction = rotateAttack;
        kingBrain.MoveToPlayerAction = moveTo;
        kingBrain.ArrowPrefab = arrowPrefab;
        // The wings sit 0.6 units left and right of the king's blade centre, 0.2 units up.
        kingBrain.LeftWing = Wing("KingAngelLeftWing", kingBlade.transform, -0.6f);
        kingBrain.RightWing = Wing("KingAngelRightWing", kingBlade.transform, 0.6f);
        // Arrows start from the blade's own centre.
        kingBrain.ArrowSpawnPoint = Make("KingAngelArrowSpawnPoint", kingBlade.transform).transform;
        var beam = Make("KingAngelBeam", kingBlade.transform);
        Draw(beam, "LaserBeamSprite");
        var beamCollider = beam.AddComponent<BoxCollider2D>();
        beamCollider.isTrigger = true;
        // The beam's trigger box is 0.5 wide and 8 tall with its centre 4.5 below the blade. It
        // covers local y from -8.5 to -0.5, below the blade, without overlapping it.
        beamCollider.size = new Vector2(0.5f, 8);
        beamCollider.offset = new Vector2(0, -4.5f);
        kingBrain.LaserBeam = beam.AddComponent<BeamController>();
        // The beam, the charge effect and the super blade all start inactive.
        beam.SetActive(false);
        var charge = Make("KingAngelLaserCharge", kingBlade.transform);
        charge.AddComponent<ParticleSystem>();
        charge.SetActive(false);
        kingBrain.LaserChargeEffect = charge;
        var superBlade = Make("KingAngelSuperBlade", kingBlade.transform);
        Draw(superBlade, "SuperBladeSprite");
        var superCollider = superBlade.AddComponent<CircleCollider2D>();
        superCollider.isTrigger = true;
        superCollider.radius = 1.2f;
        kingBrain.SuperBlade = superBlade.AddComponent<SuperBlade>();
        // The super blade reads its shooter's emotions from the king's own head, which EnemyPrefab
        // stored in SwordHealth.Head.
        kingBrain.SuperBlade.shooterEmotion = king.GetComponent<SwordHealth>().Head.Emotions;
        superBlade.SetActive(false);

        // Arena: spawn points, walls on layer Wall, props.
        var spawnPoints = new[]
        {
            new Vector2(-8, 4), new Vector2(8, 4), new Vector2(-8, -3), new Vector2(8, -3),
            new Vector2(-4, 6), new Vector2(4, 6), new Vector2(-4, -5), new Vector2(4, -5),
        };
        var positions = new Transform[spawnPoints.Length];
        var spawnParent = Make("SpawnPoints", null).transform;
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            // SpawnPoints has no parent and sits at the origin, so each local position here is
            // also its world position. The points are named SpawnPoint1 to SpawnPoint8.
            positions[i] = Make("SpawnPoint" + (i + 1), spawnParent, spawnPoints[i].x, spawnPoints[i].y).transform;
        }
        Walls();
        Props();

        // UI.
        var canvas = Stretch("Canvas", null);
        var hud = Stretch("GameHud", canvas.transform);
        // The HUD is the first entry in Screens. All other screens are added in one call at the
        // end of the build.
        Screens.Add(hud);
        // Anchored at the top-left corner and shifted 250 right and 60 down, the 400 x 40 bar
        // spans x 50 to 450 and y 1000 to 1040 on the 1080-pixel screen.
        var healthImage = Ui("HealthImage", hud.transform, new Vector2(0, 1), 250, -60, 400, 40).AddComponent<Image>();
        healthImage.sprite = Sprite.Placeholder("HealthBarSprite");
        health.HealthImage = healthImage;
        var waveText = Ui("WaveText", hud.transform, new Vector2(0.5f, 1), 0, -60, 300, 60).AddComponent<Text>();
        var dotsRow = Ui("WaveDots", hud.transform, new Vector2(0.5f, 1), 0, -130, 400, 40);
        var dots = new Image[4];
        for (int i = 0; i < dots.Length; i++)
        {
            // Dot centres fall at x -160, -80, 0 and 80 inside the row. The boss dot comes next at
            // 160, with the same 80 px step.
            dots[i] = Ui("WaveDot" + (i + 1), dotsRow.transform, Center, -160 + 80 * i, 0, 40, 40).AddComponent<Image>();
        }
        var bossDot = Ui("BossDot", dotsRow.transform, Center, 160, 0, 50, 50).AddComponent<Image>();

        var comboObject = Ui("ComboUI", hud.transform, Center, 0, 300, 300, 150);
        var combo = comboObject.AddComponent<ComboController>();
        var comboImage = Ui("ComboImage", comboObject.transform, Center, 0, 0, 200, 100);
        combo.ComboImage = comboImage.AddComponent<Image>();
        // The combo image starts fully transparent.
        combo.ComboImage.color = Color.clear;
        comboImage.AddComponent<Animator>();
        combo.ComboText = Ui("ComboText", comboObject.transform, Center, 0, -70, 300, 60).AddComponent<Text>();
        combo.FirstComboFire = Ui("FirstComboFire", comboObject.transform, Center, 0, 0, 100, 100).AddComponent<ParticleSystem>();
        combo.MaximalComboFire = Ui("MaximalComboFire", comboObject.transform, Center, 0, 0, 100, 100).AddComponent<ParticleSystem>();
        var edge = Stretch("ComboEdgeEffect", hud.transform);
        combo.ComboEdgeEffect = edge.AddComponent<Image>();
        edge.AddComponent<Animator>();
        combo.ComboSprites = new[] { Sprite.Placeholder("ComboSprite1"), Sprite.Placeholder("ComboSprite2"), Sprite.Placeholder("ComboSprite3") };
        combo.ComboSprite5 = Sprite.Placeholder("ComboEdge5");
        combo.ComboSprite10 = Sprite.Placeholder("ComboEdge10");
        combo.ComboSprite15 = Sprite.Placeholder("ComboEdge15");
        combo.ComboSprite20 = Sprite.Placeholder("ComboEdge20");
        combo.ComboSprite25 = Sprite.Placeholder("ComboEdge25");
        Combo = combo;
        // One ComboController is shared by the blade, the stab blade and the sword controller.
        bladeController.Combo = combo;
        stabController.Combo = combo;
        control.Combo = combo;

        // Enemy markers go under this holder (waves.MarkersHolder) as instances of markerPrefab.
        var markers = Stretch("MarkersHolder", hud.transform);
        var stunEffect = Stretch("StunEffect", hud.transform);
        stun.StunnUIEffect = stunEffect.AddComponent<Animator>();

        // Controls: the joypad (left or right), stab and throw buttons.
        var controls = Stretch("Controls", hud.transform);
        // Anchored at the bottom-left with its pivot at its own bottom-left corner, the 600 px
        // square fills the screen's lower-left corner. DoubleSidedControls later moves it through
        // sides.Joypads.
        var joypadContainer = Ui("JoypadContainer", controls.transform, Vector2.zero, 0, 0, 600, 600);
        ((RectTransform)joypadContainer.transform).pivot = Vector2.zero;
        // Centred on the container's bottom edge and raised 200 px, the 300 px joypad covers x 150
        // to 450 and y 50 to 350 inside the container.
        var joypad = Ui("Joypad", joypadContainer.transform, new Vector2(0.5f, 0), 0, 200, 300, 300);
        joypad.AddComponent<Image>().sprite = Sprite.Placeholder("JoypadSprite");
        // This is the first of the two DoubleJoystickControllers. The second, on DoubleStick,
        // starts inactive, so only one stands in the scene by default.
        var joystick = joypad.AddComponent<DoubleJoystickController>();
        joypad.AddComponent<UIMoveSettingsController>();
        var nipple = Ui("JoypadNipple", joypad.transform, Center, 0, 0, 100, 100);
        nipple.AddComponent<Image>().sprite = Sprite.Placeholder("NippleSprite");
        joystick.target = joystickTarget.transform;
        joystick.handle = handle.transform;
        joystick.nipple = nipple;

        // The pivot at its bottom-right corner, anchored at the screen's bottom-right, keeps the
        // 700 x 400 box in that corner whatever its size.
        var actions = Ui("ActionButtons", controls.transform, new Vector2(1, 0), 0, 0, 700, 400);
        ((RectTransform)actions.transform).pivot = new Vector2(1, 0);
        var powers = actions.AddComponent<PowerButtons>();
        // The stab button gets no click listener. It acts through PointDownButton, whose
        // controller is PowerButtons.
        var stabButton = MakeButton("StabButton", actions.transform, new Vector2(0.3f, 0), 0, 80, 250, 250, null);
        var stabReload = stabButton.gameObject.AddComponent<ReloadingButton>();
        stabButton.gameObject.AddComponent<PointDownButton>().controller = powers;
        stabButton.gameObject.AddComponent<UIMoveSettingsController>();
        var throwButton = MakeButton("ThrowButton", actions.transform, new Vector2(0.7f, 0), 0, 80, 250, 250, () => powers.ThrowAtClosest());
        var throwReload = throwButton.gameObject.AddComponent<ReloadingButton>();
        throwButton.gameObject.AddComponent<UIMoveSettingsController>();
        // Each reload indicator uses its button's own Image, the one MakeButton added.
        stabReload.statusImage = stabButton.GetComponent<Image>();
        throwReload.statusImage = throwButton.GetComponent<Image>();
        control.stabButton = stabReload;
        control.throwButton = throwReload;

        MakeButton("PauseButton", hud.transform, new Vector2(1, 1), -100, -100, 120, 120, () => manager.PauseGame());

        // The other controls: the move and double sticks of the DoubleSword and the floating stick.
        var other = Stretch("OtherControls", hud.transform);
        // The move stick sits 200 px in from the left edge and the double stick 200 px in from the
        // right, both centred vertically.
        var moveStick = Ui("MoveStick", other.transform, new Vector2(0, 0.5f), 200, 0, 300, 300);
        moveStick.AddComponent<Image>().sprite = Sprite.Placeholder("MoveStickSprite");
        var newJoystick = moveStick.AddComponent<NewJoystickController>();
        newJoystick.target = moveTarget.transform;
        newJoystick.handle = doubleHandle.transform;
        var doubleStick = Ui("DoubleStick", other.transform, new Vector2(1, 0.5f), -200, 0, 300, 300);
        doubleStick.AddComponent<Image>().sprite = Sprite.Placeholder("DoubleStickSprite");
        var doubleJoystick = doubleStick.AddComponent<DoubleJoystickController>();
        var doubleNipple = Ui("DoubleStickNipple", doubleStick.transform, Center, 0, 0, 100, 100);
        doubleNipple.AddComponent<Image>();
        doubleJoystick.target = directionTarget.transform;
        doubleJoystick.handle = doubleHandle.transform;
        doubleJoystick.nipple = doubleNipple;
        // The floating stick is a centred 800 x 400 area. Its sprite is a 200 px child that
        // DynamicJoystickController gets as JoystickSprite.
        var floating = Ui("FloatingStick", other.transform, Center, 0, 0, 800, 400);
        var dynamicJoystick = floating.AddComponent<DynamicJoystickController>();
        var floatingSprite = Ui("FloatingStickSprite", floating.transform, Center, 0, 0, 200, 200).AddComponent<Image>();
        floatingSprite.sprite = Sprite.Placeholder("FloatingStickSprite");
        dynamicJoystick.JoystickSprite = floatingSprite;
        dynamicJoystick.target = floatingTarget.transform;
        // The floating stick, like the joypad, drives the player's handle, not the DoubleSword's.
        dynamicJoystick.handle = handle.transform;
        // The DoubleSword and its sticks stand only after `controls sticks`; the Joypad is the default.
        doubleSword.SetActive(false);
        moveStick.SetActive(false);
        doubleStick.SetActive(false);

        // Rotator screen (the stab wind-up).
        var rotator = Stretch("RotatorScreen", canvas.transform);
        // The rotator screen turns the player's blade body, and it starts inactive.
        rotator.AddComponent<RotatorScreen>().Blade = bladeBody;
        rotator.SetActive(false);
        // PowerButtons is connected only here, after the rotator exists, because RotatorObject is
        // one of its references.
        powers.wavesManager = waves;
        powers.swordBlade = bladeBody;
        powers.controller = control;
        powers.StabBlade = stabBlade;
        powers.RotatorObject = rotator;
        powers.PrepareEffectObject = prepareEffect;

        // Tutorial (shown behind the menu; it stops time while it shows).
        var tutorial = Stretch("TutorialScreen", canvas.transform);
        // IntroController switches between the two pages. The first page's button calls
        // ShowNextTutor and the second page's calls BeginGame. Page 2 starts inactive.
        var intro = tutorial.AddComponent<IntroController>();
        var page1 = Stretch("TutorialPage1", tutorial.transform);
        page1.AddComponent<Image>().sprite = Sprite.Placeholder("TutorialPage1Sprite");
        MakeButton("TutorialNextButton", page1.transform, new Vector2(0.5f, 0), 0, 150, 400, 120, () => intro.ShowNextTutor());
        var page2 = Stretch("TutorialPage2", tutorial.transform);
        page2.AddComponent<Image>().sprite = Sprite.Placeholder("TutorialPage2Sprite");
        MakeButton("TutorialBeginButton", page2.transform, new Vector2(0.5f, 0), 0, 150, 400, 120, () => intro.BeginGame());
        page2.SetActive(false);
        intro.Tutor1 = page1;
        intro.Tutor2 = page2;

        // Main menu.
        var menu = Stretch("MainMenu", canvas.transform);
        // StartButton and ArenaButton call StartGame and StartArenaGame. SettingsButton is added
        // to the menu further down, once the settings screen exists.
        var menuController = menu.AddComponent<UIMainMenuController>();
        MakeButton("StartButton", menu.transform, Center, 0, 0, 400, 120, () => menuController.StartGame());
        MakeButton("ArenaButton", menu.transform, Center, 0, -160, 400, 120, () => menuController.StartArenaGame());

        // Pause.
        var pause = Stretch("PauseScreen", canvas.transform);
        // The pause screen closes through its own controller and returns to the menu through
        // MainGameManager.StopGame. It starts inactive.
        var pauseController = pause.AddComponent<UIPauseScreenController>();
        pauseController.GM = manager;
        MakeButton("PauseCloseButton", pause.transform, Center, 0, 80, 400, 120, () => pauseController.CloseAction());
        MakeButton("PauseMenuButton", pause.transform, Center, 0, -80, 400, 120, () => manager.StopGame());
        pause.SetActive(false);

        // Results.
        var results = Stretch("ResultsScreen", canvas.transform);
        var resultsController = results.AddComponent<ResultsController>();
        resultsController.GameManager = manager;
        resultsController.PlayerScore = Ui("ResultsScoreText", results.transform, Center, 0, 250, 400, 100).AddComponent<Text>();
        MakeButton("RestartButton", results.transform, Center, 0, 60, 400, 120, () => resultsController.RestartGame());
        MakeButton("BackButton", results.transform, Center, 0, -100, 400, 120, () => resultsController.ReturnBack());
        // Only the revive button's GameObject is kept, as ReviveButton on ResultsController.
        resultsController.ReviveButton = MakeButton("ReviveButton", results.transform, Center, 0, -260, 400, 120, () => resultsController.ContinueForAds()).gameObject;
        results.SetActive(false);

        // Win.
        var win = Stretch("WinScreen", canvas.transform);
        MakeButton("ContinueButton", win.transform, Center, 0, -200, 400, 120, () => waves.ContinueClicked());
        win.SetActive(false);

        // Select wave: one EnemyPanel per enemy type over a WaveCreator.
        var selectWave = Stretch("SelectWaveScreen", canvas.transform);
        var creator = selectWave.AddComponent<WaveCreator>();
        creator.WavesManager = waves;
        creator.EnemyPrefabs = new[] { swordsman, thief, crossbow, mage, king };
        var types = new[] { EnemyTypes.Swordsman, EnemyTypes.Thief, EnemyTypes.Crossbow, EnemyTypes.Mage, EnemyTypes.KingAngel };
        for (int i = 0; i < types.Length; i++)
        {
            // The enum names become object names such as SwordsmanPanel, SwordsmanCount and
            // SwordsmanSlider, which are what `click` and `slide` address.
            string type = types[i].ToString();
            // Panels are stacked 150 px apart from the top: y = 360, 210, 60, -90, -240.
            var panelObject = Ui(type + "Panel", selectWave.transform, Center, 0, 360 - 150 * i, 900, 120);
            var panel = panelObject.AddComponent<EnemyPanel>();
            panel.Type = types[i];
            panel.Creator = creator;
            panel.ValueText = Ui(type + "Count", panelObject.transform, new Vector2(1, 0.5f), -60, 0, 100, 100).AddComponent<Text>();
            // The slider runs from 0 to 8 in whole numbers. A change to its value calls the
            // panel's SetSliderValue through onValueChanged, including when `slide` sets the value
            // directly.
            panel.slider = Ui(type + "Slider", panelObject.transform, Center, 0, 0, 600, 60).AddComponent<Slider>();
            panel.slider.maxValue = 8;
            panel.slider.wholeNumbers = true;
            panel.slider.onValueChanged.AddListener(panel.SetSliderValue);
        }
        // Hides the select-wave screen before RunNextWave runs.
        MakeButton("SelectWaveStartButton", selectWave.transform, new Vector2(0.5f, 0), 0, 120, 400, 120, () =>
        {
            selectWave.SetActive(false);
            waves.RunNextWave();
        });
        MakeButton("SelectWaveResetButton", selectWave.transform, new Vector2(0.5f, 0), 450, 120, 400, 120, () => waves.ResetWaves());
        selectWave.SetActive(false);

        // Settings: sound toggle, layout panel button, joypad side.
        var settings = Stretch("SettingsScreen", canvas.transform);
        var settingsController = settings.AddComponent<UISettingsScreenController>();
        var sides = settings.AddComponent<DoubleSidedControls>();
        sides.Joypads = (RectTransform)joypadContainer.transform;
        // The toggle is declared before the button so the click lambda can capture it. It is
        // assigned on the next lines, before any click can happen.
        CustomToggleButton toggle = null;
        var soundButton = MakeButton("SoundButton", settings.transform, Center, 0, 250, 400, 120, () =>
        {
            appSettings.ChangeSoundsState();
            toggle.UpdateVisual();
        });
        toggle = soundButton.gameObject.AddComponent<CustomToggleButton>();
        toggle.setMngr = appSettings;
        toggle.onImage = Sprite.Placeholder("SoundOnSprite");
        toggle.offImage = Sprite.Placeholder("SoundOffSprite");
        toggle.buttonImage = soundButton.GetComponent<Image>();
        // The on and off texts are two overlapping children of the sound button.
        // CustomToggleButton gets them as onText and offText.
        toggle.onText = Ui("SoundOnText", soundButton.transform, Center, 0, 0, 300, 80);
        toggle.onText.AddComponent<Text>().text = "Sound on";
        toggle.offText = Ui("SoundOffText", soundButton.transform, Center, 0, 0, 300, 80);
        toggle.offText.AddComponent<Text>().text = "Sound off";
        MakeButton("LeftSideButton", settings.transform, Center, -220, 0, 400, 120, () => sides.SetLeftSide());
        MakeButton("RightSideButton", settings.transform, Center, 220, 0, 400, 120, () => sides.SetRightSide());
        MakeButton("SettingsCloseButton", settings.transform, Center, 0, -320, 400, 120, () => settingsController.CloseAction());
        settings.SetActive(false);

        // Layout panel: active at load so its Start lays the controls out (and hides the panel).
        var layout = Stretch("LayoutPanel", canvas.transform);
        var sizes = layout.AddComponent<UISizeSettingsController>();
        sizes.Joypad = (RectTransform)joypad.transform;
        sizes.StabButton = (RectTransform)stabButton.transform;
        sizes.ThrowButton = (RectTransform)throwButton.transform;
        // Size slider from 0.5 to 1.5. Each change calls ChangeRelatives.
        sizes.SizeSlider = Ui("LayoutSizeSlider", layout.transform, Center, 0, 200, 600, 60).AddComponent<Slider>();
        sizes.SizeSlider.minValue = 0.5f;
        sizes.SizeSlider.maxValue = 1.5f;
        sizes.SizeSlider.onValueChanged.AddListener(sizes.ChangeRelatives);
        MakeButton("LayoutSaveButton", layout.transform, Center, -300, -200, 250, 100, () => sizes.SaveSettings());
        MakeButton("LayoutDefaultsButton", layout.transform, Center, 0, -200, 250, 100, () => sizes.SetDefaults());
        MakeButton("LayoutCloseButton", layout.transform, Center, 300, -200, 250, 100, () => sizes.Close());

        // The layout panel can be opened again only from the settings screen, by activating it.
        MakeButton("LayoutButton", settings.transform, Center, 0, -160, 400, 120, () => layout.SetActive(true));
        MakeButton("SettingsButton", menu.transform, Center, 0, -320, 400, 120, () => settings.SetActive(true));
        menuController.GameManager = manager;
        menuController.SettingsScreen = settings;

        // The managers' scene references.
        manager.Player = manipulator;
        // MainGameManager starts with an empty enemy array, not null.
        manager.Enemies = new BaseSwordManipulator[0];
        manager.ResultScreen = resultsController;
        manager.PauseScreen = pause;
        manager.MainMenu = menu;
        manager.TutorialScreen = tutorial;
        // Five waves of 2, 3, 3 and 4 swords, then the king alone. There are as many regular waves
        // as there are WaveDot images.
        waves.Waves = new[]
        {
            Wave(swordsman, swordsman),
            Wave(swordsman, thief, thief),
            Wave(crossbow, swordsman, thief),
            Wave(mage, crossbow, thief, swordsman),
            Wave(king),
        };
        waves.Positions = positions;
        // The arena's enemy list holds the four ordinary types and leaves out the king.
        waves.InfiniteEnemiesPrefabs = new[] { swordsman, thief, crossbow, mage };
        waves.TargetGroup = targetGroup;
        waves.WinScreen = win;
        waves.PlayerHeadTransform = head.transform;
        waves.SelectWaveScreen = selectWave;
        waves.MarkersHolder = markers.transform;
        waves.MarkerPrefab = markerPrefab;
        waves.Dots = dots;
        waves.PassedDotSprite = Sprite.Placeholder("DotPassed");
        waves.UnexploredDotSprite = Sprite.Placeholder("DotUnexplored");
        waves.BossDot = bossDot;
        waves.CurrentBossDotSprite = Sprite.Placeholder("BossDotCurrent");
        waves.UnexploredBossDotSprite = Sprite.Placeholder("BossDotUnexplored");
        waves.WaveText = waveText;

        // Screens lists the HUD first, then these screens in this order, which is the order
        // `state` prints the active ones.
        Screens.AddRange(new[] { menu, tutorial, page1, page2, pause, results, win, selectWave, settings, layout, rotator });
    }

    // ---- World pieces ----

    private static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        // SetParent with worldPositionStays false followed by localPosition makes x, y and z local
        // to the parent. With no parent, they are world coordinates.
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Returns the renderer so callers can set its color, enabled flag or material.
    /// </summary>
    private static SpriteRenderer Draw(GameObject go, string sprite)
    {
        var renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = Sprite.Placeholder(sprite);
        return renderer;
    }

    /// <summary>
    /// A sword's body: swords float (gravity 0) until a script gives them gravity (the player's
    /// steering, the other controls, a sword that wins or loses).
    /// </summary>
    private static Rigidbody2D Float(GameObject go)
    {
        // Gravity 0 is the only setting; every other Rigidbody2D value is left at its default.
        var body = go.AddComponent<Rigidbody2D>();
        body.gravityScale = 0;
        return body;
    }

    /// <summary>A blade body hinged at its lower end onto the handle, with a spring joint too.</summary>
    private static Rigidbody2D BladeBody(GameObject blade, string sprite, Rigidbody2D handle)
    {
        Draw(blade, sprite);
        var body = Float(blade);
        var shape = blade.AddComponent<PolygonCollider2D>();
        shape.points = new[] { new Vector2(-0.15f, -0.9f), new Vector2(0.15f, -0.9f), new Vector2(0.15f, 0.9f), new Vector2(-0.15f, 0.9f) };
        var hinge = blade.AddComponent<HingeJoint2D>();
        hinge.connectedBody = handle;
        hinge.anchor = new Vector2(0, -0.8f);
        var spring = blade.AddComponent<SpringJoint2D>();
        spring.connectedBody = handle;
        spring.anchor = new Vector2(0, -0.8f);
        return body;
    }

    /// <summary>The blade's controller with its sparks, sprite sparks and swoosh.</summary>
    private static BladeController BladeParts(GameObject blade, string prefix)
    {
        var controller = blade.AddComponent<BladeController>();
        controller.Sparks = Make(prefix + "Sparks", blade.transform).AddComponent<ParticleSystem>();
        var spriteSparks = Make(prefix + "SpriteSparks", blade.transform);
        // The sprite-sparks renderer starts disabled, showing its first frame.
        Draw(spriteSparks, "SparksFrame1").enabled = false;
        controller.SpriteSparks = FrameAnimator(spriteSparks, "SparksFrame");
        controller.SwoofParticles = Make(prefix + "Swoosh", blade.transform).AddComponent<ParticleSystem>();
        return controller;
    }

    /// <summary>
    /// 20 frames: ImageAnimator steps 10 x timeScale frames a rendered frame, so at full speed it
    /// shows frames 1 and 11, in slow motion more of them.
    /// </summary>
    private static ImageAnimator FrameAnimator(GameObject go, string frames)
    {
        var animator = go.AddComponent<ImageAnimator>();
        animator.AnimationFrames = new Sprite[20];
        for (int i = 0; i < animator.AnimationFrames.Length; i++)
        {
            animator.AnimationFrames[i] = Sprite.Placeholder(frames + (i + 1));
        }
        return animator;
    }

    /// <summary>The face on the blade: head controller, emotions, collider and blood.</summary>
    private static HeadController Head(GameObject blade, string prefix, string tag)
    {
        // The head sits 0.2 up the blade. DeathPieces uses the same 0.2 offset for the dead head
        // and the blood.
        var head = Make(prefix + "Head", blade.transform, 0, 0.2f);
        head.tag = tag;
        // The drawn sprite and EmotionsController's DefaultHead are both named prefix +
        // "FaceDefault".
        Draw(head, prefix + "FaceDefault");
        head.AddComponent<CircleCollider2D>().radius = 0.3f;
        var emotions = head.AddComponent<EmotionsController>();
        emotions.DefaultHead = Sprite.Placeholder(prefix + "FaceDefault");
        emotions.AttackingHead = Sprite.Placeholder(prefix + "FaceAttacking");
        emotions.HappyHead = Sprite.Placeholder(prefix + "FaceHappy");
        emotions.SadHead = Sprite.Placeholder(prefix + "FaceSad");
        // HeadController is added after EmotionsController so it can be handed that component as
        // Emotions.
        var controller = head.AddComponent<HeadController>();
        controller.Emotions = emotions;
        var blood = Make(prefix + "Blood", head.transform);
        // The blood renderer starts disabled, showing BloodFrame1.
        Draw(blood, "BloodFrame1").enabled = false;
        controller.SpriteBlood = FrameAnimator(blood, "BloodFrame");
        return controller;
    }

    private static void DeathPieces(SwordHealth health, GameObject head, GameObject blade, GameObject handle, GameObject blood)
    {
        health.DeadHeadPrefab = head;
        health.DeadHeadOffset = new Vector3(0, 0.2f, 0);
        health.DeadBladePrefab = blade;
        health.DeadBladeOffset = Vector3.zero;
        health.BloodParticlesPrefab = blood;
        health.BloodParticlesOffset = new Vector3(0, 0.2f, 0);
        // The dead handle appears 1 unit below the sword, where EnemyPrefab and the player's build
        // put the handle.
        health.OtherThingsPrefabs = new[] { new SwordHealth.DeadPrefab { Prefab = handle, Offset = new Vector3(0, -1, 0) } };
    }

    /// <summary>A falling piece that ends itself after a while.</summary>
    private static GameObject PiecePrefab(string name, string sprite)
    {
        var prefab = Host.CreatePrefab(name);
        Draw(prefab, sprite);
        prefab.AddComponent<Rigidbody2D>();
        prefab.AddComponent<BottomDestroyer>().AliveTime = 5;
        return prefab;
    }

    private static GameObject ParticlesPrefab(string name, float alive)
    {
        var prefab = Host.CreatePrefab(name);
        prefab.AddComponent<ParticleSystem>();
        prefab.AddComponent<BottomDestroyer>().AliveTime = alive;
        return prefab;
    }

    /// <summary>A prop's break particles: the prop ends them after their duration (1 s).</summary>
    private static GameObject BreakParticles(string name)
    {
        var prefab = Host.CreatePrefab(name);
        // ParticleSystem.main returns a struct in Unity, but setting its duration writes through
        // to the system, so the copy still changes the prefab.
        var main = prefab.AddComponent<ParticleSystem>().main;
        main.duration = 1;
        return prefab;
    }

    /// <summary>
    /// The arrow carries a BladeController with its own sparks, and a 0.1 x 0.8 box collider. Like
    /// the pieces, it keeps default gravity and has an AliveTime of 5.
    /// </summary>
    private static GameObject ArrowPrefab()
    {
        var prefab = Host.CreatePrefab("Arrow");
        Draw(prefab, "ArrowSprite");
        prefab.AddComponent<Rigidbody2D>();
        var box = prefab.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.1f, 0.8f);
        prefab.AddComponent<ArrowController>();
        var blade = prefab.AddComponent<BladeController>();
        blade.Sparks = Make("ArrowSparks", prefab.transform).AddComponent<ParticleSystem>();
        prefab.AddComponent<BottomDestroyer>().AliveTime = 5;
        return prefab;
    }

    private static GameObject SpellPrefab(GameObject explosion)
    {
        var prefab = Host.CreatePrefab("Spell");
        prefab.AddComponent<ParticleSystem>();
        // A kinematic body with a 0.3 trigger circle: the spell is moved by its controller and
        // only reports overlaps.
        prefab.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        var circle = prefab.AddComponent<CircleCollider2D>();
        circle.isTrigger = true;
        circle.radius = 0.3f;
        prefab.AddComponent<SpellController>().SpellExplosionPrefab = explosion;
        return prefab;
    }

    /// <summary>
    /// An enemy sword: root (manipulator, health), handle, blade with head, health bar. The brain is
    /// added by the caller.
    /// </summary>
    private static GameObject EnemyPrefab(string type, GameObject deadHead, GameObject deadBlade, GameObject deadHandle, GameObject blood, out GameObject blade)
    {
        var root = Host.CreatePrefab(type);
        var handle = Make(type + "Handle", root.transform, 0, -1);
        handle.tag = "EnemyHandle";
        Draw(handle, type + "HandleSprite");
        var handleBody = Float(handle);
        handle.AddComponent<CircleCollider2D>().radius = 0.3f;
        handle.AddComponent<RigibodyLimiter>();
        blade = Make(type + "Blade", root.transform);
        blade.tag = "Blade";
        var bladeBody = BladeBody(blade, type + "BladeSprite", handleBody);
        BladeParts(blade, type);
        var sound = blade.AddComponent<RandomSoundPlayer>();
        sound.Sounds = new[] { AudioClip.Placeholder("BladeHit1"), AudioClip.Placeholder("BladeHit2"), AudioClip.Placeholder("BladeHit3") };
        blade.AddComponent<AudioSource>();
        blade.AddComponent<RigibodyLimiter>();
        var head = Head(blade, type, "EnemyHead");
        head.gameObject.AddComponent<EnemyMarkerConnector>();

        var manipulator = root.AddComponent<BaseSwordManipulator>();
        manipulator.Handle = handleBody;
        manipulator.Blade = bladeBody;
        manipulator.Connection = blade.GetComponent<HingeJoint2D>();
        var health = root.AddComponent<SwordHealth>();
        health.Head = head;
        DeathPieces(health, deadHead, deadBlade, deadHandle, blood);

        // The health bar follows the blade 1.5 units above it, and SwordHealth gets it as
        // HealthBar.
        var barObject = Make(type + "HealthBar", root.transform);
        var bar = barObject.AddComponent<SpriteBar>();
        bar.Background = Draw(Make(type + "HealthBarBack", barObject.transform), "HealthBarBackSprite");
        bar.Fill = Draw(Make(type + "HealthBarFill", barObject.transform), "HealthBarFillSprite");
        bar.Health = health;
        bar.Target = blade.transform;
        bar.Offset = new Vector3(0, 1.5f, 0);
        health.HealthBar = bar;
        return root;
    }

    private static void Brain(AIBrain brain, GameObject root, EnemyTypes type)
    {
        // The root must already have a BaseSwordManipulator with Blade and Handle set, as
        // EnemyPrefab leaves it.
        var manipulator = root.GetComponent<BaseSwordManipulator>();
        brain.Blade = manipulator.Blade;
        brain.Handle = manipulator.Handle;
        brain.EnemyType = type;
    }

    private static GameObject Wing(string name, Transform blade, float x)
    {
        // Wings are placed 0.2 up the blade, mirroring each other through the sign of x.
        var wing = Make(name, blade, x, 0.2f);
        Draw(wing, name + "Sprite");
        wing.AddComponent<TransformController>();
        return wing;
    }

    private static WaveSettings Wave(params GameObject[] swords)
    {
        // Each prefab in the list is one sword of the wave, so a repeated prefab gives two swords
        // of that type.
        return new WaveSettings { SwordsToRespawn = swords };
    }

    /// <summary>The arena's walls on layer Wall (9): rows of small circles, x -11..11, y -7..8.</summary>
    private static void Walls()
    {
        // Left and right walls run the full height, from y -7 to 8. The floor and ceiling run the
        // full width, from x -11 to 11, so the corners have circles from two rows.
        var walls = Make("Walls", null).transform;
        WallRow(walls, "WallLeft", new Vector2(-11, -7), new Vector2(-11, 8));
        WallRow(walls, "WallRight", new Vector2(11, -7), new Vector2(11, 8));
        WallRow(walls, "WallFloor", new Vector2(-11, -7), new Vector2(11, -7));
        WallRow(walls, "WallCeiling", new Vector2(-11, 8), new Vector2(11, 8));
    }

    private static void WallRow(Transform parent, string name, Vector2 from, Vector2 to)
    {
        var row = Make(name, parent);
        row.layer = AIBrain.WallLayerId;
        // The count is the rounded length, giving count + 1 circles. Example: the left wall from y
        // -7 to 8 has length 15, so 16 circles 1 unit apart. The floor of length 22 gets 23.
        int count = Mathf.RoundToInt((to - from).magnitude);
        for (int i = 0; i <= count; i++)
        {
            // The count == 0 guard covers a row whose ends coincide: it becomes one circle at from
            // and never divides by zero.
            var point = from + (to - from) * (count == 0 ? 0 : (float)i / count);
            var piece = Make(name + (i + 1), row.transform, point.x, point.y);
            piece.layer = AIBrain.WallLayerId;
            // At spacing near 1 unit, radius-0.6 circles overlap by about 0.2, so a row has no
            // gaps.
            piece.AddComponent<CircleCollider2D>().radius = 0.6f;
        }
    }

    private static void Props()
    {
        var props = Make("Props", null).transform;

        var box = Make("BreakableBox", props, -9, -6);
        // Only the box is tagged HardThing.
        box.tag = "HardThing";
        Draw(box, "BoxSprite");
        box.AddComponent<BoxCollider2D>();
        var breakable = box.AddComponent<BreakableObject>();
        breakable.BreakParticlesPrefab = BreakParticles("BoxBreakParticles");
        breakable.Pieces = new[]
        {
            new BreakableObject.PartsPrefab { Prefab = PiecePrefab("BoxPieceLeft", "BoxPieceSprite"), Offset = new Vector3(-0.25f, 0, 0) },
            new BreakableObject.PartsPrefab { Prefab = PiecePrefab("BoxPieceRight", "BoxPieceSprite"), Offset = new Vector3(0.25f, 0, 0) },
        };

        var hay = Make("HayStack", props, 9, -6);
        Draw(hay, "HaySprite");
        hay.AddComponent<BoxCollider2D>();
        var seno = hay.AddComponent<SenoController>();
        seno.LeftHalfPrefab = PiecePrefab("HayHalfLeft", "HayHalfSprite");
        seno.RightHalfPrefab = PiecePrefab("HayHalfRight", "HayHalfSprite");
        seno.BreakParticlesPrefab = BreakParticles("HayParticles");

        // At y 10, the bouncer starts above the ceiling row (y 8) and above the camera's top edge
        // (y 7).
        var bouncer = Make("Bouncer", props, 0, 10);
        Draw(bouncer, "BouncerSprite");
        bouncer.AddComponent<Bouncer>();

        var spawner = Make("Spawner", props, 14, 6).AddComponent<Spawner>();
        spawner.ObjectToSpawn = PiecePrefab("SpawnedCrate", "CrateSprite");
        // Spawner sits outside the right wall (x 14) and spawns at its own position. Frequency is
        // 6, and OnlyIfDestroyed is set.
        spawner.PositionToSpawn = new Vector3(14, 6, 0);
        spawner.Frequency = 6;
        spawner.OnlyIfDestroyed = true;

        var respawner = Make("Respawner", props, -16, 4).AddComponent<Respawner>();
        var bird = Host.CreatePrefab("RespawnedBird");
        Draw(bird, "BirdSprite");
        respawner.SpawnPrefab = bird;
        // The respawner sits outside the left wall at (-16, 4) and spawns there after a delay
        // between 1 and 5.
        respawner.spawnPosition = new Vector3(-16, 4, 0);
        respawner.MinDelayTime = 1;
        respawner.MaxDelayTime = 5;

        var wheel = Make("Wheel", props, 16, -4);
        var wheelRenderer = Draw(wheel, "WheelSprite");
        // The material is made from the Standard shader registered in Register. `state` reads its
        // _MotionAmount float.
        wheelRenderer.material = new Material(Shader.Find("Standard")) { name = "WheelMaterial" };
        // The wheel gets a 3D Rigidbody, unlike the swords' Rigidbody2D.
        wheel.AddComponent<Rigidbody>();
        var wheelController = wheel.AddComponent<ExampleWheelController>();
        wheelController.acceleration = 10;
        wheelController.motionVectorRenderer = wheelRenderer;
    }

    // ---- UI pieces (RectTransforms in screen pixels) ----

    private static GameObject Ui(string name, Transform parent, Vector2 anchor, float x, float y, float width, float height)
    {
        // Both anchors are the same point, so the element keeps the size given in sizeDelta, and
        // x, y offset its pivot from that point.
        var go = Host.CreateUI(name, parent);
        var rect = (RectTransform)go.transform;
        rect.anchorMin = anchor;
        rect.anchorMax = anchor;
        rect.sizeDelta = new Vector2(width, height);
        rect.anchoredPosition = new Vector2(x, y);
        return go;
    }

    /// <summary>A UI object filling its parent.</summary>
    private static GameObject Stretch(string name, Transform parent)
    {
        var go = Host.CreateUI(name, parent);
        // Anchors at both corners with zero sizeDelta and position make the rect match its
        // parent's rect exactly.
        var rect = (RectTransform)go.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        rect.anchoredPosition = Vector2.zero;
        return go;
    }

    /// <summary>A button with its image, the method a scene binds, and the shared click sound.</summary>
    private static Button MakeButton(string name, Transform parent, Vector2 anchor, float x, float y, float width, float height, UnityAction onClick)
    {
        // Each button's sprite is named after the button, e.g. PauseButtonSprite.
        var go = Ui(name, parent, anchor, x, y, width, height);
        go.AddComponent<Image>().sprite = Sprite.Placeholder(name + "Sprite");
        var button = go.AddComponent<Button>();
        // A null onClick leaves the button without a listener, as with the stab button, which is
        // driven through PointDownButton.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        go.AddComponent<UISoundButton>();
        return button;
    }
}

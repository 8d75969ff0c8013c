/// <summary>
/// The game's global tuning values, stored by name in Resources/settings.json (SettingsManager).
/// Distances compared with sqrMagnitude are squared, durations are seconds, bools are 0 or 1.
/// </summary>
public enum SettingType
{
    // Application
    TargetFrameRate,
    PhysicsUpdateRate,
    TurnOnAds,
    InterstatialAdsPeriod,

    // Player sword and steering
    ControlsType,
    PlayerHealth,
    PlayerSpeed,
    TargetThreshold,
    JoypadSensibility,
    PlayerRotationSpeedValue,
    PlayerRotationThresholdValue,
    HandleMass,
    HandleLinearDrag,
    HandleAngularDrag,
    BladeMass,
    BladeLinearDrag,
    GravityReturnDuration,
    LinearVelocityLimit,
    AngularVelocityLimit,
    InertiaCompAccelerateAngleThreshold,
    InertiaCompAccelerateMultiplier,
    InertiaCompAccelerateRotationMultiplier,
    InertiaCompSlowdownAngleThreshold,
    InertiaCompBreakRotationMultiplier,
    InertiaCompBreakMinimalTurnonForce,

    // Player damage (waves, then arena)
    PlayerDamage,
    PlayerBladeDamage,
    StabHeadDamage,
    StabBladeDamage,
    InfiniteDamage,
    InfiniteBladeDamage,
    InfiniteStabHeadDamage,
    InfiniteStabBladeDamage,

    // Stab and throw
    StabForce,
    StabDuration,
    StabCooldown,
    StabThrowEnemiesForce,
    BladeStabSlowmoDuration,
    BladeStabRotateMultiplier,
    SwypeForce,
    SwypeThrowForce,
    SwypeDuration,
    SwypeCooldown,
    SwypeImmortalDuration,
    SwypeInvertDirection,
    SwypeThrowBladeDamage,

    // Enemies
    AIAvoidanceOn,
    AIAvoidanceDistance,
    FragsAvoidanceOn,
    FragsAvoidanceDistance,
    FragsAvoidanceForce,
    SpawnMinimalDistanceToPlayer,
    WaveMultiplier,

    // Winning, losing and death
    WinnerGravity,
    DEPRECATED_LooserGravity,
    DeathExplosionForce,
    DeathExplosionMaximalAngularForce,

    // Camera and slow motion
    PlayerCameraWeight,
    PlayerCameraRadius,
    EnemiesCameraWeight,
    EnemyCameraRadius,
    CameraStunBloomIntencity,
    SlowMoMultiplier,
    SlowMoTransition,
    SlowMoDuration,
    KillingSlomoZoom,
}

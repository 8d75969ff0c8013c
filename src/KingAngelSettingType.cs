/// <summary>
/// The King Angel's settings; each value is the setting's id in the boss's table (230-261), which
/// also holds the raw ids the brain passes to its movements: 230 and 231 (waiting radius and
/// force), 241 and 242 (slash move force and spin), 247 and 249 (laser charge pull and sweep),
/// 252 and 254 (super hit pull and spin).
/// </summary>
public enum KingAngelSettingType
{
    E_H_KINGA_WaitingMin = 232,
    E_H_KINGA_WaitingMax = 233,
    E_H_KINGA_WingsCooldown = 234,
    E_H_KINGA_WingsCount = 235,
    E_H_KINGA_WingsAngle = 236,
    E_H_KINGA_WingsShootSpeed = 237,
    E_H_KINGA_WingsShootDuration = 238,
    E_H_KINGA_WingsDamage = 239,
    E_H_KINGA_AttacksBeforeSuperHit = 240,
    E_H_KINGA_SlashDistance = 243,
    E_H_KINGA_SlashDuration = 244,
    E_H_KINGA_SlashDamage = 245,
    E_H_KINGA_SlashStunDuration = 246,
    E_H_KINGA_LaserChargeDuration = 248,
    E_H_KINGA_LaserDamage = 250,
    E_H_KINGA_SuperChargeDuration = 251,
    E_H_KINGA_SuperHitDuration = 253,
    E_H_KINGA_SuperRestoreDuration = 255,
    E_H_KINGA_BodyMass = 256,
    E_H_KINGA_HeadMass = 257,
    E_H_KINGA_LinearDrag = 258,
    E_H_KINGA_AngularDrag = 259,
    E_H_KINGA_Health = 260,
    E_H_KINGA_BladeDamage = 261,
}

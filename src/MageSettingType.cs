/// <summary>
/// The mage's settings; each value is the setting's id in the mage's table (190-205), which also
/// holds the raw id 196, the move force the brain passes to its movements.
/// </summary>
public enum MageSettingType
{
    E_H_MAGE_FirstDistanceMin = 190,
    E_H_MAGE_FirstDistanceMax = 191,
    E_H_MAGE_CooldownMin = 192,
    E_H_MAGE_CooldownMax = 193,
    E_H_MAGE_ShotDuration = 194,
    E_H_MAGE_ShotSpeed = 195,
    E_H_MAGE_StunDuration = 197,
    E_H_MAGE_SpellExplosionForce = 198,
    E_H_MAGE_SpellExplosionSize = 199,
    E_H_MAGE_BodyMass = 200,
    E_H_MAGE_HeadMass = 201,
    E_H_MAGE_LinearDrag = 202,
    E_H_MAGE_AngularDrag = 203,
    E_H_MAGE_Health = 204,
    E_H_MAGE_Damage = 205,
}

/// <summary>
/// One member per enemy brain; each has its own settings manager (SettingsManager.GetManagerForEnemy).
/// </summary>
public enum EnemyTypes
{
    Swordsman,
    Thief,
    Crossbow,
    Mage,
    KingAngel,
}

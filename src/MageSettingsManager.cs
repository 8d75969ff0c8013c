/// <summary>
/// The mage's settings: its named settings and the raw id 196 share one id table.
/// </summary>
public class MageSettingsManager : SettingsSaver
{
    public float GetSettingValue(MageSettingType type)
    {
        return GetSettingValue((int)type);
    }
}

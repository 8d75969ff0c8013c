using UnityEngine;

/// <summary>
/// The King Angel's settings: its named settings and the raw ids of its movements share one id
/// table.
/// </summary>
public class KingAngelSettingsManager : SettingsSaver
{
    public float GetSettingValue(KingAngelSettingType type)
    {
        return GetSettingValue((int)type);
    }

    /// <summary>
    /// For counts; the stored value is rounded to the nearest whole number.
    /// </summary>
    public int GetIntSettingValue(KingAngelSettingType type)
    {
        return Mathf.RoundToInt(GetSettingValue(type));
    }
}

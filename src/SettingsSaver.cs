using System.Collections.Generic;

/// <summary>
/// One enemy type's settings, by id; the brains and their movements read forces, distances,
/// durations, masses, health and damage from it. SettingsManager fills it from
/// Resources/enemy_settings.json.
/// </summary>
public class SettingsSaver
{
    private readonly Dictionary<int, float> values = new Dictionary<int, float>();

    public float GetSettingValue(int id)
    {
        float value;
        if (!values.TryGetValue(id, out value))
        {
            throw new KeyNotFoundException("No value for enemy setting " + id + " in " + GetType().Name);
        }
        return value;
    }

    internal void SetSettingValue(int id, float value)
    {
        values[id] = value;
    }
}

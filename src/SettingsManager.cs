using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's tuning values, shipped as data: Resources/settings.json holds the global settings by
/// SettingType name, Resources/enemy_settings.json each enemy type's settings by id. Both load on
/// first use, so scripts may read them from any Awake. Also counts the cycles through the waves.
/// </summary>
public static class SettingsManager
{
    private const string SettingsFile = "settings";
    private const string EnemySettingsFile = "enemy_settings";

    private static Dictionary<SettingType, float> values;
    private static Dictionary<EnemyTypes, SettingsSaver> enemyManagers;

    /// <summary>
    /// Completed passes through WavesManager.Waves; 0 during the first pass.
    /// </summary>
    public static int CurrentCycle { get; private set; }

    /// <summary>
    /// Growth of enemy health and damage per cycle (AIBrain.ParameterUpdatedWithCycleNumber).
    /// </summary>
    public static float WaveMultiplier
    {
        get { return GetFloatValue(SettingType.WaveMultiplier); }
    }

    public static float GetFloatValue(SettingType type)
    {
        if (values == null)
        {
            Load();
        }
        float value;
        if (!values.TryGetValue(type, out value))
        {
            throw new KeyNotFoundException("No value for setting " + type + " in Resources/" + SettingsFile);
        }
        return value;
    }

    public static int GetIntValue(SettingType type)
    {
        return Mathf.RoundToInt(GetFloatValue(type));
    }

    /// <summary>
    /// Bools are stored as numbers: anything but 0 is true.
    /// </summary>
    public static bool GetBoolValue(SettingType type)
    {
        return GetFloatValue(type) != 0;
    }

    /// <summary>
    /// Returns null for an enemy type without settings.
    /// </summary>
    public static SettingsSaver GetManagerForEnemy(EnemyTypes type)
    {
        if (enemyManagers == null)
        {
            Load();
        }
        SettingsSaver manager;
        enemyManagers.TryGetValue(type, out manager);
        return manager;
    }

    public static void ResetCycle()
    {
        CurrentCycle = 0;
    }

    public static void IncrementCycle()
    {
        CurrentCycle++;
    }

    private static void Load()
    {
        var loaded = new Dictionary<SettingType, float>();
        foreach (var item in JsonHelper.FromJson<Setting>(ReadResource(SettingsFile)))
        {
            loaded[(SettingType)Enum.Parse(typeof(SettingType), item.name)] = item.value;
        }

        var managers = new Dictionary<EnemyTypes, SettingsSaver>();
        foreach (var item in JsonHelper.FromJson<EnemySetting>(ReadResource(EnemySettingsFile)))
        {
            var enemy = (EnemyTypes)Enum.Parse(typeof(EnemyTypes), item.enemy);
            SettingsSaver manager;
            if (!managers.TryGetValue(enemy, out manager))
            {
                manager = CreateManager(enemy);
                managers[enemy] = manager;
            }
            manager.SetSettingValue(item.id, item.value);
        }

        values = loaded;
        enemyManagers = managers;
    }

    /// <summary>
    /// The mage and the boss read named settings too, so they get managers that offer them.
    /// </summary>
    private static SettingsSaver CreateManager(EnemyTypes type)
    {
        switch (type)
        {
            case EnemyTypes.Mage:
                return new MageSettingsManager();
            case EnemyTypes.KingAngel:
                return new KingAngelSettingsManager();
            default:
                return new SettingsSaver();
        }
    }

    private static string ReadResource(string path)
    {
        var asset = Resources.Load<TextAsset>(path);
        if (asset == null)
        {
            throw new InvalidOperationException("Missing game data Resources/" + path);
        }
        return asset.text;
    }

    [Serializable]
    private class Setting
    {
        public string name;
        public float value;
    }

    /// <summary>
    /// name only describes the setting; id is what the brains ask for.
    /// </summary>
    [Serializable]
    private class EnemySetting
    {
        public string enemy;
        public int id;
        public string name;
        public float value;
    }
}

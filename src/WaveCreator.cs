using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wave editor behind the select-wave screen: each EnemyPanel sets how many swords of its type
/// the next wave holds, and the creator puts that wave where WavesManager.RunNextWave reads it.
/// The scripted wave it stands in for comes back once the editor moves on to another wave or all
/// counts are 0.
/// </summary>
public class WaveCreator : MonoBehaviour
{
    public WavesManager WavesManager;

    [Header("Enemy prefabs, in EnemyTypes order")]
    public GameObject[] EnemyPrefabs;

    private readonly int[] counts = new int[Enum.GetValues(typeof(EnemyTypes)).Length];
    private WaveSettings replacedWave;
    private int replacedIndex = -1;

    /// <summary>
    /// Refuses (false) a negative count and one that would make the wave larger than the spawn
    /// points (and the camera group's enemy slots) of the WavesManager.
    /// </summary>
    public bool SetEnemies(EnemyTypes type, int count)
    {
        int total = count;
        for (int i = 0; i < counts.Length; i++)
        {
            if (i != (int)type)
            {
                total += counts[i];
            }
        }

        if (count < 0 || total > Capacity())
        {
            return false;
        }

        counts[(int)type] = count;
        BuildWave(total);
        return true;
    }

    private int Capacity()
    {
        int capacity = WavesManager.Positions.Length;
        // Slot 0 of the target group is the player's.
        if (WavesManager.TargetGroup != null)
        {
            capacity = Mathf.Min(capacity, WavesManager.TargetGroup.m_Targets.Length - 1);
        }
        return capacity;
    }

    private void BuildWave(int total)
    {
        var waves = WavesManager.Waves;
        if (waves == null || waves.Length == 0)
        {
            waves = new WaveSettings[1];
            WavesManager.Waves = waves;
        }

        // RunNextWave raises CurrentWave first and reads Waves[CurrentWave - 1], wrapped.
        int index = WavesManager.CurrentWave % waves.Length;
        if (replacedIndex != index)
        {
            if (replacedIndex >= 0 && replacedIndex < waves.Length)
            {
                waves[replacedIndex] = replacedWave;
            }
            replacedWave = waves[index];
            replacedIndex = index;
        }

        if (total == 0)
        {
            waves[index] = replacedWave;
            return;
        }

        var swords = new List<GameObject>();
        for (int i = 0; i < counts.Length; i++)
        {
            for (int n = 0; n < counts[i]; n++)
            {
                swords.Add(i < EnemyPrefabs.Length ? EnemyPrefabs[i] : null);
            }
        }
        waves[index] = new WaveSettings { SwordsToRespawn = swords.ToArray() };
    }
}

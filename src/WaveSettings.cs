using UnityEngine;

/// <summary>
/// One wave: the enemy prefabs it spawns, entry i at spawn point i (WavesManager.Waves).
/// </summary>
[System.Serializable]
public class WaveSettings
{
    public GameObject[] SwordsToRespawn;
}

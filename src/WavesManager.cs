/*
 * Drives the wave loop. Each wave clears the old enemies, spawns sword prefabs at spawn points,
 * links each sword to a screen marker and a camera target-group slot, and counts deaths until none
 * are left. Campaign waves come from Waves and wrap into new cycles past the last one. Infinite
 * mode spawns 4 to 7 random prefabs at the points farthest from the player and starts the next
 * wave as soon as all have died. Campaign wins show the win screen, whose continue button may pass
 * through an interstitial ad. Target slot 0 is the player and slots from 1 up are enemies.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;
using DG.Tweening;
using Core.Localization;

public class WavesManager : MonoBehaviour
{
    public WaveSettings[] Waves;
    public float DeathDelay = 5f;
    public bool Autorun = true;

    public Transform[] Positions;
    public GameObject[] InfiniteEnemiesPrefabs;
    public CinemachineTargetGroup TargetGroup;
    public GameObject WinScreen;
    public Transform PlayerHeadTransform;
    public GameObject SelectWaveScreen;

    [Header("Markers")]
    public Transform MarkersHolder;
    public GameObject MarkerPrefab;

    [Header("UI")]
    public Image[] Dots;
    public Sprite PassedDotSprite;
    public Sprite UnexploredDotSprite;
    public Image BossDot;
    public Sprite CurrentBossDotSprite;
    public Sprite UnexploredBossDotSprite;
    public Text WaveText;

    public int CurrentWave { get; private set; }

    /// <summary>
    /// Returns the internal list itself, so callers see it cleared and refilled each wave.
    /// </summary>
    public List<BaseSwordManipulator> Enemies { get { return currentEnemies; } }
    public bool Revived { get; private set; }
    public bool InfiniteMode { get; private set; }

    List<BaseSwordManipulator> currentEnemies;
    /// <summary>
    /// Live enemy count for the current wave. It is set after spawning and decremented by
    /// SwordDied.
    /// </summary>
    float enemiesLast;
    /// <summary>
    /// Counts continue clicks since the last interstitial ad.
    /// </summary>
    int PassedWavesAdIterator = 0;

    AdsManager AdsManager;
    MainGameManager GM;
    
    void Awake()
    {
        currentEnemies = new List<BaseSwordManipulator>();

        AdsManager = GetComponentInChildren<AdsManager>();
        // MainGameManager must sit on this same object, because RunNextWave calls it.
        GM = GetComponent<MainGameManager>();

        CurrentWave = 0;
        Revived = false;
        if (Autorun)
        {
            RunNextWave();
        }
    }

    public void BeginNewGame()
    {
        InfiniteMode = false;
        Autorun = true;
        Revived = false;
        ResetManager();
        RunNextWave();
    }

    public void BeginNewInfiniteGame()
    {
        InfiniteMode = true;
        Autorun = true;
        Revived = false;
        ResetManager();
        SpawnNextInfiniteWave();
    }

    public void ResetManager()
    {
        CurrentWave = 0;
        Revived = false;
        ResetEnemies();
        SettingsManager.ResetCycle();
    }

    public void RestartThisWave()
    {
        // Stepping back first lets RunNextWave's increment rebuild the same wave; for example, 3
        // becomes 2 and then 3 again.
        CurrentWave--;
        Revived = true;
        ResetEnemies();
        RunNextWave();
    }

    public void RunNextWave()
    {
        ResetEnemies();
        GM.ResetPlayerPosition();

        CurrentWave++;
        AnalyticsManager.UpdateMaxWaveCount(CurrentWave);

        // Past the last wave the index wraps; at 5 waves, wave 6 maps to index 0 and starts a new
        // cycle, once: a restarted wave 6 finds its cycle already counted.
        int waveIndex = CurrentWave - 1;
        if(waveIndex >= Waves.Length)
        {
            waveIndex %= Waves.Length;

            if(waveIndex == 0 && SettingsManager.CurrentCycle < (CurrentWave - 1) / Waves.Length)
            {
                SettingsManager.IncrementCycle();
            }
        }

        // Holds the point indices already used this wave, so GetNextPointIndex can skip them.
        List<int> occupied = new List<int>();

        WaveSettings wave = Waves[waveIndex];
        for (int i = 0; i < wave.SwordsToRespawn.Length; i++)
        {
            GameObject swordPrefab = wave.SwordsToRespawn[i];
            // Null entries are skipped but keep their position, so spawn index i and target slot
            // i+1 still follow the array index, and slot i+1 keeps its old contents.
            if(swordPrefab == null)
            {
                continue;
            }

            int posIndex = GetNextPointIndex(i, occupied, i);
            // An out-of-range result falls back to point 0, even if point 0 is already taken.
            if (posIndex < 0 || posIndex >= Positions.Length)
            {
                posIndex = 0;
            }

            occupied.Add(posIndex);

            BaseSwordManipulator enemy = Instantiate(swordPrefab, Positions[posIndex].position, Quaternion.identity).GetComponent<BaseSwordManipulator>();
            // This delegate is how each death reaches SwordDied and counts enemiesLast down.
            enemy.SwordDied = SwordDied;

            EnemiesMarkers enemyMarker = Instantiate(MarkerPrefab, MarkersHolder).GetComponent<EnemiesMarkers>();
            enemyMarker.ConnectedEnemy = enemy.Handle.transform;
            enemy.GetComponentInChildren<EnemyMarkerConnector>().Marker = enemyMarker.gameObject;

            currentEnemies.Add(enemy);

            // Target is a struct, so the slot is copied, edited and written back. m_Targets needs
            // at least one more entry than SwordsToRespawn has.
            CinemachineTargetGroup.Target enemyTarget = TargetGroup.m_Targets[i + 1];
            enemyTarget.target = enemy.Handle.transform;
            // The enemy weight is split by the array length, null entries included; for example, a
            // weight of 1 over 4 swords gives 0.25 each.
            enemyTarget.weight = SettingsManager.GetFloatValue(SettingType.EnemiesCameraWeight) / wave.SwordsToRespawn.Length;
            enemyTarget.radius = SettingsManager.GetFloatValue(SettingType.EnemyCameraRadius);
            TargetGroup.m_Targets[i + 1] = enemyTarget;
        }

        CinemachineTargetGroup.Target playerTarget = TargetGroup.m_Targets[0];
        playerTarget.weight = SettingsManager.GetFloatValue(SettingType.PlayerCameraWeight);
        playerTarget.radius = SettingsManager.GetFloatValue(SettingType.PlayerCameraRadius);
        TargetGroup.m_Targets[0] = playerTarget;

        enemiesLast = currentEnemies.Count;

        UpdateDotsUI();
    }

    /// <summary>
    /// Starts at point i, or 0 if i is past the end, and keeps it unless it lies within the minimal
    /// distance of the player (the setting is compared with the squared distance) or is already
    /// taken. When i equals first, as in the call from RunNextWave, the next index is returned
    /// without a check. For example, a blocked point 2 yields 3, which may be out of range and is
    /// then replaced by 0 in the caller.
    /// </summary>
    public int GetNextPointIndex(int i, List<int> occupied, int first)
    {
        int localIndex = i;
        if (localIndex >= Positions.Length)
        {
            localIndex = 0;
        }
        if ((PlayerHeadTransform.position - Positions[localIndex].position).sqrMagnitude <= SettingsManager.GetFloatValue(SettingType.SpawnMinimalDistanceToPlayer)
            || occupied.Contains(localIndex))
        {
            localIndex += 1;
            if (i == first)
            {
                return localIndex;
            }
            return GetNextPointIndex(localIndex, occupied, first);
        }
        return localIndex;
    }

    /// <summary>
    /// Unlike RunNextWave, this does not reset the player position or touch the cycle counter.
    /// Random.Range with ints excludes its max, so count runs from 4 to 7.
    /// </summary>
    public void SpawnNextInfiniteWave()
    {
        ResetEnemies();
        CurrentWave++;

        List<Transform> occupied = new List<Transform>();

        int count = Random.Range(4, 8);

        for (int i = 0; i < count; i++)
        {
            // Each pick leaves out the points already taken, so at least seven spawn points are
            // needed to avoid stacking enemies.
            Transform posTransform = GetFarestFreePoint(occupied);
            occupied.Add(posTransform);
            // The max is exclusive here too, so the whole length lets every prefab be chosen.
            GameObject swordPrefab = InfiniteEnemiesPrefabs[Random.Range(0, InfiniteEnemiesPrefabs.Length)];

            BaseSwordManipulator enemy = Instantiate(swordPrefab, posTransform.position, Quaternion.identity).GetComponent<BaseSwordManipulator>();
            enemy.SwordDied = SwordDied;

            EnemiesMarkers enemyMarker = Instantiate(MarkerPrefab, MarkersHolder).GetComponent<EnemiesMarkers>();
            enemyMarker.ConnectedEnemy = enemy.Handle.transform;
            enemy.GetComponentInChildren<EnemyMarkerConnector>().Marker = enemyMarker.gameObject;

            currentEnemies.Add(enemy);

            // Up to seven enemies use slots 1 to 7, so the target group needs at least eight
            // entries.
            CinemachineTargetGroup.Target enemyTarget = TargetGroup.m_Targets[i + 1];
            enemyTarget.target = enemy.Handle.transform;
            enemyTarget.weight = SettingsManager.GetFloatValue(SettingType.EnemiesCameraWeight) / count;
            enemyTarget.radius = SettingsManager.GetFloatValue(SettingType.EnemyCameraRadius);
            TargetGroup.m_Targets[i + 1] = enemyTarget;
        }

        CinemachineTargetGroup.Target playerTarget = TargetGroup.m_Targets[0];
        playerTarget.weight = SettingsManager.GetFloatValue(SettingType.PlayerCameraWeight);
        playerTarget.radius = SettingsManager.GetFloatValue(SettingType.PlayerCameraRadius);
        TargetGroup.m_Targets[0] = playerTarget;

        enemiesLast = currentEnemies.Count;

        UpdateDotsUI();
    }

    /// <summary>
    /// A linear scan for the free point with the largest squared distance to the player's head. If
    /// every point is taken, it falls back to point 0 even when that point is taken. An empty
    /// Positions array throws.
    /// </summary>
    public Transform GetFarestFreePoint(List<Transform> occupied)
    {
        float maxSqrDist = 0f;
        int maxIndex = 0;

        for (int i = 0; i < Positions.Length; i++)
        {
            Transform point = Positions[i];
            float sqrDist = (PlayerHeadTransform.position - point.position).sqrMagnitude;
            if (sqrDist > maxSqrDist && !occupied.Contains(point))
            {
                maxSqrDist = sqrDist;
                maxIndex = i;
            }
        }

        return Positions[maxIndex];
    }

    /// <summary>
    /// Dots up to and including the current index show as passed, and the boss dot lights when the
    /// current wave is the last of its cycle. For example, with 5 waves at wave 7, the index is 1:
    /// dots 0 and 1 are passed and the boss dot stays unexplored.
    /// </summary>
    public void UpdateDotsUI()
    {

        int waveIndex = CurrentWave - 1;
        if (waveIndex >= Waves.Length)
        {
            waveIndex %= Waves.Length;
        }

        for (int i = 0; i < Dots.Length; i++)
        {
            Image currentDot = Dots[i];
            if (i <= waveIndex)
            {
                currentDot.sprite = PassedDotSprite;
            }
            else
            {
                currentDot.sprite = UnexploredDotSprite;
            }
        }

        if (waveIndex + 1 >= Waves.Length)
        {
            BossDot.sprite = CurrentBossDotSprite;
        }
        else
        {
            BossDot.sprite = UnexploredBossDotSprite;
        }

        // The label shows the absolute wave number, not the wrapped index.
        WaveText.text = LocalizationManager.Instance.GetLocalizedText("wave_text") + " " + CurrentWave;
    }

    private void ResetEnemies()
    {
        foreach(BaseSwordManipulator enemy in currentEnemies)
        {
            // Unity's overloaded null check also skips enemies that are already destroyed. Only
            // enemy objects are destroyed here, and target slots are left for the next spawn to
            // overwrite.
            if (enemy != null && enemy.gameObject != null)
            {
                Destroy(enemy.gameObject);
            }
        }

        currentEnemies.Clear();
    }

    /// <summary>
    /// Called through each enemy's delegate with the dying sword's transform. It blanks the
    /// matching camera slot, and only matches above 0 are cleared because slot 0 is the player.
    /// enemiesLast drops on every call, whether or not a slot matched.
    /// </summary>
    private void SwordDied(Transform diedSword)
    {
        enemiesLast--;

        int targetIndex = -1;
        for (int i = 0; i < TargetGroup.m_Targets.Length; i++)
        {
            CinemachineTargetGroup.Target t = TargetGroup.m_Targets[i];

            if(t.target == diedSword)
            {
                targetIndex = i;
                break;
            }
        }

        if (targetIndex > 0)
        {
            CinemachineTargetGroup.Target t = TargetGroup.m_Targets[targetIndex];
            t.weight = 0;
            t.radius = 0;
            t.target = null;
            TargetGroup.m_Targets[targetIndex] = t;
        }

        if (enemiesLast <= 0)
        {
            if (InfiniteMode)
            {
                SpawnNextInfiniteWave();
            }
            else
            {
                // The win screen waits one real-time second (ignoreTimeScale is true), so an
                // active slow motion does not lengthen the pause.
                DOVirtual.DelayedCall(1, ()=>
                {
                    ShowWin();
                }, true);
            }
        }
    }

    private void ShowWin()
    {
        WinScreen.SetActive(true);
    }

    public void ContinueClicked()
    {
        PassedWavesAdIterator++;
        // Disabling the button blocks repeat clicks while an ad may be showing; BeginNextWave
        // turns it back on.
        WinScreen.GetComponentInChildren<Button>().interactable = false;

        int waveIndex = CurrentWave - 1;
        if (waveIndex >= Waves.Length)
        {
            waveIndex %= Waves.Length;
        }

        // With 5 waves, finishing index 3 or 4 skips the ad check, and the counter keeps its value
        // for the next eligible continue.
        if(waveIndex+2 >= Waves.Length) // show no ads befor boss fight
        {
            BeginNextWave();
            return;
        }

        // The counter is compared with a float setting; with a period of 3, an ad shows once three
        // continues have built up, then the count restarts at 0. BeginNextWave is passed to the ad
        // call as its callback.
        if (PassedWavesAdIterator >= SettingsManager.GetFloatValue(SettingType.InterstatialAdsPeriod))
        {
            AnalyticsManager.GameShowInterstitial(CurrentWave + 1);
            AdsManager.ShowInterstitialAd(BeginNextWave);
            PassedWavesAdIterator = 0;
            Debug.Log("Show interstitial ads");
        }
        else
        {
            BeginNextWave();
        }
    }

    public void BeginNextWave()
    {
        WinScreen.GetComponentInChildren<Button>().interactable = true;

        // Without Autorun the player picks the next wave on the selector screen instead.
        if (Autorun)
        {
            RunNextWave();
            WinScreen.SetActive(false);
        }
        else
        {
            SelectWaveScreen.SetActive(true);
            WinScreen.SetActive(false);
        }
    }

    public void ResetWaves()
    {
        // Unlike ResetManager, this keeps Revived and starts wave 1 only when Autorun is on.
        ResetEnemies();
        CurrentWave = 0;
        SettingsManager.ResetCycle();

        if (Autorun)
        {
            RunNextWave();
        }
    }
}

/*
 * Spawns a prefab on wake and then every Frequency seconds. A Frequency of zero or less means only
 * the first spawn happens.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameObject ObjectToSpawn;
    public Vector3 PositionToSpawn;
    public float Frequency;
    public bool OnlyIfDestroyed;

    float timer;
    GameObject spawned;

    private void Awake()
    {
        timer = 0;
        Spawn();
    }

    private void Update()
    {
        if (Frequency > 0)
        {
            timer += Time.deltaTime;
            if (timer >= Frequency)
            {
                // With OnlyIfDestroyed the timer is not reset while the last spawn still exists,
                // so the next one appears on the first frame after it is gone.
                if (OnlyIfDestroyed && spawned != null) return;
                timer = 0;
                Spawn();
            }
        }
    }

    private void Spawn()
    {
        spawned = Instantiate(ObjectToSpawn, PositionToSpawn, Quaternion.identity);
    }
}

/*
 * Refills an empty spawn slot. While the object has no SpriteRenderer child and the spawn point is
 * off camera, it counts time and spawns the prefab as a child once a random delay has passed.
 */
using UnityEngine;

public class Respawner : MonoBehaviour
{
	public GameObject SpawnPrefab;
	public Vector3 spawnPosition;
	public float MinDelayTime = 0;
	public float MaxDelayTime = 10f;

    float timer;
    float delay;

    private void Awake()
	{
        delay = Random.Range(MinDelayTime, MaxDelayTime);
	}

	private void Update()
	{
        if (GetComponentInChildren<SpriteRenderer>() == null)
        {
            Vector3 viewportPos = Camera.main.WorldToViewportPoint(spawnPosition);
            // Viewport coordinates outside -0.1..1.1 put the point beyond the screen edge plus a
            // margin, so the timer only runs while the spawn point is hidden.
            if (viewportPos.x < -0.1f || viewportPos.x > 1.1f || viewportPos.y < -0.1f || viewportPos.y > 1.1f)
            {
                timer += Time.deltaTime;
            }
            
            if (timer >= delay)
            {
                Respawn();
                timer = 0;
            }
        }
	}

	public void Respawn()
	{
        Instantiate(SpawnPrefab, spawnPosition, Quaternion.identity, transform);
	}
}

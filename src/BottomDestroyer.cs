/*
 * Destroys its game object AliveTime seconds after it wakes.
 */
using UnityEngine;

public class BottomDestroyer : MonoBehaviour
{
    public float AliveTime = 5f;

    private void Awake()
    {
        Destroy(gameObject, AliveTime);
    }
}

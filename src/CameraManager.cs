/*
 * Shakes the camera for ShakeDuration seconds on every hit reported by any HeadController found at
 * Awake; the damage value is ignored.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public ShakeCameraEffect Shaker;

    public float ShakeDuration = 2f;

    private void Awake()
    {
        HeadController[] heads = FindObjectsOfType<HeadController>();

        foreach (var head in heads)
        {
            head.HeadControllerHit += HeadHit;
        }
    }

    #region 
    private void HeadHit(HeadController head, float damage)
    {
        Shaker.ShakeCamera(ShakeDuration);
    }
    #endregion
}

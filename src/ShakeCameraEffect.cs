using UnityEngine;

/// <summary>
/// Shakes its transform around where it is for a while, fading out, and then puts it back. The
/// shake moves by an offset that is taken back each frame, so whatever else moves the transform
/// keeps its place.
/// </summary>
public class ShakeCameraEffect : MonoBehaviour
{
    [Header("Shake")]
    public float Magnitude = 0.15f;

    private float shakeTimer;
    private float shakeDuration;
    private Vector3 offset;

    /// <summary>
    /// A shake longer than the one running replaces it; a shorter one does not cut it short. The
    /// duration is in game time.
    /// </summary>
    public void ShakeCamera(float duration)
    {
        if (duration > shakeTimer)
        {
            shakeTimer = duration;
            shakeDuration = duration;
        }
    }

    private void Update()
    {
        if (shakeTimer <= 0)
        {
            return;
        }

        transform.localPosition -= offset;
        offset = Vector3.zero;
        shakeTimer -= Time.deltaTime;
        if (shakeTimer <= 0)
        {
            shakeTimer = 0;
            return;
        }

        float strength = Magnitude * shakeTimer / shakeDuration;
        offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * strength;
        transform.localPosition += offset;
    }

    private void OnDisable()
    {
        transform.localPosition -= offset;
        offset = Vector3.zero;
        shakeTimer = 0;
    }
}

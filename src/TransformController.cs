/*
 * Stores the object's local position, rotation and scale in Awake and restores them in
 * ResetToDefault, either at once or through DOTween tweens over the given duration.
 */
using DG.Tweening;
using UnityEngine;

public class TransformController : MonoBehaviour
{
    private Vector3 defaultLocalPosition;
    private Quaternion defaultLocalRotation;
    private Vector3 defaultLocalScale;

    private void Awake()
    {
        defaultLocalPosition = transform.localPosition;
        defaultLocalRotation = transform.localRotation;
        defaultLocalScale = transform.localScale;
    }

    public void ResetToDefault(bool animated = false, float duration = 1f)
    {
        // Tweens already running on this transform are killed first, so they cannot keep moving it
        // away from the defaults.
        transform.DOKill();
        if (!animated)
        {
            transform.localScale = defaultLocalScale;
            transform.localPosition = defaultLocalPosition;
            transform.localRotation = defaultLocalRotation;
        }
        else
        {
            transform.DOScale(defaultLocalScale, duration);
            transform.DOLocalMove(defaultLocalPosition, duration);
            transform.DOLocalRotateQuaternion(defaultLocalRotation, duration);
        }
    }
}

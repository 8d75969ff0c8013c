/*
 * Stuns the player for a set time. While IsStunned is true a repeat Stun is ignored. A stun
 * triggers the UI effect, shakes the camera and raises bloom intensity on the post-processing
 * profile. A DOTween delayed call later clears the flag and sets bloom back to zero.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.PostProcessing;

public class StunController : MonoBehaviour
{
    public PostProcessingProfile ppFilter;
    public ShakeCameraEffect Shaker;
    public Animator StunnUIEffect;
    public bool IsStunned { get; private set; }

    public void Stun(float duration)
    {
        if (IsStunned)
        {
            return;
        }
        StunnUIEffect.SetTrigger("Stun");
        IsStunned = true;
        MakeBloom(true);
        Shaker.ShakeCamera(duration);
        DOVirtual.DelayedCall(duration, () =>
        {
            IsStunned = false;
            MakeBloom(false);
        });
    }

    private void MakeBloom(bool on)
    {
        // The settings struct is copied, edited and assigned back, because changing the copy alone
        // would not reach the profile.
        var bloom = ppFilter.bloom.settings;
        bloom.bloom.intensity = on ? SettingsManager.GetFloatValue(SettingType.CameraStunBloomIntencity) : 0f;
        ppFilter.bloom.settings = bloom;
    }
}

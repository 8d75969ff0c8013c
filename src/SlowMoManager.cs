/*
 * Runs a singleton slow-motion effect. It tweens Time.timeScale down to a configured multiplier,
 * holds it for a duration, then tweens it back to 1, and can zoom the Cinemachine framing in and
 * back out alongside. The static methods forward to the one instance. slowMoTween is reassigned to
 * each stage as the sequence goes on, so pause, resume and stop act on whichever stage is running.
 * The physics step is scaled together with timeScale.
 */
using Cinemachine;
using DG.Tweening;
using UnityEngine;

public class SlowMoManager : MonoBehaviour
{
    public CinemachineVirtualCamera VMCamera;

    public static SlowMoManager Instance;

    private Tween slowMoTween;
    private Tween zoomTween;
    private CinemachineFramingTransposer transposer;

    /// <summary>
    /// The first instance claims the static slot and caches the framing transposer. Later instances
    /// destroy only this component, not their game object.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            transposer = VMCamera.GetCinemachineComponent<CinemachineFramingTransposer>();
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// A negative duration, which is the default, takes the hold time from the SlowMoDuration
    /// setting. Every static entry point dereferences Instance, so an instance must have woken
    /// first.
    /// </summary>
    public static void StartSlowMotion(float duration = -1f, bool zoomIn = true)
    {
        if (duration < 0f)
        {
            duration = SettingsManager.GetFloatValue(SettingType.SlowMoDuration);
        }
        Instance._startSlowMotion(duration, zoomIn);
    }

    public static void PauseSlowMotion()
    {
        Instance._pauseSlowMotion();
    }

    public static void ResumeSlowMotionIfNeeded()
    {
        Instance._resumeSlowMotion();
    }

    public static void StopSlowMotion(bool animated = true)
    {
        Instance._stopSlowMotion(animated);
    }

    private void _startSlowMotion(float duration, bool zoomIn = true)
    {
        // Killing the running stage first makes a new start restart the sequence instead of
        // running two timeScale tweens at once.
        if (slowMoTween != null)
        {
            slowMoTween.Kill();
            slowMoTween = null;
        }
        
        if (zoomIn)
        {
            // SetUpdate(true) runs the zoom on unscaled time, so the slowdown it accompanies does
            // not stretch it.
            zoomTween = DOTween.To(
                () => transposer.m_GroupFramingSize,
                x => transposer.m_GroupFramingSize = x,
                SettingsManager.GetFloatValue(SettingType.KillingSlomoZoom),
                SettingsManager.GetFloatValue(SettingType.SlowMoTransition)
            ).SetUpdate(true);
        }
        
        slowMoTween = DOTween.To(
            () => Time.timeScale,
            x => { Time.timeScale = x; Time.fixedDeltaTime = x * SettingsManager.GetFloatValue(SettingType.PhysicsUpdateRate); },
            SettingsManager.GetFloatValue(SettingType.SlowMoMultiplier),
            SettingsManager.GetFloatValue(SettingType.SlowMoTransition)
        ).OnComplete(() =>
        {
            // The hold is a DelayedCall with ignoreTimeScale set to true, so duration is counted
            // in real seconds even though the game clock is slowed.
            slowMoTween = DOVirtual.DelayedCall(duration, () =>
            {
                if (zoomIn)
                {
                    // The zoom returns to a framing size of 0.5, the same rest value that stop
                    // uses.
                    zoomTween = DOTween.To(
                        () => transposer.m_GroupFramingSize,
                        x => transposer.m_GroupFramingSize = x,
                        0.5f,
                        SettingsManager.GetFloatValue(SettingType.SlowMoTransition)
                    ).SetUpdate(true);
                }
                
                slowMoTween = DOTween.To(
                    () => Time.timeScale,
                    x => { Time.timeScale = x; Time.fixedDeltaTime = x * SettingsManager.GetFloatValue(SettingType.PhysicsUpdateRate); },
                    1f,
                    SettingsManager.GetFloatValue(SettingType.SlowMoTransition)
                ).OnComplete(()=>
                {
                    // Clearing the field marks the sequence as finished, so later pause and resume
                    // calls do nothing.
                    slowMoTween = null;
                });
            }, true);
        });
    }

    private void _pauseSlowMotion()
    {
        if (slowMoTween == null) return;
        slowMoTween.Pause();
    }

    private void _resumeSlowMotion()
    {
        if (slowMoTween == null) return;
        slowMoTween.Play();
    }

    private void _stopSlowMotion(bool animated = true)
    {
        // Killing the current stage also drops its queued completion callbacks, so no later stage
        // starts after a stop.
        if (slowMoTween != null)
        {
            slowMoTween.Kill();
            slowMoTween = null;
        }
        // The start's zoom would otherwise keep writing the framing size after this reset.
        if (zoomTween != null)
        {
            zoomTween.Kill();
            zoomTween = null;
        }

        if (animated)
        {
            // These restore tweens are not stored in fields, so pause and resume calls do not
            // reach them.
            DOTween.To(
                    () => transposer.m_GroupFramingSize,
                    x => transposer.m_GroupFramingSize = x,
                    0.5f,
                    SettingsManager.GetFloatValue(SettingType.SlowMoTransition)
                );
                
            DOTween.To(
                () => Time.timeScale,
                x => { Time.timeScale = x; Time.fixedDeltaTime = x * SettingsManager.GetFloatValue(SettingType.PhysicsUpdateRate); },
                1f,
                SettingsManager.GetFloatValue(SettingType.SlowMoTransition)
            );
        }
        else
        {
            // The immediate path sets the same end values that the animated path tweens toward.
            Time.timeScale = 1f;
            Time.fixedDeltaTime = SettingsManager.GetFloatValue(SettingType.PhysicsUpdateRate);
            transposer.m_GroupFramingSize = 0.5f;
        }
    }
}

/*
 * Starts the sword's attacks. NewStab runs a slow-motion preparation phase: it turns off the
 * blade's collider, makes the sword immortal for the phase, fades in a prepare effect and enables
 * the RotatorScreen. The phase ends in finishPrepare, reached either through the rotator's
 * Callback or through a delay timer; it restores that state and then calls Stab. ThrowAtClosest
 * throws the blade at the nearest enemy.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class PowerButtons : MonoBehaviour
{
    public WavesManager wavesManager;
    public Rigidbody2D swordBlade;
    public SwordController controller;
    public GameObject StabBlade;
    public GameObject RotatorObject;
    public GameObject PrepareEffectObject;
    /// <summary>
    /// Holds the delayed call that ends the phase, so finishPrepare can kill it when the rotator
    /// ends the phase first.
    /// </summary>
    private Tween prepareTimer;
    
    public void Stab()
    {
        if (controller == null)
            return;
        controller.Stab();
    }
    
    public void NewStab()
    {
        if (controller == null)
            return;
        
        // Both the rotator and the timer can call this. Clearing the rotator's Callback stops its
        // per-frame calls, and killing the timer stops a second run from the other path.
        Action finishPrepare = () =>
        {
            PrepareEffectObject.SetActive(false);
            SlowMoManager.StopSlowMotion(false);
            RotatorObject.GetComponent<RotatorScreen>().Callback = null;
            RotatorObject.SetActive(false);
            swordBlade.GetComponent<PolygonCollider2D>().enabled = true;
            Stab();
            if (prepareTimer != null)
            {
                prepareTimer.Kill(false);
                prepareTimer = null;
            }
        };

        var prepareDuration = SettingsManager.GetFloatValue(SettingType.BladeStabSlowmoDuration);
        swordBlade.GetComponent<PolygonCollider2D>().enabled = false;
        swordBlade.GetComponentInParent<SwordHealth>().MakeImmportalFor(prepareDuration);
        swordBlade.GetComponentInChildren<EmotionsController>().ShowEmotion(EmotionsController.Emotion.Attacking, 0f);

        PrepareEffectObject.SetActive(true);
        PrepareEffectObject.transform.localScale = Vector3.zero;
        var sprite = PrepareEffectObject.GetComponent<SpriteRenderer>();
        sprite.color = ColorHelper.ClearWhite();
        float value = 0;
        DOTween.To(() => value, (x) =>
            {
                PrepareEffectObject.transform.localScale = new Vector3(x, x, 1);
                sprite.color = new Color(1f, 1f, 1f, x);
            }, 1f, prepareDuration).SetUpdate(true);
        SlowMoManager.StartSlowMotion(prepareDuration, false);
        RotatorObject.SetActive(true);
        RotatorObject.GetComponent<RotatorScreen>().Callback = finishPrepare;
        
        prepareTimer = DOVirtual.DelayedCall(prepareDuration, () =>
        {
            finishPrepare();
        }).SetUpdate(true);
    }

    public void ThrowAtClosest()
    {
        if (controller == null)
            return;
        Transform closestTarget = null;
        // Squared distances keep the same order as real distances, so the nearest enemy wins
        // without a square root.
        var closestDistance = float.MaxValue;
        foreach (var enemy in wavesManager.Enemies)
        {
            if (enemy != null && enemy.Handle != null)
            {
                var delta = (controller.transform.position - enemy.Handle.transform.position).sqrMagnitude;
                if (delta < closestDistance)
                {
                    closestDistance = delta;
                    closestTarget = enemy.Handle.transform;
                }
            }
        }

        // No new throw starts while one is in progress.
        if (closestTarget != null && !controller.IsThrowing)
        {
            controller.ThrowBlade(closestTarget.position);
        }
    }
}

/*
 * Turns the blade by horizontal drag of the first touch during stab preparation, and calls
 * Callback when the touch lifts.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class RotatorScreen: MonoBehaviour, IPointerUpHandler
{
    public Action Callback;
    public Rigidbody2D Blade;
    public float Multiplier = 0.5f;
    private Vector2 dragStart;
    private float originalRotation;
        
    public void OnPointerUp(PointerEventData eventData)
    {
        if (Callback != null)
        {
            Callback();
        }
    }

    private void OnEnable()
    {
        if (Input.touchCount > 0)
        {
            dragStart = Input.GetTouch(0).position;
        }

        // The rotation is always set relative to this starting angle, not added each frame.
        originalRotation = Blade.rotation;
    }

    private void Update()
    {
        Multiplier = SettingsManager.GetFloatValue(SettingType.BladeStabRotateMultiplier);
        // With no touch, Callback fires every frame until it is cleared, as PowerButtons does in
        // finishPrepare.
        if (Input.touchCount == 0)
        {
            if (Callback != null)
            {
                Callback();
            }

            return;
        }
        var newPoint = Input.GetTouch(0).position;
        // A zero start means no touch was down when this was enabled, so the first touch becomes
        // the start.
        if (dragStart.Equals(Vector2.zero))
        {
            dragStart = newPoint;
            return;
        }
        var rotateDirection = newPoint - dragStart;
        float directionMultiplayer = 0;

        if (rotateDirection.x > 0)
        {
            directionMultiplayer = -1;
        }else if (rotateDirection.x < 0)
        {
            directionMultiplayer = 1;
        }
        // The angle grows with the squared drag length; for example, a 10-pixel rightward drag
        // with Multiplier 0.5 gives originalRotation − 50.
        Blade.MoveRotation(originalRotation + (rotateDirection.sqrMagnitude ) * directionMultiplayer * Multiplier);
    }
}

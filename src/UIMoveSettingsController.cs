using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On the joypad, stab and throw buttons: while move mode is on (the layout panel is open) a drag
/// moves the control with the finger, and each finished drag reports through the callback given
/// to SetEnable. While it is off the controls stay put.
/// </summary>
public class UIMoveSettingsController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private static bool moveEnabled;
    private static Action onMoveFinished;

    private bool dragging;
    private Vector3 grabOffset;

    public static void SetEnable(bool enable, Action onMoved)
    {
        moveEnabled = enable;
        onMoveFinished = onMoved;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = moveEnabled;
        // The control keeps its offset from where the finger pressed, so it does not jump to the
        // touch point.
        grabOffset = transform.position - (Vector3)eventData.pressPosition;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (dragging && moveEnabled)
        {
            transform.position = (Vector3)eventData.position + grabOffset;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!dragging)
        {
            return;
        }
        dragging = false;
        if (moveEnabled && onMoveFinished != null)
        {
            onMoveFinished();
        }
    }
}

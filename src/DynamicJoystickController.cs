/*
 * A floating joystick: a press places JoystickSprite at the press point, and while the tracked
 * pointer is held, Update turns its offset from that point into a screen position for target. One
 * half-sprite of offset maps to one half-screen, measured from the screen centre. On release,
 * target snaps back to handle. The pointer id saved by OnPointerDown or OnBeginDrag chooses which
 * touch or mouse is followed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DynamicJoystickController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Static, so every instance and any other class share one flag; Update shows the sprite only
    /// while it is true.
    /// </summary>
    public static bool IsDragging { get; private set; }
    
	//	The object we like to change.
	public Transform target;
	//	The base movement object
	public Transform handle;
	//The id of our pressed touch
	private int touchId;
    public Image JoystickSprite;

    private void Update()
    {
        if (IsDragging)
        {
            // The stored pointer id is a finger id, not a touch index, and negative for the mouse;
            // nothing moves until that finger's touch exists.
            int index = 0;
            while (index < Input.touchCount && Input.GetTouch(index).fingerId != touchId)
                index++;
            if (touchId >= 0 && index == Input.touchCount)
                return;
            var position = touchId < 0 ? Input.mousePosition : (Vector3)Input.GetTouch(index).position;
            JoystickSprite.enabled = true;
            DragToMouse(touchId, position);
        }
        else
        {
            JoystickSprite.enabled = false;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        IsDragging = true;
        touchId = eventData.pointerId;
        // The press point becomes the stick's centre, so the first DragToMouse gets a zero delta
        // and puts target at the screen centre.
        JoystickSprite.transform.position = eventData.position;
        DragToMouse(eventData.pointerId, eventData.position);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.pointerId != touchId)
            return;
        EndDragging();
    }


    public void OnBeginDrag(PointerEventData eventData)
    {
        IsDragging = true;
        touchId = eventData.pointerId;
        // Once Update has shown the sprite, a drag that begins later keeps the centre set by the
        // press instead of moving it.
        if (!JoystickSprite.enabled)
        {
            JoystickSprite.transform.position = eventData.position;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.pointerId != touchId)
            return;
        EndDragging();
    }

    private void DragToMouse(int pointerId, Vector3 input)
	{
        if (pointerId != touchId)
            return;
        Vector3 delta = JoystickSprite.transform.InverseTransformPoint(input);

        var rect = ((RectTransform)JoystickSprite.transform).rect;
        // For example, with a sprite 200 wide and the pointer 50 right of its centre, normalized.x
        // is 0.5; on a 1080-wide screen that is 270 right of centre, at x 810. Nothing is clamped,
        // so a pointer past the sprite's edge maps off-screen.
        var normalized = new Vector2(delta.x / (rect.width / 2f), delta.y / (rect.height / 2f));
        var screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
        var directionFromCenter = new Vector2((Screen.width / 2f) * normalized.x, (Screen.height / 2f) * normalized.y);
        
        var resultPos = Camera.main.ScreenToWorldPoint(screenCenter + directionFromCenter);
        // The camera's depth is dropped so the target stays on the 2D plane.
        resultPos.z = 0;
        target.position =resultPos;
    }
    
    private void EndDragging()
    {
        // Releasing always returns target to handle, whatever position the stick had.
        target.position = handle.position;
        IsDragging = false;
    }
}

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Like the fixed joystick, but moves in FixedUpdate and scales the offset by the joypad
/// sensitivity setting.
/// </summary>
public class NewJoystickController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public static bool IsDragging { get; private set; }
    //	The object we like to change.
	public Transform target;
	//	The base movement object
	public Transform handle;
	//The id of our pressed touch
	private int touchId;

    private void FixedUpdate()
    {
        // The stored pointer id is a finger id, not a touch index, and negative for the mouse; a
        // finger is only read while its touch exists.
        int index = 0;
        while (index < Input.touchCount && Input.GetTouch(index).fingerId != touchId)
            index++;
        if (IsDragging && touchId < 0)
        {
            DragToMouse(touchId, Input.mousePosition);
        }
        else if (IsDragging && index < Input.touchCount)
        {
            DragToMouse(touchId, Input.GetTouch(index).position);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        IsDragging = true;
        touchId = eventData.pointerId;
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
        if (handle == null)
            return;		
        Vector3 delta = transform.InverseTransformPoint(input);

        var rect = ((RectTransform)transform).rect;
        var normalized = new Vector3(delta.x / (rect.width / 2f), delta.y / (rect.height / 2f));

		//Assign the modified vector to our object - first hold the hight of the target
		Vector3 newPos = handle.position +
                         normalized * SettingsManager.GetFloatValue(SettingType.JoypadSensibility);
        target.position = newPos;
	}
    
    private void EndDragging()
    {
        if (handle == null)
            return;
        target.position = handle.position;
        IsDragging = false;
    }
}

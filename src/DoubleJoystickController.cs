using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Steers the target around the handle from one touch; Force is how far the nipple is pushed, 0 at
/// the centre and 1 at the edge of the pad.
/// </summary>
public class DoubleJoystickController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public static bool IsDragging { get; private set; }
    public static float Force { get; private set; }
    
	//	The object we like to change.
	public Transform target;
	//	The base movement object
	public Transform handle;
    public GameObject nipple;
	//The id of our pressed touch
	private int touchId;

    private void Update()
    {
        // Input.GetTouch takes an index, not the stored pointer id, so the touch is found by its
        // finger id; the mouse's pointer ids are negative.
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
        // Only this pointer id moves the stick; touches from other fingers are ignored until it is
        // released.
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
        if (target == null)
            return;		
        // Local offset of the touch from the pad centre, in the pad's own space.
        Vector3 delta = transform.InverseTransformPoint(input);

        var rect = ((RectTransform)transform).rect;
        var normalized = new Vector3(delta.x / (rect.width / 2f), delta.y / (rect.height / 2f));

        var nippleRect = (RectTransform)nipple.transform;
        // The nipple stays inside the pad: with a 300 wide pad and a 100 wide nipple the radius is
        // 150 - 50 = 100.
        var maxRadius = rect.width / 2f - nippleRect.rect.width / 2f;
        var clamped = Vector3.ClampMagnitude(delta, maxRadius);
        nipple.transform.localPosition = clamped;
        // A touch 50 units out on that pad gives Force 0.5.
        Force = clamped.magnitude / maxRadius;

		//Assign the modified vector to our object - first hold the hight of the target
		Vector3 newPos = handle.position + normalized.normalized * 3f * Force;
		newPos.z = 0f;
        target.position = newPos;
	}
    
    private void EndDragging()
    {
        if (target == null)
            return;
        // Releasing snaps the target back onto the handle and recentres the nipple.
        target.position = handle.position;
        IsDragging = false;
        nipple.transform.localPosition = Vector3.zero;
    }
}

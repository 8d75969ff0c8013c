/*
 * Moves the Joypads group to the screen's left or right edge by setting its horizontal anchors and
 * pivot together to 0 or 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class DoubleSidedControls : MonoBehaviour
{
    public RectTransform Joypads;
    
    public void SetLeftSide()
    {
        SetSide(0);
    }

    public void SetRightSide()
    {
        SetSide(1);
    }

    private void SetSide(float x)
    {
        Joypads.anchorMin = new Vector2(x, Joypads.anchorMin.y);
        Joypads.anchorMax = new Vector2(x, Joypads.anchorMax.y);
        Joypads.pivot = new Vector2(x, Joypads.pivot.y);
    }
}

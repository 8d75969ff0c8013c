using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the joypad container for left and right side layouts.
/// </summary>
public class DoubleSidedControls : MonoBehaviour
{
    public RectTransform Joypads;
    
    public void SetLeftSide()
    {
      
    }

    public void SetRightSide()
    {
    }
}

/*
 * Fires the stab on press rather than on click, then disables the button so further presses do
 * nothing until it is re-enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PointDownButton : MonoBehaviour, IPointerDownHandler
{
    public PowerButtons controller;
    private Button btn;
    
    private void Awake()
    {
        btn = GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (btn.interactable)
        {
            controller.NewStab();
            btn.interactable = false;
        }
    }
}

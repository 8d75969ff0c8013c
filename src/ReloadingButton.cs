/*
 * Shows a cooldown fill on statusImage, or on the button's own Image when it is unset, and makes
 * the button pressable only when SetStatus gets 1 or more.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ReloadingButton : MonoBehaviour
{
    public Image statusImage;
    private Button btn;

    private void Awake()
    {
        btn = GetComponent<Button>();
        if (statusImage == null)
        {
            statusImage = GetComponent<Image>();
        }
    }

    public void SetStatus(float value)
    {
        btn.interactable = value >= 1;
        statusImage.fillAmount = value;
    }
}

/*
 * Shows the effects-volume flag on a button by swapping its sprite and the on or off label;
 * nothing here watches the flag, so UpdateVisual must be called after it changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomToggleButton : MonoBehaviour
{
    public ApplicationSettingsManager setMngr;
    public Sprite onImage;
    public Sprite offImage;
    public GameObject onText;
    public GameObject offText;
    public Image buttonImage;

    private void Start()
    {
        buttonImage = gameObject.GetComponent<Image>();
        UpdateVisual();
    }

    public void UpdateVisual()
    {
        buttonImage.sprite = setMngr.EfxVol ? onImage : offImage;
        onText.SetActive(setMngr.EfxVol);
        offText.SetActive(!setMngr.EfxVol);
    }
}

/*
 * Closes on Escape after an unscaled 0.01 s delay, so the screen stays active that frame and the
 * menu's Escape check skips.
 */
using DG.Tweening;
using UnityEngine;

public class UISettingsScreenController : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseAction();
        }        
    }

    public void CloseAction()
    {
        DOVirtual.DelayedCall(0.01f, () =>
            {
                gameObject.SetActive(false);
            }, true);
    }
}

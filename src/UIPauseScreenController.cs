/*
 * Escape or the close button unpauses the game through GM and hides the pause screen.
 */
using UnityEngine;

public class UIPauseScreenController : MonoBehaviour
{
    public MainGameManager GM;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseAction();
        }        
    }
    
    public void CloseAction()
    {
        GM.UnpauseGame();
        gameObject.SetActive(false);
    }
}

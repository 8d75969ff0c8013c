using UnityEngine;

public class IntroController : MonoBehaviour
{
    public GameObject Tutor1;
    public GameObject Tutor2;
    /// <summary>
    /// The game freezes each time the tutorial shows, until BeginGame sets the time scale back to
    /// 1.
    /// </summary>
    private void OnEnable()
    {
       Time.timeScale = 0;
    }

    public void BeginGame()
    {
        AnalyticsManager.TutorialClosed();
        Time.timeScale = 1;
        gameObject.SetActive(false);
    }

    public void ResetTutorial()
    {
        Tutor1.SetActive(true);
        Tutor2.SetActive(false);
    }
    
    public void ShowNextTutor()
    {
        Tutor1.SetActive(false); 
        Tutor2.SetActive(true);
        AnalyticsManager.TutorialShown();
    }
}

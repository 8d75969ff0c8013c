/*
 * The main menu logs when it is shown and shows a menu ad only when the BASESETTINGSSETUP
 * preference exists. Both start buttons start a game, slide the menu left by one screen width on
 * unscaled time, deactivate it and restore its position. Escape sends the Android app to the
 * background.
 */
using DG.Tweening;
using UnityEngine;

public class UIMainMenuController : MonoBehaviour
{
    public MainGameManager GameManager;
    public GameObject SettingsScreen;
    
    void Start()
    {
        AnalyticsManager.MainMenuScreenShown("launch");

        if (PlayerPrefs.HasKey("BASESETTINGSSETUP"))
        {
            GameManager.AdsManager.ShowMainMenuAd();
        }
    }
    
    public void StartGame()
    {
        AnalyticsManager.StartButtonClicked();
        GameManager.RestartGame();
        var beginPosition = transform.position;
        transform.DOMove(new Vector3(transform.position.x - Screen.width, transform.position.y), 0.3f)
            .OnComplete(() =>
            {
                gameObject.SetActive(false);
                // Restores the position so the menu appears in place when it is reactivated.
                transform.position = beginPosition;
                AnalyticsManager.MainGameShown("MMENU");
            }).SetUpdate(true);
    }
    
    public void StartArenaGame()
    {
        GameManager.StartInfiniteGame();
        var beginPosition = transform.position;
        transform.DOMove(new Vector3(transform.position.x - Screen.width, transform.position.y), 0.3f)
            .OnComplete(() =>
            {
                gameObject.SetActive(false);
                transform.position = beginPosition;
            }).SetUpdate(true);
    }

    private void Update()
    {
        // While the settings screen is open, its own Escape handler closes it instead.
        if (Input.GetKeyDown(KeyCode.Escape) && !SettingsScreen.activeSelf)
        {
            var jo =
                new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call<bool>("moveTaskToBack", true);
        }
    }
}

/*
 * The end-of-game results panel. FinishGame stores the wave count for display and analytics.
 * Enabling slides the panel down from one screen height above. Restart, continue and back each
 * call into MainGameManager, then slide the panel up and deactivate it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ResultsController : MonoBehaviour
{
    public Text PlayerScore;
    public MainGameManager GameManager;
    public GameObject ReviveButton;
    private int wavesCount;
    
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ReturnBack();
        }        
    }
    
    public void FinishGame(int waves)
    {
        wavesCount = waves;
        PlayerScore.text = "" + waves;
        AnalyticsManager.ResultScreenShown(waves);
    }

    public void OnEnable()
    {
        // Revive is offered only once per run and never in infinite mode.
        if (GameManager.WavesManager.Revived || GameManager.WavesManager.InfiniteMode)
        {
            ReviveButton.SetActive(false);
        }
        else
        {
            ReviveButton.SetActive(true);
        }
        
        var endMovingPosition = transform.position;
        // The current position is the slide's end point, so the panel must be at its resting place
        // when it is enabled.
        transform.position = new Vector3(transform.position.x, transform.position.y + Screen.height);
        transform.DOMove(endMovingPosition, 0.3f);
    }

    public void RestartGame()
    {
        AnalyticsManager.ResultsRestartButtonClicked(wavesCount);
        if (GameManager.WavesManager.InfiniteMode)
        {
            GameManager.StartInfiniteGame();
        }
        else
        {
            GameManager.RestartGame();
        }

        HideAnimated();
    }

    public void HideAnimated()
    {
        var beginPosition = transform.position;
        // SetUpdate(true) lets the slide run after Back, when the tutorial stops time.
        transform.DOMove(new Vector3(transform.position.x, transform.position.y + Screen.height), 0.3f)
            .OnComplete(() =>
            {
                gameObject.SetActive(false);
                // Restoring the resting position after hiding matters because the next OnEnable
                // takes the current position as the slide's end.
                transform.position = beginPosition;
            }).SetUpdate(true);
    }

    public void Continue()
    {
        GameManager.ContinueGame();
        HideAnimated();
    }

    public void ContinueForAds()
    {
        AnalyticsManager.ResultsContinueButtonClicked(wavesCount);
        AnalyticsManager.ResultsShowRewardedInterstitial(wavesCount);
        // Continue runs only as the callback passed to the rewarded-ad call.
        GameManager.AdsManager.ShowRewardedAd(Continue);
    }

    public void ReturnBack()
    {
        AnalyticsManager.ResultsBackButtonClicked(wavesCount);
        GameManager.StopGame();
        HideAnimated();
        AnalyticsManager.MainGameShown("RESULTSCR");
    }
}

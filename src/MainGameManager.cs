/*
 * Holds the game state in a static property and drives the session flow. Awake wires the player's
 * death to FinishGame and finds the WavesManager on this object and the AdsManager among its
 * children. The public methods switch the state, reset the player and hand wave handling to
 * WavesManager. Analytics calls GetCurrentWindow to name the active screen.
 */
using DG.Tweening;
using UnityEngine;

public class MainGameManager : MonoBehaviour
{
    public enum GameState
	{
		Playing,
		Stop,
		Pause
	}
	public static GameState State { get; private set; }

	public AdsManager AdsManager { get; private set; }

	public ResultsController ResultScreen;
	public BaseSwordManipulator Player;
	public BaseSwordManipulator[] Enemies;
	[HeaderAttribute ("Screens")]
	public GameObject PauseScreen;
	public GameObject MainMenu;
	public GameObject TutorialScreen;
    public int TargetFrameRate = 30;


    public WavesManager WavesManager { get; private set; }

    void Awake()
    {
        // With vSync off, Application.targetFrameRate set below is what limits the frame rate.
        QualitySettings.vSyncCount = 0;
        UpdateFramRate();

		State = GameState.Stop;

		Player.SwordDied = FinishGame;

		WavesManager = GetComponent<WavesManager> ();

		AdsManager = GetComponentInChildren<AdsManager> ();
    }

	/// <summary>
	/// The first active screen in this order wins; after StopGame both the menu and the tutorial
	/// are active, and MMENU is returned.
	/// </summary>
	public string GetCurrentWindow()
	{
		if (MainMenu.activeSelf)
			return AnalyticsManager.MAIN_SCREEN;

		if (ResultScreen.gameObject.activeSelf)
			return AnalyticsManager.RESULTS_SCREEN;

		if (PauseScreen.activeSelf)
			return AnalyticsManager.PAUSE_SCREEN;

		if (TutorialScreen.activeSelf)
			return AnalyticsManager.TUTORIAL_SCREEN;

		return AnalyticsManager.GAME_SCREEN;
	}

	#region PUBLIC METHODS

	public void PauseGame()
	{
        SlowMoManager.PauseSlowMotion();
		Time.timeScale = 0;
		PauseScreen.SetActive (true);

		State = GameState.Pause;
	}

    public void UnpauseGame()
	{
		PauseScreen.SetActive (false);
		Time.timeScale = 1;

		//slowmo
        SlowMoManager.ResumeSlowMotionIfNeeded();

		State = GameState.Playing;
	}

	public void RestartGame()
	{
		State = GameState.Playing;

		ResetPlayerPosition();
		Player.GetComponent<SwordHealth> ().ResetHealth ();

		WavesManager.BeginNewGame ();
	}

    public void StartInfiniteGame()
    {
        State = GameState.Playing;

        ResetPlayerPosition();
        Player.GetComponent<SwordHealth>().ResetHealth();

        WavesManager.BeginNewInfiniteGame();
    }

	public void ContinueGame()
	{
		AnalyticsManager.AddRevives ();

		State = GameState.Playing;

		ResetPlayerPosition();
		Player.GetComponent<SwordHealth> ().ResetHealth ();

		// Unlike RestartGame, this counts a revive and replays the current wave instead of
		// starting a new game.
		WavesManager.RestartThisWave ();
	}

	public void ResetPlayerPosition()
	{
		Player.Blade.transform.localPosition = new Vector3(0, 0, 0);
		Player.Handle.transform.localPosition = new Vector3(0, -1, 0);
	}

	public void StopGame()
	{
		State = GameState.Stop;

		// Any stop not made from the pause screen is reported as coming from results.
		if (PauseScreen.activeSelf)
			AnalyticsManager.MainMenuScreenShown (AnalyticsManager.PAUSE_SCREEN);
		else
			AnalyticsManager.MainMenuScreenShown (AnalyticsManager.RESULTS_SCREEN);

		//wave manager loader stop
		WavesManager.ResetManager ();

		//windows
		PauseScreen.SetActive (false);

		MainMenu.SetActive (true);
		TutorialScreen.SetActive (true);
		TutorialScreen.GetComponent<IntroController> ().ResetTutorial ();
	}

	public void FinishGame(Transform diedSword)
	{
		// Set at once so Escape cannot pause while the results are pending.
		State = GameState.Stop;

		AnalyticsManager.AddDeath ();

		//wait for stop slowmo
		DOVirtual.DelayedCall (SettingsManager.GetFloatValue (SettingType.SlowMoDuration) * 5f, () => {
			// Runs after five times the slow-motion duration; enemies destroyed during the delay
			// are skipped by the null check.
			foreach (var enemy in WavesManager.Enemies) {
				if (enemy != null)
					enemy.Win ();
			}

			ResultScreen.gameObject.SetActive (true);
			// Passes one less than CurrentWave; for example, 5 gives 4.
			ResultScreen.FinishGame (WavesManager.CurrentWave - 1);
		});
	}

    #endregion

    private void UpdateFramRate()
    {
        TargetFrameRate = SettingsManager.GetIntValue ( SettingType.TargetFrameRate);

        if (Application.targetFrameRate != TargetFrameRate)
        {
            Application.targetFrameRate = TargetFrameRate;
        }
    }

    private void Update()
    {
        // Re-read each frame so a changed TargetFrameRate setting applies without a restart; the
        // engine value is written only when it differs.
        UpdateFramRate();

        if (Input.GetKeyDown(KeyCode.Escape) && State == GameState.Playing)
        {
            PauseGame();
        }
    }
}

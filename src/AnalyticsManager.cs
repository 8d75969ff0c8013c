/*
 * Keeps play statistics in static fields mirrored to PlayerPrefs and sends Flurry events that all
 * carry them. Awake starts the Flurry session, then either writes first-run defaults or loads the
 * stored totals and advances the session number. Update adds frame time to the play-time counters.
 * The public static methods update counters or build an event name from screen, element and action
 * joined by underscores. They then pass that name and any extra attributes to LogEvent, which
 * merges in the shared statistics.
 */
using System;
using System.Collections.Generic;
using Analytics;

using UnityEngine;

public class AnalyticsManager : MonoBehaviour 
{
    /// <summary>
    /// Event names are built from these parts; for example, MAIN_SCREEN, INTERSTITIAL_ELMNT and
    /// SHOWN_ACTION give MMENU_INTERSTITIAL_SHOWN.
    /// </summary>
    public const string MAIN_SCREEN = "MMENU";
    public const string GAME_SCREEN = "GAMESCR";
    public const string RESULTS_SCREEN = "RESULTSCR";
    public const string TUTORIAL_SCREEN = "TUTORIAL";
	public const string SETTINGS_SCREEN = "SETSCR";
	public const string PAUSE_SCREEN = "PAUSESCR";

	public const string SCREEN_ELMNT = "SCREEN";
	public const string INTERSTITIAL_ELMNT = "INTERSTITIAL";
	public const string BANNER_ELMNT = "BANNER";
	public const string STARTBTN_ELMNT = "STARTBT";
	public const string SETTINGSBTN_ELMNT = "SETTBT";
	public const string BACKBTN_ELMNT = "BACKBT";
	public const string CONTINUEBTN_ELMNT = "CONTBT";
	public const string RESTARTBTN_ELMNT = "RESTARTBT";
	public const string SOUNDBTN_ELMNT = "SOUNDBT";

	public const string SHOWN_ACTION = "SHOWN";
	public const string PRESSED_ACTION = "PRESSED";

    /// <summary>
    /// Static, so the static reporting methods can read and update them without an instance; the
    /// initial values here are what a first run stores.
    /// </summary>
    static int sessionNumber = 1;
    /// <summary>
    /// True only in a run where BASESETTINGSSETUP was missing at Awake.
    /// </summary>
    static bool firstTime = false;
    /// <summary>
    /// Wave count from the last show or button event, reused by the click events that receive no
    /// wave argument.
    /// </summary>
    static int lastWavesCount = 0;
    /// <summary>
    /// Not persisted, so times_shown counts main-menu interstitials within the current run only.
    /// </summary>
    static int mainMenuAdsCount = 0;

	static float totalSeconds = 0;
	static float sessionSeconds = 0;
	/// <summary>
	/// Seconds since the first-launch timestamp stored in FIRST_TIME_TICKS; it stays 0 on a first
	/// run.
	/// </summary>
	static float timeAfterPrevSession = 0;

	static int totalDeaths = 0;
	static int totalRevives = 0;
	static int videoAdsShown = 0;
	static int maxWaveCount = 0;

    static int firstDay;
    static int firstYear;

    void Awake()
    {
        FlurryAndroid.SetLogEnabled(true);

        Analytics.Flurry.Instance.StartSession ("FLURRY_IOS_API_KEY", "FLURRY_ANDROID_API_KEY");
		// Reports the device identifier as the Flurry user ID and the app version plus build GUID
		// as the version string.
		Analytics.Flurry.Instance.LogUserID (SystemInfo.deviceUniqueIdentifier);

		Analytics.Flurry.Instance.LogAppVersion (Application.version + " " + Application.buildGUID);

		// BASESETTINGSSETUP is written by LogBaseSettings, so the defaults branch runs only until
		// that key exists.
		if (!PlayerPrefs.HasKey ("BASESETTINGSSETUP")) 
		{
			firstTime = true;
			LogBaseSettings ();
		}
        else
        {
            UpdateTime();
        }

    }

	/// <summary>
	/// Writes the static defaults (session 1, zero totals) together with the first-launch day, year
	/// and tick count. It then saves and reads the cohort day and year back into the fields.
	/// </summary>
	void LogBaseSettings()
	{
        PlayerPrefs.SetInt("FIRST_DAY", DateTime.Now.DayOfYear);
        PlayerPrefs.SetInt("FIRST_YEAR", DateTime.Now.Year);

        PlayerPrefs.SetString("FIRST_TIME_TICKS", DateTime.Now.Ticks.ToString());

		PlayerPrefs.SetFloat ("TOTAL_SECONDS", totalSeconds);
		PlayerPrefs.SetFloat ("SESSION_SECONDS", sessionSeconds);

		PlayerPrefs.SetInt ("SESSION_NUMBER", sessionNumber);

		PlayerPrefs.SetInt ("TOTAL_DEATHS", totalDeaths);
		PlayerPrefs.SetInt ("TOTAL_REVIVES", totalRevives);
		PlayerPrefs.SetInt ("TOTAL_VIDEOADS", videoAdsShown);
		PlayerPrefs.SetInt ("MAXWAVE", maxWaveCount);

		PlayerPrefs.SetInt ("BASESETTINGSSETUP", 1);
		PlayerPrefs.Save ();

        firstDay = PlayerPrefs.GetInt("FIRST_DAY");
        firstYear = PlayerPrefs.GetInt("FIRST_YEAR");
    }

	void UpdateTime()
	{
		// The stored session number is advanced and saved; for example, 3 becomes 4 on this
		// launch.
		sessionNumber = PlayerPrefs.GetInt ("SESSION_NUMBER") + 1;
		PlayerPrefs.SetInt ("SESSION_NUMBER", sessionNumber);

        totalSeconds = PlayerPrefs.GetFloat ("TOTAL_SECONDS");
		// Session time always restarts at zero; only the total carries over.
		sessionSeconds = 0;
        
        long firstTicks;
        // An unparsable or out-of-range value falls back to 0 ticks, which keeps the DateTime
        // constructor from throwing; the elapsed time then counts from DateTime.MinValue.
        if (!long.TryParse(PlayerPrefs.GetString("FIRST_TIME_TICKS"), out firstTicks) || firstTicks < DateTime.MinValue.Ticks || firstTicks > DateTime.MaxValue.Ticks)
            firstTicks = 0;
        var cohortTime = new DateTime(firstTicks);
        timeAfterPrevSession = (float)(DateTime.Now - cohortTime).TotalSeconds;

		totalDeaths = PlayerPrefs.GetInt ("TOTAL_DEATHS");
		totalRevives = PlayerPrefs.GetInt ("TOTAL_REVIVES");
		videoAdsShown = PlayerPrefs.GetInt ("TOTAL_VIDEOADS");
		maxWaveCount = PlayerPrefs.GetInt ("MAXWAVE");

        firstDay = PlayerPrefs.GetInt("FIRST_DAY");
        firstYear = PlayerPrefs.GetInt("FIRST_YEAR");

        PlayerPrefs.Save ();
	}

    /// <summary>
    /// Time.deltaTime is scaled, so while the game is paused with timeScale 0 no play time
    /// accumulates. Both counters are written and saved on every frame.
    /// </summary>
    void Update()
    {
        sessionSeconds += Time.deltaTime;
        totalSeconds += Time.deltaTime;

        PlayerPrefs.SetFloat ("TOTAL_SECONDS", totalSeconds);
        PlayerPrefs.SetFloat ("SESSION_SECONDS", sessionSeconds);
        PlayerPrefs.Save ();
    }

    /// <summary>
    /// Each counter change is saved immediately so it is kept after the app closes.
    /// </summary>
    public static void AddDeath()
	{
		totalDeaths++;

		PlayerPrefs.SetInt ("TOTAL_DEATHS", totalDeaths);
		PlayerPrefs.Save ();
	}

	public static void AddRevives()
	{
		totalRevives++;

		PlayerPrefs.SetInt ("TOTAL_REVIVES", totalRevives);
		PlayerPrefs.Save ();
	}

    public static void DidVideoAdShown()
    {
        videoAdsShown++;

        PlayerPrefs.SetInt("TOTAL_VIDEOADS", videoAdsShown);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Keeps only the highest wave: with 7 stored, wave 5 changes nothing and wave 9 stores 9.
    /// </summary>
    public static void UpdateMaxWaveCount(int wave)
    {
        if (wave > maxWaveCount)
        {
            maxWaveCount = wave;

            PlayerPrefs.SetInt("MAXWAVE", maxWaveCount);
            PlayerPrefs.Save();
        }
    }

    #region EVENTS

    /// <summary>
    /// Starts from the shared statistics, formatting the float times in fixed-point notation. It
    /// then adds the caller's attributes with Dictionary.Add, so an attribute reusing a shared key
    /// such as session throws ArgumentException.
    /// </summary>
    private static void LogEvent(string eventName, Dictionary<string, string> attributes = null)
	{
        Dictionary<string, string> eventParams = new Dictionary<string, string>
		{
			{"total_gametime", totalSeconds.ToString("F")},
			{"current_session_gametime", sessionSeconds.ToString("F")},
			{"session", sessionNumber.ToString()},

			{"total_deaths", totalDeaths.ToString()},
			{"total_revives", totalRevives.ToString()},
			{"total_videoads_watched", videoAdsShown.ToString()},
			{"max_wave_number", maxWaveCount.ToString()}
		};

        if (attributes != null)
        {
            foreach (var att in attributes)
            {
                eventParams.Add(att.Key, att.Value);
            }
        }

        FlurryAndroid.LogEvent(eventName, eventParams);
    }

    #region MAIN MENU EVENTS
    /// <summary>
    /// Sends two events. The first is MMENU_SCREEN_SHOWN with version, first-run flag and the
    /// screen the player came from. The second uses the same name plus _DATA and carries cohort day
    /// and year, time since first launch and screen resolution. Both include the shared statistics.
    /// </summary>
    public static void MainMenuScreenShown(string from = MAIN_SCREEN)
    {
        string eventName = MAIN_SCREEN + "_" + SCREEN_ELMNT + "_" + SHOWN_ACTION;

        Dictionary<string, string> showScreenParams = new Dictionary<string, string>
		{
			{"version", Application.version},
			{"first_time", firstTime ? "true" : "false"},
			{"push_notification_icon", "false"},
            {"from", from}
		};
		LogEvent(eventName, showScreenParams);


		string eventData = eventName + "_DATA";
		showScreenParams = new Dictionary<string, string>
		{
            {"cohort_day", firstDay.ToString()},
            {"cohort_year", firstYear.ToString()},
			{"time_from_last_session", timeAfterPrevSession.ToString("F")},
			{"screen_resolution", Screen.currentResolution.ToString()}
		};

		LogEvent(eventData, showScreenParams);
    }

    public static void MainMenuInterstitialShown()
    {
        string eventName = MAIN_SCREEN + "_" + INTERSTITIAL_ELMNT + "_" + SHOWN_ACTION;

        // Incremented before logging, so the first main-menu interstitial of a run reports
        // times_shown 1.
        mainMenuAdsCount++;

        Dictionary<string, string> showScreenParams = new Dictionary<string, string>
		{
            {"times_shown", mainMenuAdsCount.ToString()}
		};

		LogEvent(eventName, showScreenParams);
    }

    public static void MainMenuInterstitialClicked()
    {
        string eventName = MAIN_SCREEN + "_" + INTERSTITIAL_ELMNT + "_" + PRESSED_ACTION;
        LogEvent(eventName);
    }

    public static void StartButtonClicked()
    {
        string eventName = MAIN_SCREEN + "_" + STARTBTN_ELMNT + "_" + PRESSED_ACTION;
        LogEvent(eventName);
    }

    #region MAIN MENU BANNER

    /// <summary>
    /// The event name is prefixed with whichever screen MainGameManager reports as current, giving
    /// GAMESCR_BANNER_SHOWN during play; a MainGameManager must exist in the scene.
    /// </summary>
    public static void BannerShown()
    {
        string currentWindow = FindObjectOfType<MainGameManager>().GetCurrentWindow();
        string eventName = currentWindow + "_" + BANNER_ELMNT + "_" + SHOWN_ACTION;
        LogEvent(eventName);
    }

    public static void BannerClicked()
    {
        string currentWindow = FindObjectOfType<MainGameManager>().GetCurrentWindow();
        string eventName = currentWindow + "_" + BANNER_ELMNT + "_" + PRESSED_ACTION;
        LogEvent(eventName);
    }

    #endregion

    #region TUTORIAL

    public static void TutorialShown()
    {
        string eventName = TUTORIAL_SCREEN + "_" + SCREEN_ELMNT + "_" + SHOWN_ACTION;
        LogEvent(eventName);
    }

    public static void TutorialClosed()
    {
        string eventName = TUTORIAL_SCREEN + "_" + SCREEN_ELMNT + "_" + PRESSED_ACTION;
        LogEvent(eventName);
    }
    #endregion

    #endregion //MAIN MENU EVENTS



    #region GAME EVENTS

    /// <summary>
    /// from defaults to MMENU when the caller gives no origin screen.
    /// </summary>
    public static void MainGameShown(string from = MAIN_SCREEN)
    {
        string eventName = GAME_SCREEN + "_" + SCREEN_ELMNT + "_" + SHOWN_ACTION;

        Dictionary<string, string> showScreenParams = new Dictionary<string, string>
		{
			{"from", from}
		};

		LogEvent(eventName, showScreenParams);
    }


    #endregion



    #region RESULTS EVENTS

    /// <summary>
    /// Each results event stores its wave count in lastWavesCount before logging it as max_wave.
    /// </summary>
    public static void ResultScreenShown(int wavesPassed)
    {
        lastWavesCount = wavesPassed;

        string eventName = RESULTS_SCREEN + "_" + SCREEN_ELMNT + "_" + SHOWN_ACTION;

        Dictionary<string, string> showScreenParams = new Dictionary<string, string>
		{
            {"max_wave", wavesPassed.ToString()}
		};

		LogEvent(eventName, showScreenParams);
    }

	public static void ResultsBackButtonClicked(int wavesPassed)
	{
        lastWavesCount = wavesPassed;

		string eventName = RESULTS_SCREEN + "_" + BACKBTN_ELMNT + "_" + PRESSED_ACTION;

		Dictionary<string, string> showScreenParams = new Dictionary<string, string>
		{
			{"max_wave", wavesPassed.ToString()}
		};

		LogEvent(eventName, showScreenParams);
	}

	public static void ResultsRestartButtonClicked(int wavesPassed)
	{
        lastWavesCount = wavesPassed;

		string eventName = RESULTS_SCREEN + "_" + RESTARTBTN_ELMNT + "_" + PRESSED_ACTION;

		Dictionary<string, string> showScreenParams = new Dictionary<string, string>
		{
			{"max_wave", wavesPassed.ToString()}
		};

		LogEvent(eventName, showScreenParams);
	}

	public static void ResultsContinueButtonClicked(int wavesPassed)
	{
        lastWavesCount = wavesPassed;

		string eventName = RESULTS_SCREEN + "_" + CONTINUEBTN_ELMNT + "_" + PRESSED_ACTION;

		Dictionary<string, string> showScreenParams = new Dictionary<string, string>
		{
			{"max_wave", wavesPassed.ToString()}
		};

		LogEvent(eventName, showScreenParams);
	}

    public static void ResultsShowRewardedInterstitial(int wavesPassed)
    {
        lastWavesCount = wavesPassed;

        string eventName = RESULTS_SCREEN + "_" + INTERSTITIAL_ELMNT + "_" + SHOWN_ACTION;

        Dictionary<string, string> showScreenParams = new Dictionary<string, string>
		{
            {"max_wave", wavesPassed.ToString()}
		};

		LogEvent(eventName, showScreenParams);
    }

    /// <summary>
    /// Reports the wave count left by the last results or game event, since a click arrives without
    /// one.
    /// </summary>
    public static void ResultsClickedRewardedInterstitial()
    {
        string eventName = RESULTS_SCREEN + "_" + INTERSTITIAL_ELMNT + "_" + PRESSED_ACTION;

        Dictionary<string, string> showScreenParams = new Dictionary<string, string>
		{
			{"max_wave", lastWavesCount.ToString()}
		};

		LogEvent(eventName, showScreenParams);
    }

    #endregion //RESULTS EVENTS




    #region INTERSTITIALS

    /// <summary>
    /// Records the wave for a later GameClickedInterstitial, which reports lastWavesCount as
    /// max_wave.
    /// </summary>
    public static void GameShowInterstitial(int wavesPassed)
    {
        lastWavesCount = wavesPassed;

        string eventName = GAME_SCREEN + "_" + INTERSTITIAL_ELMNT + "_" + SHOWN_ACTION;

        Dictionary<string, string> showScreenParams = new Dictionary<string, string>
		{
            {"max_wave", wavesPassed.ToString()}
		};

		LogEvent(eventName, showScreenParams);
    }

    public static void GameClickedInterstitial()
    {
        string eventName = GAME_SCREEN + "_" + INTERSTITIAL_ELMNT + "_" + PRESSED_ACTION;

        Dictionary<string, string> showScreenParams = new Dictionary<string, string>
		{
            {"max_wave", lastWavesCount.ToString()}
		};

		LogEvent(eventName, showScreenParams);
    }

    #endregion
    #endregion
}

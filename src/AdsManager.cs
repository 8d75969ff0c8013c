/*
 * Picks an ad network for each request and reports ad activity to analytics. Interstitial and
 * rewarded requests store the caller's callback in CompleteAction and then show an AppLovin, Unity
 * Ads or AdMob ad. The first network handler that reports the ad finished, closed or failed to
 * load runs that callback once and clears it. CurrentType tags the request so the click handlers
 * can pick the matching analytics event. When the TurnOnAds setting is off nothing is shown, and a
 * callback passed in runs at once.
 */
using System;
using Fabric.Crashlytics;

using UnityEngine;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Pending continuation for the current interstitial or rewarded request. Each handler that
    /// runs it sets it to null right after, so a later event from another network cannot run it a
    /// second time.
    /// </summary>
    Action CompleteAction;

    #region AdMob
    GoogleMobileAds.Api.BannerView adMobBanner;
    GoogleMobileAds.Api.InterstitialAd adMobInterstitial;

    /// <summary>
    /// Counts game interstitial requests; every fourth one goes through the full network fallback
    /// chain and resets the count to zero.
    /// </summary>
    int InterstitialsCount = 0;

    const bool TestAds = false;

    const string ReleaseAdMobBannerId = "ADMOB_ANDROID_BANNER_UNIT_ID";
    const string TestAdMobBannerId = "ca-app-pub-3940256099942544/6300978111";

    const string ReleaseAppleAdMobBannerId = "ADMOB_IOS_BANNER_UNIT_ID";

    const string ReleaseAdMobInterstitialId = "ADMOB_ANDROID_INTERSTITIAL_UNIT_ID";
    const string TestAdMobInterstitialId = "ca-app-pub-3940256099942544/1033173712";

    const string ReleaseAppleAdMobInterstitialId = "ADMOB_IOS_INTERSTITIAL_UNIT_ID";
    #endregion

    /// <summary>
    /// Holds MMENU, RESULTSCR or empty. These are the same strings as AnalyticsManager.MAIN_SCREEN
    /// and RESULTS_SCREEN, and the click handlers compare against them.
    /// </summary>
    string CurrentType = string.Empty;

    /// <summary>
    /// AppLovin and AdMob start preloading here, so an interstitial may already be ready by the
    /// first request; the banner is requested only after MobileAds.Initialize has been called.
    /// </summary>
    void Awake()
    {
		InitAppLovin ();
        InitAdMob();
        ShowNewBanner();
    }

    public void ShowMainMenuAd()
    {
        if (!SettingsManager.GetBoolValue(SettingType.TurnOnAds)) return;

		// Fallback order is AppLovin, then Unity Ads, then AdMob; when none reports ready, Unity
		// Ads is still asked to show.
		if (AppLovin.HasPreloadedInterstitial())
		{
			ShowAppLovinInterstitial();
		}
		else if (Advertisement.IsReady())
		{
			ShowUnityAdsInterstitial();
		}
		else if (adMobInterstitial.IsLoaded())
		{
			ShowAdMobInterstitial();
		}
        else
        {
            ShowUnityAdsInterstitial();
        }

        CurrentType = "MMENU";
        AnalyticsManager.MainMenuInterstitialShown();
    }

    public void ShowInterstitialAd(Action complete)
    {
        // With ads off the callback runs immediately, so the game flow that waits on it still
        // continues.
        if (!SettingsManager.GetBoolValue(SettingType.TurnOnAds)) { if (complete != null) complete(); return; }

		AnalyticsManager.DidVideoAdShown();
        CompleteAction = complete;
        // A game interstitial has no type, so its clicks are reported as game clicks.
        CurrentType = string.Empty;

        InterstitialsCount++;
        // Example: calls one to three raise the count to 1, 2 and 3 and go to AdMob or Unity Ads;
        // the fourth call reaches 4, resets the count to 0 and tries AppLovin first.
        if (InterstitialsCount >= 4)
        {
            InterstitialsCount = 0;

			if (AppLovin.HasPreloadedInterstitial ())
			{
				ShowAppLovinInterstitial();
			}
			else if (Advertisement.IsReady())
			{
				ShowUnityAdsInterstitial();
			}
			else if (adMobInterstitial.IsLoaded())
			{
				ShowAdMobInterstitial();
			}
            else
            {
                ShowUnityAdsInterstitial();
            }
        }
        else
        {
            if (adMobInterstitial.IsLoaded())
            {
                ShowAdMobInterstitial();
            }
            else
            {
                ShowUnityAdsInterstitial();
            }
        }
    }

    public void ShowRewardedAd(Action successfullyShow)
    {
        if (!SettingsManager.GetBoolValue(SettingType.TurnOnAds)) { if (successfullyShow != null) successfullyShow(); return; }

        CompleteAction = successfullyShow;

        CurrentType = "RESULTSCR";


		// Rewarded video goes to AppLovin when its rewarded ad is loaded, otherwise to the Unity
		// Ads placement rewardedVideo.
		if (AppLovin.IsIncentInterstitialReady ())
		{
			ShowAppLovinRewardedVideo();
		}
		else
		{
			ShowUnityAdsRewardedVideo();
		}
    }


    void ShowUnityAdsInterstitial()
    {
        ShowOptions options = new ShowOptions { resultCallback = HandleCompleteResult };
        Advertisement.Show(options);
    }

    void ShowUnityAdsRewardedVideo()
    {
        ShowOptions options = new ShowOptions { resultCallback = HandleRewardResult };
        Advertisement.Show("rewardedVideo", options);//rewardedVideo
    }

    /// <summary>
    /// Runs the callback only on Finished; after Skipped or Failed, CompleteAction stays stored and
    /// is not called here.
    /// </summary>
    void HandleRewardResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                if (CompleteAction != null)
                {
                    CompleteAction();
                    CompleteAction = null;
                }
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Crashlytics.Log("Unity Ad failed to be shown");
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    /// <summary>
    /// Used for interstitials: the callback runs for every result, failed included, so the game
    /// continues whether or not an ad played.
    /// </summary>
    void HandleCompleteResult(ShowResult result)
    {
        if (result == ShowResult.Failed)
        {
            Crashlytics.Log("Unity Ad failed to be shown");
            Debug.LogError("The ad failed to be shown.");
        }

        if (CompleteAction != null)
        {
            CompleteAction();
            CompleteAction = null;
        }
    }

    #region AppLovin

	void InitAppLovin()
	{
		AppLovin.InitializeSdk ();
		AppLovin.SetTestAdsEnabled ("false");
		AppLovin.SetIsAgeRestrictedUser ("true");

		AppLovin.PreloadInterstitial ();
		AppLovin.LoadRewardedInterstitial ();

		// Registers the GameObject named AdsManager as the AppLovin listener; its events arrive in
		// onAppLovinEventReceived.
		AppLovin.SetUnityAdListener ("AdsManager");
	}

	void ShowAppLovinInterstitial()
	{
		AppLovin.ShowInterstitial ();
	}

	void ShowAppLovinRewardedVideo()
	{
		AppLovin.ShowRewardedInterstitial ();
	}

	/// <summary>
	/// Matches event names by substring. Click reporting is checked separately from the load and
	/// hide cases, and only MMENU and RESULTSCR clicks are logged, so an empty type reports nothing
	/// here.
	/// </summary>
	void onAppLovinEventReceived(string ev)
	{
		if (ev.Contains("CLICKED"))
		{
            if (CurrentType.Equals("MMENU"))
                AnalyticsManager.MainMenuInterstitialClicked();
            if (CurrentType.Equals("RESULTSCR"))
                AnalyticsManager.ResultsClickedRewardedInterstitial();
		}

		// A failed interstitial load releases the waiting caller; a failed rewarded load below
		// only logs, leaving the callback pending.
		if (ev.Contains("LOADINTERFAILED"))
		{
            Fabric.Crashlytics.Crashlytics.Log("AppLovin interstitial failed");

			if (CompleteAction != null)
			{
				CompleteAction();
				CompleteAction = null;
			}
		}

		else if (ev.Contains("LOADREWARDEDFAILED"))
		{
            Fabric.Crashlytics.Crashlytics.Log("AppLovin rewarded failed");
		}

		else if (ev.Contains("HIDDENREWARDED"))
		{
			// Each hidden ad starts loading its replacement before the callback runs.
			AppLovin.LoadRewardedInterstitial ();

			if (CompleteAction != null)
			{
				CompleteAction();
				CompleteAction = null;
			}
		}

		else if (ev.Contains("HIDDENINTER"))
		{
			AppLovin.PreloadInterstitial ();

			if (CompleteAction != null)
			{
				CompleteAction();
				CompleteAction = null;
			}
		}
	}

	#endregion

	#region AdMob

	void InitAdMob()
    {
        string appId = "ADMOB_APP_ID";

		MobileAds.Initialize(appId);
        
        
        LoadAdMobInterstitial();
    }

    /// <summary>
    /// Creates a new bottom-anchored standard banner on every call; its loaded and
    /// leave-application events feed the banner analytics.
    /// </summary>
    public void ShowNewBanner()
    {
        if (!SettingsManager.GetBoolValue(SettingType.TurnOnAds)) return;

        string bannerId = ReleaseAdMobBannerId;

        adMobBanner = new GoogleMobileAds.Api.BannerView(bannerId, GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().AddExtra("max_ad_content_rating", "T").Build();
        adMobBanner.LoadAd(request);

        adMobBanner.OnAdLoaded += BannerLoaded;
        adMobBanner.OnAdLeavingApplication += BannerClicked;
    }

    /// <summary>
    /// Any previous interstitial is destroyed before the replacement is created, and the handlers
    /// are attached to the new instance only.
    /// </summary>
    void LoadAdMobInterstitial()
    {
        string interstitialId = ReleaseAdMobInterstitialId;

        if (adMobInterstitial != null)
        {
            adMobInterstitial.Destroy();
            adMobInterstitial = null;
        }

        adMobInterstitial = new GoogleMobileAds.Api.InterstitialAd(interstitialId);
        AdRequest request = new AdRequest.Builder().AddExtra("max_ad_content_rating", "T").Build();
        adMobInterstitial.LoadAd(request);

        adMobInterstitial.OnAdClosed += HandleOnAdMobClosed;
        adMobInterstitial.OnAdFailedToLoad += HandleOnAdMobFailed;
        adMobInterstitial.OnAdLeavingApplication += HandleOnAdMobClicked;
    }

    void ShowAdMobInterstitial()
    {
        adMobInterstitial.Show();
    }

    void BannerClicked(object sender, EventArgs args)
	{
        AnalyticsManager.BannerClicked();
	}

    void BannerLoaded(object sender, EventArgs args)
	{
        AnalyticsManager.BannerShown();
	}

    /// <summary>
    /// A failed load is not retried here; the pending callback is run so the caller is not left
    /// waiting.
    /// </summary>
    void HandleOnAdMobFailed(object sender, EventArgs args)
    {
        Crashlytics.Log("AdMob interstitial failed");

        if (CompleteAction != null)
        {
            CompleteAction();
            CompleteAction = null;
        }
    }

    void HandleOnAdMobClicked(object sender, EventArgs args)
    {
        if (CurrentType.Equals("MMENU"))
            AnalyticsManager.MainMenuInterstitialClicked();
        else if (CurrentType.Equals("RESULTSCR"))
            AnalyticsManager.ResultsClickedRewardedInterstitial();
        else
            AnalyticsManager.GameClickedInterstitial();
    }

    /// <summary>
    /// Destroys the shown ad, runs the callback, then starts loading the next one; because the
    /// field is already null, LoadAdMobInterstitial skips its own Destroy.
    /// </summary>
    void HandleOnAdMobClosed(object sender, EventArgs args)
    {
        adMobInterstitial.Destroy();
        adMobInterstitial = null;

        if (CompleteAction != null)
        {
            CompleteAction();
            CompleteAction = null;
        }

        LoadAdMobInterstitial();
    }

    #endregion
}

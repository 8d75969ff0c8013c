// Stand-in for the legacy AppLovin Unity plugin's static API (no ad is ever ready here; not AppLovin's code).
using System;
using UnityEngine;

public static class AppLovin
{
    /// <summary>
    /// Test only: makes HasPreloadedInterstitial true; ShowInterstitial then sends DISPLAYEDINTER and HIDDENINTER
    /// to the listener. Back to false on Host.Reset.
    /// </summary>
    public static bool TestInterstitialReady;

    /// <summary>
    /// Test only: makes IsIncentInterstitialReady true; ShowRewardedInterstitial then sends DISPLAYEDREWARDED,
    /// REWARDAPPROVEDINFO and HIDDENREWARDED to the listener. Back to false on Host.Reset.
    /// </summary>
    public static bool TestRewardedReady;

    private static string listener;

    static AppLovin()
    {
        Host.Resetting += () =>
        {
            TestInterstitialReady = false;
            TestRewardedReady = false;
            listener = null;
        };
    }

    public static void InitializeSdk()
    {
        Console.WriteLine("[AppLovin] InitializeSdk");
    }

    public static void SetTestAdsEnabled(string enabled)
    {
        Console.WriteLine("[AppLovin] SetTestAdsEnabled " + enabled);
    }

    public static void SetIsAgeRestrictedUser(string isAgeRestricted)
    {
        Console.WriteLine("[AppLovin] SetIsAgeRestrictedUser " + isAgeRestricted);
    }

    public static void PreloadInterstitial()
    {
        Console.WriteLine("[AppLovin] PreloadInterstitial (no ad here)");
    }

    public static void LoadRewardedInterstitial()
    {
        Console.WriteLine("[AppLovin] LoadRewardedInterstitial (no ad here)");
    }

    /// <summary>
    /// Events go by SendMessage("onAppLovinEventReceived", event) to the active GameObject of this name.
    /// </summary>
    public static void SetUnityAdListener(string gameObjectName)
    {
        listener = gameObjectName;
        Console.WriteLine("[AppLovin] SetUnityAdListener " + gameObjectName);
    }

    public static bool HasPreloadedInterstitial()
    {
        Console.WriteLine("[AppLovin] HasPreloadedInterstitial " + TestInterstitialReady);
        return TestInterstitialReady;
    }

    public static bool IsIncentInterstitialReady()
    {
        Console.WriteLine("[AppLovin] IsIncentInterstitialReady " + TestRewardedReady);
        return TestRewardedReady;
    }

    public static void ShowInterstitial()
    {
        Console.WriteLine("[AppLovin] ShowInterstitial" + (TestInterstitialReady ? "" : " (none ready)"));
        if (TestInterstitialReady)
        {
            TestSendEvent("DISPLAYEDINTER");
            TestSendEvent("HIDDENINTER");
        }
    }

    public static void ShowRewardedInterstitial()
    {
        Console.WriteLine("[AppLovin] ShowRewardedInterstitial" + (TestRewardedReady ? "" : " (none ready)"));
        if (TestRewardedReady)
        {
            TestSendEvent("DISPLAYEDREWARDED");
            TestSendEvent("REWARDAPPROVEDINFO");
            TestSendEvent("HIDDENREWARDED");
        }
    }

    /// <summary>
    /// Test only (also used by the Show calls above): sends an event string (e.g. "CLICKED", "LOADINTERFAILED") to the
    /// listener object set by SetUnityAdListener, if it exists.
    /// </summary>
    public static void TestSendEvent(string ev)
    {
        if (listener == null)
        {
            return;
        }
        GameObject target = GameObject.Find(listener);
        if (target != null)
        {
            target.SendMessage("onAppLovinEventReceived", ev);
        }
    }
}

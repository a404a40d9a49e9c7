/*
 * Decides when to show a rate-the-app dialog. Settings are read once, on the first call, and an
 * empty link turns the feature off. Showing the dialog needs a last response other than
 * DontAskAgain, plus either a response of Ask or a build version that differs from the stored one.
 * CheckTime must also allow it, and it keeps the next allowed time stamp in UserData.
 */
using UnityEngine;

public class AppRating
{
    static bool mInitialized = false;
    static int mSecondsToInitialDisplay;
    static int mSecondsToSubsequentDisplay;
    static string mTitle;
    static string mLink;

    static public void DisplayDialogIfAppropriate()
    {
        if (!mInitialized)
        {
            ConfigData appReviewConfig = ConfigData.GetRootConfig("apprating");
            mTitle = appReviewConfig.GetString("title");
            ConfigData config = appReviewConfig.GetPlatform();

            // Minutes become whole seconds rounded up: 2.5 minutes gives 150, and 0.01 gives 1.
            mSecondsToInitialDisplay = Mathf.CeilToInt(config.GetFloat("minutesToInitialDisplay") * 60.0f);
            mSecondsToSubsequentDisplay = Mathf.CeilToInt(config.GetFloat("minutesToSubsequentDisplay") * 60.0f);
            mLink = config.GetString("link");

            mInitialized = true;
        }

        if (mLink != string.Empty)
        {
            NordeniaSystemUtils.AppRatingResponse appResponse = NordeniaSystemUtils.GetLastAppRatingResponse();
            if (appResponse != NordeniaSystemUtils.AppRatingResponse.DontAskAgain)
            {
                // A build version unlike the one stored asks again even after an earlier rating,
                // but not after DontAskAgain.
                bool resetPopup = CheckForNewBuildVersion();
                if (resetPopup || appResponse == NordeniaSystemUtils.AppRatingResponse.Ask)
                {
                    if (CheckTime())
                    {
                        NordeniaSystemUtils.ShowAppRatingDialog(mLink, mTitle);

                        if (resetPopup)
                        {
                            // The build version is stored only after the dialog is shown, so a new
                            // build keeps asking until CheckTime lets it through.
                            SetBuildVersion();
                        }
                    }
                }
            }
        }
    }

    static bool CheckForNewBuildVersion()
    {
        return NordeniaSystemUtils.GetBuildVersion() != UserData.GetString("RateApp_LastBuildVersion");
    }

    static void SetBuildVersion()
    {
        UserData.SetString("RateApp_LastBuildVersion", NordeniaSystemUtils.GetBuildVersion());
    }

    static bool CheckTime()
    {
        bool showRateApp = false;
        int curTime = GetTimeStamp();
        int nextTimeToAsk = UserData.GetInt("RateApp_NextTimeToAsk");

        // A stored 0 means nothing is scheduled yet. This first call only schedules the first
        // showing at now plus the initial delay and returns false.
        if (nextTimeToAsk == 0)
        {
            UserData.SetInt("RateApp_NextTimeToAsk", curTime + mSecondsToInitialDisplay);
        }
        else
        {
            if (curTime >= nextTimeToAsk)
            {
                showRateApp = true;
                UserData.SetInt("RateApp_NextTimeToAsk", curTime + mSecondsToSubsequentDisplay);
            }
        }

        return showRateApp;
    }

    static public int GetTimeStamp()
    {
        System.DateTime Jan1st1970 = new System.DateTime(1970, 1, 1, 0, 0, 0);
        long curDiff = System.DateTime.Now.Ticks - Jan1st1970.Ticks;
        // Seconds since 1970 on the local clock: ticks are 100 ns, so the tick difference divided
        // by TicksPerSecond (10,000,000) gives whole seconds, cast to int.
        return (int)(curDiff / System.TimeSpan.TicksPerSecond);
    }
}

/*
 * Decides whether to show the app-rating dialog and keeps the scheduling state in UserData across
 * runs. The first call reads the "apprating" config section, taking the title from that section
 * and the link and minute intervals from its android child. The dialog shows only when a link is
 * set, the last stored response isn't DontAskAgain, either the build version differs from the
 * stored one or the response is Pending, and the stored next-ask time has passed.
 */
using UnityEngine;

namespace eltero
{
public class AppRating
{
	static int mSecondsToInitialDisplay;
	static int mSecondsToSubsequentDisplay;
	static string mTitle;
	static string mLink;

	/// <summary>
	/// Config is read once, on the first call; later config reloads don't change these values.
	/// </summary>
	static bool mInitialized = false;

	public static bool DisplayDialogIfAppropriate()
	{
		bool returnValue = false;

		if(!mInitialized)
		{
			var appRatingConfig = Config.GetRootConfig("apprating");
			mTitle = appRatingConfig.GetString("title");
			var nordeniaConfig = appRatingConfig.GetPlatform();
			// Minutes become whole seconds, rounded up: 2.5 minutes gives 150 seconds and 0.01
			// gives ceil(0.6) = 1; a missing key reads as 0.
			mSecondsToInitialDisplay 	= Mathf.CeilToInt(nordeniaConfig.GetFloat("minutesToInitialDisplay")*60);
			mSecondsToSubsequentDisplay	= Mathf.CeilToInt(nordeniaConfig.GetFloat("minutesToSubsequentDisplay")*60);
			mLink = nordeniaConfig.GetString("link");

			mInitialized = true;
		}
		// Config.GetString returns string.Empty for a missing key, so with no "link" nothing is
		// shown and the timer is never touched.
		if(mLink != string.Empty)
		{
			NordeniaSystemUtils.AppRatingResponse lastResponse = NordeniaSystemUtils.GetLastAppRatingResponse();
			if(lastResponse != NordeniaSystemUtils.AppRatingResponse.DontAskAgain)
			{
				bool newBuildVersion = CheckForNewBuildVersion();
				if(newBuildVersion || lastResponse == NordeniaSystemUtils.AppRatingResponse.Pending)
				{
					if(CheckTime())
					{
						NordeniaSystemUtils.ShowAppRatingDialog(mLink, mTitle);
						// The new build version is stored only once the dialog has shown, so a
						// build keeps counting as new until it actually gets its prompt.
						if(newBuildVersion)
						{
							SetBuildVersion();
						}
						returnValue = true;
					}
				}
			}
		}
		return returnValue;
	}

	static bool CheckForNewBuildVersion()
	{
		return (NordeniaSystemUtils.GetBuildVersion() != UserData.GetString("RateApp_LastBuildVersion"));
	}

	static void SetBuildVersion()
	{
		UserData.SetString("RateApp_LastBuildVersion", NordeniaSystemUtils.GetBuildVersion());
	}

	static bool CheckTime()
	{
		bool returnValue = false;
		int timeStamp = GetTimeStamp();
		int nextTimeToAsk = UserData.GetInt("RateApp_NextTimeToAsk");
		// Zero means nothing is scheduled yet: this call only arms the timer and returns false, so
		// the dialog never shows on the first qualifying call.
		if(nextTimeToAsk == 0)
		{
			UserData.SetInt("RateApp_NextTimeToAsk", timeStamp + mSecondsToInitialDisplay);
		}else if(timeStamp >= nextTimeToAsk)
		{
			returnValue = true;
			UserData.SetInt("RateApp_NextTimeToAsk", timeStamp + mSecondsToSubsequentDisplay);
		}
		return returnValue;
	}

	public static int GetTimeStamp()
	{
		System.DateTime baseTime = new System.DateTime(1970,1,1);
		// Ticks are 100 ns each, so dividing by 10,000,000 gives whole seconds since 1970-01-01 on
		// the local clock, cast to int.
		return (int)((System.DateTime.Now.Ticks - baseTime.Ticks)/10000000);
	}
}
}

/*
 * These tests cover the rate-this-game prompt. The first call only schedules a time to ask.
 * Answering "Later" reschedules it; "Rate" opens the configured link and silences the prompt until
 * the stored build version differs. "Don't ask again" silences it for good, and an empty link
 * turns the feature off. AskWhenDue forces the stored asking time into the past before each call,
 * so the tests need no waiting.
 */
using System.Xml;
using UnityEngine;
using Xunit;

public class AppRatingTests : GameTest
{
	/// <summary>
	/// The UserData key holding the time stamp at which the prompt may next show. A value of 0 is
	/// what the last test reads when nothing was scheduled.
	/// </summary>
	const string NextKey = "RateApp_NextTimeToAsk";

	// What the player sees after a call once the asking time has passed.
	static NativeDialogs.Dialog AskWhenDue()
	{
		// One tick before the current AppRating time stamp makes the prompt due. The return value
		// is null when no dialog opened.
		UserData.SetInt(NextKey, AppRating.GetTimeStamp() - 1);
		AppRating.DisplayDialogIfAppropriate();
		return NativeDialogs.Instance.Current;
	}

	static void Answer(string button)
	{
		// One frame is run after answering, and the tests then read the answer's effects from
		// UserData and Host.
		NativeDialogs.Instance.Answer(button);
		Host.Frame();
	}

	[Fact]
	public void FirstCallSchedulesLaterCallShows()
	{
		ConfigData.Load("config");
		AppRating.DisplayDialogIfAppropriate();
		Assert.Null(NativeDialogs.Instance.Current);
		// The first call schedules 600 ahead of the time stamp; the range of 598 to 600 allows for
		// the clock moving before the check.
		Assert.InRange(UserData.GetInt(NextKey) - AppRating.GetTimeStamp(), 598, 600);

		NativeDialogs.Dialog dialog = AskWhenDue();
		Assert.Equal("Rate this game", dialog.Title);
		// "Later" records the Ask response and pushes the next time 3600 ahead. Forcing it due
		// again shows the dialog again.
		Answer("Later");
		Assert.Equal(NordeniaSystemUtils.AppRatingResponse.Ask, NordeniaSystemUtils.GetLastAppRatingResponse());
		Assert.InRange(UserData.GetInt(NextKey) - AppRating.GetTimeStamp(), 3598, 3600);
		Assert.NotNull(AskWhenDue());
	}

	[Fact]
	public void RatingWaitsForNewBuildAndDontAskAgainStopsIt()
	{
		ConfigData.Load("config");
		AskWhenDue();
		Answer("Rate");
		// "Rate" opens the configured link once. After that, even a due time shows nothing while
		// the build version is unchanged.
		Assert.Equal(new[] { "http://127.0.0.1:8421/rate" }, Host.OpenedUrls);
		Assert.Null(AskWhenDue());

		// A stored build version that differs from the current one brings the prompt back, and
		// showing it writes the current version. Later, setting yet another version does not undo
		// "Don't ask again", and no second link is opened.
		UserData.SetString("RateApp_LastBuildVersion", "0.9");
		Assert.NotNull(AskWhenDue());
		Assert.Equal(NordeniaSystemUtils.GetBuildVersion(), UserData.GetString("RateApp_LastBuildVersion"));
		Answer("Don't ask again");
		UserData.SetString("RateApp_LastBuildVersion", "0.8");
		Assert.Null(AskWhenDue());
		Assert.Single(Host.OpenedUrls);
	}

	[Fact]
	public void EmptyLinkTurnsItOff()
	{
		// The config is edited in memory: the android apprating link is set to empty, then the
		// element is loaded directly instead of by name.
		XmlDocument doc = new XmlDocument();
		doc.Load(System.IO.Path.Combine(Host.ResourcesPath, "config.xml"));
		((XmlElement)doc.SelectSingleNode("/config/apprating/android")).SetAttribute("link", "");
		ConfigData.Load(doc["config"]);
		AppRating.DisplayDialogIfAppropriate();
		// With no link, the first call schedules nothing, so the key stays 0, and even a due time
		// shows no dialog.
		Assert.Equal(0, UserData.GetInt(NextKey));
		Assert.Null(AskWhenDue());
	}
}

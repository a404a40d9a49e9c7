// Stand-in for the OpenFeint plugin for Android: Init signs the user in on a later frame (unless the host refuses
// it with FailSignIn; the dashboard then offers the sign-in again); unlocked achievements and submitted scores are
// kept for the host to read, as are the screens opened.
using System.Collections.Generic;

public static class OpenFeint
{
	public enum DisplayOrientation
	{
		EitherPortraitOrLandscape
	}
}

public class OpenFeintFacade
{
	public static bool FailSignIn;
	static bool initialized, loggedIn;
	public static readonly List<int> Achievements = new List<int>();
	public static readonly List<(string Leaderboard, int Score)> Scores = new List<(string Leaderboard, int Score)>();
	public static readonly List<string> Shown = new List<string>();

	public bool isInitialized() { return initialized; }
	public bool isUserLoggedIn() { return loggedIn; }

	public void Init(string appName, string appKey, string appSecret, string appId, OpenFeint.DisplayOrientation orientation)
	{
		initialized = true;
		SignIn();
	}

	public void OpenDashboard()
	{
		Shown.Add("dashboard");
		if (!loggedIn)
			SignIn();
	}

	public void LaunchAchievements() { Shown.Add("achievements"); }
	public void LaunchLeaderboards() { Shown.Add("leaderboards"); }
	public void UnlockAchievement(int achievementId) { Achievements.Add(achievementId); }
	public void SubmitScore(string leaderboardId, int score) { Scores.Add((leaderboardId, score)); }

	static void SignIn()
	{
		PluginHost.Later(() => loggedIn = !FailSignIn);
	}

	internal static void Reset()
	{
		FailSignIn = initialized = loggedIn = false;
		Achievements.Clear();
		Scores.Clear();
		Shown.Clear();
	}
}

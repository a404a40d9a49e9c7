// Stand-in for the Game Center plugin for iOS (binding and event manager): the local player signs in, reported
// achievements and scores are kept for the host to read, and results come back through the manager's events on a
// later frame. The host may refuse the sign-in (FailSignIn).
using System;
using System.Collections.Generic;

public enum GameCenterLeaderboardTimeScope
{
	AllTime
}

public static class GameCenterBinding
{
	public static bool FailSignIn;
	static bool authenticated;
	public static readonly List<(string Id, float Percent)> Achievements = new List<(string Id, float Percent)>();
	public static readonly List<(string Leaderboard, long Score)> Scores = new List<(string Leaderboard, long Score)>();
	public static readonly List<string> Shown = new List<string>();

	public static bool isGameCenterAvailable() { return true; }
	public static bool isPlayerAuthenticated() { return authenticated; }

	public static void authenticateLocalPlayer()
	{
		PluginHost.Later(() =>
		{
			authenticated = !FailSignIn;
			if (!authenticated)
				GameCenterManager.SignInFailed("the player did not sign in");
		});
	}

	public static void reportAchievement(string identifier, float percentComplete)
	{
		PluginHost.Later(() =>
		{
			if (authenticated)
				Achievements.Add((identifier, percentComplete));
			GameCenterManager.AchievementReported(identifier, authenticated);
		});
	}

	public static void reportScore(long score, string leaderboardId)
	{
		PluginHost.Later(() =>
		{
			if (authenticated)
				Scores.Add((leaderboardId, score));
			GameCenterManager.ScoreReported(leaderboardId, authenticated);
		});
	}

	/// <summary>
	/// These two only record the request in Shown and display nothing, whereas the real binding
	/// opens Game Center's achievements or leaderboard view.
	/// </summary>
	public static void showAchievements() { Shown.Add("achievements"); }
	public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope timeScope) { Shown.Add("leaderboards " + timeScope); }

	internal static void Reset()
	{
		FailSignIn = authenticated = false;
		Achievements.Clear();
		Scores.Clear();
		Shown.Clear();
		GameCenterManager.Reset();
	}
}

public static class GameCenterManager
{
	public static event Action<string> reportAchievementFinished, reportAchievementFailed, reportScoreFinished, reportScoreFailed;
	/// <summary>
	/// Nothing in this stub raises loadPlayerDataFailed or playerLoggedOut, and only Reset clears
	/// them, while the real manager raises them when those things happen.
	/// </summary>
	public static event Action<string> loadPlayerDataFailed, playerFailedToAuthenticate;
	public static event Action playerLoggedOut;

	internal static void SignInFailed(string error) { playerFailedToAuthenticate?.Invoke(error); }

	internal static void AchievementReported(string identifier, bool kept)
	{
		if (kept) reportAchievementFinished?.Invoke(identifier);
		else reportAchievementFailed?.Invoke("not signed in");
	}

	internal static void ScoreReported(string leaderboardId, bool kept)
	{
		if (kept) reportScoreFinished?.Invoke(leaderboardId);
		else reportScoreFailed?.Invoke("not signed in");
	}

	internal static void Reset()
	{
		reportAchievementFinished = reportAchievementFailed = reportScoreFinished = reportScoreFailed = null;
		loadPlayerDataFailed = playerFailedToAuthenticate = null;
		playerLoggedOut = null;
	}
}

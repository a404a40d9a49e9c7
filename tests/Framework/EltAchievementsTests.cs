/*
 * Checks that eltero's achievements manager queues completed achievements and leaderboard scores
 * while it is not logged in. It posts them once a login succeeds and keeps the queue in
 * PlayerPrefs across restarts. Saved forces a save and returns the stored text: each achievement
 * followed by "|", a newline, then each "board,score|". An empty queue is just "\n".
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Achievements = eltero.AchievementsMgr;

public class EltAchievementsTests : GameTest
{
	static string Saved()
	{
		Achievements.SaveState();
		return PlayerPrefs.GetString("AchievementsMgr_vesion2");
	}

	[Fact]
	public void QueuedWhileLoggedOutAndPostedOnceLoggedIn()
	{
		var logins = new List<bool>();
		Achievements.LoginEvent += logins.Add;
		Achievements.SetAchievementCompleted("first_ride");
		Achievements.UpdateLeaderboardScore("high_score", 120);
		// The first call creates the manager's scene object under this name.
		Assert.NotNull(GameObject.Find("eltero.AchievementsMgr_Instance"));
		Assert.Equal(new[] { "first_ride", "level_maker", "ghost_buster" }, Achievements.GetAchievementsList());
		Assert.Equal("Beat a ghost.", Achievements.GetAchievementInfo("ghost_buster").description);
		Host.RunSeconds(3);
		// Three seconds logged out still leave both items queued.
		Assert.Equal("first_ride|\nhigh_score,120|", Saved());

		Achievements.Login();
		Assert.Equal(new[] { true }, logins);
		Assert.True(Achievements.IsLoggedIn);
		Application.LoadLevel("Menu");
		Host.RunSeconds(1.5f);
		// After login and a level load, the queue is sent and empties to "\n".
		Assert.Equal("\n", Saved());
	}

	[Fact]
	public void UnknownNamesOfflineQueueAndTheNextStart()
	{
		Achievements.SetAchievementCompleted("nope");
		Achievements.UpdateLeaderboardScore("nope", 5);
		Assert.Contains("Error: AchievementsMgr: no achievement found for: nope", Host.Logs);
		Assert.Contains("Warning: AchievementsMgr: UpdateLeaderboardScore: *** no leaderboard called: nope", Host.Logs);
		Achievements.UpdateLeaderboardScore("best_time", 0);
		// Unknown names are logged and not queued, and a score of 0 is not queued either.
		Assert.Equal("\n", Saved());

		Host.Reachability = NetworkReachability.NotReachable;
		Achievements.Login();
		Achievements.SetAchievementCompleted("ghost_buster");
		Achievements.UpdateLeaderboardScore("best_time", 55);
		// Without network the login does not take effect, so 20 s later both items are still
		// waiting.
		Host.RunSeconds(20);
		Assert.Equal("ghost_buster|\nbest_time,55|", Saved());

		Restart();
		// A restart keeps the queue in PlayerPrefs but not the login.
		Assert.False(Achievements.IsLoggedIn);
		Assert.Equal("ghost_buster|\nbest_time,55|", Saved());
		Restart();
		Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Achievements.Login();
		Host.RunSeconds(1.5f);
		Assert.Equal("\n", Saved());
	}
}

/*
 * These tests cover the achievements manager. Completions and leaderboard scores are recorded at
 * once, but they reach the facade only after sign-in succeeds and the network is reachable. They
 * are saved by SaveState and read back after Restart. Each test drives simulated time with
 * Host.RunSeconds, then checks the ids the facade received, the screens it showed, and the event
 * strings left in JujuBase's private queues. The Events helper reads those queues through
 * reflection by field name, so renaming mPendingRequestsCritical, mPendingRequestsNonCritical,
 * eventName or eventDataJson breaks these tests rather than the build.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AchievementsTests : GameTest
{
	/// <summary>
	/// xUnit creates a new instance for each Fact, so every test begins with the config loaded
	/// before Init. The third test repeats this same order after Restart.
	/// </summary>
	public AchievementsTests()
	{
		ConfigData.Load("config");
		AchievementsMgr.Init();
	}

	// Name and data of the events waiting in one of JujuBase's queues.
	static string[] Events(string queue) =>
		((IEnumerable)typeof(JujuBase).GetField(queue, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Cast<object>()
			.Select(r => r.GetType().GetField("eventName").GetValue(r) + " " + r.GetType().GetField("eventDataJson").GetValue(r)).ToArray();

	[Fact]
	public void CompletionAndScoreArePostedOnceLoggedIn()
	{
		// Both calls come before Login, so they must be held until sign-in. After it, the facade
		// holds 1001 and ("2001", 100), which are the ids the config gives first_ride and
		// high_score.
		AchievementsMgr.SetAchievementCompleted("first_ride");
		AchievementsMgr.UpdateLeaderboardScore("high_score", 100);
		AchievementsMgr.Login();
		Host.RunSeconds(3);

		Assert.True(AchievementsMgr.IsLoggedIn);
		Assert.Equal(new[] { 1001 }, OpenFeintFacade.Achievements);
		Assert.Equal(new[] { ("2001", 100) }, OpenFeintFacade.Scores);
		// The event text is compared exactly. Achievement events are written with "name : " and
		// leaderboard events with "name: " and "score:" without a space. Both events are still in
		// their queues after posting: achievements go to the critical queue, scores to the
		// non-critical one.
		Assert.Equal(new[] { "achievement { name : first_ride}" }, Events("mPendingRequestsCritical"));
		Assert.Equal(new[] { "leaderboard { name: high_score, score:100}" }, Events("mPendingRequestsNonCritical"));
	}

	[Fact]
	public void PostsWaitForSignInAndNetwork()
	{
		// With sign-in failing, the view call below neither shows a screen nor posts the waiting
		// achievement.
		OpenFeintFacade.FailSignIn = true;
		AchievementsMgr.SetAchievementCompleted("level_maker");
		AchievementsMgr.ViewAchievements();
		Host.RunSeconds(2);
		Assert.False(AchievementsMgr.IsLoggedIn);
		Assert.Empty(OpenFeintFacade.Shown);
		Assert.Empty(OpenFeintFacade.Achievements);

		// Signed in again from the dashboard, but offline: the post stays waiting.
		OpenFeintFacade.FailSignIn = false;
		// Sign-in now succeeds but the host reports no network. The view call logs in and shows
		// the general dashboard, not the leaderboards, and the achievement stays unposted.
		Host.Reachability = NetworkReachability.NotReachable;
		AchievementsMgr.ViewLeaderboards();
		Host.RunSeconds(3);
		Assert.True(AchievementsMgr.IsLoggedIn);
		Assert.Equal(new[] { "dashboard" }, OpenFeintFacade.Shown);
		Assert.Empty(OpenFeintFacade.Achievements);

		Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Nothing is sent at the moment the network returns. The test only requires the waiting
		// post to go out within 16 simulated seconds, as id 1002 for level_maker.
		Host.RunSeconds(16);
		Assert.Equal(new[] { 1002 }, OpenFeintFacade.Achievements);

		// Once signed in, each view call opens its own screen at once; no time is run between the
		// calls and the check.
		AchievementsMgr.ViewAchievements();
		AchievementsMgr.ViewLeaderboards();
		Assert.Equal(new[] { "dashboard", "achievements", "leaderboards" }, OpenFeintFacade.Shown);
	}

	[Fact]
	public void StateAndWaitingPostsComeBackAtNextStart()
	{
		AchievementsMgr.SetAchievementCompleted("first_ride");
		AchievementsMgr.UpdateLeaderboardScore("best_time", 50);
		// An unknown board only logs this exact warning. The test checks it word for word, so
		// changing the message breaks this test.
		AchievementsMgr.UpdateLeaderboardScore("no_such_board", 1);
		Assert.Contains("Warning: AchievementsMgr: UpdateLeaderboardScore: *** no leaderboard called: no_such_board", Host.Logs);
		AchievementsMgr.SaveState();

		// Restart is followed by the same Load then Init order the constructor uses. The asserts
		// show that SaveState kept the completion and the best score of 50, while level_maker
		// remains incomplete.
		Restart();
		ConfigData.Load("config");
		AchievementsMgr.Init();
		Assert.True(AchievementsMgr.Instance.GetAchievementInfo("first_ride").completed);
		Assert.False(AchievementsMgr.Instance.GetAchievementInfo("level_maker").completed);
		Assert.Equal(50, AchievementsMgr.Instance.GetLeaderboardInfo("best_time").currentScore);

		// Done already: no second event; the saved posts go out after login.
		AchievementsMgr.SetAchievementCompleted("first_ride");
		// Completing first_ride again and sending the same score of 50 queue no new events. The
		// posts saved before Restart still go out after Login: best_time as ("2002", 50), next to
		// high_score's 2001 in the first test.
		AchievementsMgr.UpdateLeaderboardScore("best_time", 50);
		Assert.Empty(Events("mPendingRequestsCritical"));
		Assert.Empty(Events("mPendingRequestsNonCritical"));
		AchievementsMgr.Login();
		Host.RunSeconds(2);
		Assert.Equal(new[] { 1001 }, OpenFeintFacade.Achievements);
		Assert.Equal(new[] { ("2002", 50) }, OpenFeintFacade.Scores);
	}
}

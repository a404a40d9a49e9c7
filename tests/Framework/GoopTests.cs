/*
 * Checks GoopManager against the Goop service. The tests cover session start, title settings, the
 * event queues and their saving in PlayerPrefs, ghost uploads and queries, player names and
 * resets. GoopDriver starts the manager as the game does, and Goop_ is its shared instance. The
 * tests wait on its has_session, has_queued_events, busy and player_platform_uid flags before
 * asserting. EventIds lists the event ids the service received, in arrival order.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class GoopTests : GameTest
{
	static GoopManager Goop_ => GoopManager.instance;

	// The driver as GameStart adds it, run until it has a session and nothing left to send.
	static void StartDriver()
	{
		new GameObject("start").AddComponent<GoopDriver>();
		// Waits up to 10 s until the session exists, the queue is empty and no request is in
		// flight.
		Assert.True(Host.RunUntil(() => Goop_.has_session && !Goop_.has_queued_events && !Goop_.busy, 10));
	}

	static string[] EventIds() => Goop.Events.Select(e => e.event_id).ToArray();

	static void Login(string fbid, string name)
	{
		GoopDriver.notify_facebook_login(fbid, name);
		// The login counts as done once the platform uid matches the Facebook id and the manager
		// is idle.
		Assert.True(Host.RunUntil(() => Goop_.player_platform_uid == fbid && !Goop_.busy, 15));
	}

	[Fact]
	public void DriverStartsSessionSendsBootEventAndReadsTitleSettings()
	{
		// The setting is put on the service before the driver starts, so it arrives with the
		// session.
		Goop.SetTitleSetting("speed", "1.5");
		StartDriver();

		var boot = Assert.Single(Goop.Events);
		Assert.Equal("boot_event", boot.event_id);
		Assert.Equal(Goop_.player_id, boot.player_id);
		Assert.Equal("Android", boot.payload["platform"]);
		Assert.Equal("1.5", Goop_.get_title_setting_str("speed"));
		Assert.Equal(1.5, Goop_.get_title_setting_num("speed", 7));
		// A missing setting falls back to the given default of 7.
		Assert.Equal(7, Goop_.get_title_setting_num("missing", 7));
	}

	[Fact]
	public void EventsQueuedOfflineAreSavedEncodedAndSentAfterTheNextStart()
	{
		StartDriver();
		Host.Reachability = NetworkReachability.NotReachable;
		bool? answered = null;
		Goop_.send_collector_api_event("facebook", null);
		Goop_.set_achievement("first_flip", ok => answered = ok);
		Host.RunSeconds(2);
		// The callback reports success even though the event is only queued offline.
		Assert.True(answered);
		Assert.Equal(new[] { "boot_event" }, EventIds());

		GoopDriver.flush_player_data();
		string saved = PlayerPrefs.GetString("eltero_goop_blobs");
		// The saved queue is encoded, so the achievement id is not visible in the stored text.
		Assert.DoesNotContain("first_flip", saved);

		Restart();
		// The next start reads the saved queue and removes the key.
		Assert.False(PlayerPrefs.HasKey("eltero_goop_blobs"));
		Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		StartDriver();
		// the normal queue (saved, then this start's boot event) goes before the spam queue
		Assert.Equal(new[] { "boot_event", "achievement", "boot_event", "collectors_api" }, EventIds());
		Hashtable achievement = (Hashtable)Goop.Events[1].payload["achievement"];
		Assert.Equal("first_flip", achievement["achievement_id"]);
		Assert.Equal(true, achievement["complete"]);
		// Passing null as the error gives an empty api_error in the payload.
		Assert.Equal("", Goop.Events[3].payload["api_error"]);

		// a changed copy is dropped at the next start
		Host.Reachability = NetworkReachability.NotReachable;
		Goop_.set_achievement("second");
		GoopDriver.flush_player_data();
		// Appending one character changes the saved copy, so the next start discards it instead of
		// restoring it.
		PlayerPrefs.SetString("eltero_goop_blobs", PlayerPrefs.GetString("eltero_goop_blobs") + "x");
		Restart();
		Assert.False(Goop_.has_queued_events);
	}

	[Fact]
	public void QueueKeepsTheNewest1000Events()
	{
		Host.Reachability = NetworkReachability.NotReachable;
		// This queues 1001 events, a0 to a1000.
		for (int i = 0; i <= 1000; i++)
			Goop_.set_achievement("a" + i);
		Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// No driver runs here, so the session is refreshed and the queue drained by hand, one
		// event per frame.
		Goop_.refresh_session();
		Host.Frame();
		while (Goop_.has_queued_events)
		{
			Goop_.process_next_queued_event();
			Host.Frame();
		}
		Assert.Equal(1000, Goop.Events.Count);
		// The queue holds at most 1000 events, so the oldest one, a0, was dropped.
		Assert.Equal("a1", ((Hashtable)Goop.Events[0].payload["achievement"])["achievement_id"]);
		Assert.Equal("a1000", ((Hashtable)Goop.Events[999].payload["achievement"])["achievement_id"]);
	}

	[Fact]
	public void GhostsAreUploadedAndFoundAgain()
	{
		StartDriver();
		bool? sent = null;
		Goop_.send_ghost("Z2hvc3Qx", 2, 3, 900, 12.3456f, 3, 1, ok => sent = ok);
		Host.Frame();
		// Before any Facebook login the ghost is refused and no blob is sent.
		Assert.False(sent);
		Assert.DoesNotContain("blob", EventIds());

		Login("fb1", "Ann");
		string ann = Goop_.player_id;
		Goop_.send_ghost("Z2hvc3Qx", 2, 3, 900, 12.3456f, 3, 1, ok => sent = ok);
		Host.Frames(3);
		Assert.True(sent);
		Login("fb2", "Bob");
		string bob = Goop_.player_id;
		Goop_.send_ghost("Z2hvc3Qy", 2, 3, 500, 10.5f, 2, 4);
		Host.Frames(3);
		// Skip(1) passes over the boot event; each accepted ghost sends a blob followed by its
		// rank.
		Assert.Equal(new[] { "blob", "ghost_rank", "blob", "ghost_rank" }, EventIds().Skip(1));

		GoopManager.GhostInfo[] byTime = null, byScore = null;
		Goop_.get_top_ghost_info(g => byTime = g, 2, 3, GoopManager.GhostRankingType.time, 0, 10);
		Goop_.get_top_ghost_info(g => byScore = g, 2, 3, GoopManager.GhostRankingType.score, 0, 1);
		Host.Frames(4);
		// The service's order is not checked, so results are sorted by Facebook id first.
		byTime = byTime.OrderBy(g => g.facebook_id).ToArray();
		Assert.Equal(new[] { "fb1", "fb2" }, byTime.Select(g => g.facebook_id));
		Assert.Equal(new[] { ann, bob }, byTime.Select(g => g.player_id));
		Assert.Equal(new[] { 900, 500 }, byTime.Select(g => g.score));
		// 12.3456 comes back as 12.345, cut to three decimals rather than rounded up.
		Assert.Equal(new[] { 12.345f, 10.5f }, byTime.Select(g => g.time));
		Assert.Equal(new[] { 1, 4 }, byTime.Select(g => g.rider));
		// Asking for one result by score returns the top score, Ann's 900.
		Assert.Equal("fb1", Assert.Single(byScore).facebook_id);

		string data = null, found = null, none = "x";
		Goop_.get_ghost(d => data = d, byScore[0].ghost_id);
		// The pattern names world, level and player, so it matches only Bob's ghost.
		Goop_.get_ghost_with_blob_pattern("ghost.v1.world.2.level.3.user." + bob + ".*", d => found = d);
		Goop_.get_ghost_with_blob_pattern("ghost.v1.world.9.*", d => none = d);
		Host.Frames(3);
		Assert.Equal("Z2hvc3Qx", data);
		Assert.Equal("Z2hvc3Qy", found);
		// none starts as "x", so null shows the callback ran with no match.
		Assert.Null(none);
	}

	[Fact]
	public void PlayerNamesFollowTheirIds()
	{
		StartDriver();
		string me = Goop_.player_id;
		Goop.SetDisplayName(me, "Ann");
		string[] names = null;
		Goop_.get_player_names(n => names = n, new[] { "nobody", me });
		Host.Frames(3);
		// Names come back in the order of the ids asked for, with "" for an unknown id.
		Assert.Equal(new[] { "", "Ann" }, names);
	}

	[Fact]
	public void DriverResetEndsTheSessionAndStartsAnother()
	{
		StartDriver();
		Login("fb1", "Ann");
		Assert.True(Goop_.is_facebook_session);
		Goop_.ping_session();
		GoopDriver.notify_reset();
		// The reset takes effect on the next frame, so the session still exists right after the
		// call.
		Assert.True(Goop_.has_session);
		Host.Frame();
		Assert.False(Goop_.has_session);
		Assert.True(Host.RunUntil(() => Goop_.has_session, 5));
	}
}

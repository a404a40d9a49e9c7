/*
 * Boots the game through a GameStart object against a local services server. It checks the
 * managers that start, the analytics and Flurry sessions, and the state saved on pause and quit.
 * UseServices copies the shipped config into the test directory with the analytics address
 * replaced by the server's, then points Host.ResourcesPath at the copy and restarts so every later
 * config load reads it. The second test starts twice to show that the player id survives a restart
 * and that the earlier session is reported.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class StartTests : GameTest
{
	// The services stand-in, and the shipped config with its analytics address pointed at it.
	Services.Server UseServices()
	{
		Services.Server server = StartServices(Dir);
		string res = Path.Combine(Dir, "res");
		Directory.CreateDirectory(res);
		// Only this exact loopback address is replaced. A shipped config with any other address
		// would leave the game talking elsewhere.
		File.WriteAllText(Path.Combine(res, "config.xml"),
			File.ReadAllText(Path.Combine(Host.ResourcesPath, "config.xml")).Replace("http://127.0.0.1:8421", server.Url));
		Host.ResourcesPath = res;
		// The restart must come after ResourcesPath is changed, or the host keeps the shipped
		// config.
		Restart();
		return server;
	}

	static void StartGame()
	{
		new GameObject("Start").AddComponent<GameStart>();
		// Waits until the login has finished and at least one analytics event is queued. RunUntil
		// returning false fails the test.
		Assert.True(Host.RunUntil(() => JujuBase.IsLoggedIn && Goop.Events.Any(), 10));
	}

	[Fact]
	public void FirstFrameStartsTheManagersWhichOutliveALevelLoadAndSaveOnPauseAndQuit()
	{
		using Services.Server server = UseServices();
		StartGame();
		Assert.Equal(server.Url, ConfigData.GetRootConfig("jujubase").GetString("baseURL"));
		Assert.Equal("boot_event", Goop.Events[0].event_id);
		Assert.Equal(new[] { "local-flurry-key" }, FlurryAndroid.Sessions);

		// The managers and the GoopDriver object must still exist after a level load.
		Application.LoadLevel("Menu");
		Host.Frames(2);
		Assert.True(AchievementsMgr.HasInstance && SocialMgr.HasInstance && StoreMgr.HasInstance && JujuBase.HasInstance);
		Assert.NotNull(Object.FindObjectOfType(typeof(GoopDriver)));

		// Pausing ends the Flurry session and writes all four saved-state keys, and unpausing
		// resumes the session.
		Host.Pause(true);
		Assert.False(FlurryAndroid.InSession);
		string[] keys = { "AchievementsMgr", "StoreMgr", "JujuBaseState", "eltero_goop_blobs" };
		Assert.All(keys, k => Assert.True(PlayerPrefs.HasKey(k)));
		Host.Pause(false);
		Assert.True(FlurryAndroid.InSession);
		// The keys are deleted before Quit, so the next check proves Quit writes them again
		// itself.
		foreach (string k in keys) PlayerPrefs.DeleteKey(k);
		Host.Quit();
		Assert.All(keys, k => Assert.True(PlayerPrefs.HasKey(k)));
	}

	[Fact]
	public void TheNextStartLogsInAgainAsTheSameUserAndSendsTheLastSession()
	{
		using Services.Server server = UseServices();
		StartGame();
		string player = GoopManager.instance.player_id;
		Host.Quit();

		// Saved prefs survive Restart, which is how the same player id comes back.
		Restart();
		StartGame();
		Assert.Equal(player, GoopManager.instance.player_id);
		// The server's records are read only after at least three responses are logged, so the
		// second start's requests have been stored.
		Assert.True(Host.RunUntil(() => Host.Logs.Count(l => l.Contains("got a response")) >= 3, 10));
		JsonArray records = JsonNode.Parse(File.ReadAllText(Path.Combine(server.DataFolder, "analytics.json")))["records"].AsArray();
		// Both starts log in, so the last login record belongs to the second one.
		JsonNode login = JsonNode.Parse((string)records.Last(r => (string)r["name"] == "account/login")["body"]);
		Assert.Equal("jb", (string)login["type"]);
		Assert.Equal("1", (string)login["data"]["userId"]);
		JsonNode session = JsonNode.Parse((string)records.Single(r => (string)r["name"] == "analytics/sessions")["body"]);
		Assert.Equal("1", (string)session["userId"]);
		Assert.Equal(SystemInfo.deviceModel, (string)session["deviceType"]);
	}
}

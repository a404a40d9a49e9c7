/*
 * Checks the JujuBase client against the services server, using the requests the analytics service
 * stores in a JSON file. Section builds the jujubase config pointing at the server, and Records
 * reads the stored requests. Name and Body pick out a request's route and its parsed body, and
 * RunUntilRecords waits for a minimum count. The tests cover the login and device steps, queue
 * priority and limits, saved state across a restart, and the account callbacks. They also cover
 * retrying while the server is down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml;
using UnityEngine;
using Xunit;

public class JujuBaseTests : GameTest
{
	// The config's jujubase section, pointed at the services stand-in.
	internal static ConfigData Section(string url)
	{
		var doc = new XmlDocument();
		// The title id and API key must match those the server was started with.
		doc.LoadXml("<jujubase baseURL='" + url + "' titleId='local-title-id' apiKey='local-api-key'><android titleSKU='local-sku' titleSKUid='1'/></jujubase>");
		return new ConfigData(doc.DocumentElement);
	}

	// The requests the analytics service kept (empty while its file is being written).
	internal static List<JsonElement> Records(string dir)
	{
		try
		{
			using var doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(dir, "services", "analytics.json")));
			// Each element is cloned because the parsed document is disposed when the method
			// returns.
			return doc.RootElement.GetProperty("records").EnumerateArray().Select(r => r.Clone()).ToList();
		}
		catch (Exception) { return new List<JsonElement>(); }
	}

	internal static string Name(JsonElement r) => r.GetProperty("name").GetString();
	/// <summary>
	/// The body is stored as a JSON string and parsed again here.
	/// </summary>
	internal static JsonElement Body(JsonElement r) => JsonDocument.Parse(r.GetProperty("body").GetString()).RootElement;

	List<JsonElement> RunUntilRecords(int count)
	{
		List<JsonElement> records = null;
		// Polls for up to 30 s until at least count records exist, then returns the latest list.
		Assert.True(Host.RunUntil(() => (records = Records(Dir)).Count >= count, 30));
		return records;
	}

	[Fact]
	public void StartLogsInSendsDeviceInfoThenEventsByPriority()
	{
		using var server = StartServices(Dir);
		JujuBase.Init(Section(server.Url), null);
		JujuBase.PostEvent("spam", "", "{a:1}", JujuBase.EventQueue.Spam);
		JujuBase.PostEvent("normal", "", "{a:2}", JujuBase.EventQueue.NonCritical);
		JujuBase.PostEvent("critical", "done", "{a:3}", JujuBase.EventQueue.Critical);

		var records = RunUntilRecords(5);
		Assert.True(JujuBase.IsLoggedIn);
		Assert.Equal(new[] { "account/login", "users/devices", "analytics/events", "analytics/events", "analytics/events" }, records.Select(Name));
		Assert.Equal("anonymous", Body(records[0]).GetProperty("type").GetString());
		Assert.Equal("800x480", Body(records[1]).GetProperty("resolution").GetString());
		// The events were posted spam first, but they are sent critical, then non-critical, then
		// spam.
		Assert.Equal(new[] { "critical", "normal", "spam" }, records.Skip(2).Select(r => Body(r).GetProperty("name").GetString()));
		Assert.Equal("done", Body(records[2]).GetProperty("status").GetString());
		// An empty status is sent as "none".
		Assert.Equal("none", Body(records[3]).GetProperty("status").GetString());
		// The payload "{a:3}" is sent with the value as the string "3".
		Assert.Equal("3", Body(records[2]).GetProperty("payload").GetProperty("a").GetString());
		Assert.All(records, r => Assert.Equal("1", r.GetProperty("userId").GetString()));
	}

	[Fact]
	public void SavedStateSendsTheSessionAndWaitingEventsAtTheNextStart()
	{
		using var server = StartServices(Dir);
		JujuBase.Init(Section(server.Url), null);
		RunUntilRecords(2);
		JujuBase.PostEvent("kept", "", "{}", JujuBase.EventQueue.Critical);
		// The saved state holds the logged-in user, the session and the still-unsent critical
		// event.
		string state = JujuBase.PersistentState;

		Restart();
		JujuBase.Init(Section(server.Url), state);
		// Skip(2) passes over the first run's login and device requests.
		var records = RunUntilRecords(6).Skip(2).ToList();
		Assert.Equal(new[] { "account/login", "users/devices", "analytics/events", "analytics/sessions" }, records.Select(Name));
		// The last run's user logs in again by its id; the event and the session keep the last run's session.
		JsonElement login = Body(records[0]);
		Assert.Equal("jb", login.GetProperty("type").GetString());
		Assert.Equal("1", login.GetProperty("data").GetProperty("userId").GetString());
		JsonElement evnt = Body(records[2]), session = Body(records[3]);
		Assert.Equal("kept", evnt.GetProperty("name").GetString());
		Assert.Equal(evnt.GetProperty("sessionId").GetString(), session.GetProperty("sessionId").GetString());
		// The device type sent is whatever the host reports.
		Assert.Equal("Stand-in Device", session.GetProperty("deviceType").GetString());
	}

	[Fact]
	public void SpamAndNonCriticalQueuesKeepTheNewest512()
	{
		JujuBase.Init(new ConfigData(), null);
		Host.Frame();
		for (int i = 0; i < 600; i++)
		{
			JujuBase.PostEvent("spam" + i, "", "{}", JujuBase.EventQueue.Spam);
			JujuBase.PostEvent("normal" + i, "", "{}", JujuBase.EventQueue.NonCritical);
			JujuBase.PostEvent("critical" + i, "", "{}", JujuBase.EventQueue.Critical);
		}
		var state = new SerializeUtil(JujuBase.PersistentState);
		string[] Saved(string queue) => new SerializeUtil(state.GetString(queue)).GetArray("requests");
		// 600 events were posted to each queue: spam and non-critical keep the newest 512, so 600
		// - 512 = 88 and the oldest kept is index 88.
		Assert.Equal(512, Saved("requestsSpam").Length);
		Assert.Contains("\tspam88\t", Saved("requestsSpam")[0]);
		Assert.Equal(512, Saved("requestsNonCritical").Length);
		Assert.Contains("\tnormal88\t", Saved("requestsNonCritical")[0]);
		// The critical queue has no limit and keeps all 600.
		Assert.Equal(600, Saved("requestsCritical").Length);
	}

	[Fact]
	public void LoginRegistrationAndResetAnswerTheirCallbacks()
	{
		using var server = StartServices(Dir);
		JujuBase.Init(Section(server.Url), null);
		string answer = "none";
		// The password contains double quotes, so the request must escape them to register.
		JujuBase.PostJujubaseRegistration("rider@local", "rider", "my \"open\" sesame", "2000-01-01", r => answer = r);
		Assert.True(Host.RunUntil(() => answer != "none", 30));
		Assert.Contains("register.ok", answer);

		answer = "none";
		JujuBase.SetJujuBaseLogin(null, "", "rider", "wrong", r => answer = r);
		Assert.True(Host.RunUntil(() => answer != "none", 30));
		Assert.Contains("login.error", answer);
		// A failed login leaves the client unregistered.
		Assert.False(JujuBase.IsRegisteredWithJujuBase);

		JujuBase.SetJujuBaseLogin(null, "", "rider", "my \"open\" sesame", r => answer = r);
		Assert.True(Host.RunUntil(() => JujuBase.IsRegisteredWithJujuBase, 30));
		Assert.Equal("rider", JujuBase.UserName);

		answer = "none";
		JujuBase.ResetAll(r => answer = r);
		Assert.True(Host.RunUntil(() => answer != "none", 30));
		// A successful reset answers with an empty string and clears the login and user name.
		Assert.Equal(string.Empty, answer);
		Assert.False(JujuBase.IsLoggedIn);
		Assert.Equal(string.Empty, JujuBase.UserName);
		// Logged out, the loop logs in again anonymously: a new account, as the device's one now has a name.
		Assert.True(Host.RunUntil(() => JujuBase.IsLoggedIn, 30));
		JujuBase.SetFacebookLogin("fb-token");
		var records = RunUntilRecords(6);
		// The fifth record comes from the new anonymous account, user 2, and the sixth is the
		// Facebook login carrying the token.
		Assert.Equal("2", records[4].GetProperty("userId").GetString());
		JsonElement fb = Body(records[5]);
		Assert.Equal("facebook", fb.GetProperty("type").GetString());
		Assert.Equal("fb-token", fb.GetProperty("data").GetProperty("access_token").GetString());
	}

	[Fact]
	public void WithoutTheServiceRequestsFailToTheirCallbackAndLoginRetries()
	{
		var server = StartServices(Dir);
		int port = server.Port;
		// The port is taken from a real server that is then stopped, so requests to it fail.
		server.Stop();
		JujuBase.Init(Section(server.Url), null);
		string answer = "none";
		JujuBase.PostJujubaseRegistration("rider@local", "rider", "secret", "2000-01-01", r => answer = r);
		Assert.True(Host.RunUntil(() => answer != "none", 30));
		// A failed request answers its callback with null.
		Assert.Null(answer);
		Assert.False(JujuBase.IsLoggedIn);

		// A server on the same port with the same data directory lets the retrying login succeed.
		using var again = Services.Server.Start(port, Path.Combine(Dir, "services"), "", "local-api-key", "local-title-id");
		Assert.True(Host.RunUntil(() => JujuBase.IsLoggedIn, 30));
	}
}

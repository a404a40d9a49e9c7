/*
 * Checks the analytics side of the menus and the Flurry session rules. MenuAnalytics opens a timed
 * Flurry event when a menu shows. When the next level loads, it ends that event and posts a "menu"
 * event with the duration to JujuBase. The second test checks that a session restarted soon enough
 * continues the old one.
 */
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class FlurryTests : GameTest
{
	[Fact]
	public void MenuTimeGoesToFlurryAndJujuBaseWhenTheMenuCloses()
	{
		using var server = StartServices(Dir);
		JujuBase.Init(JujuBaseTests.Section(server.Url), null);
		Application.LoadLevel("Menu");
		Host.Frame();
		// The component is added after the Menu level has loaded, so it records that menu.
		new GameObject("Analytics").AddComponent<MenuAnalytics>();
		Host.RunSeconds(2);
		FlurryEvent open = Assert.Single(FlurryAndroid.Events);
		Assert.Equal("menunamed_Menu", open.Name);
		Assert.Equal("Menu", open.Parameters["menuname"]);
		Assert.True(open.Timed);
		Assert.False(open.Ended);

		Application.LoadLevel("Game");
		JsonElement menu = default;
		// Polls the analytics records for up to 30 s, capturing the body of the "menu" event when
		// it arrives.
		Assert.True(Host.RunUntil(() => JujuBaseTests.Records(Dir).Any(r => JujuBaseTests.Name(r) == "analytics/events"
			&& (menu = JujuBaseTests.Body(r)).GetProperty("name").GetString() == "menu"), 30));
		Assert.True(open.Ended);
		JsonElement payload = menu.GetProperty("payload");
		Assert.Equal("Menu", payload.GetProperty("menuname").GetString());
		// The duration arrives as a string; two seconds in the menu gives about 2.
		Assert.InRange(float.Parse(payload.GetProperty("duration").GetString()), 1.9f, 2.1f);
	}

	[Fact]
	public void SessionResumedWithinTenMinutesContinues()
	{
		Flurry.startSession("key");
		Host.RunSeconds(5);
		Flurry.endSession();
		Host.RunSeconds(300);
		Flurry.startSession("key");
		// Restarting 300 s after the end, within the 600 s limit, continues the same session.
		Assert.Single(FlurryAndroid.Sessions);
		Flurry.endSession();
		Host.RunSeconds(601);
		Flurry.startSession("key");
		// After 601 s the gap is too long, so a second session is recorded.
		Assert.Equal(2, FlurryAndroid.Sessions.Count);
	}
}

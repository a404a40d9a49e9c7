/*
 * Exercises the social manager's Facebook and Twitter flows against the host's plugin accounts.
 * The constructor loads the config, initialises the manager and turns every login, logout and post
 * callback into a string in said, so each test can assert the exact order of events. Requests
 * mostly complete only when Host.Frame runs, which is why most result assertions follow a frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SocialTests : GameTest
{
	/// <summary>
	/// Shared callback log. Entries read "login &lt;result&gt;", "logout &lt;result&gt;" or
	/// "&lt;network&gt; &lt;post id&gt; &lt;success&gt;", using the enum and bool text such as
	/// "Success" and "True".
	/// </summary>
	readonly List<string> said = new List<string>();

	public SocialTests()
	{
		ConfigData.Load("config");
		SocialMgr.Init();
		SocialMgr.FacebookLoginDelegates += r => said.Add("login " + r);
		SocialMgr.FacebookLogoutDelegates += r => said.Add("logout " + r);
		SocialMgr.FacebookPostDelegates += (id, ok) => said.Add("facebook " + id + " " + ok);
		SocialMgr.TwitterPostDelegates += (id, ok) => said.Add("twitter " + id + " " + ok);
	}

	[Fact]
	public void LoggedInPostIsSentAndReportedById()
	{
		SocialMgr.FacebookLogin();
		Host.Frame();
		Assert.Equal(SocialMgr.LoginState.LoggedIn, SocialMgr.FacebookLoginState);
		Assert.Equal(FacebookAndroid.Account.Token, SocialMgr.FacebookAccessToken);

		// The returned id is the one the post callback reports, so the expected log entry is built
		// from it rather than from a fixed number.
		int id = SocialMgr.SendFacebookMessage("hello", "http://images/1.png", "my caption", false);
		Host.Frame();
		Assert.Equal(new[] { "login Success", "facebook " + id + " True" }, said);
		SocialPost post = Assert.Single(FacebookAndroid.Account.Posts);
		Assert.Equal("my caption", post.Caption);
		Assert.Equal("http://images/1.png", post.Picture);
		// The link name is not passed by the call, so it has to come from the loaded config.
		Assert.Equal("Stunt bike game", post.LinkName);
	}

	[Fact]
	public void LoginStatesFollowThePlugin()
	{
		SocialMgr.FacebookLogin();
		// The state stays LoggingIn until a frame lets the plugin answer.
		Assert.Equal(SocialMgr.LoginState.LoggingIn, SocialMgr.FacebookLoginState);
		Host.Frame();
		SocialMgr.FacebookLogout();
		Assert.Equal(SocialMgr.LoginState.NotLoggedIn, SocialMgr.FacebookLoginState);
		Assert.Equal(string.Empty, SocialMgr.FacebookAccessToken);

		// A refused sign-in is reported as OtherFailure, and the state falls back to NotLoggedIn
		// rather than staying LoggingIn.
		FacebookAndroid.Account.FailSignIn = true;
		SocialMgr.FacebookLogin();
		Host.Frame();
		Assert.False(SocialMgr.FacebookIsLoggedIn);
		Assert.Equal(SocialMgr.LoginState.NotLoggedIn, SocialMgr.FacebookLoginState);

		Host.Reachability = NetworkReachability.NotReachable;
		// Offline, login fails at once with NoInternet: no frame runs before the log is checked.
		SocialMgr.FacebookLogin();
		Assert.Equal(new[] { "login Success", "logout Success", "login OtherFailure", "login NoInternet" }, said);
	}

	[Fact]
	public void PostsGoOneAtATimeDialogPostsFirst()
	{
		SocialMgr.FacebookLogin();
		Host.Frame();
		TwitterAndroid.Account.SignIn("");
		int direct = SocialMgr.SendFacebookMessage("", "a.png", "direct", false);
		// Queued after the direct post, yet the account shows it first: dialog posts jump the
		// Facebook queue.
		int dialog = SocialMgr.SendFacebookMessage("", "b.png", "dialog", true);
		int tweet = SocialMgr.SendTwitterMessage("tweet");
		// One frame sends a single Facebook post, while the tweet goes out in the same frame.
		Host.Frame();
		Assert.Equal(new[] { "dialog" }, FacebookAndroid.Account.Posts.Select(p => p.Caption));
		Assert.Equal("tweet", Assert.Single(TwitterAndroid.Account.Posts).Message);
		Host.Frame();
		Assert.Equal(new[] { "dialog", "direct" }, FacebookAndroid.Account.Posts.Select(p => p.Caption));
		// Skip(1) drops the login entry, leaving dialog, then tweet, then direct.
		Assert.Equal(new[] { "facebook " + dialog + " True", "twitter " + tweet + " True", "facebook " + direct + " True" }, said.Skip(1));
	}

	[Fact]
	public void PostsFailWithoutLoginOrInternetAndLongTweetsAreCut()
	{
		int facebook = SocialMgr.SendFacebookMessage("", "a.png", "no login", false);
		int tweet = SocialMgr.SendTwitterMessage("no login");
		// Neither account is signed in, so both posts report False.
		Host.Frames(2);
		Assert.Equal(new[] { "facebook " + facebook + " False", "twitter " + tweet + " False" }, said);

		TwitterAndroid.Account.SignIn("");
		// The message is 147 characters, and only the first 140 reach the account.
		SocialMgr.SendTwitterMessage(new string('a', 140) + "cut off");
		Host.Frame();
		Assert.Equal(new string('a', 140), Assert.Single(TwitterAndroid.Account.Posts).Message);

		said.Clear();
		Host.Reachability = NetworkReachability.NotReachable;
		// Offline, even the dialog post fails, and nothing is posted.
		int dialog = SocialMgr.SendFacebookMessage("", "a.png", "offline", true);
		tweet = SocialMgr.SendTwitterMessage("offline");
		Host.Frame();
		Assert.Equal(new[] { "facebook " + dialog + " False", "twitter " + tweet + " False" }, said);
		Assert.Empty(FacebookAndroid.Account.Posts);
	}
}

// Stand-in for the Facebook and Twitter plugins for Android and iOS (bindings and their event managers), and for
// the networks behind them: an account's session and the posts it made, kept for the host to read.
using System;
using System.Collections.Generic;

// One network account: sign-in gives a session token, posts are kept. The host may refuse sign-ins or posts.
public class SocialAccount
{
	public bool FailSignIn;
	public bool FailPosts;
	public string Token;
	public string Permissions;
	public readonly List<SocialPost> Posts = new List<SocialPost>();

	public bool SignIn(string permissions)
	{
		Token = FailSignIn ? null : Guid.NewGuid().ToString("N");
		Permissions = Token == null ? null : permissions;
		return Token != null;
	}

	public void SignOut()
	{
		Token = null;
	}

	// Answers null when kept, else the error. A post dialog lets the user sign in inside it, so only direct posts
	// need a session.
	internal string Post(SocialPost post, bool needsSession)
	{
		if (FailPosts)
			return "the network refused the post";
		if (needsSession && Token == null)
			return "not signed in";
		Posts.Add(post);
		return null;
	}
}

public class SocialPost
{
	public string Message, Link, LinkName, Picture, Caption;
}

// Facebook for Android.
public static class FacebookAndroid
{
	public static SocialAccount Account = new SocialAccount();

	public static void init(string appId) { }
	public static bool isSessionValid() { return Account.Token != null; }
	public static string getSessionToken() { return Account.Token ?? string.Empty; }
	public static void logout() { Account.SignOut(); }

	public static void showLoginDialog(string[] permissions)
	{
		PluginHost.Later(() => FacebookAndroidManager.Auth(Account.SignIn(string.Join(",", permissions))));
	}

	public static void showPostMessageDialogWithOptions(string link, string linkName, string linkToImage, string caption)
	{
		SocialPost post = new SocialPost { Link = link, LinkName = linkName, Picture = linkToImage, Caption = caption };
		PluginHost.Later(() => FacebookAndroidManager.Dialog(Account.Post(post, false)));
	}

	internal static void Reset()
	{
		Account = new SocialAccount();
		FacebookAndroidManager.Reset();
	}
}

public static class FacebookAndroidManager
{
	public static event Action authDidSucceedEvent, dialogDidSucceedEvent, dialogWasCancelledEvent;
	public static event Action<string> authDidFailEvent, dialogDidFailEvent;

	internal static void Auth(bool signedIn)
	{
		if (signedIn) authDidSucceedEvent?.Invoke();
		else authDidFailEvent?.Invoke("login refused");
	}

	internal static void Dialog(string error)
	{
		if (error == null) dialogDidSucceedEvent?.Invoke();
		else dialogDidFailEvent?.Invoke(error);
	}

	internal static void Reset()
	{
		authDidSucceedEvent = dialogDidSucceedEvent = dialogWasCancelledEvent = null;
		authDidFailEvent = dialogDidFailEvent = null;
	}
}

// Twitter for Android: a tweet needs a signed-in account (the host signs in with Account.SignIn).
public static class TwitterAndroid
{
	public static SocialAccount Account = new SocialAccount();

	public static void init(string consumerKey, string consumerSecret) { }

	public static void postUpdate(string update)
	{
		SocialPost post = new SocialPost { Message = update };
		PluginHost.Later(() => TwitterAndroidManager.Request(Account.Post(post, true), post));
	}

	internal static void Reset()
	{
		Account = new SocialAccount();
		TwitterAndroidManager.Reset();
	}
}

public static class TwitterAndroidManager
{
	public static event Action<object> requestSucceededEvent;
	public static event Action<string> requestFailedEvent;

	internal static void Request(string error, object response)
	{
		if (error == null) requestSucceededEvent?.Invoke(response);
		else requestFailedEvent?.Invoke(error);
	}

	internal static void Reset()
	{
		requestSucceededEvent = null;
		requestFailedEvent = null;
	}
}

// Facebook for iOS.
public static class FacebookBinding
{
	public static SocialAccount Account = new SocialAccount();

	public static void init(string appId) { }
	public static bool isLoggedIn() { return Account.Token != null; }
	public static string getFacebookAccessToken() { return Account.Token ?? string.Empty; }
	public static void logout() { Account.SignOut(); }

	public static void loginWithRequestedPermissions(string[] permissions)
	{
		PluginHost.Later(() => SocialNetworkingManager.FacebookLogin(Account.SignIn(string.Join(",", permissions))));
	}

	public static void showPostMessageDialogWithOptions(string link, string linkName, string linkToImage, string caption)
	{
		SocialPost post = new SocialPost { Link = link, LinkName = linkName, Picture = linkToImage, Caption = caption };
		PluginHost.Later(() => SocialNetworkingManager.FacebookPost(Account.Post(post, false)));
	}

	public static void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption)
	{
		SocialPost post = new SocialPost { Message = message, Link = link, LinkName = linkName, Picture = linkToImage, Caption = caption };
		PluginHost.Later(() => SocialNetworkingManager.FacebookPost(Account.Post(post, true)));
	}

	internal static void Reset()
	{
		Account = new SocialAccount();
		SocialNetworkingManager.Reset();
	}
}

// Twitter for iOS: a tweet needs a signed-in account (the host signs in with Account.SignIn).
public static class TwitterBinding
{
	public static SocialAccount Account = new SocialAccount();

	public static void init(string consumerKey, string consumerSecret) { }

	public static void postStatusUpdate(string status)
	{
		SocialPost post = new SocialPost { Message = status };
		PluginHost.Later(() => SocialNetworkingManager.TwitterPost(Account.Post(post, true)));
	}

	internal static void Reset()
	{
		Account = new SocialAccount();
	}
}

// The iOS event manager for both networks.
public static class SocialNetworkingManager
{
	public static event Action facebookLogin, facebookPost, twitterPost;
	public static event Action<string> facebookLoginFailed, facebookPostFailed, twitterPostFailed;

	internal static void FacebookLogin(bool signedIn)
	{
		if (signedIn) facebookLogin?.Invoke();
		else facebookLoginFailed?.Invoke("login refused");
	}

	internal static void FacebookPost(string error)
	{
		if (error == null) facebookPost?.Invoke();
		else facebookPostFailed?.Invoke(error);
	}

	internal static void TwitterPost(string error)
	{
		if (error == null) twitterPost?.Invoke();
		else twitterPostFailed?.Invoke(error);
	}

	internal static void Reset()
	{
		facebookLogin = facebookPost = twitterPost = null;
		facebookLoginFailed = facebookPostFailed = twitterPostFailed = null;
	}
}

/*
 * Supplies the back ends that SocialMgr calls through its abstract Facebook and Twitter classes.
 * Null versions report success at once without contacting any service. Android and iOS versions
 * forward calls to the FacebookAndroid, TwitterAndroid, FacebookBinding and TwitterBinding plugin
 * classes. Each plugin version subscribes private handlers to its manager's events in Init, then
 * turns every plugin callback into a single bool passed to LoginOrOutDelegates or PostDelegates.
 * SocialMgr sets those delegates before calling Init, and the handlers invoke them directly.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
// Social Mgr Nulls
////////////////////////////////////////////////////////////////////////////////

/// <summary>
/// Dummy stuff
/// </summary>
public class SocialMgr_Null
{
}

/// <summary>
/// Facebook null implementation. Used in debug modes, or if FB is unavailable for some other reason.
/// </summary>
public class SocialMgr_Facebook_Null : SocialMgr.IFacebookPlatformImplementation
{
	/// <summary>
	/// Flipped only by Login and Logout; no real session exists behind it.
	/// </summary>
	private bool mIsLoggedIn = false;
	
	public override void Init(string facebookAppId, string[] facebookPermissions, string facebookWebpage, string facebookTitle)
	{
		
	}
	
	public override bool IsLoggedIn
	{
		get { return mIsLoggedIn; }
	}		
	
	public override string AccessToken
	{
		get { return string.Empty; }
	}
	
	public override void Login()
	{
		mIsLoggedIn = true;
		// Calls back synchronously, inside SocialMgr.FacebookLogin, after the state there is
		// already LoggingIn.
		LoginOrOutDelegates(true);
	}
	
	public override void Logout()
	{
		mIsLoggedIn = false;
		// Logout always reports success.
		LoginOrOutDelegates(true);
	}
	
	public override void SendMessage(string message, string linkToImage, string caption, bool showDialog)
	{
		// Every post succeeds immediately inside the SendMessage call from Update, so the
		// current-post slot is free again before Update returns.
		PostDelegates(true);
	}
}

/// <summary>
/// Twitter
/// </summary>
public class SocialMgr_Twitter_Null : SocialMgr.ITwitterPlatformImplementation
{
    private bool mIsLoggedIn = false;
	
    public override void Init(string consumerKey, string consumerSecret)
    {

    }

    public override void SendMessage(string message)
    {
        // Reports success synchronously for every message.
        PostDelegates(true);
    }
}

////////////////////////////////////////////////////////////////////////////////
// Social Mgr Android Impls, based on Prime31 code
////////////////////////////////////////////////////////////////////////////////

/// <summary>
/// Dummy stuff
/// </summary>
public class SocialMgr_Prime31_Android
{
}

/// <summary>
/// Facebook
/// </summary>
public class SocialMgr_Facebook_Prime31_Android : SocialMgr.IFacebookPlatformImplementation
{
	string[] mFacebookPermissions;
	string mFacebookWebpage;
	string mFacebookTitle;
	
	public override void Init(string facebookAppId, string[] facebookPermissions, string facebookWebpage, string facebookTitle)
	{
		// A plugin auth success or failure becomes a true or false login result. Dialog success
		// becomes a true post result; cancel and failure become false.
		FacebookAndroidManager.authDidSucceedEvent += LoginDelegate;
		FacebookAndroidManager.authDidFailEvent += LoginFailDelegate;
		FacebookAndroidManager.dialogDidSucceedEvent += PostSucceeded;
		FacebookAndroidManager.dialogWasCancelledEvent += PostCancelled;
		FacebookAndroidManager.dialogDidFailEvent += PostFailed;

		// The plugin is initialised with the app id; the permissions, webpage and title are kept
		// for later calls.
		FacebookAndroid.init(facebookAppId);
		
		// Stored because Login and SendMessage need these after Init returns.
		mFacebookPermissions = facebookPermissions;
		mFacebookWebpage = facebookWebpage;
		mFacebookTitle = facebookTitle;
	}
	
	public override bool IsLoggedIn
	{
		// Read from the plugin session each time, so SocialMgr.FacebookIsLoggedIn follows it live.
		get { return FacebookAndroid.isSessionValid(); }
	}		
	
	public override string AccessToken
	{
		get { return FacebookAndroid.getSessionToken(); }
	}
	
	public override void Login()
	{
		// The outcome returns through authDidSucceedEvent or authDidFailEvent.
		FacebookAndroid.showLoginDialog(mFacebookPermissions);		
	}
	
	public override void Logout()
	{
		FacebookAndroid.logout();
		// Success is reported at once without waiting for a plugin event; SocialMgr's state is
		// LoggingOut by then, so it moves to NotLoggedIn.
		LoginOrOutDelegates(true);
	}
	
	public override void SendMessage(string message, string linkToImage, string caption, bool showDialog)
	{
		// Always opens the post dialog, built from the stored webpage and title plus the image
		// link and caption. The outcome returns through the dialog events.
		FacebookAndroid.showPostMessageDialogWithOptions(mFacebookWebpage, mFacebookTitle, linkToImage, caption);
	}
	
	private void LoginDelegate()
	{
		LoginOrOutDelegates(true);
	}
	
	/// <summary>
	/// The error text is dropped; SocialMgr only receives false.
	/// </summary>
	private void LoginFailDelegate(string error)
	{
		LoginOrOutDelegates(false);
	}
	
	private void PostSucceeded()
	{
		PostDelegates(true);
	}
	
	private void PostCancelled()
	{
		PostDelegates(false);
	}
	
	/// <summary>
	/// A failed dialog counts as a failed post; the error text is dropped.
	/// </summary>
	private void PostFailed(string error)
	{
		PostDelegates(false);
	}
}

public class SocialMgr_Twitter_Prime31_Android : SocialMgr.ITwitterPlatformImplementation
{
    private bool mIsLoggedIn = false;
	
    public override void Init(string consumerKey, string consumerSecret)
    {
		// Every request success or failure from the plugin is treated as the outcome of
		// SocialMgr's current Twitter post.
		TwitterAndroidManager.requestSucceededEvent += PostSucceeded;
		TwitterAndroidManager.requestFailedEvent += PostFailed;
		
        TwitterAndroid.init(consumerKey, consumerSecret);
    }

    public override void SendMessage(string message)
    {
        // The outcome returns through requestSucceededEvent or requestFailedEvent.
        TwitterAndroid.postUpdate(message);
    }
	
	private void PostSucceeded(object response)
	{
		PostDelegates(true);
	}
	
	private void PostFailed(string error)
	{
		PostDelegates(false);
	}
}

////////////////////////////////////////////////////////////////////////////////
// Social Mgr iOS Impl, based on Prime31 code
////////////////////////////////////////////////////////////////////////////////

/// <summary>
/// Dummy stuff
/// </summary>
public class SocialMgr_Prime31_iOS
{
}

/// <summary>
/// Facebook
/// </summary>
public class SocialMgr_Facebook_Prime31_iOS : SocialMgr.IFacebookPlatformImplementation
{
	string[] mFacebookPermissions;
	string mFacebookWebpage;
	string mFacebookTitle;
	
	public override void Init(string facebookAppId, string[] facebookPermissions, string facebookWebpage, string facebookTitle)
	{
		// Maps the social networking manager's login and post events onto the same two delegates
		// as the Android version.
		SocialNetworkingManager.facebookLogin += LoginDelegate;
		SocialNetworkingManager.facebookLoginFailed += LoginFailDelegate;
		SocialNetworkingManager.facebookPost += PostSucceeded;
		SocialNetworkingManager.facebookPostFailed += PostFailed;

		FacebookBinding.init(facebookAppId);
		
		mFacebookPermissions = facebookPermissions;
		mFacebookWebpage = facebookWebpage;
		mFacebookTitle = facebookTitle;
	}
	
	public override bool IsLoggedIn
	{
		get { return FacebookBinding.isLoggedIn(); }
	}		
	
	public override string AccessToken
	{
		get { return FacebookBinding.getFacebookAccessToken(); }
	}
	
	public override void Login()
	{
		// The outcome returns through facebookLogin or facebookLoginFailed.
		FacebookBinding.loginWithRequestedPermissions(mFacebookPermissions);	
	}
	
	public override void Logout()
	{
		FacebookBinding.logout();
		// As on Android, logout reports success immediately.
		LoginOrOutDelegates(true);
	}
	
	public override void SendMessage(string message, string linkToImage, string caption, bool showDialog)
	{
		// With showDialog the user composes in a dialog. Otherwise the message is posted directly
		// with the stored webpage, title, image link and caption.
		if (showDialog)
			FacebookBinding.showPostMessageDialogWithOptions(mFacebookWebpage, mFacebookTitle, linkToImage, caption);
		else
			FacebookBinding.postMessageWithLinkAndLinkToImage(message, mFacebookWebpage, mFacebookTitle, linkToImage, caption);
	}
	
	private void LoginDelegate()
	{
		LoginOrOutDelegates(true);
	}
	
	private void LoginFailDelegate(string error)
	{
		LoginOrOutDelegates(false);
	}
	
	private void PostSucceeded()
	{
		PostDelegates(true);
	}
	
	private void PostFailed(string error)
	{
		PostDelegates(false);
	}
}

public class SocialMgr_Twitter_Prime31_iOS : SocialMgr.ITwitterPlatformImplementation
{
    private bool mIsLoggedIn = false;
	
    public override void Init(string consumerKey, string consumerSecret)
    {
		// The post outcome arrives through twitterPost or twitterPostFailed.
		SocialNetworkingManager.twitterPost += PostSucceeded;
		SocialNetworkingManager.twitterPostFailed += PostFailed;
		
        TwitterBinding.init(consumerKey, consumerSecret);
    }

    public override void SendMessage(string message)
    {
        // The outcome returns through the handlers hooked in Init.
        TwitterBinding.postStatusUpdate(message);
    }
	
	private void PostSucceeded()
	{
		PostDelegates(true);
	}
	
	private void PostFailed(string error)
	{
		PostDelegates(false);
	}
}

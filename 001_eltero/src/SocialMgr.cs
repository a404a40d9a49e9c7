/*
 * Queues Facebook and Twitter posts and drives Facebook login through back-end objects that Init
 * chooses from the socialMgr config. The send calls only enqueue a post and return its id. Update
 * runs on the singleton each frame, starts at most one post per network, and records it as that
 * network's current post. Each back end reports results through delegates set in InitFacebook and
 * InitTwitter. Those delegates raise the public events with the current post's id and clear the
 * slot so Update can start the next post. All state is static, and the Facebook properties and
 * login calls read the back end set by Init, so Init must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Social manager; wraps FB and Twitter support
/// </summary>
public class SocialMgr : MonoSingleton<SocialMgr>
{
	/// <summary>
	/// Result passed to FacebookLoginDelegates and FacebookLogoutDelegates; the shown code raises
	/// Success, NoInternet and OtherFailure.
	/// </summary>
	public enum LoginResult
	{
		Success = 0,
		NoInternet,
		NoInit,
		OtherFailure,
	}
	
	/// <summary>
	/// Kept in mFacebookLoginState; LoggingIn and LoggingOut decide which event
	/// facebookLoginDelegate raises when the back end answers.
	/// </summary>
	public enum LoginState
	{
		NotLoggedIn = 0,
		LoggingIn,
		LoggingOut,
		LoggedIn,
	}

	// Facebook stuff
	public abstract class IFacebookPlatformImplementation
	{
		/// <summary>
		/// Back ends report each login or logout outcome through LoginOrOutDelegates and each post
		/// outcome through PostDelegates; InitFacebook assigns both before calling Init.
		/// </summary>
		public delegate void OpDelegate(bool success);
		public OpDelegate LoginOrOutDelegates;
		public OpDelegate PostDelegates;
		
		public abstract void Init(string faceBookKey, string[] facebookPermissions, string facebookWebpage, string facebookTitle);
		public abstract bool IsLoggedIn
		{
			get;
		}		
		public abstract string AccessToken
		{
			get;
		}
		public abstract void Login();
		public abstract void Logout();
		/// <summary>
		/// Until the back end fires PostDelegates for this call, mCurFacebookPost stays set and
		/// Update starts no further post on either network.
		/// </summary>
		public abstract void SendMessage(string message, string linkToImage, string caption, bool showDialog);
	}
	
	/// <summary>
	/// Assigned in InitFacebook and null before that.
	/// </summary>
	private static IFacebookPlatformImplementation mFacebookImplementation;
	
	public delegate void LoginDelegate(LoginResult result);
	public static event LoginDelegate FacebookLoginDelegates;
	public static event LoginDelegate FacebookLogoutDelegates;
	
	/// <summary>
	/// Changed only by FacebookLogin, FacebookLogout and facebookLoginDelegate; starts as
	/// NotLoggedIn.
	/// </summary>
	private static LoginState mFacebookLoginState;
	public static LoginState FacebookLoginState
	{
		get { return mFacebookLoginState; }
	}
	
	public static bool FacebookIsLoggedIn
	{
		// Asks the back end directly rather than mFacebookLoginState, so while a login is pending
		// this can differ from FacebookLoginState.
		get { return mFacebookImplementation.IsLoggedIn; }
	}
	
	public static string FacebookAccessToken
	{
		// Returns string.Empty unless the back end reports a live session.
		get { return mFacebookImplementation.IsLoggedIn ? mFacebookImplementation.AccessToken : string.Empty; }
	}
	
	public static void FacebookLogin()
	{
		// Calling again while logged in does nothing and raises no event.
		if (FacebookIsLoggedIn)
			return;
		
		// With no network the login fails at once with NoInternet, and the state is left
		// unchanged.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			if (FacebookLoginDelegates != null)
				FacebookLoginDelegates(LoginResult.NoInternet);
			return;
		}
		
		// The state must be set before Login because a back end may call back synchronously (the
		// null one does), and facebookLoginDelegate ignores results unless the state is LoggingIn.
		mFacebookLoginState = LoginState.LoggingIn;
		mFacebookImplementation.Login();
	}
	
	public static void FacebookLogout()
	{
		if (!FacebookIsLoggedIn)
			return;

		// Set before Logout for the same reason: the back ends shown report the logout
		// synchronously from inside Logout.
		mFacebookLoginState = LoginState.LoggingOut;  
		mFacebookImplementation.Logout();
	}
	
	// Twitter stuff
	
    public abstract class ITwitterPlatformImplementation
    {
        public delegate void OpDelegate(bool success);
        /// <summary>
        /// The only way a Twitter back end reports a post outcome; twitterPostDelegate receives it.
        /// </summary>
        public OpDelegate PostDelegates;

        public abstract void Init(string consumerKey, string consumerSecret);
        public abstract void SendMessage(string message);
    }
 
	private static ITwitterPlatformImplementation mTwitterImplementation;


	// Unified event stuff

	private class FacebookPost
	{
		public string message;
		public string caption;
		public string linkToImage;
		/// <summary>
		/// Drawn from mCurPostId, which is shared with Twitter posts, so ids do not repeat across
		/// the two networks.
		/// </summary>
		public int id;
	}
	
	
	private class TwitterPost
	{
		public string message;
		public int id;
	}
	
	/// <summary>
	/// Increments with every accepted post: the first post gets 0, the next gets 1, and so on.
	/// Refused sends return -1 instead.
	/// </summary>
	private static int mCurPostId = 0;	
	
	/// <summary>
	/// id is the value that SendFacebookMessage or SendTwitterMessage returned for that post.
	/// </summary>
	public delegate void PostDelegate(int id, bool success);
	
	public static event PostDelegate FacebookPostDelegates;
	public static event PostDelegate TwitterPostDelegates;
	
	/// <summary>
	/// Internal stuff
	/// </summary>
		
	private static FacebookPost mCurFacebookPost;
	/// <summary>
	/// The post handed to the back end and awaiting its result; null when no post is in flight.
	/// </summary>
	private static TwitterPost mCurTwitterPost;
	
	private static Queue<FacebookPost> mPendingFacebookPosts = new Queue<FacebookPost>();
	/// <summary>
	/// Dialog posts are queued apart, and Update drains them before plain posts. They are sent
	/// without checking the login state.
	/// </summary>
	private static Queue<FacebookPost> mPendingFacebookPostsWithDialog = new Queue<FacebookPost>();
	private static Queue<TwitterPost> mPendingTwitterPosts = new Queue<TwitterPost>();
	

	// Public methods
	
    public static void Init()
    {
		// InitSingleton runs last, so if either back end throws, HasInstance stays false and later
		// sends are refused with an error.
		if (MonoSingleton<SocialMgr>.SingletonNotCreated)
		{
			ConfigData socialMgrRoot = ConfigData.GetRootConfig("socialMgr");
			
			bool forceNullFacebook = socialMgrRoot.GetBoolean("forcenullFacebook");
			bool forceNullTwitter = socialMgrRoot.GetBoolean("forcenullTwitter");

			// Platform dispatch			
			try {
				InitFacebook(socialMgrRoot.GetSubConfig("facebook"), forceNullFacebook);
				InitTwitter(socialMgrRoot.GetSubConfig("twitter"), forceNullTwitter);
				InitSingleton();
			}
			catch (System.Exception e) {
				Debug.LogError("SocialMgr: Init of FB/Twitter failed: " + e);
			}
		}
		else
		{
			Debug.LogError("SocialMgr: already initialized!");
		}
    }
	
	public static int SendFacebookMessage(string message, string linkToImage, string caption, bool showDialog)
	{
        // The id is returned at once; the outcome arrives later through FacebookPostDelegates
        // carrying the same id, or -1 is returned if Init has not completed.
        int result = -1;
		if (HasInstance)
		{
			var newPost = new FacebookPost();
			newPost.message = message;
			newPost.caption = caption;
			newPost.linkToImage = linkToImage;
			newPost.id = mCurPostId++;
			if (showDialog)
			{
				mPendingFacebookPostsWithDialog.Enqueue(newPost);
			}
			else
			{
				mPendingFacebookPosts.Enqueue(newPost);
			}
			result = newPost.id;
		}
		else
		{
			Debug.LogError("SocialMgr: cannot send facebook message --not initialized!");
		}
		return result;
	}
	
	public static int SendTwitterMessage(string message)
	{
        int result = -1;
		if (HasInstance)
		{
			// Overlong messages are cut rather than rejected; a 150-character message loses its
			// last 10 characters.
			if (message.Length > 140)
			{
				Debug.LogWarning("SocialMgr: twitter post is too big: " + message);
				message = message.Remove(140);
			}
			var newPost = new TwitterPost();
			newPost.message = message;
			newPost.id = mCurPostId++;
			mPendingTwitterPosts.Enqueue(newPost);
			result = newPost.id;
		}
		else
		{
			Debug.LogError("SocialMgr: cannot send twitter message --not initialized!");
		}
		return result;
	}
	
	
	// Internal methods
		
	private static void InitFacebook(ConfigData facebookRoot, bool forceNull)
	{
		if (forceNull)
		{
			mFacebookImplementation = new SocialMgr_Facebook_Null();
		}
		else
		{
			// temporary; use this as opposed to the iOS native one
			mFacebookImplementation = new SocialMgr_Facebook_Prime31_Android();
		}
		
		// The delegates are wired before Init so a back end that reports during Init has somewhere
		// to send the result.
		mFacebookImplementation.LoginOrOutDelegates = facebookLoginDelegate;
		mFacebookImplementation.PostDelegates = facebookPostDelegate;
			
		string facebookAppId = facebookRoot.GetString("appid");
		string facebookWebpage = facebookRoot.GetString("webpage");
		string facebookTitle = facebookRoot.GetString("title");
		
		// Each permission string is the name of a permission sub-config, not a value stored inside
		// it.
		ConfigData[] permissions = facebookRoot.GetSubConfig("permissions").GetSubConfigs("permission");
		var fbpStrings = new string[permissions.Length];
		for (int i = 0; i < permissions.Length; i++)
			fbpStrings[i] = permissions[i].Name;

		mFacebookImplementation.Init(facebookAppId, fbpStrings, facebookWebpage, facebookTitle);
	}
	
    private static void InitTwitter(ConfigData twitterRoot, bool forceNull)
    {
		if (forceNull)
		{
			mTwitterImplementation = new SocialMgr_Twitter_Null();
		}
		else
		{
			// temporary; use this as opposed to the iOS native one
			mTwitterImplementation = new SocialMgr_Twitter_Prime31_Android();
		}
		
		// Wired before Init, as on the Facebook side.
		mTwitterImplementation.PostDelegates = twitterPostDelegate;
        string consumerKey = twitterRoot.GetString("consumerKey");
        string consumerSecret = twitterRoot.GetString("consumerSecret");

        mTwitterImplementation.Init(consumerKey, consumerSecret);
    }

    /// <summary>
    /// Runs each frame on the singleton instance. It is the only place queued posts are handed to a
    /// back end.
    /// </summary>
    private void Update()
    {
        // synchronously send messages
		bool hasPendingMessages = mPendingFacebookPostsWithDialog.Count > 0 || mPendingFacebookPosts.Count > 0 ||
                                mPendingTwitterPosts.Count > 0;
		// New posts start only when neither network has one in flight; a single frame can then
		// start one Facebook post and one Twitter post.
		bool isIdle = (mCurFacebookPost == null) && (mCurTwitterPost == null);
		if (hasPendingMessages && isIdle)
		{
			// no internet at all? scrape everything out and fail it all
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				// Both current slots are empty here, so this fails only the queued posts, each
				// with a false result.
				FailAllCurrentPosts();
			}
			else {

                // facebook first
				if (mCurFacebookPost == null)
				{
					if (mPendingFacebookPostsWithDialog.Count > 0)
					{
						FacebookPost post = mPendingFacebookPostsWithDialog.Dequeue();
			            mCurFacebookPost = post;
			            mFacebookImplementation.SendMessage(post.message, post.linkToImage, post.caption, true);
			        }
					else if (mPendingFacebookPosts.Count > 0)
					{
						FacebookPost post = mPendingFacebookPosts.Dequeue();
						// Plain posts need a session. Without one, the post is dropped and failed
						// at once; a Twitter post can still start in the same frame.
						if (mFacebookImplementation.IsLoggedIn)
						{
							mCurFacebookPost = post;
            			    mFacebookImplementation.SendMessage(post.message, post.linkToImage, post.caption, false);
						}
						else if (FacebookPostDelegates != null)
						{
							FacebookPostDelegates(post.id, false);
						}
					}
				}
				// twitter after
				if (mCurTwitterPost == null && mPendingTwitterPosts.Count > 0)
				{
					TwitterPost post = mPendingTwitterPosts.Dequeue();
                	mCurTwitterPost = post;
                	mTwitterImplementation.SendMessage(post.message);
				}
			}
		}
    }
	
	/// <summary>
	/// With a listener, each post gets a false result in this order: current post, plain queue,
	/// dialog queue. Without a listener, the slot and queues are just emptied.
	/// </summary>
	private static void FailAllCurrentPosts()
	{
		// facebook
		if (FacebookPostDelegates != null)
		{
			if (mCurFacebookPost != null)
			{
				FacebookPostDelegates(mCurFacebookPost.id, false);
				mCurFacebookPost = null;
			}
			while (mPendingFacebookPosts.Count > 0)
			{
				FacebookPost post = mPendingFacebookPosts.Dequeue();
				FacebookPostDelegates(post.id, false);
			}
            while (mPendingFacebookPostsWithDialog.Count > 0)
            {
                FacebookPost post = mPendingFacebookPostsWithDialog.Dequeue();
                FacebookPostDelegates(post.id, false);
            }
		}
		else
		{
			mCurFacebookPost = null;
			mPendingFacebookPosts.Clear();
			mPendingFacebookPostsWithDialog.Clear();
		}
		
		// twitter
		if (TwitterPostDelegates != null)
		{
			if (mCurTwitterPost != null)
			{
				TwitterPostDelegates(mCurTwitterPost.id, false);
				mCurTwitterPost = null;
			}
			while (mPendingTwitterPosts.Count > 0)
			{
				TwitterPost post = mPendingTwitterPosts.Dequeue();
				TwitterPostDelegates(post.id, false);
			}
		}
		else
		{
			mCurTwitterPost = null;
			mPendingTwitterPosts.Clear();
		}
	}

	// delegates from each platform, which then call into the various local delegates.
    private static void facebookLoginDelegate(bool success)
	{
		// Results that arrive while the state is NotLoggedIn or LoggedIn, such as a callback with
		// no request pending, change nothing.
		if (mFacebookLoginState == LoginState.LoggingIn)
		{
			mFacebookLoginState = success ? LoginState.LoggedIn : LoginState.NotLoggedIn;
			if (FacebookLoginDelegates != null)
				FacebookLoginDelegates(success ? LoginResult.Success : LoginResult.OtherFailure);
			
		}
		else if (mFacebookLoginState == LoginState.LoggingOut)
		{
			// A failed logout returns the state to LoggedIn.
			mFacebookLoginState = success ? LoginState.NotLoggedIn : LoginState.LoggedIn;
			if (FacebookLogoutDelegates != null)
				FacebookLogoutDelegates(success ? LoginResult.Success : LoginResult.OtherFailure);			
		}
	}
	
    private static void facebookPostDelegate(bool success)
	{
		if (mCurFacebookPost == null)
			Debug.LogError("SocialMgr: got post result, but no current post!");
			
		// Reports under the current post's id and then frees the slot, which lets Update start the
		// next post on the following frame.
		if (FacebookPostDelegates != null)
			FacebookPostDelegates(mCurFacebookPost.id, success);
        mCurFacebookPost = null;
	}
	
	private static void twitterPostDelegate(bool success)
	{
		if (mCurTwitterPost == null)
			Debug.LogError("SocialMgr: got twitter post result, but no current post!");
			
		// Reports under the current Twitter post's id; clearing the slot afterwards lets Update
		// start the next post.
		if (TwitterPostDelegates != null)
			TwitterPostDelegates(mCurTwitterPost.id, success);
        mCurTwitterPost = null;
	}
}

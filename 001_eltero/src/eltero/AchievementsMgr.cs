using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;


namespace eltero
{
	/// <summary>
	/// Achievement banner -- displayed on Windows Phone or when in-app achievement tracker is used.
	/// </summary>
	public class AchievementBanner : MonoBehaviour {
		
		public TextMesh TitleText;
		public TextMesh DescText;
		public TextMesh PtsText;
		public string IconTexture;
		public Vector3 IconPosition;
		public Material IconMaterial;
		public Vector3 IconTestSize;
		public float StartY;
		public float EndY;
		public float ZOffset;
		public float DropDelay;
		public float DropTime;
		public float DownTime;
		public float RiseTime;
		
		#region Delegates
		public delegate void FinishedDelegate();
		public FinishedDelegate OnFinished;
		#endregion
		
		void Start() {
			// A null IconTexture also passes this check and reaches Resources.Load.
			if(IconTexture != string.Empty) {
				Texture2D loadedTexture = Resources.Load(IconTexture, typeof(Texture2D)) as Texture2D;
				if(loadedTexture != null) {
					GameObject iconObj = AchievementBanner.CreatePlaneObject(loadedTexture, IconMaterial, 0, 0);
					// The local position is set again after parenting so the icon sits at
					// IconPosition relative to the banner.
					iconObj.transform.localPosition = Vector3.zero;
					iconObj.transform.parent = gameObject.transform;
					iconObj.transform.localPosition = IconPosition;
					iconObj.layer = gameObject.layer;
				}else{
					Debug.LogWarning("AchievmentBanner: couldn't spawn banner with texture name; " + IconTexture);
				}	
			}
			transform.position = new Vector3(0, StartY, ZOffset);
			StartCoroutine(DropCoroutine());			
		}
		IEnumerator DropCoroutine() {
			float waitEnd = Time.realtimeSinceStartup + DropDelay;
			while(Time.realtimeSinceStartup < waitEnd) yield return null;
			// Real time is used so the banner keeps moving while Time.timeScale is zero.
			float startTime = Time.realtimeSinceStartup;
			float endTime = Time.realtimeSinceStartup + DropTime;
			while(Time.realtimeSinceStartup < endTime) {
				float curTime = (Time.realtimeSinceStartup - startTime) / DropTime;
				transform.position = new Vector3(0, Mathf.Lerp(StartY, EndY, curTime), ZOffset);
				yield return null;
			}
			// The loop can end short of the target, so the final position is set explicitly.
			transform.position = new Vector3(0, EndY, ZOffset);
			waitEnd = Time.realtimeSinceStartup + DownTime;
			while(Time.realtimeSinceStartup < waitEnd) yield return null;
			
			
			startTime = Time.realtimeSinceStartup;
			endTime = Time.realtimeSinceStartup + RiseTime;
			while(Time.realtimeSinceStartup < endTime) {
				float curTime = (Time.realtimeSinceStartup - startTime) / RiseTime;
				transform.position = new Vector3(0, Mathf.Lerp(EndY, StartY, curTime), ZOffset);
				yield return null;
			}
			
			if(OnFinished != null) {
				OnFinished();
			}
			
			// The banner removes itself; OnFinished runs first while the object still exists.
			Destroy(gameObject);
		}
		void OnDrawGizmosSelected() {
			Gizmos.DrawWireCube(gameObject.transform.position + IconPosition, IconTestSize);
		}
		
		// helper functions to get a textured plane object
		public static GameObject CreatePlaneObject(Texture2D texture, Material material, int width, int height) {
			GameObject planeObj = new GameObject(texture.name + "_PlaneObject");
			planeObj.AddComponent<MeshRenderer>();
			planeObj.AddComponent<MeshFilter>();
			MeshRenderer meshRenderer = planeObj.GetComponent<MeshRenderer>();
			MeshFilter meshFilter = planeObj.GetComponent<MeshFilter>();
			// A width or height of zero or less falls back to the texture's own size in pixels.
			meshFilter.mesh = CreatePlaneMesh(width > 0 ? width : texture.width, height > 0 ? height : texture.height);
			meshRenderer.material = material;
			meshRenderer.material.mainTexture = texture;
			return planeObj;
		}
		
		public static Mesh CreatePlaneMesh( float width, float height )
	    {
	        //
	        //  3--1
	        //  | /
	        //  |/
	        //  2
	        //
	        Mesh mesh = new Mesh();
	        float w2 = width / 2.0f;
	        float h2 = height / 2.0f;
	        Vector3[] verts = new Vector3[] { new Vector3( w2, h2, 0.0f ), new Vector3( w2, -h2, 0.0f ), new Vector3( -w2, h2, 0.0f ), new Vector3( -w2, -h2, 0.0f ) };
	        Vector2[] uvs = new Vector2[] { new Vector2(1,1), new Vector2(1,0), new Vector2(0,1), new Vector2(0,0) };
	        // Two triangles sharing the 2-1 edge cover the quad, both wound the same way so they
	        // face the same side.
	        int[] triangles = new int[] { 0, 1, 2, 2, 1, 3 };
	        mesh.vertices = verts;
	        mesh.uv = uvs;
	        mesh.triangles = triangles;
	        return mesh;
	    }
	}
	
	// Platform-wide mantager component for achievements and leaderboards
	public class AchievementsMgr : MonoSingleton<AchievementsMgr> {
		// code to support both of these is overkill since they're compile time finite -- i didn't want hardcoded arrays is all
		public class AchievementInfo {
			public int index;
			public bool persistent;
			public bool banneronly;
			public string name;
			public string displayName;
			public string description;
			public string icon;
		}
		public class LeaderboardInfo {
			public int index;
			public string name;
			public string displayName;
			public int currentScore;
		}
		
		private const int InvalidIndex = -1;
		private const int InvalidScore = -1;
		
        public delegate void LoginDelegate( bool success );
        public static event LoginDelegate LoginEvent;
		
        public delegate void LogoutDelegate();
        public static event LogoutDelegate LogoutEvent;

		public static void SaveState()
		{
			EnsureInitialized();
			Save();
		}

		/// <summary>
		/// Scores reset to zero, so a later UpdateLeaderboardScore of 0 is treated as unchanged and
		/// not queued.
		/// </summary>
		public static void Clear( bool resetAccounts )
		{
			EnsureInitialized();
			foreach( LeaderboardInfo info in mLeaderboardInfo.Values )
				info.currentScore = 0;
			
			for ( int i = 0; i < mAwaitingAchievements.Length; ++i )
				mAwaitingAchievements[i] = false;
			
			for ( int i = 0; i < mAwaitingLeaderboards.Length; ++i )
				mAwaitingLeaderboards[i] = InvalidScore;
			
			// Clearing the in-flight index makes a late post result leave the queues untouched.
			mCurPendingPostInd = InvalidIndex;
			
			if ( resetAccounts )	// moot
			{
			}
		}
		
        public static void Login()
        {
			EnsureInitialized();
			// mLoggingIn is cleared only by the login callback, so a call that never reports back
			// blocks further logins.
			if ( !IsLoggedIn && !IsLoggingIn )
			{
				mLoggingIn = true;
            	mImplementation.Login();
			}
        }
        public static bool IsLoggedIn
        {
            get { EnsureInitialized(); return mImplementation.IsLoggedIn; }
        }
		
		
		public static bool IsLoggingIn
		{
			get { return mLoggingIn; }
		}
 
        public static string UserID
        {
            get { EnsureInitialized(); return IsLoggedIn ? mImplementation.UserID : null; }
        }
 
        public static string UserDisplayName
        {
            get { EnsureInitialized(); return IsLoggedIn ? mImplementation.UserDisplayName : null; }
        }
		
		// drops the achievement in a queue for posting, ignoring if already completed, and if not logged in attempts to login
		public static void SetAchievementCompleted( string name )
		{
			EnsureInitialized();
			if ( !mAchievementInfo.ContainsKey( name ) )
			{
				Debug.LogError("AchievementsMgr: no achievement found for: " + name);
				return;
			}
			AchievementInfo info = mAchievementInfo[name];
			// Only marks the item as awaiting; UpdatePosting sends it later, and repeated calls
			// are harmless.
			mAwaitingAchievements[info.index] = true;
		}
		
		// simply returns the details of the given achievement, or asserts
		public static AchievementInfo GetAchievementInfo( string name )
		{
			EnsureInitialized();
			return mAchievementInfo[name];
		}
		
		// simply returns the list of achievement names, or asserts
		public static List<string> GetAchievementsList()
		{
			EnsureInitialized(); 
			return new List<string>( mAchievementInfo.Keys );
		}
		
		// returns whether the given string is a leaderboard name
		public static bool IsLeaderboard( string name )
		{
			return mLeaderboardInfo.ContainsKey( name );
		}
		
		// if not logged in logs in, otherwise displays achievement platform view, unless the implementation wants to handle that its own way, in which case does nothing
		public static void ViewAchievements()
		{
			EnsureInitialized();
			if ( !mImplementation.IsLoggedIn )
			{
				mImplementation.Login();
			}
			else 
			{
				mImplementation.ViewAchievements();
			}
		}
		
		// returns the details of the given leaderboard, or asserts
		public static LeaderboardInfo GetLeaderboardInfo( string name )
		{
			EnsureInitialized();
			return mLeaderboardInfo[name];
		}
		
		// drops the leaderboard update in a queue, ignoring if same score as last reported, and if not logged in attempts to login
		public static void UpdateLeaderboardScore( string name, int score )
		{
			EnsureInitialized();
			if ( !mLeaderboardInfo.ContainsKey( name ) )
			{
				Debug.LogWarning("AchievementsMgr: UpdateLeaderboardScore: *** no leaderboard called: " + name);
				return;
			}
			
			LeaderboardInfo info = mLeaderboardInfo[name];
			// Only a changed score is queued; the queued value overwrites any earlier unsent one
			// for the same board.
			if ( score != info.currentScore )
			{
				mAwaitingLeaderboards[info.index] = score;
				info.currentScore = score;
			}
		}
		
		// if not logged in logs in, otherwise displays leaderboard platform view, unless the implementation wants to handle that its own way, in which case does nothing
		public static void ViewLeaderboards()
		{
			EnsureInitialized();
			if ( !mImplementation.IsLoggedIn )
			{
				mImplementation.Login();
			}
			else 
			{
				mImplementation.ViewLeaderboards();
			}
		}
		protected override void OnInitSingleton()
		{
			Config config = Config.GetRootConfig("achievementsMgr");
			
			bool forcenull = config.GetBoolean("forcenull");
			// Only the iOS branch picks a platform implementation; every other case uses the null
			// one.
			if ( Application.platform == RuntimePlatform.IPhonePlayer && !forcenull )
				mImplementation = new AchievementsMgr_Gamecenter();
			else if ( Application.platform == RuntimePlatform.Android && !forcenull )
				mImplementation = new AchievementsMgr_Null();
			else
				mImplementation = new AchievementsMgr_Null();
			
			mImplementation.AchievementPost = AchievementResult;
			mImplementation.LeaderboardPost = LeaderboardResult;
			
			mImplementation.OnLogin = OnLoginInternal;
			mImplementation.OnLogout = OnLogoutInternal;
			

			// forward to the implementation -- it can join by time or by owned threadding depending on platform
			mImplementation.Init( config );
			
			// parse achievements
			Config achievementsConfig = config.GetSubConfig("achievements");
			if ( achievementsConfig.Empty )
				Debug.LogWarning("AchievementsMgr: detected missing achievements");
			Config[] achievementConfigs = achievementsConfig.GetSubConfigs("achievement");
			for(int i=0;i<achievementConfigs.Length;++i)
			{
				Config achievementConfig = achievementConfigs[i];
				AchievementInfo info = new AchievementInfo();
			
				// Indices follow the config order and address the awaiting arrays, which are sized
				// after parsing.
				info.index = i;
				info.name = achievementConfig.Name;
				info.persistent = achievementConfig.GetBoolean("persistent");
				info.banneronly = achievementConfig.GetBoolean("banneronly");
				info.displayName = achievementConfig.GetString("displayName");
				info.description = achievementConfig.GetString("description");
				info.icon = achievementConfig.GetString("icon");
				
				// Duplicate achievement names in the config make Add throw.
				mAchievementInfo.Add( info.name, info );
			}
			mAwaitingAchievements = new bool[achievementConfigs.Length];
			
			// parse leaderboards
			Config leaderboardsConfig = config.GetSubConfig("leaderboards");
			if ( leaderboardsConfig.Empty )
				Debug.LogWarning("AchievementsMgr: detected missing leaderboards");
			Config[] leaderboardConfigs = leaderboardsConfig.GetSubConfigs("leaderboard");
			for(int i=0;i<leaderboardConfigs.Length;++i)
			{
				Config leaderboardConfig = leaderboardConfigs[i];
				LeaderboardInfo info = new LeaderboardInfo();
				
				info.index = i;
				info.name = leaderboardConfig.Name;
				info.displayName = leaderboardConfig.GetString("displayName");
				
				mLeaderboardInfo.Add( info.name, info );
			}
			// Every slot starts as InvalidScore, meaning nothing awaits posting.
			mAwaitingLeaderboards = new int[leaderboardConfigs.Length];
			for ( int i = 0; i < mAwaitingLeaderboards.Length; ++i )
				mAwaitingLeaderboards[i] = InvalidScore;
			
			// load banner res
			Config banner = config.GetSubConfig("banner");
			string prefab_name = banner.GetString("prefab");
			if ( prefab_name != string.Empty )
			{
				BannerPrefab = Resources.Load(prefab_name) as GameObject;
			}
			
			// and load the current status
			Load();
		}
		
        void Start()
        {
			StartCoroutine(UpdatePosting());
			if(BannerPrefab != null) {				
				StartCoroutine(UpdateAchievementBanners());
			}
        }
		
		// update coroutine -- could slot into mono but this way we can use wait timers
		System.Collections.IEnumerator UpdatePosting()
		{
			while( true )
			{
				// pick out 1 achievement at a time, posting only while the internet is reachable
				if ( mCurPendingPostInd == InvalidIndex )
				{
					for ( int i = 0; i < mAwaitingAchievements.Length; ++i )
					{
						if ( mAwaitingAchievements[i] )
						{
							if ( mImplementation.IsLoggedIn )
							{
								if ( Application.internetReachability == NetworkReachability.NotReachable )
									// poll to evade reachibility changed message threadding issues
									yield return new WaitForSeconds( 15.0f );
								else
								{
									mCurPendingPostInd = i;
									mImplementation.SetAchievementCompleted( i );
								}
							}
							// Always stops at the first awaiting item, so later items wait until
							// that one posts, even when logged out.
							break;
						}
					}
				}
				
				// same deal for leaderboards -- this could be unified with some work
				if ( mCurPendingPostInd == InvalidIndex )
				{
					for ( int i = 0; i < mAwaitingLeaderboards.Length; ++i )
					{
						if ( mAwaitingLeaderboards[i] != InvalidScore )
						{
							if ( mImplementation.IsLoggedIn )
							{
								if ( Application.internetReachability == NetworkReachability.NotReachable )
									// poll to evade reachibility changed message threadding issues
									yield return new WaitForSeconds( 15.0f );
								else
								{
									mCurPendingPostInd = i;
									mImplementation.UpdateLeaderboardScore( i, mAwaitingLeaderboards[i] );
								}
							}
							break;
						}
					}
				}
				
				// try to update 1/sec
				yield return new WaitForSeconds( 1.0f );
			}
		}

		// framerate doesn't need to be high for this -- banners are just informative text animations.
		// they should not be visible simultaneously (logically or physically on-screen)
		private class BannerDesc {
			public string title = string.Empty;
			public string desc = string.Empty;
			public string pts = string.Empty;
			public string iconTexture = string.Empty;
		}
		System.Collections.IEnumerator UpdateAchievementBanners() {
			while(true) {
				// if there are banners to display, do so
				if(mPendingBanners.Count > 0) {
					BannerDesc desc = mPendingBanners.Dequeue();
					GameObject bannerObj = GameObject.Instantiate(BannerPrefab) as GameObject;
					// edit components on banner with with desc text, then sleep for display
					AchievementBanner banner = bannerObj.GetComponent<AchievementBanner>();
					banner.TitleText.text = desc.title;
					banner.DescText.text = desc.desc;
					banner.PtsText.text = desc.pts;
					banner.IconTexture = desc.iconTexture;
					// Waits the banner's full animation time so banners never overlap on screen.
					float bannerTime = banner.DropDelay + banner.DropTime + banner.DownTime + banner.RiseTime;
					yield return new WaitForSeconds(bannerTime);
				}
				yield return new WaitForSeconds(0.5f);
			}
		}
		
		
		
		private static void EnsureInitialized()
		{
			if ( !MonoSingleton<AchievementsMgr>.HasInstance )
				MonoSingleton<AchievementsMgr>.InitSingleton();
		}
		
		private static bool mLoggingIn = false;
		private static bool[] mAwaitingAchievements;
		private static int[] mAwaitingLeaderboards;
		private static Dictionary<string, AchievementInfo> mAchievementInfo = new Dictionary<string, AchievementInfo>();
		private static Dictionary<string, LeaderboardInfo> mLeaderboardInfo = new Dictionary<string, LeaderboardInfo>();
		
        private static GameObject BannerPrefab = null;
		private static Queue<BannerDesc> mPendingBanners = new Queue<BannerDesc>();
		private static int mCurPendingPostInd = InvalidIndex;
		
        private static IPlatformImplementation mImplementation;
		
        public abstract class IPlatformImplementation
        {
            public delegate void AchievementPostResult( bool success );
            public delegate void LeaderboardPostResult( bool success );
            public delegate void LoginDelegate( bool result );
            public delegate void LogoutDelegate();
			
			public AchievementPostResult AchievementPost;
			public LeaderboardPostResult LeaderboardPost;
			public LoginDelegate OnLogin;
			public LogoutDelegate OnLogout;
			
            public abstract void Init( Config config );
			
            public abstract bool IsLoggedIn { get; }
            public abstract void Login();
            public abstract void clear( bool resetAccounts );
 
            public abstract string UserID { get; }
            public abstract string UserDisplayName { get; }
 
            public abstract void SetAchievementCompleted( int achievementNumber );
            public abstract int GetAchievementPoints(int achievementNumber);
            public abstract void ViewAchievements();
 
            public abstract void UpdateLeaderboardScore( int leaderboardNumber, int score );
            public abstract void ViewLeaderboards();
			
			// the following indicate whether to use localachievementscontroller, which is just a fancy wrapper around our own banner stuff that uses platform images,
			// play test mode, etc.
			public abstract bool hasOwnAchievementPopup();
			public abstract bool hasOwnLeaderboardPopup();
        }
		
		// entry points for the implementation on platforms that don't have specific initialization needs (at the moment)
		private static void AchievementResult( bool success )
		{
			// A failed post keeps the item awaiting, and UpdatePosting retries it on a later pass.
			if ( success && mCurPendingPostInd != InvalidIndex )
				mAwaitingAchievements[mCurPendingPostInd] = false;
			mCurPendingPostInd = InvalidIndex;
		}
		
		private static void LeaderboardResult( bool success )
		{
			if ( success && mCurPendingPostInd != InvalidIndex )
				mAwaitingLeaderboards[mCurPendingPostInd] = InvalidScore;
			mCurPendingPostInd = InvalidIndex;
		}
		
		// functions to persist current state in the background

        private static void Save()
        {
			StringBuilder buff = new StringBuilder( 2048 );
			foreach( KeyValuePair<string, AchievementInfo> info in mAchievementInfo )
			{
				if ( mAwaitingAchievements[info.Value.index] )
				{
					buff.Append( info.Value.name );
					buff.Append("|");
				}
			}
			// The newline separates the achievement section from the leaderboard section, which
			// Load relies on.
			buff.Append("\n");
			
			foreach( KeyValuePair<string, LeaderboardInfo> info in mLeaderboardInfo )
			{
				// Scores written here are currentScore, which matches the queued value since both
				// are set together.
				if ( mAwaitingLeaderboards[info.Value.index] >= 0 )
				{
					buff.Append( info.Value.name );
					buff.Append(",");
					buff.Append( info.Value.currentScore );
					buff.Append("|");
				}
			}
			
			UserData.SetString("AchievementsMgr_vesion2", buff.ToString() );
        }
		
        private static void Load()
        {
			// technically they're keys not user data but the architecture needs building anyway
			string keys = UserData.GetString("AchievementsMgr_vesion2");
			if ( keys != string.Empty )
			{
				string[] sections = keys.Split('\n');
				string[] achievementKeys = sections[0].Split('|');
				foreach( string key in achievementKeys )
				{
					if ( mAchievementInfo.ContainsKey( key ) )
						mAwaitingAchievements[ mAchievementInfo[key].index ] = true;
				
				}
				
				// A trailing separator leaves an empty last entry; its name is not a known board
				// so it is skipped before details[1] is read.
				string[] leaderboardKeys = sections[1].Split('|');
				foreach( string key in leaderboardKeys )
				{
					string[] details = key.Split(',');
					if ( mLeaderboardInfo.ContainsKey( details[0] ) )
						mAwaitingLeaderboards[ mLeaderboardInfo[details[0]].index ] = mLeaderboardInfo[details[0]].currentScore = int.Parse( details[1] );
				}
			}
        }
		

		// local handlers for login/logout so that if the implementation doesn't support that it can always be handled at the AchievementsMgr level
        private static void OnLoginInternal( bool result )
        {
			// Cleared on either result, so a failed login allows Login to try again.
			mLoggingIn = false;
            if (LoginEvent != null)
                LoginEvent( result );
        }
		
        private static void OnLogoutInternal()
        {
            if (LogoutEvent != null)
                LogoutEvent();
        }
	}
	
	// the Game Center implementation currently reuses the base null implementation as is
	public class AchievementsMgr_Gamecenter : AchievementsMgr_Null
	{
	}
}

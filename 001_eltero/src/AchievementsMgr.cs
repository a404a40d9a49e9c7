/*
 * Tracks achievements and leaderboards read from the achievementsMgr config, keeps their progress
 * in UserData, and hands posts to one platform implementation chosen in Init.
 * SetAchievementCompleted and UpdateLeaderboardScore only mark entries as waiting and queue
 * banners. The UpdatePosting coroutine then posts one waiting entry at a time, and the
 * implementation's result delegates free the shared in-flight index. Init must run before the
 * other calls, since it fills the static dictionaries and arrays they index and then restores
 * saved state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementsMgr : MonoSingleton<AchievementsMgr>
{
    public class AchievementInfo
    {
        /// <summary>
        /// Position of this entry in the config list. It indexes mAwaitingAchievements and the
        /// implementation's per-achievement arrays, which are read from the same list in the same
        /// order.
        /// </summary>
        public int index = 0;
        /// <summary>
        /// Persistent achievements act only on their first completion; others show their banner
        /// again on each SetAchievementCompleted call.
        /// </summary>
        public bool persistent = false;
        /// <summary>
        /// Banner-only achievements are never marked for posting or reported as events; they only
        /// get a banner.
        /// </summary>
        public bool banneronly = false;
        public string name = null;
        public string displayName = null;
        public string description = null;
        public string icon = null;
        public bool completed = false;
    }

    public class LeaderboardInfo
    {
        public int index = 0;
        public string name = null;
        public string displayName = null;
        /// <summary>
        /// Last score given to UpdateLeaderboardScore; a new score equal to it is ignored.
        /// </summary>
        public int currentScore = 0;
    }

    private class BannerDesc
    {
        public string title = string.Empty;
        public string desc = string.Empty;
        public string pts = string.Empty;
        public string iconTexture = string.Empty;
    }

    /// <summary>
    /// InvalidIndex in mCurPendingPostInd means no post is in flight. InvalidScore in a
    /// mAwaitingLeaderboards slot means that leaderboard has nothing to post.
    /// </summary>
    private const int InvalidIndex = -1;
    private const int InvalidScore = -1;

    public delegate void NeedToPauseDelegate();
    public static NeedToPauseDelegate OnNeedToPause;

    private static Dictionary<string, AchievementInfo> mAchievementInfo = new Dictionary<string, AchievementInfo>();
    private static Dictionary<string, LeaderboardInfo> mLeaderboardInfo = new Dictionary<string, LeaderboardInfo>();
        
    /// <summary>
    /// Achievements marked for posting, by index. A flag is cleared only by a successful
    /// AchievementResult or by Clear.
    /// </summary>
    private static bool[] mAwaitingAchievements = null;
    /// <summary>
    /// Score waiting to be posted for each leaderboard index, or InvalidScore.
    /// </summary>
    private static int[] mAwaitingLeaderboards = null;
    /// <summary>
    /// Index of the single post in flight, shared by achievements and leaderboards. While it is
    /// set, UpdatePosting starts no new post of either kind.
    /// </summary>
    private static int mCurPendingPostInd = InvalidIndex;
    /// <summary>
    /// Score sent with the in-flight leaderboard post, compared again in LeaderboardResult.
    /// </summary>
    private static int mCurPendingPostScore = InvalidScore;
    
    private static Queue<BannerDesc> mPendingBanners = new Queue<BannerDesc>();
    static GameObject BannerPrefab = null;

    public static void Init()
    {
        // The whole setup runs only while SingletonNotCreated is true, so repeat calls after
        // InitSingleton do nothing.
        if(SingletonNotCreated)
        {
            ConfigData rootConfig = ConfigData.GetRootConfig("achievementsMgr");

            // get the platform overriden forcenull value
            bool forceNulled = rootConfig.GetBoolean("forcenull");

            // iPhone and Android get their service implementation unless forcenull is set. Every
            // other platform, and every forced case, uses AchievementsMgr_Null.
            switch(Application.platform)
            {
                // determine the right class for our achievements
                case RuntimePlatform.IPhonePlayer:
                {
                    if (!forceNulled)
                    {
                        mImplementation = new AchievementsMgr_Gamecenter();
                    }
                    else
                    {
                        mImplementation = new AchievementsMgr_Null();
                    }
                    break;
                }

                case RuntimePlatform.Android:
                {
                    if (!forceNulled)
                    {
                        mImplementation = new AchievementsMgr_OpenFeint_Android();
                    }
                    else
                    {
                        mImplementation = new AchievementsMgr_Null();
                    }
                    break;
                }
                
                default:
                {
                    mImplementation = new AchievementsMgr_Null();
                    break;
                }
            }

            // Result and pause delegates are attached before mImplementation.Init, so the
            // implementation has them from the start.
            mImplementation.AchievementPost = new IPlatformImplementation.AchievementPostResult(AchievementResult);
            mImplementation.LeaderboardPost = new IPlatformImplementation.LeaderboardPostResult(LeaderboardResult);
            mImplementation.OnNeedToPause = new IPlatformImplementation.NeedToPause(OnNeedToPauseInternal);

            mImplementation.Init(rootConfig);

            // achievements
            ConfigData achievmentsConfig = rootConfig.GetSubConfig("achievements");
            if(achievmentsConfig.IsEmpty)
            {
                Debug.LogWarning("AchievementsMgr: detected missing achievements");                
            }

            ConfigData[] achievements = achievmentsConfig.GetSubConfigs("achievement");
            // Dictionary.Add throws on a repeated achievement name, so names in the config must be
            // unique.
            for(int index = 0; index < achievements.Length; ++index)
            {
                ConfigData items = achievements[index];
                
                AchievementInfo newInfo = new AchievementInfo();
                newInfo.index = index;
                newInfo.name = items.Name;
                newInfo.persistent = items.GetBoolean("persistent");
                newInfo.banneronly = items.GetBoolean("banneronly");
                newInfo.displayName = items.GetString("displayName");
                newInfo.description = items.GetString("description");
                newInfo.icon = items.GetString("icon");

                mAchievementInfo.Add(newInfo.name, newInfo);
            }
            // One waiting flag per configured achievement; all stay false until Load or
            // SetAchievementCompleted sets them.
            mAwaitingAchievements = new bool[achievements.Length];

            // leaderboards
            ConfigData leaderboardConfig = rootConfig.GetSubConfig("leaderboards");
            if(leaderboardConfig.IsEmpty)
            {
                Debug.LogWarning("AchievementsMgr: detected missing leaderboards");                
            }

            ConfigData[] leaderboards = leaderboardConfig.GetSubConfigs("leaderboard");
            for(int index = 0; index < leaderboards.Length; ++index)
            {
                ConfigData items = leaderboards[index];
                
                LeaderboardInfo newInfo = new LeaderboardInfo();
                newInfo.index = index;
                newInfo.name = items.Name;
                newInfo.displayName = items.GetString("displayName");

                mLeaderboardInfo.Add(newInfo.name, newInfo);
            }
            mAwaitingLeaderboards = new int[leaderboards.Length];
            // Every slot gets InvalidScore because the array starts at 0, and 0 would read as a
            // score waiting to be posted.
            for(int index = 0; index < mAwaitingLeaderboards.Length; ++index)
            {
                mAwaitingLeaderboards[index] = InvalidScore;
            }

            ConfigData bannerConfig = rootConfig.GetSubConfig("banner");
            string prefabName = bannerConfig.GetString("prefab");
            // Without a prefab, BannerPrefab stays null and Start never starts the banner
            // coroutine, so queued banners are never shown.
            if(prefabName != string.Empty)
            {
                BannerPrefab = Resources.Load(prefabName) as GameObject;
            }
            
            // Load runs after the dictionaries and arrays are filled because it looks saved names
            // up in them.
            Load();
            InitSingleton();
        }
    }

    public static void SaveState()
    {
        // Save is private, so this is the only way to write the current state to UserData.
        Save();
    }

    public static void Clear(bool resetAccounts)
    {
        // Resets only the in-memory state: completion, scores to 0, waiting entries and the
        // in-flight index. The string saved in UserData stays as it is until SaveState runs.
        foreach(AchievementInfo info in mAchievementInfo.Values)
        {
            info.completed = false;
        }

        foreach(LeaderboardInfo info in mLeaderboardInfo.Values)
        {
            info.currentScore = 0;
        }

        for(int index = 0; index < mAwaitingAchievements.Length; ++index)
        {
            mAwaitingAchievements[index] = false;
        }

        for(int index = 0; index < mAwaitingLeaderboards.Length; ++index)
        {
            mAwaitingLeaderboards[index] = InvalidScore;
        }

        mCurPendingPostInd = InvalidIndex;
    }

    public static void Login()
    {
        if(!mImplementation.IsLoggedIn)
        {
            mImplementation.Login();
        }
    }
    public static bool IsLoggedIn { get { return mImplementation.IsLoggedIn; } }


    // set an achievement completed, post or display locallyy (OpenFeint)
    public static void SetAchievementCompleted(string name)
    {
        // The indexer throws KeyNotFoundException for a name that is not configured, whereas
        // UpdateLeaderboardScore warns and returns.
        AchievementInfo info = mAchievementInfo[name];

        // if it's not completed or it's not persistent, post/display it
        if(!info.completed || !info.persistent)
        {
            // Kept so the event below is posted only on the first completion, since info.completed
            // is set to true before that check.
            bool wasCompleted = info.completed;

            // banner only achievements are not posted to the server
            if(!info.banneronly)
            {
                // mark if for posting
                if(!info.completed)
                {
                    mAwaitingAchievements[info.index] = true;
                }
            }

            // The manager shows its own banner when the implementation has no popup of its own,
            // and always for banner-only achievements. With Gamecenter and Null that is every call
            // reaching this point; with OpenFeint it is only banner-only ones.
            if(!mImplementation.hasOwnAchievementPopup() || info.banneronly)
            {
                int achievementPoints = mImplementation.GetAchievementPoints(info.index);

                BannerDesc newDesc = new BannerDesc();
                newDesc.title = info.displayName;
                newDesc.desc = info.description;
                // A points value of 0 or less leaves the text empty; AchievementsMgr_Null always
                // returns 0.
                newDesc.pts = achievementPoints > 0 ? achievementPoints.ToString() : string.Empty;
                newDesc.iconTexture = info.icon;
                mPendingBanners.Enqueue(newDesc);
            }

            info.completed = true;

            // report the initial achievement
            if(!info.banneronly && !wasCompleted)
            {
                // Example: a persistent, non-banner achievement called twice posts this Critical
                // event once and is marked for posting once. A non-persistent one shows its banner
                // on both calls but still posts only once.
                JujuBase.PostEvent("achievement", string.Empty, "{ name : " + name + "}", info.persistent ?
                    JujuBase.EventQueue.Critical : JujuBase.EventQueue.NonCritical);
            }
        }
    }

    /// <summary>
    /// Returns the shared object held in the dictionary, so changes to it change the manager's
    /// state; an unknown name throws.
    /// </summary>
    public AchievementInfo GetAchievementInfo(string name)
    {
        return mAchievementInfo[name];
    }

    public LeaderboardInfo GetLeaderboardInfo(string name)
    {
        return mLeaderboardInfo[name];
    }

    public static void ViewAchievements()
    {
        // When not logged in this only starts a login; the caller has to call again to see the
        // achievements.
        if(!mImplementation.IsLoggedIn)
        {
            mImplementation.Login();
        }
        else
        {
            mImplementation.ViewAchievements();
        }
    }

    // leaderboards
    public static void UpdateLeaderboardScore(string name, int score)
    {
        if(!mLeaderboardInfo.ContainsKey(name))
        {
            Debug.LogWarning("AchievementsMgr: UpdateLeaderboardScore: *** no leaderboard called: " + name);
            return;
        }
        LeaderboardInfo info = mLeaderboardInfo[name];
        // Only a changed score is queued, and the newest score overwrites any still waiting, so
        // only the latest value gets posted. Since scores start at 0, a first score of 0 is
        // ignored.
        if(score != info.currentScore)
        {
            mAwaitingLeaderboards[info.index] = score;
            info.currentScore = score;

            // report this event
            JujuBase.PostEvent("leaderboard", string.Empty, "{ name: " + name + ", score:" + score + "}", JujuBase.EventQueue.NonCritical);
        }
    }

    public static void ViewLeaderboards()
    {
        // Same pattern as ViewAchievements: it logs in first and shows the leaderboards only on a
        // later call.
        if(!mImplementation.IsLoggedIn)
        {
            mImplementation.Login();
        }
        else
        {
            mImplementation.ViewLeaderboards();
        }
    }

    void Start()
    {
        StartCoroutine(UpdatePosting());
        if(BannerPrefab != null)
        {
            StartCoroutine(UpdateAchievementBanners());
        }
    }

    /// <summary>
    /// Each pass starts at most one achievement post and, only if none is then in flight, one
    /// leaderboard post, always for the lowest waiting index. It then waits 1 s, so achievements
    /// always go before leaderboards.
    /// </summary>
    System.Collections.IEnumerator UpdatePosting()
    {
        while(true)
        {
            if(mCurPendingPostInd == InvalidIndex)
            {
                for(int index = 0; index < mAwaitingAchievements.Length; ++index)
                {
                    if(mAwaitingAchievements[index])
                    {
                        // If not logged in, the scan stops at the first waiting entry without
                        // posting, and that entry is tried again on the next pass.
                        if(mImplementation.IsLoggedIn)
                        {
                            if(Application.internetReachability == NetworkReachability.NotReachable)
                            {
                                // sleep until the next check
                                yield return new WaitForSeconds(15);
                                // After the 15 s wait plus the usual 1 s, the whole scan starts
                                // over and reachability is checked again.
                                break;
                            }
                            
                            // The index is set before the call because Null and OpenFeint invoke
                            // the result delegate inside that call. If it were set afterwards,
                            // their result would find no post in flight, the flag would never
                            // clear, and the slot would stay blocked.
                            mCurPendingPostInd = index;
                            mImplementation.SetAchievementCompleted(index);
                        }
                        break;
                    }
                }
            }

            // With a synchronous implementation the achievement post above has already finished,
            // so this check passes and a leaderboard can post in the same pass.
            if(mCurPendingPostInd == InvalidIndex)
            {
                for(int index = 0; index < mAwaitingLeaderboards.Length; ++index)
                {
                    if(mAwaitingLeaderboards[index] != InvalidScore)
                    {
                        if(mImplementation.IsLoggedIn)
                        {
                            if(Application.internetReachability == NetworkReachability.NotReachable)
                            {
                                // sleep until the next check
                                yield return new WaitForSeconds(15);
                                break;
                            }
                            
                            mCurPendingPostInd = index;
                            // Remembered so LeaderboardResult can tell whether the slot changed
                            // while the post was in flight.
                            mCurPendingPostScore = mAwaitingLeaderboards[index];
                            mImplementation.UpdateLeaderboardScore(index, mAwaitingLeaderboards[index]);
                        }
                        break;
                    }
                }
            }

            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Shows one banner at a time: after spawning one it waits that banner's full drop, stay and
    /// rise time, then 0.5 s. Example: 0.5 + 0.5 + 2 + 0.5 gives 3.5 s, so the next banner spawns
    /// about 4 s later.
    /// </summary>
    System.Collections.IEnumerator UpdateAchievementBanners()
    {
        while(true)
        {
            if(mPendingBanners.Count > 0)
            {
                BannerDesc desc = mPendingBanners.Dequeue();
                GameObject bannerObj = Instantiate(BannerPrefab) as GameObject;
                AchievementBanner banner = bannerObj.GetComponent<AchievementBanner>();
                banner.TitleText.text = desc.title;
                banner.DescText.text = desc.desc;
                banner.PtsText.text = desc.pts;
                // These fields are set right after Instantiate, before the banner's Start runs on
                // its first frame, so Start sees the icon name.
                banner.IconTexture = desc.iconTexture;

                float bannerTime = banner.DropDelay + banner.DropTime + banner.DownTime + banner.RiseTime;
                yield return new WaitForSeconds(bannerTime);
            }
            yield return new WaitForSeconds(.5f);
        }
    }

    /// <summary>
    /// A failed post leaves the flag set so a later pass retries it. Either way the in-flight index
    /// is freed so posting can continue.
    /// </summary>
    private static void AchievementResult(bool success)
    {
        if(success && mCurPendingPostInd != InvalidIndex)
        {
            mAwaitingAchievements[mCurPendingPostInd] = false;
        }
        mCurPendingPostInd = InvalidIndex;
    }
    private static void LeaderboardResult(bool success)
    {
        // A score set while the post was in flight stays waiting.
        if(success && mCurPendingPostInd != InvalidIndex && mAwaitingLeaderboards[mCurPendingPostInd] == mCurPendingPostScore)
        {
            mAwaitingLeaderboards[mCurPendingPostInd] = InvalidScore;
        }
        mCurPendingPostInd = InvalidIndex;
    }

    /// <summary>
    /// Writes four newline-separated sections, each entry ending in a bar: name,flag pairs for
    /// completion; name,score pairs; names waiting to be posted; name,score pairs for waiting
    /// leaderboards, using currentScore. Example: achievement a is done and waiting, b is not, and
    /// leaderboard lb is at 120 and waiting. That gives a,1|b,0| then lb,120| then a| then lb,120|.
    /// </summary>
    private static void Save()
    {
        System.Text.StringBuilder saveMgr = new System.Text.StringBuilder(2048);

        foreach(KeyValuePair<string, AchievementInfo> stat in mAchievementInfo)
        {
            saveMgr.Append(stat.Value.name);
            saveMgr.Append(",");
            saveMgr.Append(stat.Value.completed ? "1" : "0");
            saveMgr.Append("|");
        }
        saveMgr.Append("\n");

        foreach(KeyValuePair<string, LeaderboardInfo> stat in mLeaderboardInfo)
        {
            saveMgr.Append(stat.Value.name);
            saveMgr.Append(",");
            saveMgr.Append(stat.Value.currentScore);
            saveMgr.Append("|");
        }
        saveMgr.Append("\n");

        // pending information
        foreach(KeyValuePair<string, AchievementInfo> stat in mAchievementInfo)
        {
            if(mAwaitingAchievements[stat.Value.index])
            {
                saveMgr.Append(stat.Value.name);
                saveMgr.Append("|");
            }
        }
        saveMgr.Append("\n");

        foreach(KeyValuePair<string, LeaderboardInfo> stat in mLeaderboardInfo)
        {
            // Idle slots hold InvalidScore (-1), so any score of 0 or more counts as waiting.
            if(mAwaitingLeaderboards[stat.Value.index] >= 0)
            {
                saveMgr.Append(stat.Value.name);
                saveMgr.Append(",");
                saveMgr.Append(stat.Value.currentScore);
                saveMgr.Append("|");
            }
        }

        // set it
        UserData.SetString("AchievementsMgr", saveMgr.ToString());
    }

    /// <summary>
    /// An empty string means nothing has been saved yet. Otherwise the four sections written by
    /// Save are matched by name, so names no longer configured are skipped, and the empty piece
    /// after the last bar matches nothing. Indexes come from the current config, not from the save.
    /// </summary>
    private static void Load()
    {
        string loadMgr = UserData.GetString("AchievementsMgr");
        if(loadMgr != string.Empty)
        {
            string[] sections = loadMgr.Split('\n');

            // server facing data
            string[] achievments = sections[0].Split('|');
            foreach(string achi in achievments)
            {
                string[] values = achi.Split(',');
                if(mAchievementInfo.ContainsKey(values[0]))
                {
                    // Any value other than 0 counts as completed.
                    mAchievementInfo[values[0]].completed = values[1] == "0" ? false : true;
                }
            }
            string[] leaderboards = sections[1].Split('|');
            foreach(string leader in leaderboards)
            {
                string[] values = leader.Split(',');
                if(mLeaderboardInfo.ContainsKey(values[0]))
                {
                    // int.Parse throws on text that is not a number.
                    mLeaderboardInfo[values[0]].currentScore = int.Parse(values[1]);
                }
            }

            // awaiting data
            string[] awaitingAchievments = sections[2].Split('|');
            foreach(string awAchi in awaitingAchievments)
            {
                if(mAchievementInfo.ContainsKey(awAchi))
                {
                    mAwaitingAchievements[mAchievementInfo[awAchi].index] = true;
                }
            }

            string[] awaitingLeaderboards = sections[3].Split('|');
            foreach(string awLeader in awaitingLeaderboards)
            {
                string[] values = awLeader.Split(',');
                if(mLeaderboardInfo.ContainsKey(values[0]))
                {
                    mAwaitingLeaderboards[mLeaderboardInfo[values[0]].index] = int.Parse(values[1]);
                }
            }
        }
    }

    /// <summary>
    /// Forwards a pause request from the implementation to the static OnNeedToPause subscribers,
    /// doing nothing when there are none.
    /// </summary>
    private static void OnNeedToPauseInternal()
    {
        if(OnNeedToPause != null)
        {
            OnNeedToPause();
        }
    }


    #region IPlatformImplementation

    // base interface for platform specific implementation
    public abstract class IPlatformImplementation
    {
        /// <summary>
        /// Each SetAchievementCompleted and UpdateLeaderboardScore call has to end in one
        /// invocation of the matching result delegate. Until it arrives, mCurPendingPostInd stays
        /// set and UpdatePosting posts nothing else.
        /// </summary>
        public delegate void AchievementPostResult(bool success);
        public AchievementPostResult AchievementPost;

        public delegate void LeaderboardPostResult(bool success);
        public LeaderboardPostResult LeaderboardPost;

        public delegate void NeedToPause();
        public NeedToPause OnNeedToPause;

        /// <summary>
        /// Receives the achievementsMgr root config. The implementations shown read the same
        /// achievement and leaderboard lists as the manager, so their indexes match.
        /// </summary>
        public abstract void Init(ConfigData config);

        public abstract bool IsLoggedIn { get; }
        public abstract void Login();
        public abstract void clear(bool resetAccounts);

        // achievement generic
        public abstract void SetAchievementCompleted(int achievementNumber);
        /// <summary>
        /// Points shown on the manager's banner; 0 or less shows none.
        /// </summary>
        public abstract int GetAchievementPoints(int achievementNumber);

        public abstract void ViewAchievements();

        // leaderboard generic
        public abstract void UpdateLeaderboardScore(int leaderboardNumber, int score);
        public abstract void ViewLeaderboards();

        /// <summary>
        /// True means the platform shows its own achievement popup, so the manager queues banners
        /// only for banner-only achievements.
        /// </summary>
        public abstract bool hasOwnAchievementPopup();
        public abstract bool hasOwnLeaderboardPopup();
    }

    // current platform specific implementation
    private static IPlatformImplementation mImplementation = null;
    #endregion
}

/*
 * Connects the achievements manager to OpenFeint on Android through an OpenFeintFacade. Init reads
 * the app credentials from the service/openfeint config, plus numeric achievement ids, points and
 * leaderboard ids in the manager's config order. Each post calls the facade and then reports
 * success right away, without waiting for the service. As a result, the manager clears the waiting
 * entry as soon as the call returns.
 */
using UnityEngine;

public class AchievementsMgr_OpenFeint_Android : AchievementsMgr.IPlatformImplementation
{
    private OpenFeintFacade mOf = null;
    
    private string mAppName = null;
    private string mAppKey = null;
    private string mAppSecret = null;
    private string mAppId = null;

    private int[] mAchievementIds = null;
    private int[] mAchievementPoints = null;
    private string[] mLeaderboardIds = null;

    public override void Init(ConfigData config)
    {
        mOf = new OpenFeintFacade();
        
        ConfigData serviceConfig = config.GetSubConfig("service").GetSubConfig("openfeint");
        mAppName = serviceConfig.GetString("name");
        mAppKey = serviceConfig.GetString("key");
        mAppSecret = serviceConfig.GetString("secret");
        mAppId = serviceConfig.GetString("id");

        // achievement ids
        ConfigData[] achievements = config.GetSubConfig("achievements").GetSubConfigs("achievement");
        mAchievementIds = new int[achievements.Length];
        mAchievementPoints = new int[achievements.Length];
        for(int index = 0; index < achievements.Length; ++index)
        {
            ConfigData sub = achievements[index].GetSubConfig("openfeint");

            // OpenFeint achievement ids are read as ints, while leaderboard ids are read as
            // strings.
            mAchievementIds[index] = sub.GetInt("id");
            mAchievementPoints[index] = sub.GetInt("points");
        }

        // leaderboard ids
        ConfigData[] leaderboards = config.GetSubConfig("leaderboards").GetSubConfigs("leaderboard");
        mLeaderboardIds = new string[leaderboards.Length];
        for(int index = 0; index < leaderboards.Length; ++index)
        {
            mLeaderboardIds[index] = leaderboards[index].GetSubConfig("openfeint").GetString("id");
        }
    }

    /// <summary>
    /// Not logged in until Login has initialized the facade and a user is logged in.
    /// </summary>
    public override bool IsLoggedIn { get { return mOf.isInitialized() && mOf.isUserLoggedIn(); } }
    /// <summary>
    /// The first call initializes the facade with the stored credentials; once it is initialized,
    /// further calls open the dashboard instead.
    /// </summary>
    public override void Login() 
    {
        // log in to open feint
        if(!mOf.isInitialized())
            mOf.Init(mAppName, mAppKey, mAppSecret, mAppId, OpenFeint.DisplayOrientation.EitherPortraitOrLandscape);
        else
            mOf.OpenDashboard();
    }

    public override void clear(bool resetAccounts) {}

    public override void SetAchievementCompleted(int achievementNumber)
    {
        mOf.UnlockAchievement(mAchievementIds[achievementNumber]);
        
        if(AchievementPost != null)
            AchievementPost(true);
    }

    public override int GetAchievementPoints(int achievementNumber)
    {
        return mAchievementPoints[achievementNumber];
    }

    // achievements
    public override void ViewAchievements()
    {
        mOf.LaunchAchievements();
    }

    // leaderboards
    public override void UpdateLeaderboardScore(int leaderboardNumber, int score)
    {
        mOf.SubmitScore(mLeaderboardIds[leaderboardNumber], score);
        
        if(LeaderboardPost != null)
            LeaderboardPost(true);
    }
    public override void ViewLeaderboards()
    {
        mOf.LaunchLeaderboards();
    }

    public override bool hasOwnAchievementPopup() { return true; }
    public override bool hasOwnLeaderboardPopup() { return true; }
}

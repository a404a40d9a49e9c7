/*
 * Connects the achievements manager to Game Center through GameCenterBinding calls and
 * GameCenterManager events. Init copies the Game Center id and points of each achievement, and the
 * id of each leaderboard, into arrays indexed like the manager's lists, then subscribes to result
 * and error events. Posts return at once, and their outcome arrives later through the events. The
 * event handlers call the manager's result delegates and so free its in-flight post.
 */
using UnityEngine;

public class AchievementsMgr_Gamecenter : AchievementsMgr.IPlatformImplementation
{
    private string[] mAchievementIds = null;
    private int[] mAchievementPoints = null;
    private string[] mLeaderboardIds = null;
    
    private bool mIsConnected = false;

    public override void Init(ConfigData config)
    {
        // achievement ids
        ConfigData[] achievements = config.GetSubConfig("achievements").GetSubConfigs("achievement");
        mAchievementIds = new string[achievements.Length];
        mAchievementPoints = new int[achievements.Length];
        for(int index = 0; index < achievements.Length; ++index)
        {
            // Each achievement's gamecenter sub-config supplies its id and points. Entries are
            // read in config order, so the array index equals the manager's index.
            ConfigData sub = achievements[index].GetSubConfig("gamecenter");
            
            mAchievementIds[index] = sub.GetString("id");
            mAchievementPoints[index] = sub.GetInt("points");
        }

        // leaderboard ids
        ConfigData[] leaderboards = config.GetSubConfig("leaderboards").GetSubConfigs("leaderboard");
        mLeaderboardIds = new string[leaderboards.Length];
        for(int index = 0; index < leaderboards.Length; ++index)
        {
            mLeaderboardIds[index] = leaderboards[index].GetSubConfig("gamecenter").GetString("id");
        }

        // add delegates
        GameCenterManager.reportAchievementFinished += OnAchievementPost;
        GameCenterManager.reportAchievementFailed += OnAchievementPostFail;

        GameCenterManager.reportScoreFinished += OnScorePost;
        GameCenterManager.reportScoreFailed += OnScorePostFail;

        // need to pause on errors from any of the needed networking bits
        GameCenterManager.loadPlayerDataFailed += OnNeedToPauseError;
        GameCenterManager.playerFailedToAuthenticate += OnNeedToPauseError;
        // Logout has a parameterless handler because that event carries no string; all three
        // errors request a pause.
        GameCenterManager.playerLoggedOut += OnNeedToPauseError2;
    }


    public override bool IsLoggedIn { get { return GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated(); } }
    public override void Login() 
    {
        // log in to game center
        if( GameCenterBinding.isGameCenterAvailable() && !GameCenterBinding.isPlayerAuthenticated() )
            GameCenterBinding.authenticateLocalPlayer();
    }

    public override void clear(bool resetAccounts) {}

    public override void SetAchievementCompleted(int achievementNumber)
    {
        GameCenterBinding.reportAchievement(mAchievementIds[achievementNumber], 100);
    }

    public override int GetAchievementPoints(int achievementNumber)
    {
        return mAchievementPoints[achievementNumber];
    }

    // achievements
    public override void ViewAchievements()
    {
        GameCenterBinding.showAchievements();
    }

    // leaderboards
    public override void UpdateLeaderboardScore(int leaderboardNumber, int score)
    {
        GameCenterBinding.reportScore(score, mLeaderboardIds[leaderboardNumber]);
    }
    public override void ViewLeaderboards()
    {
        // Shows leaderboards in the all-time scope without choosing a leaderboard id.
        GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.AllTime);
    }

    public override bool hasOwnAchievementPopup() { return false; }
    public override bool hasOwnLeaderboardPopup() { return false; }

    public void OnAchievementPost(string result)
    {
        // Called by the result event rather than inside SetAchievementCompleted, so the manager's
        // post stays in flight until Game Center answers.
        AchievementPost(true);
    }

    public void OnAchievementPostFail(string error)
    {
        AchievementPost(false);
    }

    public void OnScorePost(string result)
    {
        LeaderboardPost(true);
    }

    public void OnScorePostFail(string error)
    {
        LeaderboardPost(false);
    }

    public void OnNeedToPauseError(string error)
    {
        OnNeedToPause();
    }

    public void OnNeedToPauseError2()
    {
        OnNeedToPause();
    }
}

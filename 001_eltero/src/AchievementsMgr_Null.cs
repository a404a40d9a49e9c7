/*
 * Handles posts without any service. Login only sets a flag, and each post reports success
 * synchronously through the result delegates, so the manager clears waiting entries once Login has
 * been called. Points are 0, so banners show no points.
 */
using UnityEngine;

public class AchievementsMgr_Null : AchievementsMgr.IPlatformImplementation
{
    public override void Init(ConfigData config) {}

    private bool mIsConnected = false;

    public override bool IsLoggedIn { get { return mIsConnected; } }
    public override void Login() { mIsConnected = true; }

    public override void clear(bool resetAccounts) {}

    public override void SetAchievementCompleted(int achievementNumber)
    {
        if(AchievementPost != null)
            AchievementPost(true);
    }

    public override int GetAchievementPoints(int achievementNumber)
    {
        return 0;
    }

    public override void ViewAchievements() {}

    // leaderboards
    public override void UpdateLeaderboardScore(int leaderboardNumber, int score)
    {
        if(LeaderboardPost != null)
            LeaderboardPost(true);
    }
    public override void ViewLeaderboards() {}

    public override bool hasOwnAchievementPopup() { return false; }
    public override bool hasOwnLeaderboardPopup() { return false; }
}

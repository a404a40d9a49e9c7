/*
 * Achievements backend for the web player that talks to no service. Login marks the session
 * connected and reports success immediately. Achievements are only written to the Unity log, and
 * leaderboard scores are acknowledged as posted without being sent. User identity and points
 * queries return null or zero, and the views do nothing beyond a log line for achievements.
 */
using UnityEngine;

namespace eltero
{
    public class AchievementsMgr_Webplayer : AchievementsMgr.IPlatformImplementation
    {

        public AchievementsMgr_Webplayer() { }

        public override void Init(Config config)
        {
        }

        public override bool IsLoggedIn
        {
            get
            {
                return mIsConnected;
            }
        }

        public override void Login()
        {
            mIsConnected = true;
            OnLogin(true);
        }

        public override void clear(bool resetAccounts)
        {
        }

        public override string UserID
        {
            get { return null; }
        }

        public override string UserDisplayName
        {
            get { return null; }
        }

        /// <summary>
        /// Only logs the number; no AchievementPost callback is raised here, unlike
        /// UpdateLeaderboardScore.
        /// </summary>
        public override void SetAchievementCompleted(int achievementNumber)
        {
            Debug.Log("Achievement: " + achievementNumber);
        }

        public override int GetAchievementPoints(int achievementNumber)
        {
            return 0;
        }

        public override void ViewAchievements()
        {
            Debug.Log("You should see your achievements");
        }

        /// <summary>
        /// Score and leaderboard number are ignored; success is reported to any attached handler.
        /// </summary>
        public override void UpdateLeaderboardScore(int leaderboardNumber, int score)
        {
            if (LeaderboardPost != null)
            {
                LeaderboardPost(true);
            }
        }

        public override void ViewLeaderboards()
        {
        }

        public override bool hasOwnAchievementPopup()
        {
            return false;
        }

        public override bool hasOwnLeaderboardPopup()
        {
            return false;
        }

        private bool mIsConnected = false;

        private string mAppName = null, mAppKey = null, mAppSecret = null, mAppId = null;

        private int[] mAchievementIds, mAchievementPoints;
        private string[] mLeaderboardIds;
    }
}

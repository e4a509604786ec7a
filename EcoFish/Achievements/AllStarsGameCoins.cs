using System;

using EcoFishGame;
using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    /// <summary>
    /// "All your stars are belong to us". An achievement that gets achieved when
    /// the player has all the stars (3) in all the coins game levels.
    /// 
    /// Don't feel compelled by the localization constants, they're asinine in this case.
    /// 
    /// Don't feel compelled by my copy pasting of the above guy!
    /// </summary>
    public class AllStarsGameCoins : EcoFishAchievement
    {
        public override AchievementType Type
        {
            get { return AchievementType.AllStarsGameCoins; }
        }

        public override string Name
        {
            get { return "All Stars Normal"; }
        }

        public override string DescriptionLine1
        {
            get { return "Finish the adventure mode with"; }
        }

        public override string DescriptionLine2
        {
            get { return "all the stars in all the levels"; }
        }

        public override string AchievementId
        {
            get { return "com.lordetia.ecofish.allstarsgamecoins"; }
        }

        public AllStarsGameCoins(AchievementsManager manager)
            : base(manager)
        {
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);

            this.localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_ALL_STARS_COINS"];
        }

        /// <summary>
        /// Same check as the adventure all-stars one, but over the coins game levels and their coin
        /// scores and stars.
        /// </summary>
        public void OnGameFinished()
        {
            if (IsAchieved || manager.Game == null)
                return;
            
            UserInfo userInfo = manager.Game.UserInfo;
            bool allThreeStars = true;

            LevelManager levelMgr = LevelManager.Instance;
            // Stops at the first coins level short of three stars; an empty coins list leaves the
            // flag true.
            for (int i = 0; i < levelMgr.CoinsGameLevels.Count && allThreeStars != false; ++i)
            {
                LevelUserRecords record = userInfo.GetLevelInfo(levelMgr.CoinsGameLevels[i].Name);
                // Requires a positive coins best score as well as exactly three stars.
                allThreeStars = record.BestScoreCoinsGame > 0 && record.StarsCoinsGame == 3;
            }

            if (allThreeStars)
                Achieved();
        }
    }
}

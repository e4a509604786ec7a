using System;

using EcoFishGame;
using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    /// <summary>
    /// "All your stars are belong to us". An achievement that gets achieved when
    /// the player has all the stars (3) in all the levels in adventure mode.
    /// 
    /// Don't feel compelled by the localization constants, they're asinine in this case.
    /// </summary>
    public class AllStarsGameNormal : EcoFishAchievement
    {
        public override AchievementType Type
        {
            get { return AchievementType.AllStarsGameNormal; }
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
            get { return "com.lordetia.ecofish.allstarsgamenormal"; }
        }

        public AllStarsGameNormal(AchievementsManager manager) : base(manager)
        {
            // Registered once at construction; the handler re-scans every normal level on each
            // finished game until the achievement is awarded.
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);

            this.localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_ALL_STARS_ADVENTURE"];
        }

        public void OnGameFinished()
        {
            // Nothing to check without a running game, and once achieved the scan is skipped for
            // good.
            if (IsAchieved || manager.Game == null)
                return;
            
            UserInfo userInfo = manager.Game.UserInfo;
            bool allThreeStars = true;

            LevelManager levelMgr = LevelManager.Instance;
            // The loop stops at the first level that fails, so the flag ends true only if every
            // normal level passed; an empty list also leaves it true.
            for (int i = 0; i < levelMgr.NormalGameLevels.Count && allThreeStars != false; ++i)
            {
                LevelUserRecords record = userInfo.GetLevelInfo(levelMgr.NormalGameLevels[i].Name);
                // A level counts only with a recorded best score above zero and exactly three
                // stars.
                allThreeStars = record.BestScoreNormal > 0 && record.StarsNormal == 3;
            }

            if (allThreeStars)
                Achieved();
        }
    }
}

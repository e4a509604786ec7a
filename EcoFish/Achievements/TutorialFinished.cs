using System;
using EcoFishSetupInfo;
using EcoFishGame.Tutorial;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public class TutorialFinished : EcoFishAchievement
    {
        #region Properties

        public override AchievementType Type { get { return AchievementType.TutorialFinished; } }
        public override string Name { get { return "Tutorial Finished"; } }
        public override string DescriptionLine1 { get { return "Successfully finish the Tutorial"; } }
        public override string DescriptionLine2 { get { return ""; } }
        public override string AchievementId { get { return "com.lordetia.ecofish.tutorialfinished"; } }

        #endregion

        #region Constructors & Destructors

        public TutorialFinished(AchievementsManager manager)
            : base(manager)
        {
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
            localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_TUTORIAL_COMPLETE"];
        }

        #endregion

        #region Events

        public void OnGameFinished()
        {
            if (IsAchieved || manager.Game == null)
            {
                return;
            }

            // Only a tutorial played through its last stage counts, not one quit or lost.
            if (manager.Game.SetupInfo.IsTutorial &&
                manager.Game.InGameUI.TutorialManager.CurrentStage == TutorialStage.TutorialFinished)
            {
                Achieved();
            }
        }
        
        #endregion
    }
}

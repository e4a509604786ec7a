/*
 * Grants the achievement when a game starts while the player's fish wears anything other than the
 * defaults. It listens to the manager's GameStarted event; EcoFishStateMachine calls
 * NotifyGameStarting once the game state finishes activating. It then compares the user's
 * character config with the default skin and item values.
 */
using System;

using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFish.Achievements
{
    /// <summary>
    /// An achievement that gets given when the player plays a level with
    /// one of the new items (skins, hats, faces) that they can buy in the
    /// store.
    /// </summary>
    public class DressUpFish : EcoFishAchievement
    {
        public override AchievementType Type
        {
            get { return AchievementType.DressUpFish; }
        }

        public override string Name
        {
            get { return "Dress Up Fish"; }
        }

        public override string DescriptionLine1
        {
            get { return "Play a game with an item of the store"; }
        }

        public override string DescriptionLine2
        {
            get { return "on your fish"; }
        }

        public override string AchievementId
        {
            get { return "com.lordetia.ecofish.dressupfish"; }
        }

        public DressUpFish(AchievementsManager manager)
            : base(manager)
        {
            manager.GameStarted += new AchievementManagerDelegate(OnGameStarted);

            this.localizedName = LocalizationManager.Instance["ID_ACHIEVEMENT_DRESSED_UP"];
        }

        public void OnGameStarted()
        {
            // Skips the check once the achievement is earned, or when there is no game whose user
            // can be read.
            if (IsAchieved || manager.Game == null)
                return;

            bool dressedUp = false;

            UserInfo userInfo = manager.Game.UserInfo;
            // A missing user or config leaves dressedUp false, so nothing is granted.
            UserCharacterConfig config = userInfo != null ? userInfo.CharacterConfig : null;
            if (config != null)
            {
                // Any one change is enough: a non-default skin, face or hat. The face and hat are
                // both compared with the same DefaultItem value.
                dressedUp = config.CurrentSkin != UserCharacterConfig.DefaultSkin ||
                    config.FaceItem != UserCharacterConfig.DefaultItem ||
                    config.HatItem != UserCharacterConfig.DefaultItem;
            }

            if (dressedUp)
                Achieved();
        }
    }
}

/*
 * Base for the game's achievements: it keeps the AchievementsManager that each subclass subscribes
 * to for game events, plus a localized name, and shows a notification when an achievement is
 * reached. Subclasses supply the type, display name and description lines, and may override the
 * identifier, which defaults to the AchievementType name.
 */
using System;
using Microsoft.Xna.Framework;
using Shared.AchievementsSupport;
using Shared.GUI2D;
using Shared.Localization;

namespace EcoFish.Achievements
{
    public abstract class EcoFishAchievement : BaseAchievement
    {       
        protected AchievementsManager manager;
        protected string localizedName;

        public abstract AchievementType Type { get; }
        public abstract string Name { get; }
        public abstract string DescriptionLine1 { get; }
        public abstract string DescriptionLine2 { get; }

        public virtual string LocalizedName { get { return localizedName; } internal set { localizedName = value; } }
        public override string AchievementId { get { return Type.ToString(); } }

        #region Constructor & Destructor

        public EcoFishAchievement(AchievementsManager manager)
        {
            this.manager = manager;
            // Hooking the handler in the base constructor gives every subclass the notification
            // without wiring it itself.
            AchievementAchieved += new AchievementDelegate(OnAchievementAchieved);
        }

        #endregion

        #region Public methods

        public virtual void Load()
        {

        }

        #endregion

        #region Events

        protected void OnAchievementAchieved(BaseAchievement achievement)
        {
            NotificationsLayer nl = NotificationsLayer.Instance;
            if (nl != null)
            {
                // The notification appears only when a NotificationsLayer instance exists and the
                // manager reports AchievementsReady; otherwise the event passes with nothing
                // shown.
                if (manager.AchievementsReady)
                {
                    nl.CreateNotification("Icons/Achievements/achievement01", LocalizedName);
                }
            }
        }

        #endregion
    }
}

/*
 * Exposes one shared manager through a static property, with a readiness flag writable only inside
 * its assembly and an array of achievements searched by id.
 */
namespace Shared.AchievementsSupport
{
    public class AchievementsManager
    {
        protected static AchievementsManager instance;
        public static AchievementsManager Instance
        {
            get
            {
                return instance;
            }
        }

        protected bool achievementsReady = false;
        public bool AchievementsReady
        {
            get
            {
                return achievementsReady;
            }
            internal set
            {
                achievementsReady = value;
            }
        }

        protected BaseAchievement[] achievements;
        /// <summary>
        /// Scans the array in order and returns the first entry whose id equals the argument, so
        /// with duplicate ids the earliest wins; returns null when none match.
        /// </summary>
        public BaseAchievement GetAchievementByGameCenterId(string id)
        {
            for (int x = 0; x < achievements.Length; x++)
            {
                if (achievements[x].AchievementId == id)
                    return achievements[x];
            }
            return null;
        }
    };
};

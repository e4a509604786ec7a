/*
 * Defines achievements that each report an id and raise an event the first time they are
 * completed; the public setter changes the flag without raising it.
 */
namespace Shared.AchievementsSupport
{
    public abstract class BaseAchievement
    {
        public abstract string AchievementId
        {
            get;
        }

        public event AchievementDelegate AchievementAchieved;
        bool achieved = false;

        public bool IsAchieved
        {
            get
            {
                return achieved;
            }

            set
            {
                 achieved = value;
            }
        }
       

        /// <summary>
        /// Fires only when the flag is still false, so repeat calls do nothing; setting IsAchieved
        /// back to false lets it fire again.
        /// </summary>
        protected void Achieved()
        {
            if(!achieved)
            {
                achieved = true;

                if(AchievementAchieved != null)
                {
                    AchievementAchieved(this);
                }
            }
        }
    }

    public delegate void AchievementDelegate(BaseAchievement achievement);
};

/*
 * Drives an animation that stays on for as long as the manager reports that the character is
 * creating a new line. It triggers when that flag turns true and deactivates once it clears. While
 * it runs during the default animation, it adds up idle time, and on every deactivation it draws a
 * new randomized period from the description.
 */
using System;
using Microsoft.Xna.Framework;
using Shared;

namespace Logic.Animations
{
	public class CreatingNewLineAnimation : BaseAnimationInfo
	{
        /// <summary>
        /// Grows only while the character is creating a line and the manager's current animation is
        /// Default. Activate resets it to zero.
        /// </summary>
        protected float timeIdle = 0.0f;

        /// <summary>
        /// Description period plus a random extra in [0, PeriodRandomMargin). It is drawn in the
        /// constructor and again on every deactivation.
        /// </summary>
        protected float nextPeriod = 0.0f;

        public CreatingNewLineAnimation(AnimationManager manager, EcoFishSetupInfo.AnimationInfoDesc desc)
            : base(manager, desc)
		{
            CalculateNextPeriod();
		}
        
        public override bool MustTrigger()
        {
            // Level-triggered rather than event-driven: it asks to trigger on every poll in which
            // the manager's flag is set.
            return manager.CharacterCreatingNewLine;
        }

        public override bool MustDeactivate()
        {

            // The active check stops a deactivation request before the animation has ever started.
            bool mustDeactivate = active && !manager.CharacterCreatingNewLine;
            return mustDeactivate;
        }

        public override void Activate()
        {
            base.Activate();
            timeIdle = 0;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Drawing a new period after the base reset means every run gets a freshly randomized
            // value.
            CalculateNextPeriod();
        }

        public override EcoFishSetupInfo.TextureAnimationType Type
        {
            get { return EcoFishSetupInfo.TextureAnimationType.CreatingNewLine; }
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            // Idle time counts only while the base Default animation is showing, so time spent
            // under any other animation type is excluded.
            if (manager.CharacterCreatingNewLine && manager.CurrentAnimationType == EcoFishSetupInfo.TextureAnimationType.Default)
            {
                timeIdle += dt;
            }
        }

        protected void CalculateNextPeriod()
        {
            // Example: Period 2 and margin 1 give a value between 2 and 3.
            nextPeriod = desc.Period + (float)rand.NextDouble() * desc.PeriodRandomMargin;
        }

        /// <summary>
        /// One generator shared by every instance, so all instances draw from a single sequence
        /// instead of each seeding its own.
        /// </summary>
        protected static Random rand = new Random();
	}
}

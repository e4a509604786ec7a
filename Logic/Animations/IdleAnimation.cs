/*
 * Schedules a recurring idle animation. Idle time builds up while the manager shows the default
 * animation, and the animation may trigger once that time reaches a randomly jittered period,
 * unless the character is creating a new line. Deactivating after the described duration draws a
 * fresh period for the next wait.
 */
using System;
using Microsoft.Xna.Framework;

using EcoFishSetupInfo;

namespace Logic.Animations
{
    public class IdleAnimation : BaseAnimationInfo
    {
        #region Fields
        protected static Random rand = new Random();

        // instance info
        protected float timeIdle;                          // time idle
        protected float nextPeriod;                        // time until next idle animation

        protected TextureAnimationType type;                // type of animation
        #endregion

        #region Properties
        public override TextureAnimationType Type { get { return type; } }
        #endregion

        #region Constructors
        internal IdleAnimation(AnimationManager manager, AnimationInfoDesc desc)
            : base(manager, desc)
        {
            type = desc.Type;

            // initialize period
            CalculateNextPeriod();
        }
        #endregion

        #region Methods
        public override bool MustTrigger()
        {
            return (!manager.CharacterCreatingNewLine) &&
                (timeIdle >= nextPeriod);
        }

        public override bool MustDeactivate()
        {
            bool result = (active) && 
                (timeActive >= desc.Duration);

            return result;
        }

        public override void Activate()
        {
            base.Activate();

            timeIdle = 0.0f;
        }

        public override void Deactivate()
        {
            base.Deactivate();

            CalculateNextPeriod();
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            
            // Idle time grows only while the default animation shows, so time spent in any other
            // animation does not count toward the next idle play.
            if (manager.CurrentAnimationType == TextureAnimationType.Default)
                timeIdle += dt;
        }

        protected void CalculateNextPeriod()
        {
            // The result lies in [Period, Period + PeriodRandomMargin); e.g. Period 4 with margin
            // 2 gives a wait from 4 up to just under 6.
            nextPeriod = desc.Period + (float)rand.NextDouble() * desc.PeriodRandomMargin;
        }
        #endregion
    }
}

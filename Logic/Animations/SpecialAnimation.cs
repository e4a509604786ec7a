/*
 * Plays the special texture animation for as long as the manager's SpecialStateActive flag is set,
 * and asks to stop as soon as that flag is cleared.
 */
using System;
using EcoFishSetupInfo;

namespace Logic.Animations
{
    public class SpecialAnimation : BaseAnimationInfo
    {
        public override TextureAnimationType Type
        {
            get { return TextureAnimationType.SpecialAnimation; }
        }

        public SpecialAnimation(AnimationManager manager, AnimationInfoDesc desc) : base(manager, desc) { }

        public override bool MustTrigger()
        {
            // This returns true on every update while the flag is set, so the manager selects this
            // animation again on each of those updates.
            return manager.SpecialStateActive;
        }
        public override bool MustDeactivate()
        {
            bool mustDesactivate = (active && !manager.SpecialStateActive);
            return mustDesactivate;
        }

        public override void Activate()
        {
            base.Activate();
        }
        public override void Deactivate()
        {
            base.Deactivate();
        }
        public override void Update(float dt)
        {
            base.Update(dt);
        }
    }
}

/*
 * Plays the die texture animation. A CharacterDies event from the manager sets a pending flag, the
 * manager's Update then triggers this animation, and it asks to stop once it has been active for
 * desc.Duration.
 */
using System;
using EcoFishSetupInfo;
using Microsoft.Xna.Framework;

namespace Logic.Animations
{
    public class DieAnimation : BaseAnimationInfo
    {
        /// <summary>
        /// This stays true from the death event until Activate clears it, so MustTrigger keeps
        /// reporting true until the manager switches to this animation.
        /// </summary>
        private bool needToTriggerAnim = false;

        public override TextureAnimationType Type
        {
            get { return TextureAnimationType.Die; }
        }

        internal DieAnimation(AnimationManager manager, AnimationInfoDesc desc)
            : base(manager, desc)
        {
        }

        public override void RegisterCallbacks(bool register)
        {

            if (register) 
                manager.CharacterDies += new AnimationDelegate(OnCharacterDies);
            else 
                manager.CharacterDies -= new AnimationDelegate(OnCharacterDies);
        }

        public override bool MustTrigger()
        {
            return needToTriggerAnim;
        }

        public override bool MustDeactivate()
        {
            // Once timeActive reaches desc.Duration, the animation ends; an inactive animation
            // never asks to deactivate.
            bool mustDesactivate = (active && timeActive >= desc.Duration);
            return mustDesactivate;
        }

        public override void Activate() 
        {
            base.Activate();

            needToTriggerAnim = false;
        }
        public override void Deactivate() 
        {
            base.Deactivate();
        }
        public override void Update(float dt)
        {
            base.Update(dt);
        }

        #region Callbacks

        public void OnCharacterDies()
        {
            needToTriggerAnim = true;
        }

        #endregion

    }
}

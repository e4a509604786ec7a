/*
 * Turns the manager's CharacterReboundEvent into a timed animation. The event handler only records
 * a pending request. That request is reported through MustTrigger and cleared on activation, and
 * playback ends once the active time reaches the description's Duration.
 */
using System;
using Microsoft.Xna.Framework;
using Shared;

namespace Logic.Animations
{
    public class ReboundAnimation : BaseAnimationInfo
    {
        internal ReboundAnimation(AnimationManager manager, EcoFishSetupInfo.AnimationInfoDesc desc) : base(manager, desc)
		{
		}

        public override void RegisterCallbacks(bool register)
        {
            if (register)
            {
                // Subscribing and unsubscribing must be paired through RegisterCallbacks. A missed
                // unsubscribe leaves the manager's event holding a reference to this instance.
                manager.CharacterReboundEvent += new AnimationDelegate(OnCharacterRebound);
            }
            else
            {
                manager.CharacterReboundEvent -= new AnimationDelegate(OnCharacterRebound);
            }
        }

        public override bool MustTrigger() { return needToTriggerAnim; }
        public override bool MustDeactivate() {
            // Timing comes from the base class timeActive, which Activate resets to zero, so each
            // rebound gets the full Duration.
            bool mustDeactivate = active && timeActive >= desc.Duration;
            return mustDeactivate;
        }

        public override void Activate()
        {
            base.Activate();
            // Clearing the pending flag stops an immediate retrigger on the next poll, unless
            // another rebound event arrives.
            needToTriggerAnim = false;
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        public override EcoFishSetupInfo.TextureAnimationType Type { get { return EcoFishSetupInfo.TextureAnimationType.Rebound; } }

        public override void Update(float dt)
        {
            base.Update(dt);
        }

        private bool needToTriggerAnim = false;

        public void OnCharacterRebound()
        {
            needToTriggerAnim = true;
        }
    }
    
}

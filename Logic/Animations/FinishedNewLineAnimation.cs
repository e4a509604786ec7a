/*
 * Plays a one-shot animation after the character finishes a new line. The manager's
 * CharacterFinishesNewLine event sets a pending flag, MustTrigger reports that flag, and Activate
 * clears it again. The animation asks to deactivate once it has been active for the description's
 * Duration.
 */
using System;
using Microsoft.Xna.Framework;
using Shared;

namespace Logic.Animations
{
    public class FinishedNewLineAnimation : BaseAnimationInfo
    {
        internal FinishedNewLineAnimation(AnimationManager manager, EcoFishSetupInfo.AnimationInfoDesc desc) : base(manager, desc)
		{
		}

        public override void RegisterCallbacks(bool register)
        {
            if (register)
            {
                // Call RegisterCallbacks(true) to subscribe. Without it the flag is never set, and
                // the animation never triggers.
                manager.CharacterFinishesNewLine += new AnimationDelegate(OnCharacterFinishesNewLine);
            }
            else
            {
                // Removal works with a new delegate instance because delegate equality compares
                // target and method.
                manager.CharacterFinishesNewLine -= new AnimationDelegate(OnCharacterFinishesNewLine);
            }
        }

        public override bool MustTrigger() { return needToTriggerAnim; }
        public override bool MustDeactivate() {
            // Example: with Duration 0.5, the timer built up by the base Update has to reach 0.5
            // seconds before a deactivation is requested.
            bool mustDeactivate = active && timeActive >= desc.Duration;
            return mustDeactivate;
        }

        public override void Activate()
        {
            base.Activate();
            // Consuming the request here makes one finish event yield exactly one playback. An
            // event that arrives while the animation is playing queues another one.
            needToTriggerAnim = false;
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        public override EcoFishSetupInfo.TextureAnimationType Type { get { return EcoFishSetupInfo.TextureAnimationType.FinishedNewLine; } }

        public override void Update(float dt)
        {
            base.Update(dt);
        }

        private bool needToTriggerAnim = false;

        public void OnCharacterFinishesNewLine()
        {
            needToTriggerAnim = true;
        }
    }
    
}

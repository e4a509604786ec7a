/*
 * Base class for character animations and a factory that maps a description's type to its concrete
 * animation class. Subclasses report through MustTrigger and MustDeactivate when a caller should
 * start or stop them. Activate switches the character to the subclass's Type and restarts the
 * timer, Update advances that timer only while active, and Deactivate stops and resets it.
 * RegisterCallbacks lets event-driven subclasses attach to and detach from the manager; by default
 * it does nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Shared;

namespace Logic
{
	public abstract class BaseAnimationInfo
	{
        protected AnimationManager manager;
        public AnimationManager Manager { get { return manager; } }

        protected EcoFishSetupInfo.AnimationInfoDesc desc;
        public EcoFishSetupInfo.AnimationInfoDesc Desc { get { return desc; } }

        protected bool active = false;
        public bool Active { get { return active; } }

        /// <summary>
        /// Seconds since the last Activate. Subclasses compare it with desc.Duration to end timed
        /// animations.
        /// </summary>
        protected float timeActive = 0.0f;

		protected BaseAnimationInfo(AnimationManager manager, EcoFishSetupInfo.AnimationInfoDesc desc)
		{
            this.manager = manager;
            this.desc = desc;
		}

        public static BaseAnimationInfo CreateAnimation(AnimationManager manager, EcoFishSetupInfo.AnimationInfoDesc desc)
        {
            BaseAnimationInfo anim;
            // Both idle types use the idle animation; unknown types yield null, so callers must handle
            // a null result.
            switch (desc.Type)
            {
                // Idle1 and Idle2 map to the same class, so both behave the same and differ only
                // in their description.
                case EcoFishSetupInfo.TextureAnimationType.Idle2:
                    anim = new Logic.Animations.IdleAnimation(manager, desc);
                    break;

                case EcoFishSetupInfo.TextureAnimationType.Idle1:
                    anim = new Logic.Animations.IdleAnimation(manager, desc);
                    break;

                case EcoFishSetupInfo.TextureAnimationType.Rebound:
                    anim = new Logic.Animations.ReboundAnimation(manager, desc);
                    break;

                case EcoFishSetupInfo.TextureAnimationType.CreatingNewLine:
                    anim = new Logic.Animations.CreatingNewLineAnimation(manager, desc);
                    break;

                case EcoFishSetupInfo.TextureAnimationType.FinishedNewLine:
                    anim = new Logic.Animations.FinishedNewLineAnimation(manager, desc);
                    break;

                case EcoFishSetupInfo.TextureAnimationType.Die:
                    anim = new Logic.Animations.DieAnimation(manager, desc);
                    break;

                case EcoFishSetupInfo.TextureAnimationType.SpecialAnimation:
                    anim = new Logic.Animations.SpecialAnimation(manager, desc);
                    break;

                default:
                    anim = null;
                    break;
            }

            return anim;
        }

        /// <summary>
        /// Pass true to subscribe and false to unsubscribe. Subclasses that ignore manager events
        /// keep this empty body.
        /// </summary>
        public virtual void RegisterCallbacks(bool register)
        {
        }

        /// <summary>
        /// The base answers false to both, so an animation that overrides neither is never started
        /// or stopped by these polls.
        /// </summary>
        public virtual bool MustTrigger() { return false; }
        public virtual bool MustDeactivate() { return false; }

        public virtual void Activate()
        {
            active = true;
            // Resetting on activation lets duration checks measure from this activation rather
            // than an earlier one.
            timeActive = 0.0f;
            // Type is abstract, so the character switches to whatever type the concrete subclass
            // reports.
            manager.Character.SetCurrentAnimation(Type);
        }

        public virtual void Deactivate()
        {
            active = false;
            // Both fields are reset, so a later Activate starts from a clean state.
            timeActive = 0.0f;
        }

        public abstract EcoFishSetupInfo.TextureAnimationType Type
        {
            get;
        }

        public virtual void Update(float dt)
        {
            // Inactive animations keep timeActive at zero and do not build up time between
            // activations.
            if (active)
            {
                timeActive += dt;
            }
        }
    }
}

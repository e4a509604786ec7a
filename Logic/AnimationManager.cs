/*
 * Chooses which texture animation a character shows. The constructor builds animation objects from
 * the render description, and the Register methods connect player or enemy events to this
 * manager's own events, which the animations then subscribe to. Each Update advances every
 * animation, switches to one whose trigger condition is met, and falls back to the default texture
 * animation when the current one asks to stop. Passing false to a Register method removes the same
 * handlers that passing true added.
 */
using System;
using System.Collections.Generic;
using Graphics;
using EcoFishSetupInfo;

using Microsoft.Xna.Framework;

namespace Logic
{
    public delegate void AnimationDelegate();

    public class AnimationManager
    {
        private Character character;
        private List<BaseAnimationInfo> animations = new List<BaseAnimationInfo>();
        private BaseAnimationInfo currentAnimation;

        public Character Character
        {
            get { return character; }
        }
        public BaseAnimationInfo CurrentAnimation
        {
            get { return currentAnimation; }
        }
        public TextureAnimationType CurrentAnimationType
        {
            get
            {
                // With no active animation, the character is treated as showing the default
                // animation.
                if (currentAnimation == null) return TextureAnimationType.Default;
                else return currentAnimation.Type;
            }
        }

        #region Flags

        public bool CharacterCreatingNewLine
        {
            get;
            set;
        }
        /// <summary>
        /// SpecialAnimation reads this on every update to decide both when it triggers and when it
        /// deactivates.
        /// </summary>
        public bool SpecialStateActive
        {
            get;
            set;
        }

        #endregion

        public AnimationManager(Character character, CharacterRenderDesc desc)
        {
            this.character = character;

            CharacterCreatingNewLine = false;
            SpecialStateActive = false;

            if (desc.Animations != null)
                for (int i = 0; i < desc.Animations.Count; i++)
                {
                    // CreateAnimation may return null for a description, and such entries are
                    // skipped, so this list can be shorter than desc.Animations; if
                    // desc.Animations is null, the list stays empty and Update changes nothing.
                    BaseAnimationInfo anim = BaseAnimationInfo.CreateAnimation(this, desc.Animations[i]);
                    if (anim != null) animations.Add(anim);
                }
        }

        #region Callbacks

        public event AnimationDelegate CharacterReboundEvent;
        public event AnimationDelegate CharacterFinishesNewLine;
        public event AnimationDelegate CharacterDies;

        public void RegisterEnemyEvents(BaseEnemy enemy, bool register) 
        {
            // Only a BasicEnemy exposes ReboundEvent, so other enemies get just the kill handler.
            Logic.Enemies.BasicEnemy basicEnemy = enemy as Logic.Enemies.BasicEnemy;

            if (register)
            {
                enemy.EnemyKilled += new PlayerDelegate(OnCharacterKilled);
                if (basicEnemy != null) basicEnemy.ReboundEvent += new ThreadReboundDelegate(OnReboundEvent);
            }
            else
            {
                // Removing a handler with a fresh delegate works because delegates compare equal
                // by target and method.
                enemy.EnemyKilled -= new PlayerDelegate(OnCharacterKilled);
                if (basicEnemy != null) basicEnemy.ReboundEvent -= new ThreadReboundDelegate(OnReboundEvent);
            }
            // The animations subscribe to this manager's events, not to the player or enemy
            // directly.
            RegisterAnimationEvents(register);
        }

        public void RegisterPlayerEvents(Player player, bool register) 
        {
            if (register)
            {
                player.PlayerFilledSpaceEvent += new PlayerDelegate(OnPlayerFillsArea);
                player.PlayerKilledEvent += new PlayerDelegate(OnCharacterKilled);
            }
            else
            {
                player.PlayerFilledSpaceEvent -= new PlayerDelegate(OnPlayerFillsArea);
                player.PlayerKilledEvent -= new PlayerDelegate(OnCharacterKilled);
            }
            RegisterAnimationEvents(register);
        }

        private void RegisterAnimationEvents(bool register)
        {
            for (int i = 0; i < animations.Count; i++)
                animations[i].RegisterCallbacks(register);
        }

        #endregion

        #region Update

        public void Update(float dt)
        {
            // If several animations want to trigger in the same update, the one latest in the list
            // wins, because each match overwrites this variable.
            BaseAnimationInfo animationToTrigger = null;
            for (int i = 0; i < animations.Count; i++)
            {
                animations[i].Update(dt);
                if (animations[i].MustTrigger()) animationToTrigger = animations[i];
            }
            // This calls ChangeAnimation even when the winner is already current, so that
            // animation is deactivated and activated again.
            if (animationToTrigger != null)
                ChangeAnimation(animationToTrigger);

            // This check runs after the switch, so an animation triggered in this update is
            // dropped at once if it already reports that it must deactivate.
            if (currentAnimation != null && currentAnimation.MustDeactivate())
                ChangeAnimation(null);
        }

        public void ChangeAnimation(BaseAnimationInfo nextAnim)
        {
            // The outgoing animation is deactivated before the new one is activated, so this
            // method never leaves two of them active together.
            if (currentAnimation != null) currentAnimation.Deactivate();

            currentAnimation = nextAnim;

            if (currentAnimation != null) currentAnimation.Activate();
            else character.SetCurrentAnimation(TextureAnimationType.Default);
        }

        #endregion

        #region Callbacks

        public void OnReboundEvent(object sender, Vector2 pos, Vector2 insideDir)
        {
            // Each handler raises its event only when something has subscribed to it; the position
            // and direction arguments are dropped here.
            if (CharacterReboundEvent != null) CharacterReboundEvent();
        }
        public void OnPlayerFillsArea(object sender)
        {
            if (CharacterFinishesNewLine != null) CharacterFinishesNewLine();
        }
        /// <summary>
        /// The same handler serves both enemy kills and player kills.
        /// </summary>
        public void OnCharacterKilled(object sender)
        {
            if (CharacterDies != null) CharacterDies();
        }

        #endregion
    }
}

/*
 * Lists the story chapters as reward buttons and shows each one as locked or unlocked from the
 * user's StoryPagesUnlocked flags. Activate recomputes every Locked state and restores or sets
 * focus. RegisterCallbacks wires Escape, gamepad B or Back and the back button to GoBackToExtras,
 * and each chapter button to its own handler. A chapter handler either writes the chapter's index
 * into setupInfo.LevelSet and raises GoToChapterStoryScreen, or shows a red label naming the
 * chapter to finish first. Locked only changes drawing; the handlers for chapters 2 to 4 and the
 * final one repeat their own unlock check.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.GUI2D;
using Shared.Input;
using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFishFrontend
{
    /// <summary>
    /// A first submenu just after the Extras screen 
    /// It shows the buttons which points to all the story chapters
    /// </summary>
    public class StoryRewardsScreen : EcoFishScreen
    {
        Shared.GUI2D.Button backButton;

        // Title
        private Shared.GUI2D.ShadowTextLabel needToUnlockLabel;

        /// <summary>
        /// Chapter buttons follow the StoryPagesUnlocked flags in order, from chapter1Story at
        /// index 0 to finalStory at index 4.
        /// </summary>
        private RewardButton chapter1Story;
        private RewardButton chapter2Story;
        private RewardButton chapter3Story;
        private RewardButton chapter4Story;
        private RewardButton finalStory;

        /// <summary>
        /// Null-safe path to the rewards info: it returns null when setupInfo or its User is
        /// missing, and the chapter handlers treat null as locked.
        /// </summary>
        private RewardsInfo UserRewardsInfo
        {
            get
            {
                if (setupInfo != null && setupInfo.User != null)
                {
                    return setupInfo.User.RewardsInfo;
                }

                return null;
            }
        }
        /// Constructor
        public StoryRewardsScreen(
            ContentManager content,
            GraphicsDevice graphics,
            SpriteBatch spriteBatch,
            InputManager inputManager,
            Rectangle windowRect,
            GameSetupInfo setupInfo,
            SimpleBgScene backgroundScene) :
            base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Game Mode Screen", backgroundScene)
        {
            ShadowTextLabel title = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_STORY_REWARDS"], Color.White, Color.Black, 2,
                new Vector2(0.5f, 0.1f), GUILocation.Center);
            AddControl(title);
            title.HidingOffset = new Vector2(0.0f, -1.0f);

            // Each button gets three image names with the pressed image repeated, plus the shared
            // chapter_blocked texture that is drawn while it is locked.
            string[] chapter1Images = { "Frontend/Buttons/Story/1", "Frontend/Buttons/Story/1_pressed", "Frontend/Buttons/Story/1_pressed" };
            // Positions are window fractions. Chapters 1 and 4 sit lower at the edges (0.45),
            // chapters 2 and 3 sit higher inside (0.35), and the final chapter sits below the
            // centre, so the buttons form an arc.
            chapter1Story = new RewardButton(this, chapter1Images, "Frontend/Buttons/Story/chapter_blocked", new Vector2(0.2f, 0.450f), GUILocation.Center);
            AddControl(chapter1Story);

            string[] chapter2Images = { "Frontend/Buttons/Story/2", "Frontend/Buttons/Story/2_pressed", "Frontend/Buttons/Story/2_pressed" };
            chapter2Story = new RewardButton(this, chapter2Images, "Frontend/Buttons/Story/chapter_blocked", new Vector2(0.4f, 0.350f), GUILocation.Center);
            AddControl(chapter2Story);

            string[] chapter3Images = { "Frontend/Buttons/Story/3", "Frontend/Buttons/Story/3_pressed", "Frontend/Buttons/Story/3_pressed" };
            chapter3Story = new RewardButton(this, chapter3Images, "Frontend/Buttons/Story/chapter_blocked", new Vector2(0.6f, 0.350f), GUILocation.Center);
            AddControl(chapter3Story);

            string[] chapter4Images = { "Frontend/Buttons/Story/4", "Frontend/Buttons/Story/4_pressed", "Frontend/Buttons/Story/4_pressed" };
            chapter4Story = new RewardButton(this, chapter4Images, "Frontend/Buttons/Story/chapter_blocked", new Vector2(0.8f, 0.450f), GUILocation.Center);
            AddControl(chapter4Story);

            string[] finalImages = { "Frontend/Buttons/Story/final", "Frontend/Buttons/Story/final_pressed", "Frontend/Buttons/Story/final_pressed" };
            finalStory = new RewardButton(this, finalImages, "Frontend/Buttons/Story/chapter_blocked", new Vector2(0.5f, 0.575f), GUILocation.Center);
            AddControl(finalStory);

            needToUnlockLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", LocalizationManager.Instance["ID_FINISH_CHAPTER_1_TO_UNLOCK"],
                Color.Red, Color.Black, 1, new Vector2(0.5f, 0.7f), GUILocation.Center);
            // Starts hidden; the chapter handlers set its text and show it only when a locked
            // chapter is pressed.
            needToUnlockLabel.Visible = false;
            AddControl(needToUnlockLabel);
            
            // Hiding offsets send each button outward from its own spot: the outer chapters
            // sideways and up, the inner ones mostly up, and the final button and the label down.
            chapter1Story.HidingOffset = new Vector2(-1.25f, -0.25f);
            chapter2Story.HidingOffset = new Vector2(-0.75f, -0.75f);
            chapter3Story.HidingOffset = new Vector2(0.75f, -0.75f);
            chapter4Story.HidingOffset = new Vector2(1.25f, -0.25f);
            finalStory.HidingOffset = new Vector2(0.0f, 0.75f);
            needToUnlockLabel.HidingOffset = new Vector2(0.0f, 0.75f);
            
            string[] images_ = { "Frontend/Buttons/iconoAtras",
                                 "Frontend/Buttons/iconoAtrasPressed",
                                 "Frontend/Buttons/iconoAtrasPressed" };
            backButton = new Shared.GUI2D.Button(this,
                images_,
                new Vector2(0.5f, 0.9f), GUILocation.Center);
            // The back button is drawn at 70% size at the bottom centre and hides downward.
            backButton.Scale = 0.7f;
            backButton.HidingOffset = new Vector2(0.0f, 1.0f);
            AddControl(backButton);
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            // Clears any unlock message left from an earlier visit.
            needToUnlockLabel.Visible = false;

            // Reads setupInfo.User directly, unlike the null-checked UserRewardsInfo, so setupInfo
            // and its User must be set when the screen activates.
            RewardsInfo rewardsInfo = setupInfo.User.RewardsInfo;

            // A chapter is locked when the flags array is too short to hold its index or its flag
            // is false. Example: flags {true, true, false} unlock chapters 1 and 2 and lock
            // chapter 3 by its false flag. They also lock chapter 4 and the final chapter, because
            // the length 3 is below 4 and 5.
            chapter1Story.Locked = (rewardsInfo.StoryPagesUnlocked.Length < 1) || (!rewardsInfo.StoryPagesUnlocked[0]) ;
            chapter2Story.Locked = (rewardsInfo.StoryPagesUnlocked.Length < 2) || (!rewardsInfo.StoryPagesUnlocked[1]);
            chapter3Story.Locked = (rewardsInfo.StoryPagesUnlocked.Length < 3) || (!rewardsInfo.StoryPagesUnlocked[2]);
            chapter4Story.Locked = (rewardsInfo.StoryPagesUnlocked.Length < 4) || (!rewardsInfo.StoryPagesUnlocked[3]);
            finalStory.Locked = (rewardsInfo.StoryPagesUnlocked.Length < 5) || (!rewardsInfo.StoryPagesUnlocked[4]);

            // The flag stays true until a focused control is found. The loop stops at the first
            // one and calls GainFocus on it again; if no control had focus, chapter 1 gets it.
            // Returning to the screen therefore keeps the earlier selection.
            bool seleccionado = true;

            for (int i = 0; i < Controls.Count && seleccionado != false; ++i)
            {
                if (Controls[i].Focus)
                {
                    seleccionado = false;
                    Controls[i].GainFocus();
                }
            }

            if (seleccionado)
            {
                chapter1Story.GainFocus();
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }


        // View Manager 

        public event ScreenEventDelegate GoBackToExtras;

        public event ScreenEventDelegate GoToChapterStoryScreen;

        protected override void RegisterCallbacks()
        {
            // Three routes lead back: Escape on the keyboard, B or Back on a gamepad, and the back
            // button all reach OnGoBackToExtras.
            InputManager.KeyReleasedEvent += OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;

            chapter1Story.ButtonPressedEvent += OnChapter1ButtonPressed;
            chapter2Story.ButtonPressedEvent += OnChapter2ButtonPressed;
            chapter3Story.ButtonPressedEvent += OnChapter3ButtonPressed;
            chapter4Story.ButtonPressedEvent += OnChapter4ButtonPressed;
            finalStory.ButtonPressedEvent += OnFinalChapterButtonPressed;

            backButton.ButtonPressedEvent += OnGoBackToExtras;
        }

        protected override void UnregisterCallbacks()
        {
            // Removes exactly the handlers RegisterCallbacks added.
            InputManager.KeyReleasedEvent -= OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;

            chapter1Story.ButtonPressedEvent -= OnChapter1ButtonPressed;
            chapter2Story.ButtonPressedEvent -= OnChapter2ButtonPressed;
            chapter3Story.ButtonPressedEvent -= OnChapter3ButtonPressed;
            chapter4Story.ButtonPressedEvent -= OnChapter4ButtonPressed;
            finalStory.ButtonPressedEvent -= OnFinalChapterButtonPressed;

            backButton.ButtonPressedEvent -= OnGoBackToExtras;
        }


        /// EVENTS ///

        public void OnSelectNextControl()
        {
            // The foreach keeps the last focused control it meets; if none is focused, chapter 1
            // gets focus and nothing else moves.
            IControl selectedControl = null;

            foreach (IControl control in Controls)
            {
                if (control.Focus)
                {
                    selectedControl = control;
                }
            }

            if (selectedControl == null)
            {
                chapter1Story.GainFocus();
                return;
            }

            int currentIndex = GetControlIndex(selectedControl);

            selectedControl.LoseFocus();

            // The search starts one past the current control, wraps with the modulo, and skips
            // null controls and those not flagged for gamepad iteration. It stops when it comes
            // back to its start, so the original control is tested last and regains focus if it is
            // the only eligible one. If none qualify, no control keeps focus. Example: with eight
            // controls in the order added (title, five chapters, label, back) and back at index 7
            // focused, the search goes to 0, then to 1 if the title is not eligible.
            currentIndex = (currentIndex + 1) % Controls.Count;
            int initialIndex = currentIndex;

            do
            {
                IControl control = GetControl(currentIndex);

                if (control != null && control.IterateOverItWithTheGamePad)
                {
                    control.GainFocus();
                    break;
                }

                currentIndex = (currentIndex + 1) % Controls.Count;
            }
            while (currentIndex != initialIndex);
        }

        public void OnSelectPrevControl()
        {
            IControl selectedControl = null;
            foreach (IControl control in Controls)
            {
                if (control.Focus)
                {
                    selectedControl = control;
                }
            }

            if (selectedControl == null)
            {
                chapter1Story.GainFocus();
                return;
            }

            int currentIndex = GetControlIndex(selectedControl);

            selectedControl.LoseFocus();

            // Same search as OnSelectNextControl, run backwards: from index 0 it steps to
            // Controls.Count - 1 instead of going negative.
            currentIndex = (currentIndex != 0) ? currentIndex - 1 : Controls.Count - 1;

            int initialIndex = currentIndex;

            do
            {
                IControl control = GetControl(currentIndex);
                if (control != null && control.IterateOverItWithTheGamePad)
                {
                    control.GainFocus();
                    break;
                }

                currentIndex = (currentIndex != 0) ? currentIndex - 1 : Controls.Count - 1;

            }
            while (currentIndex != initialIndex);
        }

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Escape counts only while the keyboard is the active input type.
            if(activeInputType != InputType.Keyboard)
            {
                return;
            }

            if (args.key == Keys.Escape)
            {
                OnGoBackToExtras(sender, args);
            }
        }

        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // The numeric value of the active input type is compared with the pad's player index,
            // so only the pad that matches the active input can go back.
            if ((int)activeInputType != (int)args.playerIndex)
            {
                return;
            }

            OnGoBackToExtras(sender, args);
        }

        public void OnGoBackToExtras(object sender, EventArgs args)
        {
            // With no subscriber, the request is dropped.
            if (GoBackToExtras != null)
            {
                GoBackToExtras(this);
            }
        }

        public void OnChapter1ButtonPressed(object sender, EventArgs args)
        {
            // Chapter 1 has no unlock check here and always opens as level set 0. LevelSet is
            // written before the event is raised, so any handler already finds the chosen chapter.
            setupInfo.LevelSet = 0;
            
            if (GoToChapterStoryScreen != null)
            {
                GoToChapterStoryScreen(this);
            }
        }

        public void OnChapter2ButtonPressed(object sender, EventArgs args)
        {
            RewardsInfo rewardsInfo = UserRewardsInfo;
            // This check is stricter than Activate's: a flags array shorter than
            // RewardsInfo.NumStoryPages counts as locked even if index 1 exists, and so does
            // missing rewards info.
            if (rewardsInfo == null || 
                rewardsInfo.StoryPagesUnlocked.Length < RewardsInfo.NumStoryPages ||
                rewardsInfo.StoryPagesUnlocked[1] == false)
            {
                // The message names the previous chapter, the one that must be finished to unlock
                // this one.
                needToUnlockLabel.Text = LocalizationManager.Instance["ID_FINISH_CHAPTER_1_TO_UNLOCK"];
                needToUnlockLabel.Visible = true;
                return;
            }

            // Hides a message left by an earlier locked press before leaving.
            needToUnlockLabel.Visible = false;
            // Level sets are zero-based: chapter 2 is 1, and the final chapter uses 4.
            setupInfo.LevelSet = 1;
            
            if (GoToChapterStoryScreen != null)
            {
                GoToChapterStoryScreen(this);
            }
        }

        public void OnChapter3ButtonPressed(object sender, EventArgs args)
        {
            RewardsInfo rewardsInfo = UserRewardsInfo;
            // Same check as chapter 2, on flag index 2.
            if (rewardsInfo == null ||
                rewardsInfo.StoryPagesUnlocked.Length < RewardsInfo.NumStoryPages ||
                rewardsInfo.StoryPagesUnlocked[2] == false)
            {
                needToUnlockLabel.Text = LocalizationManager.Instance["ID_FINISH_CHAPTER_2_TO_UNLOCK"];
                needToUnlockLabel.Visible = true;
                return;
            }

            needToUnlockLabel.Visible = false;
            setupInfo.LevelSet = 2;
            
            if (GoToChapterStoryScreen != null)
            {
                GoToChapterStoryScreen(this);
            }
        }

        public void OnChapter4ButtonPressed(object sender, EventArgs args)
        {
            RewardsInfo rewardsInfo = UserRewardsInfo;
            // Same check, on flag index 3.
            if (rewardsInfo == null ||
                rewardsInfo.StoryPagesUnlocked.Length < RewardsInfo.NumStoryPages ||
                rewardsInfo.StoryPagesUnlocked[3] == false)
            {
                needToUnlockLabel.Text = LocalizationManager.Instance["ID_FINISH_CHAPTER_3_TO_UNLOCK"];
                needToUnlockLabel.Visible = true;
                return;
            }

            needToUnlockLabel.Visible = false;
            setupInfo.LevelSet = 3;
            
            if (GoToChapterStoryScreen != null)
            {
                GoToChapterStoryScreen(this);
            }
        }

        public void OnFinalChapterButtonPressed(object sender, EventArgs args)
        {
            RewardsInfo rewardsInfo = UserRewardsInfo;
            // Same check, on flag index 4; the message asks the player to finish chapter 4.
            if (rewardsInfo == null ||
                rewardsInfo.StoryPagesUnlocked.Length < RewardsInfo.NumStoryPages ||
                rewardsInfo.StoryPagesUnlocked[4] == false)
            {
                needToUnlockLabel.Text = LocalizationManager.Instance["ID_FINISH_CHAPTER_4_TO_UNLOCK"];
                needToUnlockLabel.Visible = true;
                return;
            }

            needToUnlockLabel.Visible = false;
            setupInfo.LevelSet = 4;
            
            if (GoToChapterStoryScreen != null)
            {
                GoToChapterStoryScreen(this);
            }
        }
    }
}

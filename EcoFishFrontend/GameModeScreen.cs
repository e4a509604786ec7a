/*
 * Builds the game-mode menu: a title, four mode buttons, a back button, a hidden lock message and
 * a star counter in the top-right corner. Activate refreshes the star total, puts focus on the
 * adventure button and hides any old lock message. RegisterCallbacks and UnregisterCallbacks
 * attach and detach the keyboard, gamepad and button handlers as a matched pair. Each mode handler
 * writes its choice into the shared setupInfo and then raises one of the screen's public events
 * for the owner to act on. A locked mode raises no event and shows how many stars it needs.
 */
using System;
using EcoFishSetupInfo;

using Shared.Utils;
using Shared.Localization;
using Shared.ResourceManagement;
using Shared.GameStateMachine;
using Shared.Graphics;
using Shared.GUI2D;
using Shared.Particles;
using EcoFishFrontend;
using Shared.Input;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
namespace EcoFishFrontend
{
    public class GameModeScreen : EcoFishScreen
    {

        /// <summary>
        /// Shared scale for the two side buttons; the adventure button (1.5) and the tutorial
        /// button (1) set their own scales.
        /// </summary>
        public const float ButtonsScale = 1.25f;
        ButtonWithText normalGameButton;
        ButtonWithText timeTrialButton;
        ButtonWithText coinsButton;
        ButtonWithText tutorialButton;
        ShadowTextLabel unlockedLabel;
        Button backButton;

        ShadowTextLabel gameModeStarsLabel;
        Label starLabel;

        public GameModeScreen(ContentManager content,
                          GraphicsDevice graphics,
                          SpriteBatch spriteBatch,
                          InputManager inputManager,
                          Rectangle windowRect,
                          GameSetupInfo setupInfo,
                          SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager,
                    windowRect, setupInfo, "Game Mode Screen", backgroundScene)
        {
            ShadowTextLabel title = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_SELECT_GAME_MODE"], Color.White, Color.Black, 2, new Vector2(.5f, .1f), GUILocation.Center);
            this.AddControl(title);
            title.HidingOffset = new Vector2(0, -1.0f);

            string fontKey = "Fonts/FrontendMediumFont";

            // The second and third texture paths are the same "Pressed" image on every button
            // here. All four mode buttons use the same text anchor (.5, 1.025) and medium font.
            normalGameButton = new ButtonWithText(this, new string[] { "Frontend/Buttons/GameModes/IconoAdventure", "Frontend/Buttons/GameModes/IconoAdventurePressed", "Frontend/Buttons/GameModes/IconoAdventurePressed" },
                new Vector2(.5f, .375f), LocalizationManager.Instance["ID_ADVENTURE_GAME"], new Vector2(.5f, 1.025f),
                fontKey, GUILocation.Center);
            normalGameButton.Scale = 1.5f;
            normalGameButton.TextScale = 0.8f;
            normalGameButton.ShadowTextDisplacement = 1;
            this.AddControl(normalGameButton);

            timeTrialButton = new ButtonWithText(this, new string[] { "Frontend/Buttons/GameModes/IconoTimeTrial", "Frontend/Buttons/GameModes/IconoTimeTrialPressed", "Frontend/Buttons/GameModes/IconoTimeTrialPressed" },
                new Vector2(.25f, .475f), LocalizationManager.Instance["ID_TIME_TRIAL"], new Vector2(.5f, 1.025f),
                fontKey, GUILocation.Center);
            timeTrialButton.Scale = ButtonsScale;
            timeTrialButton.TextScale = 0.8f;
            timeTrialButton.ShadowTextDisplacement = 1;
            this.AddControl(timeTrialButton);

            coinsButton = new ButtonWithText(this, new string[] { "Frontend/Buttons/GameModes/IconoTreasureHunt", "Frontend/Buttons/GameModes/IconoTreasureHuntPressed", "Frontend/Buttons/GameModes/IconoTreasureHuntPressed" },
                new Vector2(.75f, .475f), LocalizationManager.Instance["ID_COINS_GAME"], new Vector2(.5f, 1.025f),
                fontKey, GUILocation.Center);
            coinsButton.Scale = ButtonsScale;
            coinsButton.TextScale = 0.8f;
            coinsButton.ShadowTextDisplacement = 1;
            this.AddControl(coinsButton);

            tutorialButton = new ButtonWithText(this, new string[] { "Frontend/Buttons/GameModes/IconoTutorial", "Frontend/Buttons/GameModes/IconoTutorialPressed", "Frontend/Buttons/GameModes/IconoTutorialPressed" },
                new Vector2(.5f, .65f), LocalizationManager.Instance["ID_TUTORIAL"], new Vector2(.5f, 1.025f),
                fontKey, GUILocation.Center);
            tutorialButton.Scale = 1f;
            tutorialButton.TextScale = 0.7f;
            tutorialButton.ShadowTextDisplacement = 1;
            this.AddControl(tutorialButton);



            // The text set here is only the localized suffix; the mode handlers replace it with
            // the star count plus this suffix before making it visible. It sits at y .15, just
            // under the title at .1.
            unlockedLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont",
                     LocalizationManager.Instance["ID_SPACE_STARS_NEEDED_TO_UNLOCK"],
                     Color.Red, Color.Black, 2,
                     new Vector2(.5f, .15f),
                     GUILocation.Center);

            unlockedLabel.Visible = false;
            this.AddControl(unlockedLabel);


            backButton = new Button(this,
                                    new string[] { "Frontend/Buttons/iconoAtras", "Frontend/Buttons/iconoAtrasPressed", "Frontend/Buttons/iconoAtrasPressed" },
                                    new Vector2(.5f, .9f),
                                    GUILocation.Center);

            backButton.Scale = 0.7f;
            this.AddControl(backButton);

            // Window aspect ratio, used below to keep the star icon square in pixels.
            float aspectRatio = (float)this.WindowRect.Width / (float)this.WindowRect.Height;


            gameModeStarsLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", "0", Color.White, Color.Black, 1,
                                                 new Vector2(.88f, .05f),
                                                 GUILocation.TopRight);

            this.AddControl(gameModeStarsLabel);


            // Height is the width times the aspect ratio, so both come out the same in pixels: at
            // 1280x720 the ratio is about 1.78, width .025 × 1280 = 32 px and height .0444 × 720 =
            // 32 px.
            starLabel = new Label(this , "Frontend/Labels/StarFull", new Vector2(.92f,.05f),new Vector2(.025f , aspectRatio * .025f), GUILocation.TopRight);
            this.AddControl(starLabel);


            // Each control gets its own hiding offset, signed by where it sits: upper items have
            // negative y, the side buttons have x of -1 or +1 to match their left or right
            // placement, lower items have positive y, and the star counter pair has +0.5 x.
            normalGameButton.HidingOffset = new Vector2(0.0f, -1);
            timeTrialButton.HidingOffset = new Vector2(-1, -0.25f);
            coinsButton.HidingOffset = new Vector2(1, -0.25f);
            tutorialButton.HidingOffset = new Vector2(0.0f, 0.8f);
            unlockedLabel.HidingOffset = new Vector2(0.0f, -1.0f);
            backButton.HidingOffset = new Vector2(0.0f, 1.0f);
            gameModeStarsLabel.HidingOffset = new Vector2(0.5f, 0.0f);
            starLabel.HidingOffset = new Vector2(0.5f, 0.0f);

        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            // Read again on every activation, so stars earned since the last visit appear in the
            // counter.
            gameModeStarsLabel.Text = setupInfo.User.ProgressionInfo.TotalStars().ToString();


            // Focus always starts on the adventure button, whatever had focus when the screen was
            // last left.
            normalGameButton.GainFocus();
            timeTrialButton.LoseFocus();
            coinsButton.LoseFocus();
            tutorialButton.LoseFocus();
            backButton.LoseFocus();

            // Hides a lock message left over from the last visit.
            unlockedLabel.Visible = false;
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        /// <summary>
        /// Every += here has a matching -= in UnregisterCallbacks. A handler added twice without
        /// being removed runs once per subscription.
        /// </summary>
        protected override void RegisterCallbacks()
        {
            this.InputManager.KeyReleasedEvent += OnKeyReleased;
            // The B button and the Back button both lead to the same go-back handler.
            this.InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            this.InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;

            normalGameButton.ButtonPressedEvent += OnNormalGameEvent;
            timeTrialButton.ButtonPressedEvent += OnTimeTrialEvent;
            coinsButton.ButtonPressedEvent += OnCoinsGameEvent;
            tutorialButton.ButtonPressedEvent += OnTutorialEvent;
            backButton.ButtonPressedEvent += OnGoBackToMenu;
        }

        protected override void UnregisterCallbacks()
        {
            this.InputManager.KeyReleasedEvent -= OnKeyReleased;
            this.InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            this.InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;

            normalGameButton.ButtonPressedEvent -= OnNormalGameEvent;
            timeTrialButton.ButtonPressedEvent -= OnTimeTrialEvent;
            coinsButton.ButtonPressedEvent -= OnCoinsGameEvent;
            tutorialButton.ButtonPressedEvent -= OnTutorialEvent;
            backButton.ButtonPressedEvent -= OnGoBackToMenu;
        }

        public event ScreenEventDelegate NormalGameEvent;
        public event ScreenEventDelegate TimeTrialEvent;
        public event ScreenEventDelegate SurvivalEvent;
        public event ScreenEventDelegate CoinsGameEvent;
        public event ScreenEventDelegate GoToTutorialConfirmationEvent;
        public event ScreenEventDelegate GoBackToMenu;
        public event ScreenEventDelegate GoToChapterStoryEvent;


        /// <summary>
        /// Moves gamepad focus forward. If several controls report focus, the last one in the list
        /// is taken. If none has focus, the adventure button gets it. With an empty list that early
        /// return also comes before any modulo by Count.
        /// </summary>
        public void OnSelectNextControl()
        {
            IControl currentControl = null;

            foreach (IControl currentControl2 in this.Controls)
            {
                if (currentControl2.Focus)
                    currentControl = currentControl2;
            }

            if (currentControl == null)
            {
                normalGameButton.GainFocus();
                return;
            }

            int currentControlIndex = GetControlIndex(currentControl);
            currentControl.LoseFocus();

            // Wraps past the end: with 10 controls and focus at index 9, the search starts at 0.
            currentControlIndex = (currentControlIndex + 1) % Controls.Count;
            int keepInitialIndex = currentControlIndex;
            // Skips controls that are not marked for gamepad iteration. The lap stops when it
            // comes back to its start index, and the old control comes up just before that. So if
            // it is the only eligible control it gets focus back. If none is eligible, nothing
            // ends up focused.
            do
            {
                IControl target = GetControl(currentControlIndex);

                if (target != null && target.IterateOverItWithTheGamePad)
                {
                    target.GainFocus();
                    return;
                }
                currentControlIndex = (currentControlIndex + 1) % Controls.Count;

            } while (currentControlIndex != keepInitialIndex);
        }

        /// <summary>
        /// Mirror of OnSelectNextControl that steps backward. It follows the same rules for finding
        /// the focused control, the fallback and the full-lap stop.
        /// </summary>
        public void OnSelectPrevControl()
        {
            IControl currentControl = null;

            foreach (IControl currentControl2 in this.Controls)
            {
                if (currentControl2.Focus)
                    currentControl = currentControl2;
            }

            if (currentControl == null)
            {
                normalGameButton.GainFocus();
                return;
            }

            int currentControlIndex = GetControlIndex(currentControl);
            currentControl.LoseFocus();

            // Index 0 wraps to the last control instead of going negative.
            currentControlIndex = currentControlIndex != 0 ? currentControlIndex - 1 : Controls.Count - 1;
            int keepInitialIndex = currentControlIndex;
            do
            {
                IControl target = GetControl(currentControlIndex);

                if (target != null && target.IterateOverItWithTheGamePad)
                {
                    target.GainFocus();
                    return;
                }
                currentControlIndex = currentControlIndex != 0 ? currentControlIndex - 1 : Controls.Count - 1;

            } while (currentControlIndex != keepInitialIndex);
        }

        #region input events
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            //ignore these events if keyboard is not the active input type
            if (activeInputType != InputType.Keyboard) return;


            // Only Escape acts; other released keys are ignored.
            if (args.key == Keys.Escape)
                OnGoBackToMenu(sender, args);

        }

        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            //ignore these events other gamepads are not enabled
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            OnGoBackToMenu(sender, args);
        }
        #endregion

        public void OnGoBackToMenu(object sender, System.EventArgs args)
        {
            // With no subscriber, going back does nothing.
            if (this.GoBackToMenu != null)
                this.GoBackToMenu(this);
        }

        public void OnNormalGameEvent(object sender, System.EventArgs args)
        {

            // GameType is set before either event fires, so the story path also sees the normal
            // game type.
            this.setupInfo.GameType = GameType.NormalGame;


            bool isFirstTime = false;
            // The first time is detected by the first story page still being locked. If the user,
            // the rewards info or the page array is missing or empty, the normal game starts
            // directly.
            if (setupInfo.User != null && setupInfo.User.RewardsInfo != null &&
                setupInfo.User.RewardsInfo.StoryPagesUnlocked != null &&
                setupInfo.User.RewardsInfo.StoryPagesUnlocked.Length > 0 &&
                setupInfo.User.RewardsInfo.StoryPagesUnlocked[0] == false)
            {

                // Unlocking page 0 here means the next press fails the check above and goes
                // straight to NormalGameEvent. LevelSet is reset to the first set for that first
                // run.
                setupInfo.User.UnlockStoryChapterReward(0);

                this.setupInfo.LevelSet = 0;
                isFirstTime = true;
            }


            if (!isFirstTime)
            {
                if (this.NormalGameEvent != null)
                    this.NormalGameEvent(this);
            }
            else
            {
                if (this.GoToChapterStoryEvent != null)
                    this.GoToChapterStoryEvent(this);
            }
        }

        public void OnTimeTrialEvent(object sender, System.EventArgs args)
        {

            // A mode counts as locked while its chapter 0 is locked for the user. In that case the
            // game type is left unchanged and no event is raised.
            if (!this.setupInfo.User.IsChapterUnlocked(GameType.TimeTrial, 0))
            {

                // The star count shown is the unlock rule's own number for the mode. The localized
                // text is expected to begin with its own space, so "100" followed by the string
                // reads as one sentence.
                unlockedLabel.Text = UserProgressionInfo.StarsToUnlockTimeTrial.ToString() + LocalizationManager.Instance["ID_SPACE_STARS_NEEDED_TO_UNLOCK"];
                unlockedLabel.Visible = true;
                return;
            }

            this.setupInfo.GameType = GameType.TimeTrial;
            if (this.TimeTrialEvent != null)
                this.TimeTrialEvent(this);
        }

        /// <summary>
        /// Follows the same lock pattern as the time-trial handler, using the survival star
        /// threshold and SurvivalEvent.
        /// </summary>
        public void OnSurvivalEvent(object sender, System.EventArgs args)
        {
            if (!this.setupInfo.User.IsChapterUnlocked(GameType.Survival, 0))
            {

                unlockedLabel.Text = UserProgressionInfo.StarsToUnlockSurvival.ToString() + LocalizationManager.Instance["ID_SPACE_STARS_NEEDED_TO_UNLOCK"];
                unlockedLabel.Visible = true;
                return;
            }

            this.setupInfo.GameType = GameType.Survival;
            if (this.SurvivalEvent != null)
                this.SurvivalEvent(this);
        }

        /// <summary>
        /// Follows the same lock pattern, using the coins star threshold and CoinsGameEvent.
        /// </summary>
        public void OnCoinsGameEvent(object sender, System.EventArgs args)
        {
            if (!this.setupInfo.User.IsChapterUnlocked(GameType.CoinsGame, 0))
            {

                unlockedLabel.Text = UserProgressionInfo.StarsToUnlockCoins.ToString() + LocalizationManager.Instance["ID_SPACE_STARS_NEEDED_TO_UNLOCK"];
                unlockedLabel.Visible = true;
                return;
            }

            this.setupInfo.GameType = GameType.CoinsGame;
            if (this.CoinsGameEvent != null)
                this.CoinsGameEvent(this);

        }

        /// <summary>
        /// Leaves setupInfo untouched and only asks the owner to show the tutorial confirmation.
        /// </summary>
        public void OnTutorialEvent(object sender, System.EventArgs args)
        {
            if (this.GoToTutorialConfirmationEvent != null)
                this.GoToTutorialConfirmationEvent(this);
        }

    }
}

/*
 * Shows a level-selection screen where the player picks a chapter for the current game mode, sees
 * the stars earned in that mode, and either starts or goes back. Activate copies the user and game
 * mode from the shared setupInfo into the selector and refreshes the captions each time the screen
 * is shown. Input handlers are attached in RegisterCallbacks and removed one for one in
 * UnregisterCallbacks. Enter, the A or Start pad buttons and a pick in the selector all lead to
 * DoStartGame, which checks that the chapter is unlocked. An unlocked chapter is written into
 * setupInfo and announced through StartGame, or through StartSurvivalGame after the survival
 * fields are filled; a locked one shows how many stars are needed until the selection moves away.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Shared;
using Shared.Graphics;
using Shared.Particles;
using Shared.Input;
using Shared.GUI2D;
using Shared.Localization;

using EcoFishSetupInfo;
using Logic;

namespace EcoFishFrontend
{
    public class LevelSelectScreen : EcoFishScreen
    {
        /// <summary>
        /// Index of the chapter whose locked message is showing; it stays -1 until
        /// ShowLevelLockedFeedback first runs, and Update compares it with the selector's index to
        /// decide when the message goes away.
        /// </summary>
        int lockedLevelIndex = -1;

        ShadowTextLabel gameModeLabel;
        ShadowTextLabel backLabel;
        ShadowTextLabel startLabel;
        ShadowTextLabel gameModeStarsLabel;
        Label starLabel;
        Button backButton;
        ShadowTextLabel levelLockedLabel;

        LevelSelectorControl levelSelector;

        // Delegates
        public event ScreenEventDelegate GoBackToMainMenu;
        /// <summary>
        /// Raised by DoStartGame for an unlocked chapter in any mode except Survival, after
        /// setupInfo.LevelSet has been set; with no subscriber nothing happens.
        /// </summary>
        public event ScreenEventDelegate StartGame;
        /// <summary>
        /// Raised instead of StartGame when the game type is Survival, once FillSurvivalSetupInfo
        /// has filled the survival fields.
        /// </summary>
        public event ScreenEventDelegate StartSurvivalGame;
        
        public LevelSelectScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect,
            GameSetupInfo setupInfo, SimpleBgScene backgroundScene, GameType gameMode)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Level Selection", backgroundScene)
        {
            // font path local variable
            String fontPath = "Fonts/FrontendMediumFont"; 

            // buttons textures
            String[] buttonBackTextures = new String[] { "Frontend/Buttons/iconoAtras", "Frontend/Buttons/iconoAtrasPressed", "Frontend/Buttons/iconoAtrasPressed" };

            // Create controls and add them to the control collection
            backButton = new Button(this, buttonBackTextures, new Vector2(0.5f, 0.9f), GUILocation.Center);
            backButton.Scale = 0.7f;
            AddControl(backButton);
            backButton.HidingOffset = new Vector2(0f, 1.2f);

            // Game mode label
            gameModeLabel = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_ADVENTURE_GAME"],
                Color.White, Color.Black, 2, new Vector2(0.075f, 0.05f));
            // The adventure caption is only a starting value; Activate replaces it to match
            // setupInfo.GameType.
            AddControl(gameModeLabel);

            // Level Item size: 0.35w, 0.55h
            Vector2 levelItemSize = new Vector2(0.35f, 0.55f);
         
            levelSelector = new LevelSelectorControl(this, "Fonts/FrontendBigFont", new Vector2(0.5f, 0.55f), levelItemSize, gameMode);
            AddControl(levelSelector);

            // Number of total stars required 
            levelLockedLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_SPACE_STARS_NEEDED_TO_UNLOCK"],
                 Color.LightCoral, Color.Black, 2, new Vector2(0.5f, 0.8f), GUILocation.Center);
            // Hidden at start; ShowLevelLockedFeedback enables it and puts the required star count
            // in front of the text, and Update disables it again.
            levelLockedLabel.Enabled = false;
            AddControl(levelLockedLabel);

            // Star label at the top right corner of the screen
            {
                // Keeps the star icon square: the height fraction is the width fraction times
                // width over height. If sizes are window fractions, a 1280x720 window gives 0.025
                // of the width and about 0.0444 of the height, both 32 pixels.
                float aspectRatio = (float)WindowRect.Width / (float)WindowRect.Height;

                // Holds "0" only until Activate writes the star total for the current mode;
                // anchored at 0.88 so it sits left of the star icon anchored at 0.92.
                gameModeStarsLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", "0",
                    Color.White, Color.Black, 2, new Vector2(0.88f, 0.05f), GUILocation.TopRight);
                AddControl(gameModeStarsLabel);

                starLabel = new Label(this, "Frontend/Labels/StarFull", new Vector2(0.92f, 0.05f), new Vector2(0.025f, aspectRatio * 0.025f), GUILocation.TopRight);
                AddControl(starLabel);
            }

            // Each hiding offset points away from the centre: the top caption and the selector get
            // negative y, the bottom labels and back button positive y, and the top-right star
            // counter positive x.
            gameModeLabel.HidingOffset = new Vector2(0f, -1.2f);
            levelSelector.HidingOffset = new Vector2(0f, -1.0f);
            levelLockedLabel.HidingOffset = new Vector2(0f, 1.0f);

            gameModeStarsLabel.HidingOffset = new Vector2(0.5f, 0f);
            starLabel.HidingOffset = new Vector2(0.5f, 0f);
        }

        public override void Activate(InputType inputType)
        {
            // The user and mode are assigned before the base activation runs, so the selector
            // already matches setupInfo when the screen becomes active.
            levelSelector.User = setupInfo.User;
            levelSelector.GameMode = setupInfo.GameType;

            base.Activate(inputType);

            // Texts
            switch (setupInfo.GameType)
            {
                // A game type not listed here keeps whatever caption the label had before.
                case GameType.NormalGame:
                    gameModeLabel.Text = LocalizationManager.Instance["ID_ADVENTURE_GAME"];
                    break;
                case GameType.TimeTrial:
                    gameModeLabel.Text = LocalizationManager.Instance["ID_TIME_TRIAL"];
                    break;
                case GameType.Survival:
                    gameModeLabel.Text = LocalizationManager.Instance["ID_SURVIVAL"];
                    break;
                case GameType.CoinsGame:
                    gameModeLabel.Text = LocalizationManager.Instance["ID_COINS_GAME"];
                    break;
            }

            // Stars of the game mode
            gameModeStarsLabel.Text = setupInfo.User.ProgressionInfo.TotalStarsGameMode(setupInfo.GameType).ToString();

            OnLevelSelectedChanged(this, null);

            // Buffs in setupInfo are reset on every activation, before StartGame or
            // StartSurvivalGame can be raised from this screen.
            setupInfo.ResetBuffs();
        }

        /// <summary>
        /// Register any keyboard listeners or custom event handlers for a menu screen
        /// </summary>
        protected override void RegisterCallbacks()
        {
            InputManager.KeyReleasedEvent += OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.AGamePadButtonReleasedEvent += OnGamePadStartGame;
            InputManager.StartGamePadButtonReleasedEvent += OnGamePadStartGame;

            // Listen for selected level changes
            levelSelector.SelectedLevelChangedEvent += OnLevelSelectedChanged;
            // Picking a level in the selector goes through the same DoStartGame path as Enter and
            // the A or Start pad buttons.
            levelSelector.LevelSelectedEvent += OnStartButtonPressed;

            if (backButton != null)
            {
                backButton.ButtonPressedEvent += OnBackButtonPressed;
            }
        }

        protected override void UnregisterCallbacks()
        {
            // Must remove exactly the handlers added in RegisterCallbacks; one left attached would
            // keep firing into this screen and be added a second time by the next registration.
            InputManager.KeyReleasedEvent -= OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.AGamePadButtonReleasedEvent -= OnGamePadStartGame;
            InputManager.StartGamePadButtonReleasedEvent -= OnGamePadStartGame;

            // Stop listening for selected level changes
            levelSelector.SelectedLevelChangedEvent -= OnLevelSelectedChanged;
            levelSelector.LevelSelectedEvent -= OnStartButtonPressed;

            if (backButton != null)
            {
                backButton.ButtonPressedEvent -= OnBackButtonPressed;
            }
        }

        public override void Update(float elapsedInSecs)
        {
            // Hides the locked message once the selection moves off the chapter that produced it;
            // while lockedLevelIndex is -1 the label is still disabled, so this never fires.
            if (levelLockedLabel.Enabled && levelSelector.SelectionIndex != lockedLevelIndex)
            {
                levelLockedLabel.Enabled = false;
            }

            base.Update(elapsedInSecs);
        }

        private void FillSurvivalSetupInfo()
        {
            // Fill player info
            setupInfo.PlayerSetupInfo.InputType = setupInfo.User.InputType;
            // Fill number of players
            setupInfo.NumPlayers = 1;
            // Maps the chapter to its first normal-game level: with N levels per chapter, chapter
            // index 2 gives level 2N, whose name becomes the survival level.
            int level = levelSelector.SelectionIndex * LevelManager.NumLevelsPerChapter;
            setupInfo.LevelName = LevelManager.Instance.GetNormalGameLevel(level).Name;
            setupInfo.IsTutorial = false;
            // A new SurvivalSetupInfo replaces any earlier one, so no survival data from a
            // previous run stays on setupInfo.
            setupInfo.SurvivalInfo = new SurvivalSetupInfo();
        }

        private void ShowLevelLockedFeedback()
        {
            int chapterIndex = levelSelector.SelectionIndex;
            // Stars needed grow by 25 per chapter index. Index 0 needs 0 and index 3 needs 75.
            int requiredStars = chapterIndex * UserProgressionInfo.StarsToUnlockChapter;

            // The count goes in front of the localized text; for example, chapter index 2 shows
            // twice StarsToUnlockChapter.
            levelLockedLabel.Text = requiredStars.ToString() + LocalizationManager.Instance["ID_SPACE_STARS_NEEDED_TO_UNLOCK"];
            levelLockedLabel.Enabled = true;
            // Remembering the index lets Update hide the message as soon as the player moves to
            // another chapter.
            lockedLevelIndex = levelSelector.SelectionIndex;
        }

        /// <summary>
        /// Every start request ends here; while the screen is still activating, the request is
        /// dropped, which also blocks Enter, A, Start and selector picks during the transition.
        /// </summary>
        private void DoStartGame()
        {
            // If we are in the middle of a transition effect
            if(State == ScreenState.Activating)
                return;

            int chapterIndex = levelSelector.SelectionIndex;
            bool unlocked = setupInfo.User.IsChapterUnlocked(setupInfo.GameType, chapterIndex);

            if (unlocked)
            {
                // LevelSet is stored before either event fires, so subscribers read the chapter
                // that was chosen.
                setupInfo.LevelSet = levelSelector.SelectionIndex;

                if (setupInfo.GameType != GameType.Survival)
                {
                    if (StartGame != null)
                        StartGame(this);
                }
                else
                {
                    // The survival fields are filled first, so they are already in setupInfo when
                    // the StartSurvivalGame subscribers run.
                    FillSurvivalSetupInfo();

                    if (StartSurvivalGame != null)
                        StartSurvivalGame(this);
                }
            }
            else
            {
                // Show the num stars needed to unlock this level
                ShowLevelLockedFeedback();
            }
        }

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Keys are ignored unless the active input type is the keyboard; Escape goes back,
            // Enter starts, other keys do nothing.
            if (activeInputType != InputType.Keyboard)
                return;

            if (args.key == Keys.Escape)
            {
                if (GoBackToMainMenu != null)
                    GoBackToMainMenu(this);
            }
            else if (args.key == Keys.Enter)
            {
                DoStartGame();
            }
        }

        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // Runs only when the numeric value of the active input type equals the pad's player
            // index, so just one pad drives the screen.
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            if (GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }

        public void OnGamePadStartGame(object sender, GamePadEventArgs args)
        {
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            DoStartGame();
        }

        public void OnLevelSelectedChanged(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// The on-screen back button raises the same event as Escape and the B or Back pad buttons.
        /// </summary>
        public void OnBackButtonPressed(object sender, EventArgs args)
        {
            if (GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }

        public void OnStartButtonPressed(object sender, EventArgs args)
        {
            DoStartGame();
        }
    }
}

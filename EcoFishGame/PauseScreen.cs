/*
 * Builds the pause overlay: three buttons in a row at y 0.5 (back to menu at x 0.2, restart at
 * 0.5, resume at 0.8) and a label stating the level's win condition, plus an enemy icon when one
 * particular enemy must be killed. Pressing a button raises GoBackToMenuEvent, RestartLevelEvent
 * or HidePauseScreenEvent for whoever owns the screen. Activate puts focus on resume, and the up
 * and down callbacks given to FocusManagement move focus around the three buttons in opposite
 * cycles. RegisterCallbacks and UnregisterCallbacks attach and detach the same set of handlers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.GUI2D;
using EcoFishSetupInfo;
using Shared.Graphics;
using Shared.Utils;
using Shared.Input;
using EcoFishGame;
using Shared.Localization;

namespace EcoFishGame
{
    public class PauseScreen : Shared.GUI2D.Screen
    {
        public PauseScreen(GameSetupInfo setupInfo, SpriteBatch spriteBatch, Rectangle windowRect)
            : base(setupInfo.Content, 
                   setupInfo.Graphics, 
                   spriteBatch, 
                   setupInfo.InputManager, 
                   windowRect, 
                   "Pause Screen")
        {
            // This must be stored before AddLevelObjectiveLabel runs below, because that method
            // reads this.setupInfo.Level.
            this.setupInfo = setupInfo;

            ActivationTime = 0.4f;

            // Each button gets three sprite names, with the pressed image in both the second and
            // third slots.
            String[] backButtonSprites = 
            { 
                "Frontend/Buttons/iconoAtras", 
                "Frontend/Buttons/iconoAtrasPressed", 
                "Frontend/Buttons/iconoAtrasPressed" 
            };
            String[] restartButtonSprites = 
            { 
                "Frontend/Buttons/iconoReplay", 
                "Frontend/Buttons/iconoReplaypressed", 
                "Frontend/Buttons/iconoReplaypressed" 
            };
            String[] playButtonSprites = 
            { 
                "Frontend/Buttons/iconoPlay", 
                "Frontend/Buttons/iconoPlaypressed", 
                "Frontend/Buttons/iconoPlaypressed" 
            };

            backToMenuButton = new Button(this, backButtonSprites, new Vector2(0.2f, 0.5f), GUILocation.Center);
            restartButton = new Button(this, restartButtonSprites, new Vector2(0.5f, 0.5f), GUILocation.Center);
            resumeButton = new Button(this, playButtonSprites, new Vector2(0.8f, 0.5f), GUILocation.Center);

            backToMenuButton.Scale = 1f;
            restartButton.Scale = 1f;
            resumeButton.Scale = 1f;

            base.AddControl(backToMenuButton);
            base.AddControl(restartButton);
            base.AddControl(resumeButton);

            // Each control gets its own HidingOffset direction: resume along positive x, back
            // along negative x, restart along positive y; the objective label and enemy icon use
            // (0, -1.2).
            resumeButton.HidingOffset = new Vector2(1, 0);
            backToMenuButton.HidingOffset = new Vector2(-1, 0);
            restartButton.HidingOffset = new Vector2(0, 1);

            AddLevelObjectiveLabel();

            // Configuramos un fous management
            focusManagement = new FocusManagement(setupInfo.InputManager);
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            // Focus is reset on every activation, so resume is the focused button whenever the
            // screen opens, wherever focus was left before.
            resumeButton.GainFocus();
            backToMenuButton.LoseFocus();
            restartButton.LoseFocus();

            // Restringimos al control actual
            focusManagement.RestrictInputType(true, inputType);
        }

        public override void LoadResources()
        {
            base.LoadResources();

            BackgroundImage = BlankTexture.CreateBlankTexture(GraphicsDevice);
            BackgroundImageColorMask = new Color(0, 0, 0, 0.75f);
        }
        public event InGameScreensDelegate HidePauseScreenEvent;
        public event InGameScreensDelegate GoBackToMenuEvent;
        public event InGameScreensDelegate RestartLevelEvent;

        protected override void RegisterCallbacks()
        {
            base.RegisterCallbacks();

            resumeButton.ButtonPressedEvent += OnResumeGame;
            backToMenuButton.ButtonPressedEvent += OnGoBackToMenu;
            restartButton.ButtonPressedEvent += OnRestartLevel;

            // The next and previous callbacks given here move focus in opposite cycles; see the
            // two switch methods below.
            focusManagement.RegisterCallbacks(true);
            focusManagement.UseUpAndDownControls(true, 
                new FocusManagementDelegate(OnSwitchToNextButtonFocus), 
                new FocusManagementDelegate(OnSwitchToPrevButtonFocus));
        }

        protected override void UnregisterCallbacks()
        {
            base.UnregisterCallbacks();

            resumeButton.ButtonPressedEvent -= OnResumeGame;
            backToMenuButton.ButtonPressedEvent -= OnGoBackToMenu;
            restartButton.ButtonPressedEvent -= OnRestartLevel;

            // These new delegate instances name the same target and methods as the ones passed in
            // RegisterCallbacks, and C# delegates with the same target and method compare equal.
            focusManagement.RegisterCallbacks(false);
            focusManagement.UseUpAndDownControls(false, 
                new FocusManagementDelegate(OnSwitchToNextButtonFocus), 
                new FocusManagementDelegate(OnSwitchToPrevButtonFocus));
        }

        private void AddLevelObjectiveLabel()
        {
            String objectiveText = "";
            LevelDesc desc = this.setupInfo.Level;
            // Only the four handled conditions produce text; any other value leaves objectiveText
            // empty, and the label is still created with that empty text.
            switch (desc.FinishingCondition)
            {
                case LevelFinishCondition.PercentageFilled:
                    {
                        // The fraction becomes a whole percentage: 0.625 gives 62.5, which
                        // Math.Round rounds to the even 62. The number is joined between the
                        // ID_FILL and ID_PERC_OF_THE_SCREEN_TO_WIN strings with no spaces added.
                        int covered = (int)Math.Round(desc.PercentageCoveredToFinish * 100);
                        objectiveText = LocalizationManager.Instance["ID_FILL"] + covered + LocalizationManager.Instance["ID_PERC_OF_THE_SCREEN_TO_WIN"];
                        break;
                    }

                case LevelFinishCondition.KillAllEnemies:
                    {
                        objectiveText = LocalizationManager.Instance["ID_KILL_ALL_ENEMIES_TO_WIN"];
                        break;
                    }

                case LevelFinishCondition.KillParticularEnemy:
                    {
                        objectiveText = LocalizationManager.Instance["ID_KILL_A_PARTICULAR_ENEMY_TO_WIN"];
                        // Only this case creates enemyTargetIcon, so the field stays null for
                        // every other condition; the sprite name comes from WaitingToStartScreen
                        // for the enemy given in the level description.
                        String targetEnemyIcon = WaitingToStartScreen.GetTargetEnemyIcon(desc.EnemyToKillToFinish);
                        enemyTargetIcon = new Label(this, targetEnemyIcon, new Vector2(0.75f, 0.15f), GUILocation.Center);
                        enemyTargetIcon.HidingOffset = new Vector2(0, -1.2f);
                        AddControl(enemyTargetIcon);
                        break;
                    }

                case LevelFinishCondition.CoinsCollected:
                    {
                        objectiveText = LocalizationManager.Instance["ID_COLLECT_ALL_COINS_TO_WIN"];
                        break;
                    }
                default:
                    break;
            }

            // The label sits at (0.5, 0.15), the same height as the enemy icon at x 0.75.
            levelObjectiveLabel = new ShadowTextLabel(this, 
                                                      "Fonts/FrontendBigFont", 
                                                      objectiveText, 
                                                      Color.White, 
                                                      Color.Black, 
                                                      2, 
                                                      new Vector2(0.5f, 0.15f), 
                                                      GUILocation.Center);
            levelObjectiveLabel.Scale = 0.9f;
            levelObjectiveLabel.HidingOffset = new Vector2(0, -1.2f);
            AddControl(levelObjectiveLabel);
        }

        /// <summary>
        /// Moves focus backward: resume to back, back to restart, and restart or no focus to
        /// resume. Every branch sets all three buttons, so exactly one button has focus afterwards.
        /// </summary>
        public void OnSwitchToPrevButtonFocus()
        {
            if (resumeButton.Focus)
            {
                resumeButton.LoseFocus();
                backToMenuButton.GainFocus();
                restartButton.LoseFocus();
                return;
            }


            if (backToMenuButton.Focus)
            {
                resumeButton.LoseFocus();
                backToMenuButton.LoseFocus();
                restartButton.GainFocus();
                return;
            }

            resumeButton.GainFocus();
            backToMenuButton.LoseFocus();
            restartButton.LoseFocus();
        }

        /// <summary>
        /// Moves focus in the reverse cycle: resume to restart, back to resume, and restart or no
        /// focus to back. Starting on resume, three calls visit restart, back and resume again.
        /// </summary>
        public void OnSwitchToNextButtonFocus()
        {
            if (resumeButton.Focus)
            {
                resumeButton.LoseFocus();
                backToMenuButton.LoseFocus();
                restartButton.GainFocus();
                return;
            }


            if (backToMenuButton.Focus)
            {
                resumeButton.GainFocus();
                backToMenuButton.LoseFocus();
                restartButton.LoseFocus();
                return;
            }

            resumeButton.LoseFocus();
            backToMenuButton.GainFocus();
            restartButton.LoseFocus();
        }

        private GameSetupInfo setupInfo;

        /// <summary>
        /// Created in the constructor and used by Activate, RegisterCallbacks and
        /// UnregisterCallbacks.
        /// </summary>
        private FocusManagement focusManagement;

        private ShadowTextLabel levelObjectiveLabel;

        /// <summary>
        /// Null unless the level's finish condition is KillParticularEnemy.
        /// </summary>
        private Label enemyTargetIcon;

        private Button resumeButton;

        private Button backToMenuButton;

        private Button restartButton;

        // Method when user wants to resume game
        public void OnResumeGame(object sender, EventArgs args)
        {
            // Each of the three button handlers raises its event only when it has subscribers, and
            // none of them checks Active.
            if (HidePauseScreenEvent != null)
            {
                HidePauseScreenEvent();
            }
        }

        public void OnGoBackToMenu(object sender, EventArgs args)
        {
            if (GoBackToMenuEvent != null)
            {
                GoBackToMenuEvent();
            }
        }

        public void OnRestartLevel(object sender, EventArgs args)
        {
            if (RestartLevelEvent != null)
            {
                RestartLevelEvent();
            }
        }
    }
}

/*
 * Shows results after a survival-mode chapter is finished: the run's total score, the stored top
 * score for the chapter, a new-top-score message and a hint for going back. The values are filled
 * in by Activate from setupInfo, not at construction, so the score labels start at "0". The back
 * hint shows the Escape text or the B text depending on the input type passed to Activate. Escape
 * while the keyboard is active, or B or Back from the pad matching the active input type, raises
 * GoBackToMainMenu for the subscriber to act on.
 */
#region Using directives

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.ResourceManagement;

using Shared.Graphics;
using Shared;
using Shared.Input;
using EcoFishSetupInfo;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Shared.GUI2D;
using Logic;
using Shared.Localization;
using Shared.Particles;
using Shared.Utils;

#endregion
namespace EcoFishFrontend
{
    public class SurvivalChapterFinishedScreen : EcoFishScreen
    {
        ShadowTextLabel congratulationsLabel;

        ShadowTextLabel scoreTextLabel;
        /// <summary>
        /// Starts as "0" and is overwritten in Activate, but only when the game is a survival game
        /// with SurvivalInfo present.
        /// </summary>
        ShadowTextLabel scoreLabel;

        ShadowTextLabel topScoreTextLabel;
        ShadowTextLabel topScoreLabel;

        /// <summary>
        /// Shown or hidden in Activate by setting Enabled, depending on whether the run's total
        /// equals the stored top score.
        /// </summary>
        ShadowTextLabel newTopScoreLabel;

        /// <summary>
        /// Its text is replaced on each activation to match the input type. The text set in the
        /// constructor is only the initial value.
        /// </summary>
        ShadowTextLabel backLabel;

        #region Events
        public event ScreenEventDelegate GoBackToMainMenu;
        #endregion

        #region Class Constructor
        public SurvivalChapterFinishedScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
            InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Credits", backgroundScene)
        {
            ActivationTime = 0;

            // Create and add the controls
            congratulationsLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_CONGRATS_YOU_FINISHED_CHAPTER_IN_SURVIVAL_MODE"],
                                          Color.White, Color.Black, 2, new Vector2(0.5f, 0.25f), GUILocation.Center);
            AddControl(congratulationsLabel);

            scoreTextLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_SCORE"],
                                          Color.White, Color.Black, 2, new Vector2(0.3f, 0.4f), GUILocation.TopLeft);
            AddControl(scoreTextLabel);

            scoreLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", "0", Color.White, Color.Black, 2, 
                                            new Vector2(0.55f, 0.4f), GUILocation.TopLeft);
            AddControl(scoreLabel);

            topScoreTextLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_TOP_SCORE"],
                                          Color.White, Color.Black, 2, new Vector2(0.3f, 0.5f), GUILocation.TopLeft);
            AddControl(topScoreTextLabel);

            topScoreLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", "0", Color.White, Color.Black, 2, 
                                                new Vector2(0.55f, 0.5f), GUILocation.TopLeft);
            AddControl(topScoreLabel);

            newTopScoreLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_YOU_HAVE_ACHIEVED_NEW_TOP_SCORE_CHAPTER"],
                                          Color.White, Color.Black, 2, new Vector2(0.5f, 0.7f), GUILocation.Center);
            AddControl(newTopScoreLabel);

            backLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_ESC_TO_GO_BACK"],
                                          Color.LightBlue, Color.Black, 2, new Vector2(0.5f, 0.9f), GUILocation.Center);
            AddControl(backLabel);
        }
        #endregion

        #region Screen Methods
        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            // If either check fails, the score labels keep their earlier text ("0" or the values
            // from a previous activation), and newTopScoreLabel keeps its previous Enabled state.
            if (setupInfo.GameType == GameType.Survival && setupInfo.SurvivalInfo != null)
            {
                var totalScoreInt = setupInfo.SurvivalInfo.TotalScore;
                // The top score is read from the user's record for the current LevelSet, so it
                // belongs to this chapter only.
                var topScoreInt = setupInfo.User.GetSurvivalChapterInfo(setupInfo.LevelSet).TopScore;

                scoreLabel.Text = totalScoreInt.ToString();
                topScoreLabel.Text = topScoreInt.ToString();

                // A run counts as a new top score when its total equals the stored top. For
                // example, a total of 1200 against a top of 1200 shows the message, while 900
                // against 1200 hides it. A run that exactly ties an earlier best also shows it.
                if (totalScoreInt == topScoreInt)
                    newTopScoreLabel.Enabled = true;
                else
                    newTopScoreLabel.Enabled = false;

            }

            // Every input type other than Keyboard gets the gamepad B hint.
            if (inputType == InputType.Keyboard)
                backLabel.Text = LocalizationManager.Instance["ID_ESC_TO_GO_BACK"];
            else
                backLabel.Text = LocalizationManager.Instance["ID_B_TO_GO_BACK"];
            
        }

        /// <summary>
        /// This screen has no button, so only the keyboard and gamepad events are subscribed.
        /// </summary>
        protected override void RegisterCallbacks()
        {
            InputManager.KeyReleasedEvent += OnKeyReleased;

            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
        }

        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= OnKeyReleased;

            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
        }
        #endregion


        #region Event Handling
        public void OnKeyReleased(Object sender, KeyEventArgs args)
        {
            if (activeInputType != InputType.Keyboard)
                return;

            if (args.key == Keys.Escape)
            {
                if (GoBackToMainMenu != null)
                    GoBackToMainMenu(this);
            }
        }

        public void OnGamePadGoBackEvent(Object sender, GamePadEventArgs args)
        {
            // Accepts B or Back only from the pad whose PlayerIndex has the same integer value as
            // the active input type. Other pads are ignored.
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            if (GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }

        /// <summary>
        /// Raises the same event as the other handlers, but RegisterCallbacks never attaches it to
        /// anything.
        /// </summary>
        public void OnBackButtonPressed(Object sender, EventArgs args)
        {
            if (GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }
        #endregion
    }
}

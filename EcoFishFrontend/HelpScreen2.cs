/*
 * Builds a help page of localized shadowed text and image labels that explain scoring, the score
 * multiplier and power-ups, then turns input into two screen events. Activate swaps the footer
 * hints between keyboard and gamepad wording, depending on the device that opened the screen. Key
 * releases, gamepad A, B and Back releases, and the two button handlers all end in raising either
 * GoBackToMainMenu or GoToNextHelpScreen. If nothing is subscribed to that event, nothing happens.
 * RegisterCallbacks and UnregisterCallbacks attach and detach the same four input handlers, so
 * they are written as a mirrored pair.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.Input;
using Shared.GUI2D;
using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFishFrontend
{
    /// <summary>
    /// Screen that explains the game.
    /// </summary>
    public class HelpScreen2 : EcoFishScreen
    {
        #region Data members
        /// <summary>
        /// Kept as fields, unlike the other labels, because Activate rewrites their text each time
        /// the screen is shown.
        /// </summary>
        private ShadowTextLabel backLabel;
        private ShadowTextLabel nextLabel;
        private Button backButton;
        private Button nextButton;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public HelpScreen2(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager,
            Rectangle windowRect, GameSetupInfo setupInfo, SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "How to Play", backgroundScene)
        {
            this.ActivationTime = 0.0f;

            // Shared by all the body text; only the title uses the big font.
            string fontPath = "Fonts/FrontendMediumFont";
            // Position vectors here are fractions between 0 and 1. Controls given
            // GUILocation.Center are placed differently from the ones that omit it, like the
            // left-aligned explanation lines.
            ShadowTextLabel title = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_HOW_TO_PLAY"], Color.White,
                Color.Black, 2, new Vector2(0.5f, 0.1f), GUILocation.Center);
            this.AddControl(title);

            // The gamepad wording set here is only a starting value, because Activate overwrites
            // both footer texts with the wording for the activating device.
            backLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", LocalizationManager.Instance["ID_B_TO_GO_BACK"], Color.LightBlue, Color.Black, 2,
                new Vector2(0.25f, 0.9f), GUILocation.Center);
            this.AddControl(backLabel);
            nextLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", LocalizationManager.Instance["ID_A_TO_NEXT_SCREEN"], Color.LightBlue, Color.Black, 2,
                new Vector2(0.75f, 0.9f), GUILocation.Center);
            this.AddControl(nextLabel);

            // These Labels take a texture path instead of text. The multiplier image sits at x
            // 0.1, level with the first multiplier explanation line at y 0.40.
            Label scoreLabel = new Label(this, "Frontend/Labels/ScoreHelpLabel", new Vector2(0.6f, 0.155f));
            Label cascadeLabel = new Label(this, "Frontend/Labels/ScoreMultiplierHelpLabel", new Vector2(0.1f, 0.4f));
            this.AddControl(scoreLabel);
            this.AddControl(cascadeLabel);

            // The four score lines form one paragraph at x 0.1, stacked 0.05 apart from y 0.15 to
            // 0.30. Adding or removing a line means shifting the y values that follow.
            ShadowTextLabel scoreExplanation1 = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_COVER_TERRITORY_FOR_POINTS"], Color.White, Color.Black, 2,
                new Vector2(0.1f, 0.15f));

            ShadowTextLabel scoreExplanation2 = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_THE_BIGGER_THE_AREA_THE_MORE"], Color.White, Color.Black, 2,
                new Vector2(0.1f, 0.20f));

            ShadowTextLabel scoreExplanation3 = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_POINTS_YOU_EARN_IF_AREA_BIG"], Color.White, Color.Black, 2,
                new Vector2(0.1f, 0.25f));

            ShadowTextLabel scoreExplanation4 = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_ENOUGH_A_POWER_UP_MAY_APPEAR"], Color.White, Color.Black, 2,
                new Vector2(0.1f, 0.30f));

            this.AddControl(scoreExplanation1);
            this.AddControl(scoreExplanation2);
            this.AddControl(scoreExplanation3);
            this.AddControl(scoreExplanation4);

            // The multiplier paragraph starts at x 0.40, to the right of its image, and runs in
            // 0.05 steps from y 0.40 to 0.55.
            ShadowTextLabel cascadeExplanation1 = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_THE_SCORE_MULTIPLIER_INCREASES_POINTS"], Color.White, Color.Black, 2,
                new Vector2(0.40f, 0.40f));

            ShadowTextLabel cascadeExplanation2 = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_YOU_EARN_KILLING_ENEMIES_INCREASES"], Color.White, Color.Black, 2,
                new Vector2(0.40f, 0.45f));

            ShadowTextLabel cascadeExplanation3 = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_THAT_VALUE_IT_RESETS_WHEN_AN_ENEMY"], Color.White, Color.Black, 2,
                new Vector2(0.40f, 0.50f));

            ShadowTextLabel cascadeExplanation4 = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_KILLS_YOU"], Color.White, Color.Black, 2,
                new Vector2(0.40f, 0.55f));

            this.AddControl(cascadeExplanation1);
            this.AddControl(cascadeExplanation2);
            this.AddControl(cascadeExplanation3);
            this.AddControl(cascadeExplanation4);

            // The power-up block has a centered heading at y 0.67 and then a two-column grid. Text
            // sits at x 0.15 and 0.55, rows at y 0.7, 0.75 and 0.8, and extra life stands alone on
            // the third row.
            ShadowTextLabel powerUpExplanation = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_THERE_ARE_SEVERAL_TYPES_OF_POWERUPS"], Color.White, Color.Black, 2,
                new Vector2(0.50f, 0.67f), GUILocation.Center);
            ShadowTextLabel scoreMultiplierLabel = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_INCREASE_SCORE_MULTIPLIER"], Color.White, Color.Black, 2,
                new Vector2(0.15f, 0.7f));
            ShadowTextLabel invulnerabilityLabel = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_TEMPORARY_INVULNERABILITY"], Color.White, Color.Black, 2,
                new Vector2(0.55f, 0.7f));
            ShadowTextLabel slowDownLabel = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_SLOW_DOWN_ENEMIES"], Color.White, Color.Black, 2,
                new Vector2(0.15f, 0.75f));
            ShadowTextLabel extraTimeLabel = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_EXTRA_TIME"], Color.White, Color.Black, 2,
                new Vector2(0.55f, 0.75f));
            ShadowTextLabel extraLifeLabel = new ShadowTextLabel(this, fontPath, LocalizationManager.Instance["ID_EXTRA_LIFE"], Color.White, Color.Black, 2,
                new Vector2(0.15f, 0.8f));

            // Each icon sits 0.04 to the left of its text on the same row (0.11 against 0.15, 0.51
            // against 0.55), so moving a text label means moving its icon too.
            Label scoreIcon = new Label(this, "Frontend/Labels/PowerUpScoreMultiplier", new Vector2(0.11f, 0.7f));
            Label invulnerabilityIcon = new Label(this, "Frontend/Labels/PowerUpShield", new Vector2(0.51f, 0.7f));
            Label slowDownIcon = new Label(this, "Frontend/Labels/PowerUpSlowDownTime", new Vector2(0.11f, 0.75f));
            Label extraTimeIcon = new Label(this, "Frontend/Labels/PowerUpExtraTime", new Vector2(0.51f, 0.75f));
            Label extraLifeIcon = new Label(this, "Frontend/Labels/PowerUpExtraLife", new Vector2(0.11f, 0.8f));

            this.AddControl(powerUpExplanation);
            this.AddControl(scoreMultiplierLabel);
            this.AddControl(invulnerabilityLabel);
            this.AddControl(slowDownLabel);
            this.AddControl(extraTimeLabel);
            this.AddControl(extraLifeLabel);
            this.AddControl(scoreIcon);
            this.AddControl(invulnerabilityIcon);
            this.AddControl(slowDownIcon);
            this.AddControl(extraTimeIcon);
            this.AddControl(extraLifeIcon);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Activate the screen.
        /// </summary>
        /// <param name="inputType">Device used to activate this screen.</param>
        public override void Activate(InputType inputType)
        {
            // After the base activation, the hint text is picked from the input type. Only
            // Keyboard gets the Esc and Enter wording; any other value, such as a gamepad player,
            // gets the B and A wording.
            base.Activate(inputType);

            if (inputType == InputType.Keyboard)
            {
                backLabel.Text = LocalizationManager.Instance["ID_ESC_TO_GO_BACK"];
                nextLabel.Text = LocalizationManager.Instance["ID_ENTER_TO_NEXT_SCREEN"];
            }
            else
            {
                backLabel.Text = LocalizationManager.Instance["ID_B_TO_GO_BACK"];
                nextLabel.Text = LocalizationManager.Instance["ID_A_TO_NEXT_SCREEN"];
            }
        }
        #endregion

        #region Events
        public event ScreenEventDelegate GoBackToMainMenu;
        public event ScreenEventDelegate GoToNextHelpScreen;

        /// <summary>
        /// Receive notification when a key is released.
        /// </summary>
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Key presses count only when the screen was opened from the keyboard, so a gamepad
            // user's keyboard does not drive it. Escape goes back, Enter goes forward, and other
            // keys are ignored.
            if (activeInputType != InputType.Keyboard)
                return;

            if (args.key == Keys.Escape)
            {
                if (GoBackToMainMenu != null)
                {
                    GoBackToMainMenu(this);
                }
            }
            else if (args.key == Keys.Enter)
            {
                if (GoToNextHelpScreen != null)
                {
                    GoToNextHelpScreen(this);
                }
            }
        }

        /// <summary>
        /// Go back when the active player presses the back buttons.
        /// </summary>
        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // Only the gamepad whose player index matches the input type that activated this
            // screen is obeyed; presses from any other pad are dropped.
            if (activeInputType != args.playerIndex)
                return;

            if (GoBackToMainMenu != null)
            {
                GoBackToMainMenu(this);
            }
        }

        /// <summary>
        /// Go to the next help screen when the active player presses A.
        /// </summary>
        public void OnGamePadGoToNextHelpScreen(object sender, GamePadEventArgs args)
        {
            if (activeInputType != args.playerIndex)
                return;

            if (GoToNextHelpScreen != null)
            {
                GoToNextHelpScreen(this);
            }
        }

        /// <summary>
        /// Unlike the keyboard and gamepad handlers, this one does not check which device is
        /// active, so any caller can trigger it.
        /// </summary>
        public void OnBackButtonPressed(object sender, EventArgs args)
        {
            if (GoBackToMainMenu != null)
            {
                GoBackToMainMenu(this);
            }
        }

        /// <summary>
        /// Same as the back handler, with no input-type check before raising the event.
        /// </summary>
        public void OnNextButtonPressed(object sender, EventArgs args)
        {
            if (GoToNextHelpScreen != null)
            {
                GoToNextHelpScreen(this);
            }
        }

        #region Private methods
        /// <summary>
        /// Register event listeners.
        /// </summary>
        protected override void RegisterCallbacks()
        {
            InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);
            // A moves forward, while both B and Back are routed to the same go-back handler.
            InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
            InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
        }

        /// <summary>
        /// Unregister event listeners.
        /// </summary>
        protected override void UnregisterCallbacks()
        {
            // Detaching with a freshly made delegate still works, because C# removes a delegate
            // that matches on target and method, not on instance identity. Each line must stay in
            // step with its counterpart in RegisterCallbacks.
            InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);
            InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
            InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
        }
        #endregion
        #endregion
    }
}

/*
 * Shows a static how-to-play page built entirely in the constructor from localized text labels and
 * image labels, plus two input prompts along the bottom. Activate switches the prompt text between
 * keyboard wording (Esc/Enter) and gamepad wording (B/A), depending on the input type the screen
 * is activated with. RegisterCallbacks hooks key releases and the A, B and Back pad buttons, and
 * UnregisterCallbacks removes the same handlers. The key and pad handlers first check that the
 * input comes from the active input type, then raise GoBackToMainMenu or GoToNextHelpScreen. The
 * screen does not change pages itself; whoever subscribes to those events does.
 */
#region using directives

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Shared.GUI2D;
using Shared.Input;
using Shared.Utils;
using Shared.Particles;
using EcoFishSetupInfo;
using Shared.Localization;
using Shared.ResourceManagement;
using Microsoft.Xna.Framework.Input;

#endregion

namespace EcoFishFrontend
{
    public class HelpScreen : EcoFishScreen
    {
        #region member variables

        /// <summary>
        /// Kept as fields, unlike the other labels, because Activate rewrites their text; the B/A
        /// text set in the constructor is only the starting value.
        /// </summary>
        ShadowTextLabel backLabel;
        ShadowTextLabel nextLabel;

        Button backButton;
        Button nextButton;

        #endregion

        #region constructors

        public HelpScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo,
                          SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "How to Play", backgroundScene)
        {
            ActivationTime = 0.0f;

            // Only the body text uses fontToUse; the title uses the big font and the two prompts
            // use mediumFontPath directly, so changing this variable leaves them as they are.
            string fontToUse = mediumFontPath;

            ShadowTextLabel titleLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_HOW_TO_PLAY"],
                                                             new Color(255, 255, 255), new Color(0, 0, 0), 2,
                                                             new Vector2(0.5f, 0.1f), GUILocation.Center);
            AddControl(titleLabel);

            // create labels
            backLabel = new ShadowTextLabel(this, mediumFontPath, LocalizationManager.Instance["ID_B_TO_GO_BACK"],
                                            Color.LightBlue, new Color(0, 0, 0), 2,
                                            new Vector2(0.25f, 0.925f), GUILocation.Center);
            AddControl(backLabel);

            nextLabel = new ShadowTextLabel(this, mediumFontPath, LocalizationManager.Instance["ID_A_TO_NEXT_SCREEN"],
                                            Color.LightBlue, new Color(0, 0, 0), 2,
                                            new Vector2(0.75f, 0.925f), GUILocation.Center);
            AddControl(nextLabel);

            // fish labels
            Label lightFishMovingLabel = new Label(this, "Frontend/Labels/LightFishMoving", new Vector2(0.6f, 0.155f));
            Label lightFishCreatingThreadLabel = new Label(this, "Frontend/Labels/LightFishCreatingThread", new Vector2(0.1f, 0.40f));
            Label lightFishKillingEnemyLabel = new Label(this, "Frontend/Labels/LightFishKillingEnemy", new Vector2(0.6f, 0.64f));

            AddControl(lightFishMovingLabel);
            AddControl(lightFishCreatingThreadLabel);
            AddControl(lightFishKillingEnemyLabel);


            // create labels
            ShadowTextLabel movingFishLabel = new ShadowTextLabel(this, fontToUse, LocalizationManager.Instance["ID_MOVE_YOUR_LIGHTFISH_USING"],
                                                                   new Color(255, 255, 255), new Color(0, 0, 0), 2,
                                                                   new Vector2(0.1f, 0.17f));
            AddControl(movingFishLabel);

            ShadowTextLabel thumbstickLabel = new ShadowTextLabel(this, fontToUse, LocalizationManager.Instance["ID_THE_THUMBSTICK"],
                                                                   new Color(255, 255, 255), new Color(0, 0, 0), 2,
                                                                   new Vector2(0.1f, 0.22f));
            // Centered at x 0.295, y 0.24 to sit after the thumbstick line, which starts at y
            // 0.22; the position is fixed and does not follow the width of the localized text.
            Label thumbstickButtonLabel = new Label(this, "Frontend/Labels/xboxControllerLeftThumbstick", new Vector2(0.295f, 0.24f), GUILocation.Center);
            AddControl(thumbstickLabel);
            AddControl(thumbstickButtonLabel);

            ShadowTextLabel movementKeysLabel = new ShadowTextLabel(this, fontToUse, LocalizationManager.Instance["ID_MOVEMENT_KEYS"],
                                                                     new Color(255, 255, 255), new Color(0, 0, 0), 2,
                                                                     new Vector2(0.1f, 0.27f));
            AddControl(movementKeysLabel);

            ShadowTextLabel threadLabel1 = new ShadowTextLabel(this, fontToUse, LocalizationManager.Instance["ID_MOVE_WHILE_PRESSING_THE_A_BUTTON"],
                                                               new Color(255, 255, 255), new Color(0, 0, 0), 2,
                                                               new Vector2(0.4f, 0.40f));
            ShadowTextLabel threadLabel2 = new ShadowTextLabel(this, fontToUse, LocalizationManager.Instance["ID_OR_CONTROL_TO_UNLEASH_THREAD"],
                                                                new Color(255, 255, 255), new Color(0, 0, 0), 2,
                                                                new Vector2(0.4f, 0.45f));
             ShadowTextLabel threadLabel3 = new ShadowTextLabel(this, fontToUse, LocalizationManager.Instance["ID_USE_THREAD_TO_COVER_TERRITORY"],
                                                                new Color(255, 255, 255), new Color(0, 0, 0), 2,
                                                                new Vector2(0.4f, 0.50f));
             ShadowTextLabel threadLabel4 = new ShadowTextLabel(this, fontToUse, LocalizationManager.Instance["ID_WHILE_AVOIDING_ENEMIES"],
                                                                new Color(255, 255, 255), new Color(0, 0, 0), 2,
                                                                new Vector2(0.4f, 0.55f));
             // Centered beside the first thread line (text y 0.40, icon y 0.42) at a fixed x of
             // 0.685.
             Label aButtonLabel = new Label(this, "Frontend/Labels/xboxControllerButtonA", new Vector2(0.685f, 0.42f), GUILocation.Center);

             AddControl(aButtonLabel);
             AddControl(threadLabel1); 
             AddControl(threadLabel2); 
             AddControl(threadLabel3); 
             AddControl(threadLabel4);

             ShadowTextLabel lifeLossLabel1 = new ShadowTextLabel(this, fontToUse, LocalizationManager.Instance["ID_YOU_LOSE_A_LIFE_IF_ENEMY"],
                                                               new Color(255, 255, 255), new Color(0, 0, 0), 2,
                                                               new Vector2(0.1f, 0.65f));
             ShadowTextLabel lifeLossLabel2 = new ShadowTextLabel(this, fontToUse, LocalizationManager.Instance["ID_TOUCHES_YOU_OR_YOUR_THREAD"],
                                                                  new Color(255, 255, 255), new Color(0, 0, 0), 2,
                                                                  new Vector2(0.1f, 0.70f));
             ShadowTextLabel killEnemyLabel1 = new ShadowTextLabel(this, fontToUse, LocalizationManager.Instance["ID_YOU_CAN_DESTROY_ENEMIES_ENCLOSING"],
                                                               new Color(255, 255, 255), new Color(0, 0, 0), 2,
                                                               new Vector2(0.1f, 0.75f));
             ShadowTextLabel killEnemyLabel2 = new ShadowTextLabel(this, fontToUse, LocalizationManager.Instance["ID_THEM_WITH_YOUR_THREAD"],
                                                               new Color(255, 255, 255), new Color(0, 0, 0), 2,
                                                               new Vector2(0.1f, 0.80f));

             AddControl(lifeLossLabel1);
             AddControl(lifeLossLabel2);
             AddControl(killEnemyLabel1);
             AddControl(killEnemyLabel2);
        }

        #endregion

        #region private methods

        #endregion

        #region public methods

        /// <summary>
        /// Keyboard activation shows the Esc and Enter prompts; every other input type, touch
        /// included, gets the B and A prompts.
        /// </summary>
        public override void Activate(InputType inputType)
        {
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

        /// <summary>
        /// Hooks four handlers; UnregisterCallbacks must remove the same four, or they run again on
        /// top of the next registration.
        /// </summary>
        protected override void RegisterCallbacks()
        {
            InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);
            InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
            InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
        }

        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);
            InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
            InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
        }

        #endregion

        #region public events

        /// <summary>
        /// GoBackToMainMenu is raised by Escape, B, Back and OnBackButtonPressed;
        /// GoToNextHelpScreen by Enter, A and OnNextButtonPressed.
        /// </summary>
        public event ScreenEventDelegate GoBackToMainMenu;
        public event ScreenEventDelegate GoToNextHelpScreen;

        #endregion

        #region public accessors

        #endregion

        #region event handling

        /// <summary>
        /// Acts only when the screen was activated for the keyboard, so key releases are ignored
        /// after a gamepad activation. Escape goes back, Enter goes to the next page, other keys do
        /// nothing, and an event without subscribers is skipped.
        /// </summary>
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            if (activeInputType != InputType.Keyboard) return;

            if(args.key == Keys.Escape)
            {
                if(GoBackToMainMenu != null)
                    GoBackToMainMenu(this);
            }
            else if(args.key == Keys.Enter)
            {
                if(GoToNextHelpScreen != null)
                    GoToNextHelpScreen(this);
            }
        }

        /// <summary>
        /// Passes only when the numeric value of activeInputType equals that of the pad's
        /// PlayerIndex, so a pad is recognised only if its InputType member and its PlayerIndex
        /// share an underlying number; presses from other pads are dropped. B and Back both arrive
        /// here.
        /// </summary>
        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            if ((int)activeInputType != (int)args.playerIndex) return;

            if (GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }

        /// <summary>
        /// Uses the same player check as OnGamePadGoBackEvent, then raises GoToNextHelpScreen on an
        /// A release.
        /// </summary>
        public void OnGamePadGoToNextHelpScreen(object sender, GamePadEventArgs args)
        {
            if ((int)activeInputType != (int)args.playerIndex) return;

            if (GoToNextHelpScreen != null)
                GoToNextHelpScreen(this);
        }

        #region buttons

        /// <summary>
        /// Raises GoBackToMainMenu with no input-type check, unlike the key and pad handlers.
        /// </summary>
        public void OnBackButtonPressed(object sender, EventArgs args)
        {
            if(GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }

        /// <summary>
        /// Counterpart for the next page; like OnBackButtonPressed, it skips the input-type check.
        /// </summary>
        public void OnNextButtonPressed(object sender, EventArgs args)
        {
            if (GoToNextHelpScreen != null)
                GoToNextHelpScreen(this);
        }

        #endregion

        #endregion

    }
}

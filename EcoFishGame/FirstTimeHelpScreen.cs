/*
 * Shows a one-page, localized help screen, with title, icon images and instruction text, shown
 * over a dimmed background. Activate records the active input type and picks the prompt that fits
 * it, either Enter or the A button. The input handlers are hooked through the base screen's
 * Register/Unregister overrides. A key, a left click or a gamepad A/B/Start press raises
 * LeaveScreen, but only when it comes from the active input type.
 */
namespace EcoFishGame
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using EcoFishSetupInfo;
    using Shared.GUI2D;
    using Shared.Localization;
    using Shared.GameStateMachine;
    using Shared.Graphics;
    using Shared.ResourceManagement;
    using Shared.Input;
    /// <summary>
    /// Raises LeaveScreen and leaves it to the subscriber to decide what happens next.
    /// </summary>
    public class FirstTimeHelpScreen : Screen
    {
        private GameSetupInfo setupInfo;

        /// <summary>
        /// Kept as a field because Activate swaps its text to suit the input type.
        /// </summary>
        private ShadowTextLabel nextLabel;

        private Button nextButton;

        /// <summary>
        /// Set in Activate. Every input handler compares against it before raising LeaveScreen.
        /// </summary>
        private InputType activeInputType;

        #region Event Handling

        /// <summary>
        /// Raised with no arguments by every handler, and only when a subscriber exists.
        /// </summary>
        public event InGameScreensDelegate LeaveScreen;

        #endregion Event Handling

        /// <summary>
        /// Builds all labels once, with hard-coded positions. The prompt starts with the A-button
        /// text until Activate picks the right one.
        /// </summary>
        public FirstTimeHelpScreen(GameSetupInfo setupInfo, SpriteBatch spriteBatch, Rectangle windowRect)
            : base(setupInfo.Content, setupInfo.Graphics, spriteBatch, setupInfo.InputManager, windowRect, "How to Play")
        {
            this.setupInfo = setupInfo;

            // One font name shared by all the body text labels below.
            string fontCat = "Fonts/FrontendMediumFont";

            ShadowTextLabel title = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_HOW_TO_PLAY"], Color.White, Color.Black, 2, new Vector2(0.5f, 0.1f), GUILocation.Center);
            AddControl(title);

            nextLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", LocalizationManager.Instance["ID_A_TO_NEXT_SCREEN"], Color.LightBlue, Color.Black, 2, new Vector2(0.5f, 0.925f), GUILocation.Center);
            AddControl(nextLabel);

            // Keys/buttons to use Icons.
            Label lightfishMovingLabel = new Label(this, "Frontend/Labels/LightFishMoving", new Vector2(0.6f, 0.155f));
            Label lightfishCreatingThreadLabel = new Label(this, "Frontend/Labels/LightFishCreatingThread", new Vector2(0.1f, 0.4f));
            Label lightfishKillingEnemyLabel = new Label(this, "Frontend/Labels/LightFishKillingEnemy", new Vector2(0.6f, 0.64f));

            AddControl(lightfishMovingLabel);
            AddControl(lightfishCreatingThreadLabel);
            AddControl(lightfishKillingEnemyLabel);

            // Text at right of icons.
            // LightFish is moving...
            ShadowTextLabel movementLabel = new ShadowTextLabel(this, fontCat, LocalizationManager.Instance["ID_MOVE_LIGHTFISH_USING_KEYS"], Color.White, Color.Black, 2, new Vector2(0.1f, 0.17f));
            ShadowTextLabel orThumbstick = new ShadowTextLabel(this, fontCat, LocalizationManager.Instance["ID_OR_THE_THUMBSTICK"], Color.White, Color.Black, 2, new Vector2(0.1f, 0.22f));

            Label leftThumbstickLabel = new Label(this, "Frontend/Labels/xboxControllerLeftThumbstick", new Vector2(0.325f, 0.24f), GUILocation.Center);
            AddControl(movementLabel);
            AddControl(orThumbstick);
            AddControl(leftThumbstickLabel);

            // To create a thread...
            ShadowTextLabel threadLabel = new ShadowTextLabel(this, fontCat, LocalizationManager.Instance["ID_PRESS_CTRL_OR_TO_CREATE_LINE"], Color.White, Color.Black, 2, new Vector2(0.4f, 0.45f));
            Label buttonALabel = new Label(this, "Frontend/Labels/xboxControllerButtonA", new Vector2(0.6f, 0.47f), GUILocation.Center);
            ShadowTextLabel portionLabel = new ShadowTextLabel(this, fontCat, LocalizationManager.Instance["ID_ENCLOSE_PORTION_TO_GAIN_IT"], Color.White, Color.Black, 2, new Vector2(0.4f, 0.5f));
            AddControl(threadLabel);
            AddControl(portionLabel);
            AddControl(buttonALabel);

            // To kill enemy...
            ShadowTextLabel deathAvoidLabel = new ShadowTextLabel(this, fontCat, LocalizationManager.Instance["ID_AVOID_ENEMIES_TOUCHING_YOU"], Color.White, Color.Black, 2, new Vector2(0.1f, 0.65f));
            ShadowTextLabel killEnemyLabel = new ShadowTextLabel(this, fontCat, LocalizationManager.Instance["ID_ENCLOSE_ENEMY_TO_DESTROY_IT"], Color.White, Color.Black, 2, new Vector2(0.1f, 0.7f));
            ShadowTextLabel needMoreLabel = new ShadowTextLabel(this, fontCat, LocalizationManager.Instance["ID_YOU_NEED_TO_ENCLOSE_ENOUGH"], Color.White, Color.Black, 2, new Vector2(0.1f, 0.75f));
            ShadowTextLabel toFinishLabel = new ShadowTextLabel(this, fontCat, LocalizationManager.Instance["ID_MAP_TO_FINISH_LEVEL"], Color.White, Color.Black, 2, new Vector2(0.1f, 0.8f));

            AddControl(deathAvoidLabel);
            AddControl(killEnemyLabel);
            AddControl(needMoreLabel);
            AddControl(toFinishLabel);
        }

        /// <summary>
        /// The base activation runs first, then the input type is stored. Keyboard gets the Enter
        /// prompt, and every other type gets the A-button prompt.
        /// </summary>
        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);
            this.activeInputType = inputType;
            if (inputType == InputType.Keyboard)
            {
                nextLabel.Text = LocalizationManager.Instance["ID_ENTER_TO_NEXT_SCREEN"];
            }
            else
            {
                nextLabel.Text = LocalizationManager.Instance["ID_A_TO_NEXT_SCREEN"];
            }
        }

        protected override void RegisterCallbacks()
        {
            // The A, B and Start releases all go to the same handler, so any of them leaves the
            // screen.
            InputManager.KeyReleasedEvent +=         new OnKeyEvent(OnKeyReleased);
            InputManager.LeftMouseButtonReleasedEvent +=         new OnMouseEvent(OnLeftMouseButtonReleasedEvent);
            InputManager.AGamePadButtonReleasedEvent +=         new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
            InputManager.BGamePadButtonReleasedEvent +=         new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
            InputManager.StartGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
        }

        protected override void UnregisterCallbacks()
        {
            // Mirrors RegisterCallbacks handler for handler, so no handler stays attached after
            // the screen closes.
            InputManager.KeyReleasedEvent -=         new OnKeyEvent(OnKeyReleased);
            InputManager.LeftMouseButtonReleasedEvent -=         new OnMouseEvent(OnLeftMouseButtonReleasedEvent);
            InputManager.AGamePadButtonReleasedEvent -=         new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
            InputManager.BGamePadButtonReleasedEvent -=         new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
            InputManager.StartGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
        }

        public override void LoadResources()
        {
            base.LoadResources();
            // A plain texture tinted with a black mask at three-quarters alpha dims whatever is
            // drawn behind the screen.
            BackgroundImage = PlainColorTexture.PlainTexture;
            BackgroundImageColorMask = new Color(0, 0, 0, 0.75f);
        }
        //---------------------
        // KEY/BUTTON HANDLING
        //---------------------
        #region KEYNUTTON HANLDING

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Any released key leaves the screen, but only while the keyboard is the active input
            // type.
            if (activeInputType != InputType.Keyboard)
                return;
            // Any key triggers next screen.
            if (LeaveScreen != null)
            {
                LeaveScreen();
            }
        }

        public override void OnLeftMouseButtonReleasedEvent(object sender, MouseEventArgs args)
        {
            // A mouse click also counts only in keyboard mode, so with a gamepad active it is
            // ignored.
            if (activeInputType != InputType.Keyboard)
                return;
            // Any key triggers next screen.
            if (LeaveScreen != null)
            {
                LeaveScreen();
            }
        }

        public void OnGamePadGoToNextHelpScreen(object sender, GamePadEventArgs args)
        {
            // Compares the numeric value of the active input type with the pad's player index. A
            // press from any other pad is ignored.
            if ((int)activeInputType != (int)args.playerIndex)
                return;
            // Any key triggers next screen.
            if (LeaveScreen != null)
            {
                LeaveScreen();
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one raises LeaveScreen without checking the input type.
        /// </summary>
        public void OnNextButtonPressed(object sender, EventArgs args)
        {
            if (LeaveScreen != null)
            {
                LeaveScreen();
            }
        }

        #endregion KEYBUTTON HANDLING
    }
}

/*
 * Asks whether to play the tutorial, with Yes and No buttons under a localized question. Activate
 * puts focus on Yes each time the screen opens, and left or right input through FocusManagement
 * toggles focus between the two buttons. Pressing Yes writes tutorial settings into the shared
 * setupInfo through FillSetupInfo and raises StartTutorialEvent; pressing No or gamepad B/Back
 * raises GoBackEvent.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using EcoFishSetupInfo;
using Shared.Graphics;
using Shared.Input;
using Shared.GUI2D;
using Shared.Utils;
using Shared.Localization;

namespace EcoFishFrontend
{
    public class StartTutorialScreen : EcoFishScreen
    {
        FocusManagement focusManagement;

        public event ScreenEventDelegate StartTutorialEvent;
        public event ScreenEventDelegate GoBackEvent;

        ShadowTextButton yesButton;
        ShadowTextButton noButton;

		public StartTutorialScreen( ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, 
			InputManager inputManager, Rectangle windowRect, SimpleBgScene backgroundScene,
			GameSetupInfo setupInfo) : 
            base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Start Tutorial Screen", backgroundScene)
        {
            // Both arrays below hold numSelectableImgs entries and go together to each button.
            const int numSelectableImgs = 3;
            float[] textImgScales = new float[numSelectableImgs] { 1.0f, 1.25f, 1.1f };
            Color[] colors = { Color.LightGray, new Color(255, 150, 64), new Color(255, 150, 64) };
			string fontName = "Fonts/FrontendBigFont";

            ShadowTextLabel label = new ShadowTextLabel(this, fontName, 
                LocalizationManager.Instance["ID_DO_YOU_WANT_TO_PLAY_TUTORIAL"], Color.White, Color.Black, 2,
                new Vector2(0.5f, 0.4f), GUILocation.Center);

            // Yes sits left of center and No right of center, on the same row.
            this.yesButton = new BackgroundShadowTextButton(this, fontName, 
                LocalizationManager.Instance["ID_YES"], textImgScales, colors, new Vector2(0.3f,0.6f), 
                "Frontend/Buttons/ItemMenu", new Vector2(0.1f, 0.06f), GUILocation.Center);

            this.noButton = new BackgroundShadowTextButton(this, fontName, 
                LocalizationManager.Instance["ID_NO"], textImgScales, colors, new Vector2(0.7f, 0.6f),
                "Frontend/Buttons/ItemMenu", new Vector2(0.1f, 0.06f), GUILocation.Center);

            this.yesButton.SetAnimationScale(true, 0.1f, 0.5f);
            this.noButton.SetAnimationScale(true, 0.1f, 0.5f);

            this.AddControl(label);
            this.AddControl(yesButton);
            this.AddControl(noButton);

            // The question slides off upward, Yes to the left and No to the right.
            label.HidingOffset = new Vector2(0, -0.5f);
            yesButton.HidingOffset = new Vector2(-0.5f, 0);
            noButton.HidingOffset = new Vector2(0.5f, 0);

            // Holds the left/right wiring that RegisterCallbacks turns on and UnregisterCallbacks
            // turns off.
            focusManagement = new FocusManagement(InputManager);
        }

        public override void LoadResources()
        {
            base.LoadResources();
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            // Yes is the default each time, whichever button had focus before.
            this.yesButton.GainFocus();
            this.noButton.LoseFocus();

            // All four gamepads, the keyboard and touch may press the buttons.
            List<InputType> ValidInputs = new List<InputType>(6) 
            { InputType.Gamepad1, InputType.Gamepad2, InputType.Gamepad3, InputType.Gamepad4, InputType.Keyboard, InputType.Touch };
            yesButton.ValidInputTypes = ValidInputs;
            noButton.ValidInputTypes = ValidInputs;
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        protected override void RegisterCallbacks()
        {
            focusManagement.RegisterCallbacks(true);
            // With just two buttons, left and right both go to the same toggle.
            focusManagement.UseLeftAndRightControls(true, OnSelectNextControl, OnSelectNextControl);
            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;

			yesButton.ButtonPressedEvent += OnPlayTutorial;
			noButton.ButtonPressedEvent += OnGoBackEvent;
        }

        protected override void UnregisterCallbacks()
        {
            focusManagement.RegisterCallbacks(false);
            focusManagement.UseLeftAndRightControls(false, OnSelectNextControl, OnSelectNextControl);
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;

			yesButton.ButtonPressedEvent -= OnPlayTutorial;
			noButton.ButtonPressedEvent -= OnGoBackEvent;
        }

        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);
        }

        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            base.Render(elapsedInSecs, finalRenderTarget);
        }

        /// <summary>
        /// Static so callers can set up the tutorial without this screen; it forces set 0 and the
        /// first normal-game level whatever the GameType, one player, and input copied from the
        /// user profile.
        /// </summary>
        public static void FillSetupInfo(EcoFishSetupInfo.GameSetupInfo setupInfo)
        {
            setupInfo.NumPlayers = 1;
            setupInfo.PlayerSetupInfo.InputType = setupInfo.User.InputType;
            setupInfo.IsTutorial = true;
            setupInfo.LevelSet = 0;
            setupInfo.LevelName = EcoFishSetupInfo.LevelManager.Instance.GetNormalGameLevel(0).Name;
        }

        /// <summary>
        /// Takes B/Back from any pad; unlike MapSelectScreen it doesn't compare args.playerIndex
        /// with the active input.
        /// </summary>
        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            if (GoBackEvent != null)
            {
                GoBackEvent(this);
            }
        }

        public void OnGoBackEvent(object sender, EventArgs args)
        {
            if (GoBackEvent != null)
            {
                GoBackEvent(this);
            }
        }

        public void OnPlayTutorial(object sender, EventArgs args)
        {
			// Setup info is filled before the event, so handlers see the tutorial level.
			FillSetupInfo(setupInfo);

            if (StartTutorialEvent != null)
            {
                StartTutorialEvent(this);
            }
        }

        public void OnSelectNextControl()
        {
            // When neither button has focus, Yes gets it.
            if (this.yesButton.Focus)
            {
                this.yesButton.LoseFocus();
                this.noButton.GainFocus();
            }
            else
            {
                this.yesButton.GainFocus();
                this.noButton.LoseFocus();
            }
        }
    }

}

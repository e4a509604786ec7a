/*
 * Options menu screen where the user picks FX and music volume, tip display, screen resolution and
 * fullscreen mode, with reset-progress and back buttons. The constructor lays out label and combo
 * box pairs in rows, each with a hiding offset. Activate copies the current user options and
 * GraphicsSettings into the combo boxes and resets focus. Every later combo change rewrites all
 * values through OnUpdateOptionsInUserProfile and records whether graphics settings changed.
 * Escape, a gamepad back button or the back button save everything and raise GoBackToMainMenu, or
 * GoToGraphicsChangedMessage when graphics settings changed. RegisterCallbacks and
 * UnregisterCallbacks add and remove the same handler set.
 */
using System;
using System.Collections.Generic;
using Shared.Utils;
using Shared.Localization;
using Shared.Input;
using Shared.GUI2D;
using EcoFishSetupInfo;
using Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace EcoFishFrontend
{
    ///<summary>
	///Class OptionsScreen
	///</summary>
    public class OptionsScreen : EcoFishScreen
    {
        #region Constructors

        public OptionsScreen(
            ContentManager content,
            GraphicsDevice graphics,
            SpriteBatch spriteBatch,
            InputManager inputManager,
            Rectangle windowRect,
            GameSetupInfo setupInfo,
            SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Options", backgroundScene)
        {
            // One font path serves every label, combo box and the reset button, and interline is
            // the height given to each combo box and to the reset button.
            string fontPath = "Fonts/FrontendBigFont";
            float interline = 0.06f;

            // Every position and size in this constructor is a value between 0 and 1. The title is
            // centred at 0.5 horizontally and slides upward by 0.5 when hidden.
            ShadowTextLabel title = new ShadowTextLabel(
                this, fontPath, LocalizationManager.Instance["ID_OPTIONS"],
                Color.White, Color.Black, 2,
                new Vector2(0.5f, 0.1f), GUILocation.Center);
            AddControl(title);
            title.HidingOffset = new Vector2(0.0f, -0.5f);

            //Reset progress button colors
            float[] buttonScales = { 1.0f, 1.25f, 1.10f };
            Color[] buttonColors =
			{
				Color.White,
				new Color(255, 150, 64),
				new Color(255, 150, 64),
			};

            //Music and FX Options
            float height = 0.15f;
            ShadowTextLabel fxLabel = new ShadowTextLabel(
                 this, fontPath,
                 LocalizationManager.Instance["ID_FX_VOLUME"],
                                Color.White, Color.Black, 2,
                                new Vector2(0.15f, height));
            AddControl(fxLabel);
            
            // Order matters: a selected index times 25 gives the stored volume, so index 3 means
            // 75. Activate divides by 25 to go back. Both volume combo boxes share this one list.
            List<string> validOptions = new List<string>();
            validOptions.Add("0");
            validOptions.Add("25");
            validOptions.Add("50");
            validOptions.Add("75");
            validOptions.Add("100");            

			fxVolume = new ComboBox(
				this, new Vector2(0.5f, height), new Vector2(0.3f, interline),
                fontPath, new Color(255, 200, 16, 255), new Color(60, 60, 60), validOptions);
			AddControl(fxVolume);

            height += 0.1f;

            ShadowTextLabel musicLabel = new ShadowTextLabel(
                this, fontPath,
                LocalizationManager.Instance["ID_MUSIC_VOLUME"],
                               Color.White, Color.Black, 2,
                               new Vector2(0.15f, height));
            AddControl(musicLabel);

            musicVolume = new ComboBox(
				this, new Vector2(0.5f, height), new Vector2(0.3f, interline),
                fontPath, new Color(255, 200, 16, 255), new Color(60, 60, 60), validOptions);
			AddControl(musicVolume);

            height += 0.1f;

            ShadowTextLabel tipsLabel = new ShadowTextLabel(
                this, fontPath,
                LocalizationManager.Instance["ID_SHOW_TIPS"],
                               Color.White, Color.Black, 2,
                               new Vector2(0.15f, height));
            AddControl(tipsLabel);
            
            // The selected index is cast straight to TipsShowingOptions and back, so this order
            // must match that enum's order.
            List<string> tipOptions = new List<string>();
            tipOptions.Add(LocalizationManager.Instance["ID_NEVER"]);
            tipOptions.Add(LocalizationManager.Instance["ID_WHILE_RELEVANT"]);
            tipOptions.Add(LocalizationManager.Instance["ID_ALWAYS"]);            

			tipsOptions = new ComboBox(
				this, new Vector2(0.5f, height), new Vector2(0.3f, interline),
                fontPath, new Color(255, 200, 16, 255), new Color(60, 60, 60), tipOptions);
			AddControl(tipsOptions);

            height += 0.1f;

            // Hiding offsets grow by 0.25 per row: -0.5/0.5, -0.75/0.75, -1.0/1.0, -1.25/1.25 and
            // -1.5/1.5. Labels slide left and combo boxes slide right, so lower rows travel
            // farther.
            fxLabel.HidingOffset = new Vector2(-0.5f, 0.0f);
            fxVolume.HidingOffset = new Vector2(0.5f, 0.0f);

            musicLabel.HidingOffset = new Vector2(-0.75f, 0.0f);
            musicVolume.HidingOffset = new Vector2(0.75f, 0.0f);

            tipsLabel.HidingOffset = new Vector2(-1.0f, 0.0f);
            tipsOptions.HidingOffset = new Vector2(1.0f, 0.0f);

            // Screen resolution and fullscreen options
            ShadowTextLabel screenResolutionLabel = new ShadowTextLabel(
                this, fontPath,
                LocalizationManager.Instance["ID_SCREEN_RESOLUTION"],
                               Color.White, Color.Black, 2,
                               new Vector2(0.15f, height));
            AddControl(screenResolutionLabel);

            // Every entry must keep the "WidthxHeight" form. GetResolutionIndex builds this form
            // to find the current resolution, and GetResolution splits it at the 'x'.
            List<string> screenResOptions = new List<string>();
            screenResOptions.Add("800x600");
            screenResOptions.Add("1024x768");
            screenResOptions.Add("1280x720");
            screenResOptions.Add("1280x960");
            screenResOptions.Add("1280x1024");
            screenResOptions.Add("1366x768");
            screenResOptions.Add("1440x900");
            screenResOptions.Add("1600x900");
            screenResOptions.Add("1600x1200");
            screenResOptions.Add("1920x1080");

            screenResolution = new ComboBox(
				this, new Vector2(0.5f, height), new Vector2(0.3f, interline),
                fontPath, new Color(255, 200, 16, 255), new Color(60, 60, 60), screenResOptions);
			AddControl(screenResolution);

            height += 0.1f;

            screenResolutionLabel.HidingOffset = new Vector2(-1.25f, 0.0f);
            screenResolution.HidingOffset = new Vector2(1.25f, 0.0f);

            ShadowTextLabel useFullscreenLabel = new ShadowTextLabel(
                this, fontPath,
                LocalizationManager.Instance["ID_FULLSCREEN_MODE"],
                               Color.White, Color.Black, 2,
                               new Vector2(0.15f, height));
            AddControl(useFullscreenLabel);

            List<string> scrFullscreenOptions = new List<string>();
            // Index 0 means fullscreen and index 1 windowed. Activate and
            // OnUpdateOptionsInUserProfile both rely on this order.
            scrFullscreenOptions.Add(LocalizationManager.Instance["ID_FULLSCREEN"]);
            scrFullscreenOptions.Add(LocalizationManager.Instance["ID_WINDOWED"]);
            
            useFullscreen = new ComboBox(
				this, new Vector2(0.5f, height), new Vector2(0.3f, interline),
                fontPath, new Color(255, 200, 16, 255), new Color(60, 60, 60), scrFullscreenOptions);
			AddControl(useFullscreen);

            height += 0.1f;

            useFullscreenLabel.HidingOffset = new Vector2(-1.5f, 0.0f);
            useFullscreen.HidingOffset = new Vector2(1.5f, 0.0f);
            
            // Reset progress button
            height += 0.05f;
			resetProgressButton = new BackgroundShadowTextButton(
				this, fontPath,
                LocalizationManager.Instance["ID_RESET_PROGRESS"],
                buttonScales, buttonColors,
                new Vector2(0.5f, height),
                "Frontend/Buttons/ItemMenu",
				new Vector2(0.25f, interline), GUILocation.Center);
			AddControl(resetProgressButton);

			height += 0.1f;

			//Back button
			string[] backButtonTexturePaths =
			{
				"Frontend/Buttons/iconoAtras",
				"Frontend/Buttons/iconoAtrasPressed",
				"Frontend/Buttons/iconoAtrasPressed"
			};
			// The back button is placed at a fixed 0.9 and does not use the running height. Its
			// three textures are the normal image followed by the pressed image twice.
			backButton = new Button(
				this, backButtonTexturePaths, new Vector2(0.5f, 0.9f),
				GUILocation.Center);
            backButton.Scale = 0.7f;
			AddControl(backButton);

            resetProgressButton.HidingOffset = new Vector2(0.0f, 0.8f);
            backButton.HidingOffset = new Vector2(0.0f, 1.0f);
        }

        #endregion Constructors
        #region Public Interface

        // Activate the menu screen
        public override void Activate(InputType inputType)
        {
            // The (int) cast applies to the clamped value before the integer division by 25. For
            // example, 60 stays 60 and becomes index 2 ("50"), 99.9 becomes 99 and index 3, and
            // 100 becomes index 4.
            float fxValue = setupInfo.User.Options.FXVolume;
            float musicValue = setupInfo.User.Options.MusicVolume;
            fxVolume.SelectedIndex = (int)MathHelper.Clamp(fxValue, 0.0f, 100.0f) / 25;
            musicVolume.SelectedIndex = (int)MathHelper.Clamp(musicValue, 0.0f, 100.0f) / 25;
            // The TipsShowing enum value is used directly as the combo index, following the order
            // of tipOptions.
            tipsOptions.SelectedIndex = (int)setupInfo.User.Options.TipsShowing;
            // Only the first combo box is given focus, so the screen always starts from the same
            // focus state.
            fxVolume.GainFocus();
            musicVolume.LoseFocus();
            tipsOptions.LoseFocus();
            resetProgressButton.LoseFocus();
            backButton.LoseFocus();

            // GetResolutionIndex returns -1 when the current resolution is not one of the listed
            // strings.
            screenResolution.SelectedIndex = GetResolutionIndex(GraphicsSettings.ScreenResolutionX, GraphicsSettings.ScreenResolutionY);
            screenResolution.LoseFocus();
            useFullscreen.SelectedIndex = GraphicsSettings.Fullscreen ? 0 : 1;
            useFullscreen.LoseFocus();

            // The flag is cleared on each activation, so only changes made during this visit
            // decide which screen follows.
            graphicsChangedMessageNeeded = false;

            base.Activate(inputType);
        }

        #endregion Public Interface

        #region Protected Interface

        //Called by Screen
		protected override void RegisterCallbacks()
		{
            // The B button and the Back button both lead to the same save-and-leave path.
            InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);
            InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            backButton.ButtonPressedEvent += new OnButtonPressed(OnGoBackToMenu);
            fxVolume.SelectedElementChangedEvent += new OnSelectedElemChange(OnUpdateOptionsInUserProfile);
            musicVolume.SelectedElementChangedEvent += new OnSelectedElemChange(OnUpdateOptionsInUserProfile);
            tipsOptions.SelectedElementChangedEvent += new OnSelectedElemChange(OnUpdateOptionsInUserProfile);
            screenResolution.SelectedElementChangedEvent += new OnSelectedElemChange(OnUpdateOptionsInUserProfile);
            useFullscreen.SelectedElementChangedEvent += new OnSelectedElemChange(OnUpdateOptionsInUserProfile);
            resetProgressButton.ButtonPressedEvent += new OnButtonPressed(OnResetProgressButtonPressed);
		}

        protected override void UnregisterCallbacks()
		{
            // Removal works with new delegate instances because C# delegates compare equal when
            // they share target and method, so these lines undo exactly what RegisterCallbacks
            // added.
            InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);
            InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            backButton.ButtonPressedEvent -= new OnButtonPressed(OnGoBackToMenu);
            fxVolume.SelectedElementChangedEvent -= new OnSelectedElemChange(OnUpdateOptionsInUserProfile);
            musicVolume.SelectedElementChangedEvent -= new OnSelectedElemChange(OnUpdateOptionsInUserProfile);
            tipsOptions.SelectedElementChangedEvent -= new OnSelectedElemChange(OnUpdateOptionsInUserProfile);
            screenResolution.SelectedElementChangedEvent -= new OnSelectedElemChange(OnUpdateOptionsInUserProfile);
            useFullscreen.SelectedElementChangedEvent -= new OnSelectedElemChange(OnUpdateOptionsInUserProfile);
            resetProgressButton.ButtonPressedEvent -= new OnButtonPressed(OnResetProgressButtonPressed);
		}

        #endregion Protected Interface

        #region Events

        /// <summary>
        /// Each event is null until something subscribes, and the raising code checks for null
        /// before calling it.
        /// </summary>
        public event ScreenEventDelegate GoBackToMainMenu;
        public event ScreenEventDelegate GoToGraphicsChangedMessage;
        public event ScreenEventDelegate GoToConfirmResetProgress;

        #endregion Events

        #region Attributes

        private ComboBox musicVolume;
		private ComboBox fxVolume;
		private ComboBox tipsOptions;
		private BackgroundShadowTextButton resetProgressButton;
		private Button backButton;
        private ComboBox screenResolution;
        private ComboBox useFullscreen;

        // if graphics device options change we show a message warning the user that the next time
        // he restarts the game changes will take effect
        private bool graphicsChangedMessageNeeded;

        #endregion Attributes
        #region Private Methods

        /// <summary>
        /// User options are saved only when a user profile exists, while graphics settings are
        /// always saved. After saving, exactly one of the two navigation events is raised.
        /// </summary>
        private void SaveOptionsAndGoBackToMenu()
        {
            if (setupInfo.User != null)
            {
                setupInfo.User.SaveOptions();
            }
            GraphicsSettings.SaveGraphicsSettings();

            // When graphics settings changed during this visit, the message screen is shown
            // instead of returning straight to the menu.
            if (!graphicsChangedMessageNeeded)
            {
                if (GoBackToMainMenu != null)
                {
                    GoBackToMainMenu(this);
                }
            }
            else
            {
                if (GoToGraphicsChangedMessage != null)
                {
                    GoToGraphicsChangedMessage(this);
                }
            }
        }

        /// <summary>
        /// Builds the same "WidthxHeight" text used in the option list and looks it up by exact
        /// match. For example, 1366 and 768 give "1366x768", which is index 5, and an unlisted size
        /// gives -1.
        /// </summary>
        private int GetResolutionIndex(int resX, int resY)
        {
            string res = resX.ToString() + "x" + resY.ToString();
            int index = screenResolution.Options.IndexOf(res);

            return index;
        }

        /// <summary>
        /// Splits at the first 'x', so "1280x720" gives 1280 and 720. If either part fails to
        /// parse, both outputs are set to -1 rather than leaving one valid.
        /// </summary>
        private void GetResolution(string resolution, out int resX, out int resY)
        {
            int separator = resolution.IndexOf('x');
            string strX = resolution.Substring(0, separator);
            string strY = resolution.Substring(separator + 1);

            bool parsedX = int.TryParse(strX, out resX);
            bool parsedY = int.TryParse(strY, out resY);

            if (!parsedX || !parsedY)
            {
                resX = -1;
                resY = -1;
            }
        }

        #endregion Private Methods
        #region Callbacks

        //Called when a key is released (and the game is running with the keyboard)
        public void OnKeyReleased(
            object sender,
            KeyEventArgs args)
        {
            // Keyboard input is acted on only while the keyboard is the active input type, and
            // only Escape does anything.
            if (activeInputType != InputType.Keyboard)
            {
                return;
            }

            if (args.key == Keys.Escape)
            {
                SaveOptionsAndGoBackToMenu();
            }
        }

		//Called when a go-back gamepad button is released
		public void OnGamePadGoBackEvent(
            object sender,
            GamePadEventArgs args)
		{
            // The handler runs only when the numeric value of activeInputType equals the player
            // index reported by the event. Releases from any other pad are ignored.
            if ((int)activeInputType != (int)args.playerIndex)
			{
				return;
			}

			SaveOptionsAndGoBackToMenu();
		}

        public void OnGoBackToMenu(
            object sender,
            EventArgs args)
        {
            SaveOptionsAndGoBackToMenu();
        }

        /// <summary>
        /// Only user options are saved here. GraphicsSettings is not saved and the graphics-changed
        /// check is not consulted before asking for confirmation.
        /// </summary>
        public void OnResetProgressButtonPressed(
            object sender,
            EventArgs args)
        {
            // save options
            if (setupInfo.User != null)
            {
                setupInfo.User.SaveOptions();
            }

            if (GoToConfirmResetProgress != null)
            {
                GoToConfirmResetProgress(this);
            }
        }

        /// <summary>
        /// Any of the five combo boxes triggers this handler, and all values are rewritten from the
        /// current selections, not just the one that changed.
        /// </summary>
        public void OnUpdateOptionsInUserProfile(
            object sender,
            EventArgs args)
        {
            // Nothing is written while there is no user, no options object, or the screen is not
            // Active.
            if (setupInfo.User == null || setupInfo.User.Options == null || !Active)
            {
                return;
            }

            // Index times 25 gives the volume, so index 2 stores 50 and index 4 stores 100.
            int fx = fxVolume.SelectedIndex * 25;
            int music = musicVolume.SelectedIndex * 25;
            int tips = tipsOptions.SelectedIndex;

            setupInfo.User.Options.FXVolume = fx;
            setupInfo.User.Options.MusicVolume = music;
            setupInfo.User.Options.TipsShowing = (TipsShowingOptions)tips;
            int resX, resY;
            // When the selected text cannot be parsed, resX and resY come back as -1, and the
            // comparison below then counts this as a change.
            GetResolution(screenResolution.SelectedElement, out resX, out resY);
            bool fullscreen = (useFullscreen.SelectedIndex == 0);
            // Compared before the new values are stored below, and kept once set, so a later
            // change of another option during this visit does not clear it.
            graphicsChangedMessageNeeded |= ((fullscreen != GraphicsSettings.Fullscreen) ||
                                            (resX != GraphicsSettings.ScreenResolutionX) ||
                                            (resY != GraphicsSettings.ScreenResolutionY));

            GraphicsSettings.ScreenResolutionX = resX;
            GraphicsSettings.ScreenResolutionY = resY;
            GraphicsSettings.Fullscreen = fullscreen;
        }

        /// <summary>
        /// Finds the focused control, keeping the last one if several report focus. If none has
        /// focus, focus goes to the FX volume box. Otherwise focus moves forward through Controls,
        /// wrapping at the end and skipping controls that are null or not meant for gamepad
        /// iteration.
        /// </summary>
        public void OnFocusNextControl()
        {
            IControl focus = null;
            foreach (IControl control in Controls)
            {
                if (control.Focus)
                {
                    focus = control;
                }
            }

            if (focus == null)
            {
                this.fxVolume.GainFocus();
                return;
            }

            int index = GetControlIndex(focus);
            focus.LoseFocus();
            // Wraps past the end. With Count 13, index 12 becomes (12 + 1) % 13 = 0.
            index = (index + 1) % Controls.Count;

            int original = index;
            IControl control2 = null;
            while (control2 == null || !control2.IterateOverItWithTheGamePad)
            {
                control2 = GetControl(index);

                if (control2 != null && control2.IterateOverItWithTheGamePad)
                {
                    control2.GainFocus();
                    return;
                }

                index = (index + 1) % Controls.Count;

                // The search starts just after the old focus and checks each position once,
                // reaching the old control last. That control regains focus only if no other
                // control qualifies, and if none qualifies nothing is left focused.
                if (index == original)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Works like OnFocusNextControl but walks backward, wrapping from the first control to the
        /// last.
        /// </summary>
        public void OnFocusPrevControl()
        {
            IControl focus = null;
            foreach (IControl control in Controls)
            {
                if (control.Focus)
                {
                    focus = control;
                }
            }

            if (focus == null)
            {
                this.fxVolume.GainFocus();
                return;
            }

            int index = GetControlIndex(focus);
            focus.LoseFocus();
            // Moving back from index 0 jumps to Count - 1. For example, with 13 controls it goes
            // to 12, and otherwise it goes to index - 1.
            index = ((index == 0) ? Controls.Count - 1 : index - 1);

            int original = index;
            IControl control2 = null;
            while (control2 == null || !control2.IterateOverItWithTheGamePad)
            {
                control2 = GetControl(index);

                if (control2 != null && control2.IterateOverItWithTheGamePad)
                {
                    control2.GainFocus();
                    return;
                }

                index = ((index == 0) ? Controls.Count - 1 : index - 1);

                if (index == original)
                {
                    break;
                }
            }
        }

        #endregion Callbacks
    }
}

/*
 * Shows the reward postcard for the current level set with three localized caption lines, and
 * raises LeaveScreen when the player confirms or goes back. Activate picks the image and caption
 * keys from setupInfo.LevelSet and loads the texture through its own ContentManager, which
 * Deactivate unloads and disposes, so Activate must run before Deactivate. If the load fails, the
 * postcard stays null and Render draws a red error message instead. The input handlers only react
 * to the input type the screen was activated with.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EcoFishSetupInfo;
using Shared.GUI2D;
using Shared.Input;
using Shared.Localization;

namespace EcoFishFrontend
{
    public class PostcardScreen : EcoFishScreen
    {
		#region Constants
        /// <summary>
        /// Indexed by LevelSet, and Activate only reads it for values 0 to 4.
        /// </summary>
        protected string[] PostcardFiles = { 
			"Frontend/Rewards/Postcards/Postcard01",
			"Frontend/Rewards/Postcards/Postcard02",
			"Frontend/Rewards/Postcards/Postcard03",
			"Frontend/Rewards/Postcards/Postcard04",
			"Frontend/Rewards/Postcards/Postcard05" };
        /// <summary>
        /// Fractions of the window size that give the postcard's centre: half the width and 45% of
        /// the height.
        /// </summary>
        public const float CenterPostcardX = 0.5f;
        public const float CenterPostcardY = 0.45f;
        /// <summary>
        /// The postcard is 450 pixels wide on an 800-wide window and scales linearly, so a
        /// 1600-wide window gives 900.
        /// </summary>
        public const float DefaultPostcardWidth = 450.0f;
        public const float ReferenceScreenWidth = 800.0f;
        public const string ErrorMessage = "There has been an error loading the Postcard image!";
		#endregion

		#region Ids
        private ContentManager customContent;
        private Texture2D postcard;
        private ShadowTextLabel textLine1, textLine2, textLine3;
        private SpriteFont errorFont;
        /// <summary>
        /// Start of the text lines' localization keys, followed by the 1-based page number.
        /// </summary>
        protected string textIdPrefix = "ID_POSTCARD";
		#endregion

		#region Events
        public event ScreenEventDelegate LeaveScreen;
		#endregion

		#region Public Interface

        /// <summary>
        /// The captions start with the first postcard's keys, and Activate replaces them with the
        /// keys for the actual level set.
        /// </summary>
        public PostcardScreen(ContentManager content,
			Microsoft.Xna.Framework.Graphics.GraphicsDevice graphics,
			SpriteBatch spriteBatch,
			InputManager inputManager,
			Rectangle windowRect,
			GameSetupInfo setupInfo,
			SimpleBgScene backgroundScene,
			string name = "Postcard Screen") :
			base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo,
			name, backgroundScene)
        {
            ActivationTime = 0.0f;

            textLine1 = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", LocalizationManager.Instance["ID_POSTCARD1_LINE1"],
				Color.White, Color.Black, 1, new Vector2(0.5f, 0.81f), GUILocation.Center);

            textLine2 = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", LocalizationManager.Instance["ID_POSTCARD1_LINE2"],
				Color.White, Color.Black, 1, new Vector2(0.5f, 0.85f), GUILocation.Center);

            textLine3 = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", LocalizationManager.Instance["ID_POSTCARD1_LINE3"],
				Color.White, Color.Black, 1, new Vector2(0.5f, 0.91f), GUILocation.Center);
			
			// The third caption line is drawn smaller than the first two.
			textLine1.Scale = 0.75f;
			textLine2.Scale = 0.75f;
			textLine3.Scale = 0.65f;

            AddControl(textLine1);
            AddControl(textLine2);
            AddControl(textLine3);
        }

        public override void LoadResources()
        {
            base.LoadResources();

            // Render needs this font whenever the postcard failed to load, so it must be loaded
            // before the screen renders.
            errorFont = ContentManager.Load<SpriteFont>("Fonts/FrontendMediumFont");
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);
			
			// Load custom postcards
			int levelset = setupInfo.LevelSet;
			// For a level set outside 0 to 4, no file is chosen and the path stays empty.
			string postcardPath = "";
			if (levelset >= 0 && levelset < 5)
				postcardPath = PostcardFiles[levelset];

			// Caption keys are 1-based, so LevelSet 2 reads ID_POSTCARD3_LINE1, ID_POSTCARD3_LINE2
			// and ID_POSTCARD3_LINE3.
			int levelSet1 = levelset + 1;
			// Change level text
			textLine1.Text = LocalizationManager.Instance[textIdPrefix + levelSet1.ToString() + "_LINE1"];
			textLine2.Text = LocalizationManager.Instance[textIdPrefix + levelSet1.ToString() + "_LINE2"];
			textLine3.Text = LocalizationManager.Instance[textIdPrefix + levelSet1.ToString() + "_LINE3"];

            // load the texture
            try
            {
                // A separate ContentManager with the same services and root lets Deactivate
                // release just the postcard without unloading assets held by the screen's main
                // ContentManager.
                customContent = new ContentManager(ContentManager.ServiceProvider, ContentManager.RootDirectory);

				postcard = customContent.Load<Texture2D>(postcardPath);
            }
            catch (System.Exception e)
            {
                // Clearing the postcard on failure makes Render fall back to the error message.
                Shared.Utils.Log.WriteError("Error loading postcard: " + postcardPath);
               	Shared.Utils.Log.WriteError(e.ToString());
                postcard = null;
            }

        }

        /// <summary>
        /// This uses customContent without a null check, so it relies on Activate having created
        /// it.
        /// </summary>
        public override void Deactivate()
        {
            postcard = null;
            customContent.Unload();
            customContent.Dispose();
            customContent = null;

            base.Deactivate();
        }
		#endregion

        #region Private methods

        protected override void RegisterCallbacks()
        {
            // the gamepad event registers to all gamepads so only need to register to one of them

            InputManager.KeyReleasedEvent += OnKeyReleased;
            InputManager.LeftMouseButtonReleasedEvent += OnLeftMouseButtonReleased;

            // The A, B and Back buttons all leave the screen through the same handler.
            InputManager.AGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
        }

        /// <summary>
        /// Removes exactly the handlers added in RegisterCallbacks, so none of them fires while the
        /// screen is inactive.
        /// </summary>
        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= OnKeyReleased;
            InputManager.LeftMouseButtonReleasedEvent -= OnLeftMouseButtonReleased;

            InputManager.AGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
        }
        #endregion

        #region Rendering

        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            base.Render(elapsedInSecs, finalRenderTarget);

            var centerPosX = (int)(WindowRect.Width * CenterPostcardX);
            var centerPosY = (int)(WindowRect.Height * CenterPostcardY);

            SpriteBatch.Begin();

            if (postcard != null)
            {
                // Example: an 800x480 window gives factor 1 and width 450. A 4:3 card has ratio
                // 0.75, so the height is 338. That exceeds the margin of 312, so the scale-back
                // factor is about 0.923, giving 415x312.
                float screenSizeFactor = WindowRect.Width / ReferenceScreenWidth;
                float aspectRatio = (float)postcard.Height / (float)postcard.Width;

                // Compute the normal width
                int width = (int)(screenSizeFactor * DefaultPostcardWidth);

                // Compute the height
                int height = (int)System.Math.Round((aspectRatio * width));

                // If we're out of bounds, scale back the image
                int margin = (int)(0.65f * WindowRect.Height);
                // Height is capped at 65% of the window, and the width shrinks by the same factor
                // to keep the aspect ratio.
                if (height > margin)
                {
                    float scalebackFactor = (float)margin / height;
                    height = margin;
                    width = (int)(width * scalebackFactor);
                }

                // Offsetting by half the size centres the postcard on the point at 50% and 45% of
                // the window.
                Rectangle postcardRect = new Rectangle(
                    centerPosX - width / 2,
                    centerPosY - height / 2,
                    width,
                    height);
                SpriteBatch.Draw(postcard, postcardRect, Color.White);

            }
            else
            {
                // The message is centred on the same point the postcard would occupy.
                var errorSize = errorFont.MeasureString(ErrorMessage);
                var origin = new Vector2(centerPosX - 0.5f * errorSize.X, centerPosY - 0.5f * errorSize.Y);
                SpriteBatch.DrawString(errorFont, ErrorMessage, origin, Color.Red);
            }

            SpriteBatch.End();
        }

        #endregion

        #region Callbacks

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Key presses count only when the screen was activated for keyboard input.
            if (activeInputType != Shared.Input.InputType.Keyboard)
                return;

            if (args.key == Keys.Escape || args.key == Keys.Enter || args.key == Keys.Space)
            {
                if (LeaveScreen != null)
                    LeaveScreen(this);
            }
        }

        public void OnLeftMouseButtonReleased(object sender, MouseEventArgs args)
        {
            // Mouse clicks count only when the keyboard input type is active.
            if (activeInputType != Shared.Input.InputType.Keyboard)
                return;

            if (LeaveScreen != null)
                LeaveScreen(this);
        }

        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // this event is registered to every gamepad, and the screen can only be active for one
            if (activeInputType != (InputType)args.playerIndex)
                return;

            if (LeaveScreen != null)
                LeaveScreen(this);
        }

        #endregion

        /// <summary>
        /// Unlike the other handlers, this one checks no input type and always raises LeaveScreen
        /// when a subscriber exists.
        /// </summary>
        public void OnBackButtonPressed(object sender, System.EventArgs args)
        {
            if (LeaveScreen != null)
                LeaveScreen(this);
        }
    }
}

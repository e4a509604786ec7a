/*
 * Shows a character card for the current level set: a title with the character's name, a framed
 * background, a centered portrait and six lines of localized description. The constructor builds
 * the labels once with character 1 texts. Each Activate rewrites those texts and loads the
 * portrait for setupInfo.LevelSet through a private ContentManager, which Deactivate unloads and
 * disposes. Render draws the portrait over the base screen, or a red error message when the
 * portrait could not be loaded. Keyboard, mouse and gamepad releases raise LeaveScreen so the
 * owner can switch screens.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.Input;
using Shared.Graphics;
using Shared.Particles;
using EcoFishSetupInfo;
using Shared.GUI2D;
using Shared.Localization;

using Shared.Utils;

namespace EcoFishFrontend
{
	/// <summary>
	/// Screen that shows information about the character of the current level set
	/// </summary>
	public class EnemyInfoPageScreen : EcoFishScreen
	{

        /// <summary>
        /// Width the portrait sizes were chosen for; Render scales CharImageSizeX and
        /// CharImageSizeY by WindowRect.Width divided by this value.
        /// </summary>
        public const float ReferenceScreenWidth = 800;
        public const float TextScale = 0.6f;
        public const float BgLabelScale = 1.0f;
        /// <summary>
        /// Portrait center as fractions of the window size; in a 1280x720 window it lands at pixel
        /// (640, 324).
        /// </summary>
        public const float CenterEnemyImgX = 0.5f, CenterEnemyImgY = 0.45f;
        public const float CharImageSizeX = 160f;
        public const float CharImageSizeY = 160f;

		/// <summary>
		/// Description lines start at this fraction of the window height and step down by
		/// YLinesDist, giving 0.625, 0.665, 0.705, 0.745, 0.785 and 0.825 for the six lines.
		/// </summary>
		public const float FirstLineY = 0.625f;
		public const float YLinesDist = 0.04f;
        
        public const string ErrorMessage = "There has been an error loading the Character image!";

        /// <summary>
        /// Created in Activate and released in Deactivate, so each portrait is held only while the
        /// screen is active and is kept apart from the shared ContentManager.
        /// </summary>
        Microsoft.Xna.Framework.Content.ContentManager customContent;

        private Texture2D characterImage;
        private ShadowTextLabel characterName;
        private ShadowTextLabel line1;
        private ShadowTextLabel line2;
        private ShadowTextLabel line3;
        private ShadowTextLabel line4;
        private ShadowTextLabel line5;
        private ShadowTextLabel line6;
        /// <summary>
        /// Loaded in LoadResources and used by Render only when characterImage is null.
        /// </summary>
        private SpriteFont errorFont;

        /// <summary>
        /// Indexed by setupInfo.LevelSet; Activate reads it only when the level set is below
        /// RewardsInfo.NumEnemiesInfo and not negative.
        /// </summary>
        string[] EnemyInfoImageFiles = new string[] {   "Frontend/Rewards/CharacterInfo/erizo",
                                                        "Frontend/Rewards/CharacterInfo/Jelly",
                                                        "Frontend/Rewards/CharacterInfo/crab",
                                                        "Frontend/Rewards/CharacterInfo/octopuss",
                                                        "Frontend/Rewards/CharacterInfo/kamikaze", 
                                                        "Frontend/Rewards/CharacterInfo/Bomber", 
                                                        "Frontend/Rewards/CharacterInfo/hunter", 
                                                        "Frontend/Rewards/CharacterInfo/player" };

		/// <summary>
		/// Constructor
		/// </summary>
		public EnemyInfoPageScreen(
			ContentManager content,
			GraphicsDevice graphics,
			SpriteBatch spriteBatch,
			InputManager inputManager,
            Rectangle windowRect,
			EcoFishSetupInfo.GameSetupInfo setupInfo,
			SimpleBgScene backgroundScene)
			: base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Enemy Info Page", backgroundScene)
		{
			// don't wait before updating the controlls
			base.ActivationTime = 0;

            // Create all the controls
			characterName = new ShadowTextLabel(this,
				"Fonts/FrontendBigFont",
				LocalizationManager.Instance["ID_CHAR_1_NAME"],
				Color.White,
				Color.Black,
				2,
				new Vector2(0.5f, 0.075f),
				GUILocation.Center);
			// These texts use the character 1 keys as placeholders; Activate replaces them with
			// the current level set's keys.
			AddControl(characterName);

            Label bg = new Label(this,
                "Frontend/Rewards/CharacterInfo/enemiesBackground",
                new Vector2(0.5f,0.55f),
                GUILocation.Center);

            bg.Scale = BgLabelScale;

            AddControl(bg);

            // Running vertical position; after each line is placed, YLinesDist is added for the
            // next one.
            float currPosY = FirstLineY;

            line1 = new ShadowTextLabel(this,
				"Fonts/FrontendMediumFont",
				LocalizationManager.Instance["ID_CHAR_INFO_1_LINE_1"],
				Color.White,
				Color.Black,
				2,
				new Vector2(0.5f, currPosY),
				GUILocation.Center);  
            // All six lines share TextScale, so they render at the same reduced size of the medium
            // font.
            line1.Scale = TextScale;
			AddControl(line1);

            currPosY += YLinesDist;

            line2 = new ShadowTextLabel(this,
                "Fonts/FrontendMediumFont",
                LocalizationManager.Instance["ID_CHAR_INFO_1_LINE_2"],
                Color.White,
                Color.Black,
                2,
                new Vector2(0.5f, currPosY),
                GUILocation.Center);
            line2.Scale = TextScale;
            AddControl(line2);

            currPosY += YLinesDist;

            line3 = new ShadowTextLabel(this,
                "Fonts/FrontendMediumFont",
                LocalizationManager.Instance["ID_CHAR_INFO_1_LINE_3"],
                Color.White,
                Color.Black,
                2,
                new Vector2(0.5f, currPosY),
                GUILocation.Center);
            line3.Scale = TextScale;
            AddControl(line3);

            currPosY += YLinesDist;

            line4 = new ShadowTextLabel(this,
                "Fonts/FrontendMediumFont",
                LocalizationManager.Instance["ID_CHAR_INFO_1_LINE_4"],
                Color.White,
                Color.Black,
                2,
                new Vector2(0.5f, currPosY),
                GUILocation.Center);
            line4.Scale = TextScale;
            AddControl(line4);

            currPosY += YLinesDist;

            line5 = new ShadowTextLabel(this,
                "Fonts/FrontendMediumFont",
                LocalizationManager.Instance["ID_CHAR_INFO_1_LINE_5"],
                Color.White,
                Color.Black,
                2,
                new Vector2(0.5f, currPosY),
                GUILocation.Center);
            line5.Scale = TextScale;
            AddControl(line5);

            currPosY += YLinesDist;

            line6 = new ShadowTextLabel(this,
				"Fonts/FrontendMediumFont",
                LocalizationManager.Instance["ID_CHAR_INFO_1_LINE_6"],
				Color.White,
				Color.Black,
				2,
				new Vector2(0.5f, currPosY),
				GUILocation.Center);
            line6.Scale = TextScale;
            AddControl(line6);
		}

		#region screen overrides
		public override void LoadResources()
        {
            base.LoadResources();

            // Render falls back to this font for ErrorMessage, so it must be loaded before any
            // frame is drawn without a portrait.
            errorFont = this.ContentManager.Load<SpriteFont>("Fonts/FrontendMediumFont");
        }

        public override void Activate(InputType inputType)
		{
			base.Activate(inputType);
			
			// Texts of all lines
			int currentLevelSet = setupInfo.LevelSet;

			string imgPath = "";
			// The range check keeps an out-of-range level set from indexing past the array; in
			// that case imgPath keeps its initial value.
			if ((currentLevelSet >= 0) && (currentLevelSet < RewardsInfo.NumEnemiesInfo))
                imgPath = EnemyInfoImageFiles[currentLevelSet];

			// Localization keys count from 1 while level sets count from 0, so level set 2 gives
			// "ID_CHAR_3_NAME" and "ID_CHAR_INFO_3_LINE_1" through "ID_CHAR_INFO_3_LINE_6".
			int numCharacter = currentLevelSet + 1;

			string charName = "ID_CHAR_" + numCharacter.ToString() + "_NAME";

			string line1ID = "ID_CHAR_INFO_" + numCharacter.ToString() + "_LINE_1";
			string line2ID = "ID_CHAR_INFO_" + numCharacter.ToString() + "_LINE_2";
			string line3ID = "ID_CHAR_INFO_" + numCharacter.ToString() + "_LINE_3";
			string line4ID = "ID_CHAR_INFO_" + numCharacter.ToString() + "_LINE_4";
			string line5ID = "ID_CHAR_INFO_" + numCharacter.ToString() + "_LINE_5";
			string line6ID = "ID_CHAR_INFO_" + numCharacter.ToString() + "_LINE_6";

			// Update texts
            characterName.Text = LocalizationManager.Instance[charName];
            line1.Text = LocalizationManager.Instance[line1ID];
            line2.Text = LocalizationManager.Instance[line2ID];
            line3.Text = LocalizationManager.Instance[line3ID];
            line4.Text = LocalizationManager.Instance[line4ID];
            line5.Text = LocalizationManager.Instance[line5ID];
            line6.Text = LocalizationManager.Instance[line6ID];

            try
            {
                // A new ContentManager that shares the main one's services and root directory, so
                // the Unload call in Deactivate releases only what this screen loaded.
                customContent = new ContentManager(ContentManager.ServiceProvider, ContentManager.RootDirectory);

                // Try to load all the image
                characterImage = customContent.Load<Texture2D>(imgPath);      
            }
            catch (System.Exception e)
            {
                // A failed load is logged instead of thrown, and the null image then makes Render
                // draw ErrorMessage in place of the portrait.
                Log.WriteError("Error loading character image: " + imgPath);
                Log.WriteError(e.ToString());

                characterImage = null;
            }
        }

		public override void Deactivate()
		{
            // Dropping the reference before Unload means no released texture stays reachable
            // through this field.
            characterImage = null;
            // Deactivate expects Activate to have run first, because customContent is used here
            // without a null check and is set to null afterwards.
            customContent.Unload();
            customContent.Dispose();
            customContent = null;

            base.Deactivate();
		}

		protected override void RegisterCallbacks()
		{
			// Each handler added here is removed in UnregisterCallbacks; removal works with new
			// delegate objects because delegates compare equal by target and method.
			InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);
			InputManager.LeftMouseButtonReleasedEvent += new OnMouseEvent(OnLeftMouseButtonReleased);
			// A, B and Back all route to the same handler, so any of them leaves the screen.
			InputManager.AGamePadButtonReleasedEvent += new Shared.Input.OnGamePadEvent(OnGamePadGoBackEvent);
			InputManager.BGamePadButtonReleasedEvent += new Shared.Input.OnGamePadEvent(OnGamePadGoBackEvent);
			InputManager.BackGamePadButtonReleasedEvent += new Shared.Input.OnGamePadEvent(OnGamePadGoBackEvent);
		}

		protected override void UnregisterCallbacks()
		{
			InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);
			InputManager.LeftMouseButtonReleasedEvent -= new OnMouseEvent(OnLeftMouseButtonReleased);
			InputManager.AGamePadButtonReleasedEvent -= new Shared.Input.OnGamePadEvent(OnGamePadGoBackEvent);
			InputManager.BGamePadButtonReleasedEvent -= new Shared.Input.OnGamePadEvent(OnGamePadGoBackEvent);
			InputManager.BackGamePadButtonReleasedEvent -= new Shared.Input.OnGamePadEvent(OnGamePadGoBackEvent);
		}

		/// <summary>
		/// Raised with this screen as its argument by every leave path below.
		/// </summary>
		public event ScreenEventDelegate LeaveScreen;

        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            base.Render(elapsedInSecs, finalRenderTarget);

            // Center in pixels, derived from the window size and shared by the portrait branch and
            // the error-message branch.
            int CenterEnemyImgPosX = (int)(WindowRect.Width * CenterEnemyImgX);
            int CenterEnemyImgPosY = (int)(WindowRect.Height * CenterEnemyImgY);

            // This separate Begin/End pair draws on top of what base.Render produced.
            SpriteBatch.Begin();
            
            // Draw character image
            if (characterImage != null)
            {
                // Calculate the character image size
                float WindowResizeScaleFactor = WindowRect.Width / ReferenceScreenWidth;

                // Worked example: a 1280-wide window gives a factor of 1.6 and a 256x256 portrait;
                // in a 720-high window the rectangle starts at (640-128, 324-128) = (512, 196).
                int ImgWidth = (int)(WindowResizeScaleFactor * CharImageSizeX);
                int ImgHeight = (int)(WindowResizeScaleFactor * CharImageSizeY);

                Rectangle imgPos = new Rectangle(CenterEnemyImgPosX - ImgWidth / 2, 
                                                 CenterEnemyImgPosY - ImgHeight / 2,
                                                 ImgWidth,
                                                 ImgHeight);

                SpriteBatch.Draw(characterImage, imgPos, Color.White);
            }
            else
            {
                // The message is centered by subtracting half of its measured size from the
                // portrait center.
                Vector2 size = errorFont.MeasureString(ErrorMessage);

                Vector2 pos = new Vector2(CenterEnemyImgPosX - 0.5f * size.X, CenterEnemyImgPosY - 0.5f * size.Y);

                SpriteBatch.DrawString(errorFont, ErrorMessage, pos, Color.Red);
            }

            SpriteBatch.End();
        }
		#endregion
		
		public void OnKeyReleased(object sender, KeyEventArgs args)
		{
			// Key releases count only when the screen was activated for keyboard input; Escape,
			// Enter and Space each leave.
			if (activeInputType != InputType.Keyboard)
				return;
			
			if (args.key == Keys.Escape || args.key == Keys.Enter || args.key == Keys.Space)
			{
				// With no subscriber, the release is ignored.
				if (LeaveScreen != null)
					LeaveScreen(this);
			}
		}

		public void OnLeftMouseButtonReleased(object sender, MouseEventArgs args)
		{
			// The mouse also leaves only when the active input type is Keyboard.
			if (activeInputType != InputType.Keyboard)
				return;
			
			if (LeaveScreen != null)
				LeaveScreen(this);
		}

		public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
		{
			// activeInputType and the pad's player index are compared as integers, so only the pad
			// that matches the activating input leaves the screen.
			if ((int)activeInputType != (int)args.playerIndex)
				return;
			
			if (LeaveScreen != null)
				LeaveScreen(this);
		}

		/// <summary>
		/// Raises LeaveScreen without checking the input type; RegisterCallbacks does not hook it
		/// to any input event.
		/// </summary>
		public void OnBackButtonPressed(object sender, System.EventArgs args)
		{
			if (LeaveScreen != null)
				LeaveScreen(this);
		}
	}	
}

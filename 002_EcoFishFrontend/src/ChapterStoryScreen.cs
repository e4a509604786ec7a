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
    /// <summary>
    /// Story page of the chapter in setupInfo.LevelSet (0 to 4, the last one being the final page):
    /// an image and three lines of text. It is shown when adventure starts, after a chapter is
    /// finished and from the story rewards of Extras; leaving it goes to NextScreen.
    /// </summary>
    public class ChapterStoryScreen : EcoFishScreen
    {
        #region Constants
        private string[] StoryPageFiles = {
            "Frontend/Rewards/Story/Chapter01",
            "Frontend/Rewards/Story/Chapter02",
            "Frontend/Rewards/Story/Chapter03",
            "Frontend/Rewards/Story/Chapter04",
            "Frontend/Rewards/Story/Chapter05" };
        public const float CenterPageX = 0.5f;
        public const float CenterPageY = 0.45f;
        public const float DefaultPageWidth = 450.0f;
        public const float ReferenceScreenWidth = 800.0f;
        public const string ErrorMessage = "There has been an error loading the story image!";
        #endregion

        #region Ids
        private ContentManager customContent;
        private Texture2D storyPage;
        private ShadowTextLabel textLine1, textLine2, textLine3;
        private SpriteFont errorFont;
        #endregion

        #region Events
        public event ScreenEventDelegate GoToNextScreen;
        #endregion

        #region Public Interface
        /// <summary>
        /// Screen to go to once the story page is left
        /// </summary>
        public EcoFishFrontendState.ScreenTypes NextScreen { get; set; }

        public ChapterStoryScreen(ContentManager content,
            GraphicsDevice graphics,
            SpriteBatch spriteBatch,
            InputManager inputManager,
            Rectangle windowRect,
            GameSetupInfo setupInfo,
            SimpleBgScene backgroundScene) :
            base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo,
            "Chapter Story Screen", backgroundScene)
        {
            ActivationTime = 0.0f;
            NextScreen = EcoFishFrontendState.ScreenTypes.MainMenu;

            textLine1 = new ShadowTextLabel(this, mediumFontPath, LocalizationManager.Instance["ID_STORY_CHAPTER1_LINE1"],
                Color.White, Color.Black, 1, new Vector2(0.5f, 0.81f), GUILocation.Center);
            textLine2 = new ShadowTextLabel(this, mediumFontPath, LocalizationManager.Instance["ID_STORY_CHAPTER1_LINE2"],
                Color.White, Color.Black, 1, new Vector2(0.5f, 0.85f), GUILocation.Center);
            textLine3 = new ShadowTextLabel(this, mediumFontPath, LocalizationManager.Instance["ID_STORY_CHAPTER1_LINE3"],
                Color.White, Color.Black, 1, new Vector2(0.5f, 0.89f), GUILocation.Center);

            textLine1.Scale = 0.75f;
            textLine2.Scale = 0.75f;
            textLine3.Scale = 0.75f;

            AddControl(textLine1);
            AddControl(textLine2);
            AddControl(textLine3);
        }

        public override void LoadResources()
        {
            base.LoadResources();

            errorFont = ContentManager.Load<SpriteFont>(mediumFontPath);
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            // The chapter's page and its lines (the keys are 1-based: level set 0 reads ID_STORY_CHAPTER1_LINE1)
            int levelSet = setupInfo.LevelSet;
            string pagePath = (levelSet >= 0 && levelSet < StoryPageFiles.Length) ? StoryPageFiles[levelSet] : "";
            string chapter = (levelSet + 1).ToString();
            textLine1.Text = LocalizationManager.Instance["ID_STORY_CHAPTER" + chapter + "_LINE1"];
            textLine2.Text = LocalizationManager.Instance["ID_STORY_CHAPTER" + chapter + "_LINE2"];
            textLine3.Text = LocalizationManager.Instance["ID_STORY_CHAPTER" + chapter + "_LINE3"];

            // A content manager of its own, so that Deactivate unloads just the page
            try
            {
                customContent = new ContentManager(ContentManager.ServiceProvider, ContentManager.RootDirectory);
                storyPage = customContent.Load<Texture2D>(pagePath);
            }
            catch (System.Exception e)
            {
                Shared.Utils.Log.WriteError("Error loading story page: " + pagePath);
                Shared.Utils.Log.WriteError(e.ToString());
                storyPage = null;
            }
        }

        public override void Deactivate()
        {
            storyPage = null;
            customContent.Unload();
            customContent.Dispose();
            customContent = null;

            base.Deactivate();
        }
        #endregion

        #region Private methods
        protected override void RegisterCallbacks()
        {
            InputManager.KeyReleasedEvent += OnKeyReleased;
            InputManager.LeftMouseButtonReleasedEvent += OnLeftMouseButtonReleased;

            InputManager.AGamePadButtonReleasedEvent += OnGamePadNextEvent;
            InputManager.BGamePadButtonReleasedEvent += OnGamePadNextEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadNextEvent;
        }

        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= OnKeyReleased;
            InputManager.LeftMouseButtonReleasedEvent -= OnLeftMouseButtonReleased;

            InputManager.AGamePadButtonReleasedEvent -= OnGamePadNextEvent;
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadNextEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadNextEvent;
        }

        private void LeaveScreen()
        {
            if (GoToNextScreen != null)
                GoToNextScreen(this);
        }
        #endregion

        #region Rendering
        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            base.Render(elapsedInSecs, finalRenderTarget);

            int centerPosX = (int)(WindowRect.Width * CenterPageX);
            int centerPosY = (int)(WindowRect.Height * CenterPageY);

            SpriteBatch.Begin();
            if (storyPage != null)
            {
                // Width scaled with the window (450 px on an 800 px wide one), keeping the aspect
                // ratio, and no taller than 0.65 of the window
                int width = (int)(WindowRect.Width / ReferenceScreenWidth * DefaultPageWidth);
                int height = (int)System.Math.Round((float)storyPage.Height / storyPage.Width * width);
                int margin = (int)(0.65f * WindowRect.Height);
                if (height > margin)
                {
                    width = (int)(width * (float)margin / height);
                    height = margin;
                }
                SpriteBatch.Draw(storyPage, new Rectangle(centerPosX - width / 2, centerPosY - height / 2, width, height), Color.White);
            }
            else
            {
                Vector2 errorSize = errorFont.MeasureString(ErrorMessage);
                SpriteBatch.DrawString(errorFont, ErrorMessage, new Vector2(centerPosX - 0.5f * errorSize.X, centerPosY - 0.5f * errorSize.Y), Color.Red);
            }
            SpriteBatch.End();
        }
        #endregion

        #region Callbacks
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            if (activeInputType != InputType.Keyboard)
                return;

            if (args.key == Keys.Escape || args.key == Keys.Enter || args.key == Keys.Space)
                LeaveScreen();
        }

        public void OnLeftMouseButtonReleased(object sender, MouseEventArgs args)
        {
            if (activeInputType != InputType.Keyboard)
                return;

            LeaveScreen();
        }

        public void OnGamePadNextEvent(object sender, GamePadEventArgs args)
        {
            // Registered to every gamepad; only the one of the active player counts
            if (activeInputType != (InputType)args.playerIndex)
                return;

            LeaveScreen();
        }
        #endregion
    }
}

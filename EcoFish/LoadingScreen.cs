/*
 * Shows a random enemy picture, a localized loading caption and a progress bar while game states
 * load in the background. EcoFishStateMachine builds the screen with its NestedLoadingProgressMgr
 * and calls LoadResources once. It calls Activate at the start of each load, then Update and
 * Render every frame while loading. Update turns the manager's 0-100 percentage into a bar width,
 * while the bar rectangles are fixed in the constructor from fractions of the window size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using EcoFishSetupInfo;
using Shared.GUI2D;
using Shared.Input;

using System;
using Shared.Graphics;
using Shared.Localization;

namespace EcoFish
{
    public class LoadingScreen : Screen
    {
        #region Public properties

        public Color BackgroundClearColor
        {
            get { return new Color(30, 30, 30); }
        }

        /// <summary>
        /// Kept within 0..1 by the setter; Activate writes the field directly to reset it.
        /// </summary>
        private float percentageLoaded;
        public float PercentageLoaded
        {
            get { return percentageLoaded; }
            set { percentageLoaded = MathHelper.Clamp(value, 0.0f, 1.0f); }
        }

        private Shared.GameStateMachine.ILoadingProgressMgr progressManager;
        public Shared.GameStateMachine.ILoadingProgressMgr ProgressManager
        {
            get { return progressManager; }
            set { progressManager = value; }
        }
        #endregion

        #region Private properties

        // A random number generator for the loading screen to display random 
        // enemy data.
        private Random random = new Random();


        /// <summary>
        /// The label that displays information about the enemy.
        /// </summary>
        private Shared.GUI2D.Label enemyLabel;

        // The per-enemy stuff to show in the loading screen:
        private Texture2D[] enemyPictures;

        private Texture2D plainTexture;

        // Loading progress

        private Rectangle wholeBarRect;
        private Rectangle currentRect;
        private Rectangle shadowBarRect;

        public const float EnemyLabelScale = 1.0f;
        /// <summary>
        /// The LoadingBar constants are fractions of the window size; the constructor converts the
        /// center and size to pixels.
        /// </summary>
        public const float LoadingBarCenterX = 0.5f; // Relative to screen width
        public const float LoadingBarCenterY = 0.85f; // Relative to screen height 
        public const float LoadingBarSizeX = 0.8f; // Width of bar, relative to screen width
        public const float LoadingBarSizeY = 0.04f; // Height of bar, relative to screen height 
        #endregion

        public LoadingScreen(GameSetupInfo setupInfo,
            SpriteBatch spriteBatch, Rectangle windowRect, Shared.GameStateMachine.ILoadingProgressMgr progressManager)
            : base(setupInfo.Content, setupInfo.Graphics, spriteBatch, setupInfo.InputManager, windowRect, "Loading Screen")
        {
            this.progressManager = progressManager;

            // The label starts on the first enemy picture; Activate may replace it with a random
            // one.
            enemyLabel = new Shared.GUI2D.Label(this, "Frontend/LoadingScreen/loadingScreen1",
                                new Vector2(0.5f, 0.45f), GUILocation.Center);
            enemyLabel.Scale = EnemyLabelScale;
            AddControl(enemyLabel);
            
            string loadingLabelName = "Fonts/FrontendBigFont";
            Vector2 loadingLabelPos = new Vector2(0.5f, 0.7f);
            ShadowTextLabel label = new ShadowTextLabel(this, loadingLabelName, LocalizationManager.Instance["ID_LOADING"],
                Color.White, Color.Black, 2, loadingLabelPos, GUILocation.Center);
            AddControl(label);

            // Init loading bar
            int barCenterX = (int)(LoadingBarCenterX * windowRect.Width);
            int barCenterY = (int)(LoadingBarCenterY * windowRect.Height);
            // Sizes are halved to get the distance from the center to each edge. For example, a
            // 1280x720 window gives center (640, 612) and half sizes 512 and 14, so the whole bar
            // is (128, 598, 1024, 28).
            int barSizeX = (int)(LoadingBarSizeX * 0.5f * windowRect.Width);
            int barSizeY = (int)(LoadingBarSizeY * 0.5f * windowRect.Height);
            wholeBarRect = new Rectangle(barCenterX - barSizeX, barCenterY - barSizeY, 2 * barSizeX, 2 * barSizeY);
            // The filled bar starts one pixel wide at the left edge, and Update grows it from
            // there.
            currentRect = new Rectangle(wholeBarRect.Left, wholeBarRect.Top, 1, wholeBarRect.Height);
            shadowBarRect = wholeBarRect;
            // The shadow extends past the bar by about half a percent of the window on each side.
            // For 1280x720 it is (122, 594, 1036, 36), after truncating 6.4, 4.32, 12.8 and 8.64.
            shadowBarRect.X -= (int)(windowRect.Width * 0.005f);
            shadowBarRect.Y -= (int)(windowRect.Height * 0.006f);
            shadowBarRect.Width += (int)(windowRect.Width * 0.010f);
            shadowBarRect.Height += (int)(windowRect.Height * 0.012f);
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            // Choose a random enemy picture each time this screen is about to be activated
            int pictureIndex = random.Next(enemyPictures.Length);
            if (enemyPictures[pictureIndex] != null)
                enemyLabel.Texture = enemyPictures[pictureIndex];

            // Resets the progress so a new load does not begin by showing the previous load's bar.
            percentageLoaded = 0.0f;
        }

        public override void LoadResources()
        {
            base.LoadResources();

            try
            {
                PlainColorTexture.CreatePlainTexture(GraphicsDevice);
                // This solid texture is drawn, tinted, for both the shadow and the filled bar.
                plainTexture = PlainColorTexture.PlainTexture;
                
                // Load the pictures of all the different fish.
                enemyPictures = new Texture2D[7];
                // The files loadingScreen1 to loadingScreen7 go into slots 0 to 6.
                for (int i = 1; i <= 7; ++i)
                {
                    string name = "Frontend/LoadingScreen/loadingScreen" + i.ToString();
                    enemyPictures[i - 1] = ContentManager.Load<Texture2D>(name);
                }                
            }
            catch (Exception e)
            {
                // Load failures are only logged; the exception does not propagate out of this
                // method.
                Shared.Utils.Log.WriteLine("Error loading assets for the Loading Screen!?");
                Shared.Utils.Log.WriteLine(e.ToString());
            }
        }

        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);
            // Progress is reported on a 0-100 scale, hence the division. For example, 45 becomes
            // 0.45, which gives a width of 1 + (int)(1024 * 0.45) = 461 on a 1024-pixel bar.
            PercentageLoaded = progressManager.FinishPercentage / 100f;
            currentRect.Width = 1 + (int)(wholeBarRect.Width * percentageLoaded);
        }

        public override void Render(float elapsedInSecs)
        {
            SpriteBatch.Begin();
            RenderBackground(elapsedInSecs);

            foreach (IControl control in Controls)
                control.Render(elapsedInSecs);
            
            // The translucent grey shadow is drawn before the fill so that the white bar lands on
            // top of it.
            SpriteBatch.Draw(plainTexture, shadowBarRect, new Color(0.25f, 0.25f, 0.25f, 0.5f));
            SpriteBatch.Draw(plainTexture, currentRect, Color.White);

            SpriteBatch.End();
        }

        protected override void RenderBackground(float elapsedInSecs)
        {
            // Clears the whole screen to dark grey before the controls and the bar are drawn.
            GraphicsDevice.Clear(BackgroundClearColor);
        }

        
    }
}

using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.Utils;
using Shared.GUI2D;
using Shared.Graphics;
using Shared.Input;
using Shared.GameStateMachine;
using Shared.Particles;
using Shared.Localization;
using EcoFishSetupInfo;

namespace EcoFishFrontend
{
    /// <summary>
    /// Represents a regular 2D screen used in the game
    /// </summary>
    public class EcoFishScreen : Screen
    {
        #region CONSTS

        /// <summary>
        /// The doubloon image filename
        /// </summary>
        public const string CoinIconFilename = "Icons/Doubloon_Small";

        /// <summary>
        /// The medium size font of the frontend
        /// </summary>
        protected const string mediumFontPath = "Fonts/FrontendMediumFont";

        #endregion CONSTS

        /// <summary>
        /// The keyboard input used to show some buttons on some screens
        /// </summary>
        protected InputType activeInputType;

        /// <summary>
        /// The renderer for the background
        /// </summary>
        protected SimpleBgScene background;

        /// <summary>
        /// The credits label
        /// </summary>
        protected ShadowTextLabel creditsLabel;

        /// <summary>
        /// The doublooan icon orange image
        /// </summary>
        protected Label doubloonIconLabel;

        /// <summary>
        /// The game setup info
        /// </summary>
        protected GameSetupInfo setupInfo;

        /// <summary>
        /// Constructor for an EcoFish screen
        /// </summary>
        /// <param name="content">Content manager</param>
        /// <param name="graphics">Graphic manager</param>
        /// <param name="spriteBatch">A spritebatch already build</param>
        /// <param name="inputManager">The input manager</param>
        /// <param name="windowRect">Window rectangle</param>
        /// <param name="setupInfo">The game setup info</param>
        /// <param name="name">The name of the screen for debug purposes</param>
        public EcoFishScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, string name, SimpleBgScene backgroundScene) :
            base(content, graphics, spriteBatch, inputManager, windowRect, name)
        {
            background = backgroundScene;
            this.setupInfo = setupInfo;
            // Derived screens inherit this transition length unless they set their own, as the
            // goodbye screen does with zero.
            ActivationTime = 0.4f;
        }

        /// <summary>
        /// Adds a number of doubloons label to current screen
        /// </summary>
        protected void AddDoubloonsToScreen()
        {
            // The text is anchored top-right at x 0.14 while the icon sits top-left at x 0.15, so
            // the number ends just left of the coin.
            creditsLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", "0", Color.White, Color.Black, 2, new Vector2(0.14f, 0.04f), GUILocation.TopRight);
            doubloonIconLabel = new Label(this, CoinIconFilename, new Vector2(0.15f, 0.05f), GUILocation.TopLeft);
            AddControl(creditsLabel);
            AddControl(doubloonIconLabel);
            // They slide in from the left
            creditsLabel.HidingOffset = new Vector2(-0.5f, 0f);
            // Both controls use the same offset so they move together; a different offset on one
            // would split the number from its coin during the transition.
            doubloonIconLabel.HidingOffset = new Vector2(-0.5f, 0f);
        }

        /// <summary>
        /// Loads all the resources for the current screen
        /// </summary>
        public override void LoadResources()
        {
            base.LoadResources();
        }

        /// <summary>
        /// Shows the current screen
        /// </summary>
        public override void Activate(InputType inputType)
        {
            activeInputType = inputType;
            // Set the correct number of doubloons
            if (creditsLabel != null && setupInfo != null)
            {
                // The balance is read on every activation rather than once, so coins earned since
                // the last visit show up; screens that never called AddDoubloonsToScreen skip this
                // because creditsLabel stays null.
                creditsLabel.Text = setupInfo.User.EconomyInfo.Credits.ToString();
            }
            // The text is set before the base activation so the label already shows the current
            // balance when it starts sliding in.
            base.Activate(inputType);
        }

        /// <summary>
        /// Renders the current screen
        /// </summary>
        /// <param name="elapsedInSecs">Elapsed time in seconds since last frame</param>
        public override void Render(float elapsedInSecs)
        {
            // The single-argument overload forwards with a null target, so overrides of the
            // two-argument version also cover plain Render calls; in XNA a null render target
            // means the back buffer.
            Render(elapsedInSecs, null);
        }


        /// <summary>
        /// Renders the current screen
        /// </summary>
        /// <param name="elapsedInSecs">Elapsed time in seconds since last frame</param>
        /// <param name="finalRenderTarget">Target to render into</param>
        public virtual void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            base.Render(elapsedInSecs);
        }

        /// <summary>
        /// Renders the background scene
        /// </summary>
        /// <param name="elapsedInSecs">The elapsed time in seconds</param>
        protected override void RenderBackground(float elapsedInSecs)
        {
            // Assumes a background scene was passed to the constructor; a null scene throws here
            // on the first frame.
            background.Render(elapsedInSecs);
        }
    }
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.Utils;
using Shared.GUI2D;
using Microsoft.Xna.Framework.Storage;
using Shared.Input;
using EcoFishSetupInfo;

namespace EcoFishFrontend
{
    /// <summary>
    /// Represents the GoodBye screen, that shows the studio logo and fades out once it has ended
    /// </summary>
    public class GoodByeScreen : EcoFishScreen
    {
        #region CONSTS

        /// <summary>
        /// Time in seconds for fading in effect
        /// </summary>
        public const float FadeInTime = 0.5f;

        /// <summary>
        /// Time in seconds for white image
        /// </summary>
        public const float FullColorTime = 2f;

        /// <summary>
        /// Time in seconds for fading out affect
        /// </summary>
        public const float FadeOutTime = 1f;

        #endregion CONSTS

        /// <summary>
        /// Timer to control the time spent on the screen
        /// </summary>
        private float timer;

        /// <summary>
        /// Event raised when screen has finished
        /// </summary>
        public event ScreenEventDelegate ScreenFinishedEvent;

        /// <summary>
        /// The constructor for the goodbye screen
        /// </summary>
        /// <param name="content">The content manager</param>
        /// <param name="graphics">The graphics manager</param>
        /// <param name="spriteBatch">An already created sprite batch</param>
        /// <param name="inputManager">The input manager</param>
        /// <param name="windowRect">The window rectangle</param>
        /// <param name="setupInfo">The game setup info</param>
        /// <param name="backgroundScene">The background animation</param>
        public GoodByeScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, SimpleBgScene backgroundScene) :
            base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "God Bye Screen", backgroundScene)
        {
            // No transition time, so the logo timing below starts as soon as the screen is
            // activated.
            ActivationTime = 0f;
        }

        /// <summary>
        /// Only to load the image
        /// </summary>
        public override void LoadResources()
        {
            base.LoadResources();
            // The logo is drawn with its top-left corner at the screen origin and is not scaled to
            // windowRect.
            BackgroundImage = ContentManager.Load<Texture2D>("LordeTiaLogo/LordeTia-Logo-Xbox");
            // The mask is reset to fully transparent in Activate, so this value only matters
            // before the first activation.
            BackgroundImageColorMask = Color.Black;
        }

        #region Show + Hide

        /// <summary>
        /// Activates the current screen
        /// </summary>
        public override void Activate(InputType inputType)
        {
            // Call Base activation
            base.Activate(inputType);
            // Reset timer
            this.timer = 0f;
            // Start fully transparent
            BackgroundImageColorMask = new Color(0, 0, 0, 0);
        }

        /// <summary>
        /// Desactivates current screen. You have to register Again the callbacks if
        /// you want to make the activate and deactivate again
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
        }

        /// <summary>
        /// Register needed callbacks
        /// </summary>
        protected override void RegisterCallbacks()
        {
            InputManager.KeyReleasedEvent += OnKeyReleasedEvent;
            InputManager.AGamePadButtonReleasedEvent += OnGamePadButtonReleased;
            InputManager.BGamePadButtonReleasedEvent += OnGamePadButtonReleased;
            InputManager.XGamePadButtonReleasedEvent += OnGamePadButtonReleased;
            InputManager.YGamePadButtonReleasedEvent += OnGamePadButtonReleased;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadButtonReleased;
            InputManager.StartGamePadButtonReleasedEvent += OnGamePadButtonReleased;
        }

        /// <summary>
        /// Unregister needed callbacks
        /// </summary>
        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= OnKeyReleasedEvent;
            InputManager.AGamePadButtonReleasedEvent -= OnGamePadButtonReleased;
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadButtonReleased;
            InputManager.XGamePadButtonReleasedEvent -= OnGamePadButtonReleased;
            InputManager.YGamePadButtonReleasedEvent -= OnGamePadButtonReleased;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadButtonReleased;
            InputManager.StartGamePadButtonReleasedEvent -= OnGamePadButtonReleased;
        }

        #endregion Show + Hide

        #region Update

        /// <summary>
        /// Updates the logic of the current screen
        /// </summary>
        /// <param name="elapsedInSecs">The elapsed time since last frame</param>
        public override void Update(float elapsedInSecs)
        {
            // Update the timer
            timer += elapsedInSecs;
            // Check if the screen has ended
            if (timer >= FadeInTime + FullColorTime + FadeOutTime)
            {
                // Fully transparent
                BackgroundImageColorMask = new Color(0f, 0f, 0f, 0f);
                // Call screen has finished
                if (ScreenFinishedEvent != null)
                {
                    // The event fires on every update after 3.5 seconds until the screen is
                    // deactivated, so handlers have to allow repeated calls.
                    ScreenFinishedEvent(this);
                }
            }
            else if (timer >= FadeInTime + FullColorTime)
            {
                // Fade out effect
                float colorComponent = 1f - (timer - FadeInTime - FullColorTime) / FadeOutTime;
                BackgroundImageColorMask = new Color(colorComponent, colorComponent, colorComponent, colorComponent);
            }
            else if (timer >= FadeInTime)
            {
                // Fully white
                BackgroundImageColorMask = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                // Fade in effect
                float colorComponent = timer / FadeInTime;
                // All four channels scale together, matching premultiplied-alpha blending in the
                // default SpriteBatch.Begin, so the logo fades evenly against black.
                BackgroundImageColorMask = new Color(colorComponent, colorComponent, colorComponent, colorComponent);
            }
        }

        #endregion Update

        #region Render

        /// <summary>
        /// Renders the current screen
        /// </summary>
        /// <param name="elapsedInSecs">Elapsed time in seconds since last frame</param>
        /// <param name="finalRenderTarget">Target to render into</param>
        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            // Sets the render target
            GraphicsDevice.SetRenderTarget(finalRenderTarget);
            // Clear background
            GraphicsDevice.Clear(Color.Black);
            // Replaces the base rendering, so neither the animated background nor any controls are
            // drawn on this screen.
            SpriteBatch.Begin();
            SpriteBatch.Draw(BackgroundImage, Vector2.Zero, BackgroundImageColorMask);
            SpriteBatch.End();
        }

        #endregion Render

        #region Events

        /// <summary>
        /// The user has pressed any keyboard key, then the screen must be shut down
        /// </summary>
        /// <param name="sender">The keyboard input</param>
        /// <param name="args">Key event args</param>
        public void OnKeyReleasedEvent(object sender, KeyEventArgs args)
        {
            // Call screen has finished
            if (ScreenFinishedEvent != null)
            {
                // Any key skips the screen, with no check of activeInputType.
                ScreenFinishedEvent(this);
            }
        }

        /// <summary>
        /// The user has pressed any gamepad button, then the screen must be shut down
        /// </summary>
        /// <param name="sender">The gamepad input</param>
        /// <param name="args">Gamepad event args</param>
        public void OnGamePadButtonReleased(object sender, GamePadEventArgs args)
        {
            // Call screen has finished
            if (ScreenFinishedEvent != null)
            {
                // One handler serves all six gamepad buttons, and any player's pad can skip.
                ScreenFinishedEvent(this);
            }
        }

        #endregion Events
    }
}

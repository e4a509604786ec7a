/*
 * Shows a logo image in a timed sequence: it fades in over one second, stays at full colour for
 * two, fades out over one, and then raises ScreenFinishedEvent. Update advances a timer that
 * Activate resets to zero, and turns it into BackgroundImageColorMask. Render uses that mask as
 * the tint when it draws the image, fitted into the window, over a black clear. A key release, a
 * left mouse release or any of the six registered gamepad button releases raises the same event
 * early, so the listener decides what comes next.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Shared.Input;
using Shared.GUI2D;
using EcoFishSetupInfo;
using Shared.Utils;
using Shared.Graphics;

namespace EcoFishFrontend
{
    public class CompanyLogoScreen : EcoFishScreen
    {
        /// <summary>
        /// The three phase lengths are in seconds and add up to a four-second sequence. Update
        /// compares the timer against their running sums: 1, 3 and 4.
        /// </summary>
        public const float FadeInTime = 1.0f;
        public const float FullColorTime = 2.0f;
        public const float FadeOutTime = 1.0f;

        /// <summary>
        /// Seconds since the last Activate. Only Update advances it.
        /// </summary>
        private float timer;

        public CompanyLogoScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
            InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Logo Screen", backgroundScene)
        {
            ActivationTime = 0.0f;
        }

        public override void LoadResources()
        {
            base.LoadResources();
            this.BackgroundImage = this.ContentManager.Load<Texture2D>("LordeTiaLogo/LordeTia-Logo-Xbox");
            // The mask stays black until Activate replaces it with a fully transparent one.
            BackgroundImageColorMask = Color.Black;
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);
            timer = 0.0f;

            // The image starts fully transparent, matching the zero timer, until Update works out
            // the fade value.
            BackgroundImageColorMask = new Color(0, 0, 0, 0);
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        protected override void RegisterCallbacks()
        {
            // Every input registered here leads to the same finish event, so any of them skips the
            // logo.
            InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleasedEvent);
            InputManager.LeftMouseButtonReleasedEvent += new OnMouseEvent(OnLeftMouseButtonReleased);

            InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.XGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.YGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadButtonReleased);

            InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.StartGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadButtonReleased);
        }

        protected override void UnregisterCallbacks()
        {
            // Each removal here matches a registration above. A fresh delegate can be removed
            // because C# delegate equality compares target and method.
            InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleasedEvent);
            InputManager.LeftMouseButtonReleasedEvent -= new OnMouseEvent(OnLeftMouseButtonReleased);

            InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.XGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.YGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadButtonReleased);

            InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.StartGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadButtonReleased);
        }
        public event ScreenEventDelegate ScreenFinishedEvent;
        public event ScreenEventDelegate ExitEvent;

        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);

            timer += elapsedInSecs;

            // The timer only drives the mask while the screen is in the Normal state. The timer
            // itself still advances in every state.
            if (State == ScreenState.Normal)
            {
                // The checks run from the latest phase back, so each branch can assume the timer
                // is below the previous bound. Past four seconds the image is made transparent,
                // and the finish event is raised on this and every later Update while the state
                // stays Normal.
                if (timer >= FadeInTime + FullColorTime + FadeOutTime)
                {
                    BackgroundImageColorMask = new Color(0, 0, 0, 0);
                    if (ScreenFinishedEvent != null)
                    {
                        ScreenFinishedEvent(this);
                    }
                }
                else if (timer >= FadeInTime + FullColorTime)
                {
                    // Fade out
                    float value = 1 - (timer - FadeInTime - FullColorTime) / FadeOutTime;
                    // Example: at timer 3.5 the value is 1 - (3.5 - 1 - 2) / 1 = 0.5, so all four
                    // channels are at half.
                    BackgroundImageColorMask = new Color(value, value, value, value);
                }
                else if (timer >= FadeInTime)
                {
                    BackgroundImageColorMask = new Color(1f, 1f, 1f, 1f);
                }
                else
                {
                    // Example: at timer 0.25 the value is 0.25. It reaches 1 exactly when the
                    // timer hits FadeInTime.
                    float value = timer / FadeInTime;
                    BackgroundImageColorMask = new Color(value, value, value, value);
                }
            }
        }

        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            GraphicsDevice.SetRenderTarget(finalRenderTarget);
            // Clearing to black fills any part of the target that the fitted image rectangle does
            // not cover.
            GraphicsDevice.Clear(Color.Black);
            this.SpriteBatch.Begin();
            // The source size is the whole texture. MathUtils scales it into WindowRect to get the
            // destination rectangle.
            Rectangle bgImageRect = new Rectangle(0, 0, BackgroundImage.Width, BackgroundImage.Height);
            Rectangle destRect = MathUtils.ResizeToFitKeepingAspectRation(bgImageRect, WindowRect);
            SpriteBatch.Draw(BackgroundImage, destRect, BackgroundImageColorMask);
            this.SpriteBatch.End();
        }

        public void OnKeyReleasedEvent(object sender, KeyEventArgs args)
        {
            if (this.ScreenFinishedEvent != null)
            {
                ScreenFinishedEvent(this);
            }
        }

        public void OnLeftMouseButtonReleased(object sender, MouseEventArgs args)
        {
            if (this.ScreenFinishedEvent != null)
            {
                ScreenFinishedEvent(this);
            }
        }

        public void OnGamePadButtonReleased(object sender, GamePadEventArgs args)
        {
            if (this.ScreenFinishedEvent != null)
            {
                ScreenFinishedEvent(this);
            }
        }
    }
}

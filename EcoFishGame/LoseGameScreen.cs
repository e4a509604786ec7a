/*
 * Shows a game-over overlay: a centered label plus back and retry buttons over a blank texture
 * tinted black, whose alpha fades from zero to half opacity over two seconds after each
 * activation. Keyboard keys, gamepad buttons and the two on-screen buttons all funnel into
 * OnGoBackToMenu or OnPlayAgain. These raise GoBackToMenuEvent or PlayAgainEvent for whoever
 * listens. In tutorial mode the retry button is hidden and disabled, and OnPlayAgain ignores every
 * replay request, whatever its input source.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Shared.Input;
using Shared.Utils;
using Shared.Graphics;
using Shared.GUI2D;

using EcoFishSetupInfo;

using Shared.Localization;


namespace EcoFishGame
{
    public class LoseGameScreen : Screen
    {
        /// <summary>
        /// Fade parameters: the mask alpha climbs at 0.5 / 2.0 = 0.25 per second until it reaches
        /// 0.5.
        /// </summary>
        public const float TargetBackgroundAlpha = 0.5f;
        public const float TimeToReachTargetBackgroundAlpha = 2.0f;

        private GameSetupInfo setupInfo;

        private Button backButton;
        private Button retryButton;

        public LoseGameScreen(GameSetupInfo setupInfo, SpriteBatch spriteBatch, Rectangle windowRect)
            : base(setupInfo.Content, setupInfo.Graphics, spriteBatch, setupInfo.InputManager, windowRect, "Win Screen")
        {
            this.setupInfo = setupInfo;

            string font = "Fonts/FrontendVeryBigFont";

            ShadowTextLabel label = new ShadowTextLabel(this, font, LocalizationManager.Instance["ID_GAME_OVER"], Color.White, Color.Black, 2, new Vector2(0.5f, 0.5f), GUILocation.Center);
            AddControl(label);

            string[] backButtonImages = { "Frontend/Buttons/iconoAtras", "Frontend/Buttons/iconoAtrasPressed", "Frontend/Buttons/iconoAtrasPressed" };
            string[] retryButtonImages = { "Frontend/Buttons/iconoReplay", "Frontend/Buttons/iconoReplaypressed", "Frontend/Buttons/iconoReplaypressed" };
            
            //centered, aligned with center line of tutorial menu item
            backButton = new Button(this, backButtonImages, new Vector2(0.25f, 0.90f), GUILocation.Center);
            retryButton = new Button(this, retryButtonImages, new Vector2(0.75f, 0.90f), GUILocation.Center);

            AddControl(backButton);
            AddControl(retryButton);
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            // Retry availability is chosen again on every activation, so one screen instance can
            // serve both tutorial and normal play.
            if (setupInfo.IsTutorial)
            {
                retryButton.Enabled = false;
                retryButton.Visible = false;
            }
            else
            {
                retryButton.Enabled = true;
                retryButton.Visible = true;
            }

            // Resets the mask to fully transparent so the Update fade starts over on every
            // activation, overriding the half alpha set in LoadResources.
            BackgroundImageColorMask = new Color(0f, 0f, 0f, 0f);
        }

        protected override void RegisterCallbacks()
        {
            base.RegisterCallbacks();

            InputManager.KeyReleasedEvent += OnKeyReleasedEvent;
            // B goes back; Start (on release) and X (on press) both replay.
            InputManager.BGamePadButtonReleasedEvent += OnGoBackToMenu;
            InputManager.StartGamePadButtonReleasedEvent += OnPlayAgain;
            InputManager.XGamePadButtonPressedEvent += OnPlayAgain;

            // The on-screen buttons reuse the same handlers as keys and gamepad buttons.
            backButton.ButtonPressedEvent += OnGoBackToMenu;
            retryButton.ButtonPressedEvent += OnPlayAgain;
        }

        protected override void UnregisterCallbacks()
        {
            base.UnregisterCallbacks();

            // Mirrors RegisterCallbacks exactly, so no handler stays attached after the screen is
            // deactivated.
            InputManager.KeyReleasedEvent -= OnKeyReleasedEvent;
            InputManager.BGamePadButtonReleasedEvent -= OnGoBackToMenu;
            InputManager.StartGamePadButtonReleasedEvent -= OnPlayAgain;
            InputManager.XGamePadButtonPressedEvent -= OnPlayAgain;

            backButton.ButtonPressedEvent -= OnGoBackToMenu;
            retryButton.ButtonPressedEvent -= OnPlayAgain;
        }

        public override void LoadResources()
        {
            base.LoadResources();

            // A blank texture tinted by the color mask yields a translucent black overlay.
            BackgroundImage = BlankTexture.CreateBlankTexture(this.GraphicsDevice);
            BackgroundImageColorMask = new Color(0f, 0f, 0f, TargetBackgroundAlpha);
        }

        public event InGameScreensDelegate GoBackToMenuEvent;

        public event InGameScreensDelegate PlayAgainEvent;

        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);

            //Get colormask color's alpha so that it reaches TargetBackgroundAlpha in TimeToReachTargetBackgroundAlpha secs
            if (BackgroundImageColorMask.A < (int)(TargetBackgroundAlpha * 255))
            {
                float totalToAdd = elapsedInSecs * TargetBackgroundAlpha / TimeToReachTargetBackgroundAlpha;

                Vector4 text = BackgroundImageColorMask.ToVector4();
                text.W = Math.Min(TargetBackgroundAlpha, text.W + totalToAdd);

                BackgroundImageColorMask = new Color(text);
            }
        }

        public void OnKeyReleasedEvent(object sender, KeyEventArgs args)
        {
            // Enter and Space replay, Escape returns to the menu, and any other key is ignored;
            // null is passed as the event args.
            switch (args.key)
            {
                case Keys.Enter:
                    OnPlayAgain(sender, null);
                    break;

                case Keys.Escape:
                    OnGoBackToMenu(sender, null);
                    break;

                case Keys.Space:
                    OnPlayAgain(sender, null);
                    break;
            }
        }

        public void OnGoBackToMenu(object sender, EventArgs args)
        {
            // Raising an event with no subscribers would throw, hence the null check.
            if (GoBackToMenuEvent != null)//anybody to notify?
            {
                GoBackToMenuEvent();
            }
        }

        public void OnPlayAgain(object sender, EventArgs args)
        {
            // This guard blocks replay from keys and gamepad too, not just from the hidden button.
            if (setupInfo.IsTutorial)
            {
                return;
            }

            if (PlayAgainEvent != null)//anybody to notify?
            {
                PlayAgainEvent();
            }
        }
    }
}

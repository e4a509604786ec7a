/*
 * Builds a help overlay for the current level: a prompt whose text depends on the user's input
 * type, the level's help image and five localized lines taken from the level's help description.
 * Releasing Enter, the left mouse button or the gamepad A button all lead to OnStartGame, which
 * raises LeaveScreenEvent only while the screen is Active. RegisterCallbacks attaches these input
 * handlers and UnregisterCallbacks detaches them, and LoadResources sets a blank texture tinted
 * black at 0.75 alpha as the background.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.GUI2D;
using Shared.Input;
using EcoFishSetupInfo;
using Microsoft.Xna.Framework.Input;
using Shared.ResourceManagement;
using Shared.Particles;
using Shared.Graphics;
using Shared.Localization;
using Shared.Utils;

namespace EcoFishGame
{
    public class HelpScreen : Shared.GUI2D.Screen
    {
        public HelpScreen(GameSetupInfo setupInfo, SpriteBatch spriteBatch, Rectangle windowRect)
            : base(setupInfo.Content, 
                   setupInfo.Graphics, 
                   spriteBatch, 
                   setupInfo.InputManager, 
                   windowRect, 
                   "Help Screen")
        {
            // Keyboard and Touch each have their own prompt key; every other input type falls
            // through to the A-button prompt.
            String keyToPress = "";
            if (setupInfo.User.InputType == InputType.Keyboard)
            {
                keyToPress = LocalizationManager.Instance["ID_ENTER_TO_CONTINUE"];
            }
            else if (setupInfo.User.InputType == InputType.Touch)
            {
                keyToPress = LocalizationManager.Instance["ID_TOUCH_SCREEN_TO_CONTINUE"];
            }
            else
            {
                keyToPress = LocalizationManager.Instance["ID_A_TO_CONTINUE"];
            }

            LevelHelpScreenDesc helpDesc = setupInfo.Level.HelpScreenDesc;

            String fontStr = "Fonts/FrontendMediumFont";

            // The prompt uses the big font and the help lines use fontStr; all labels share white
            // text, a black shadow and the value 2.
            pressAToContinueLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", keyToPress, Color.White, Color.Black, 2, new Vector2(0.5f, 0.85f), GUILocation.Center);
            AddControl(pressAToContinueLabel);

            // Image is passed straight to Label as a sprite name, while Line1 to Line5 are looked
            // up in LocalizationManager, so they are read as localization keys.
            string imageSprite = helpDesc.Image;
            image = new Label(this, imageSprite, new Vector2(0.5f, 0.3f), GUILocation.Center);
            AddControl(image);

            // The lines sit at y 0.55 to 0.75 in steps of 0.05, between the image at 0.3 and the
            // prompt at 0.85.
            ShadowTextLabel line1 = new ShadowTextLabel(this, fontStr, LocalizationManager.Instance[helpDesc.Line1], Color.White, Color.Black, 2, new Vector2(0.5f, 0.55f), GUILocation.Center);
            AddControl(line1);
            ShadowTextLabel line2 = new ShadowTextLabel(this, fontStr, LocalizationManager.Instance[helpDesc.Line2], Color.White, Color.Black, 2, new Vector2(0.5f, 0.6f), GUILocation.Center);
            AddControl(line2);
            ShadowTextLabel line3 = new ShadowTextLabel(this, fontStr, LocalizationManager.Instance[helpDesc.Line3], Color.White, Color.Black, 2, new Vector2(0.5f, 0.65f), GUILocation.Center);
            AddControl(line3);
            ShadowTextLabel line4 = new ShadowTextLabel(this, fontStr, LocalizationManager.Instance[helpDesc.Line4], Color.White, Color.Black, 2, new Vector2(0.5f, 0.7f), GUILocation.Center);
            AddControl(line4);
            ShadowTextLabel line5 = new ShadowTextLabel(this, fontStr, LocalizationManager.Instance[helpDesc.Line5], Color.White, Color.Black, 2, new Vector2(0.5f, 0.75f), GUILocation.Center);
            AddControl(line5);
        }

        public override void LoadResources()
        {
            base.LoadResources();

            BackgroundImage = BlankTexture.CreateBlankTexture(GraphicsDevice);
            BackgroundImageColorMask = new Color(0, 0, 0, 0.75f);
        }

        protected override void RegisterCallbacks()
        {
            base.RegisterCallbacks();
            
            // Each += has a matching -= in UnregisterCallbacks; registering twice without
            // unregistering would call a handler twice per release.
            base.InputManager.KeyReleasedEvent += OnKeyReleasedEvent;
            base.InputManager.LeftMouseButtonReleasedEvent += OnLeftMouseButtonReleasedEvent;
            base.InputManager.AGamePadButtonReleasedEvent += OnStartGame;
        }

        protected override void UnregisterCallbacks()
        {
            base.UnregisterCallbacks();

            base.InputManager.KeyReleasedEvent -= OnKeyReleasedEvent;
            base.InputManager.LeftMouseButtonReleasedEvent -= OnLeftMouseButtonReleasedEvent;
            base.InputManager.AGamePadButtonReleasedEvent -= OnStartGame;
        }

        protected override void RenderBackground(float elapsedInSecs)
        {
            base.RenderBackground(elapsedInSecs);
        }

        public event InGameScreensDelegate LeaveScreenEvent;
        public event InGameScreensDelegate QuitToMenu;

        /// <summary>
        /// Only Enter leaves the screen and other keys are ignored; null is passed because
        /// OnStartGame never reads its args.
        /// </summary>
        public void OnKeyReleasedEvent(object sender, KeyEventArgs args)
        {
            Keys key = args.key;
            switch (key)
            {
                case Keys.Enter:
                    {
                        OnStartGame(sender, null);
                        break;
                    }

                default:
                    break;
            }            
        }

        /// <summary>
        /// The click position in args is not checked, so any left release leaves the screen.
        /// </summary>
        public override void OnLeftMouseButtonReleasedEvent(object sender, MouseEventArgs args)
        {
            OnStartGame(sender, null);
        }

        /// <summary>
        /// The Active check stops releases from the shared InputManager from raising
        /// LeaveScreenEvent while this screen is inactive; with no subscribers nothing happens.
        /// </summary>
        public void OnStartGame(object sender, GamePadEventArgs args)
        {
            if (!Active)
            {
                return; 
            }

            if (LeaveScreenEvent != null)
            {
                LeaveScreenEvent();
            }
        }

        public void OnContinueButtonPressed(object sender, EventArgs args)
        {
            if (!Active)
            {
                return;
            }
            if (LeaveScreenEvent != null)
            {
                LeaveScreenEvent();
            }
        }

        /// <summary>
        /// Unlike the continue paths, QuitToMenu is raised without checking Active.
        /// </summary>
        public void OnBackButtonPressed(object sender, EventArgs args)
        {
            if (QuitToMenu != null)
            {
                QuitToMenu();
            }
        }

        private ShadowTextLabel pressAToContinueLabel;
        private Button continueButton;
        private Label image;
    }
}

/*
 * Shows a message that the graphics settings have changed and need a restart, with a quit button
 * and a back-to-menu button. The constructor builds and places the labels and buttons. Activate
 * gives the quit button focus and sets which input types may press the buttons. RegisterCallbacks
 * and UnregisterCallbacks attach and detach one matching set of handlers. These handlers turn
 * button presses and gamepad B or Back releases into GoBackEvent and QuitGameEvent for whatever
 * subscribes. Left and right input both call a single toggle that moves focus between the two
 * buttons.
 */
namespace EcoFishFrontend
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Shared.GUI2D;
    using Shared.Graphics;
    using Shared.Input;
    using EcoFishSetupInfo;
    using Shared.Localization;

    public class GraphicsSettingsChangedMsgScreen : EcoFishScreen
    {
        // Buttons
        private ShadowTextButton quitButton;
        private ShadowTextButton menuButton;
        
        /// <summary>
        /// Helper built from the screen's InputManager; its callbacks are switched on and off
        /// together with the screen's own, in RegisterCallbacks and UnregisterCallbacks.
        /// </summary>
        private FocusManagement focusManagement;

        public GraphicsSettingsChangedMsgScreen(
            ContentManager content,
            GraphicsDevice graphics,
            SpriteBatch spriteBatch,
            InputManager inputManager,
            Rectangle windowRect,
            GameSetupInfo setupInfo,
            SimpleBgScene backgroundScene) :
            base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Graphics Settings Changed Message", backgroundScene)
        {
            ShadowTextLabel title = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_GRAPHICS_SETTINGS_HAVE_CHANGED"], Color.White, Color.Black, 2,
                new Vector2(0.5f, 0.3f), GUILocation.Center);
            ShadowTextLabel subtitle1 = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_YOU_NEED_TO_RESTART_TO_TAKE_EFFECT"], Color.White, Color.Black, 2,
                new Vector2(0.5f, 0.4f), GUILocation.Center);

            // The same three-entry scale and colour arrays are handed to both buttons, so the two
            // react identically; both arrays hold three entries.
            float[] scales =
            {
                1.0f,
                1.5f,
                1.25f
            };

            Color[] colors =
            {
                Microsoft.Xna.Framework.Color.LightGray,
                new Microsoft.Xna.Framework.Color(255, 150, 64),
                Microsoft.Xna.Framework.Color.Blue
            };
            
            // The two buttons sit at the same height, at 0.25 and 0.75 across, mirrored about the
            // 0.5 centre line where both labels are placed.
            quitButton = new BackgroundShadowTextButton(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_QUIT_GAME"],
                scales, colors, new Vector2(0.25f, 0.6f), "Frontend/Buttons/ItemMenu", new Vector2(0.2f, 0.06f), GUILocation.Center);

            menuButton = new BackgroundShadowTextButton(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_GO_BACK_TO_MENU"],
                scales, colors, new Vector2(0.75f, 0.6f), "Frontend/Buttons/ItemMenu", new Vector2(0.2f, 0.06f), GUILocation.Center);

            quitButton.SetAnimationScale(true, 0.1f, 0.5f);
            menuButton.SetAnimationScale(true, 0.1f, 0.5f);

            AddControl(title);
            AddControl(subtitle1);
            AddControl(quitButton);
            AddControl(menuButton);

            // Hiding offsets move the labels upward (negative Y) and the buttons out to opposite
            // sides: quit with negative X, menu with positive X.
            title.HidingOffset = new Vector2(0.0f, -1.0f);
            subtitle1.HidingOffset = new Vector2(0.0f, -0.7f);
            quitButton.HidingOffset = new Vector2(-0.6f, 0.0f);
            menuButton.HidingOffset = new Vector2(0.6f, 0.0f);

            focusManagement = new FocusManagement(InputManager);
        }

        public override void LoadResources()
        {
            base.LoadResources();
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            // Quit starts focused on every activation, whatever had focus before, so the toggle in
            // OnSelectNextControl begins from a known state.
            quitButton.GainFocus();
            menuButton.LoseFocus();

            // Every input type from the first value up to Keyboard is accepted, so any pad or the
            // keyboard can press these buttons; this relies on InputType keeping that order.
            List<InputType> buttonsInputTypes = new List<InputType>(6);

            // The bound includes Keyboard, which adds (int)Keyboard + 1 entries; 6 is only the
            // starting capacity.
            for (int i = 0; i <= (int)InputType.Keyboard; ++i)
            {
                buttonsInputTypes.Add((InputType)i);
            }

            // Both buttons share one list instance, so they accept exactly the same input types.
            quitButton.ValidInputTypes = buttonsInputTypes;
            menuButton.ValidInputTypes = buttonsInputTypes;
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        // View Manager

        public event ScreenEventDelegate GoBackEvent;

        public event ScreenEventDelegate QuitGameEvent;

        protected override void RegisterCallbacks()
        {
            focusManagement.RegisterCallbacks(true);
            // Left and right are both wired to OnSelectNextControl because, with only two buttons,
            // moving either way is the same toggle.
            focusManagement.UseLeftAndRightControls(true, OnSelectNextControl, OnSelectNextControl);

            // B and Back on the pad share one handler, so releasing either acts like pressing the
            // menu button.
            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;

            quitButton.ButtonPressedEvent += OnQuitEvent;
            menuButton.ButtonPressedEvent += OnGoBackEvent;            
        }

        protected override void UnregisterCallbacks()
        {
            // Mirrors RegisterCallbacks handler for handler; leaving one out here would keep that
            // handler reacting to input after the screen stops listening.
            focusManagement.RegisterCallbacks(false);
            focusManagement.UseLeftAndRightControls(false, OnSelectNextControl, OnSelectNextControl);

            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;

            quitButton.ButtonPressedEvent -= OnQuitEvent;
            menuButton.ButtonPressedEvent -= OnGoBackEvent;
        }

        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);
        }

        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            base.Render(elapsedInSecs, finalRenderTarget);
        }

        /// EVENTS ///

        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // The sending pad is not checked, so any B or Back release reported by the input
            // manager raises GoBackEvent; with no subscriber nothing happens.
            if (GoBackEvent != null)
            {
                GoBackEvent(this);
            }
        }

        public void OnGoBackEvent(object sender, EventArgs args)
        {
            if (GoBackEvent != null)
            {
                GoBackEvent(this);
            }
        }

        public void OnQuitEvent(object sender, EventArgs args)
        {
            // Only raises QuitGameEvent; nothing on this screen quits by itself.
            if (QuitGameEvent != null)
            {
                QuitGameEvent(this);
            }
        }

        public void OnSelectNextControl()
        {
            // Two-way toggle: if quit has focus, focus moves to menu; otherwise it moves to quit,
            // so a state where neither button is focused resolves to quit.
            if (quitButton.Focus)
            {
                quitButton.LoseFocus();
                menuButton.GainFocus();
            }
            else
            {
                quitButton.GainFocus();
                menuButton.LoseFocus();
            }
        }
    }
}

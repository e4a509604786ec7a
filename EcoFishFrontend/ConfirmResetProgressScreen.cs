/*
 * Shows a yes/no confirmation before resetting progress, with a title, an explanation label and
 * Yes and No buttons. The screen changes no data itself. Yes raises ResetProgressEvent, and No or
 * a gamepad B or Back press raises GoBackEvent, so whatever subscribes decides what happens next.
 * Each activation puts focus back on Yes, and left or right input through FocusManagement moves
 * focus between the two buttons. RegisterCallbacks and UnregisterCallbacks attach and detach the
 * same handlers on the shared InputManager and the buttons, so the two must be kept mirrored.
 */
#region Using directives

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.ResourceManagement;

using Shared.Graphics;
using Shared;
using Shared.Input;
using EcoFishSetupInfo;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Shared.GUI2D;
using Logic;
using Shared.Localization;
using Shared.Particles;
using Shared.Utils;

#endregion
namespace EcoFishFrontend
{
    public class ConfirmResetProgressScreen : EcoFishScreen
    {
        /// <summary>
        /// Created in the constructor from the screen's InputManager. It routes left and right
        /// input to OnSelectNextControl only while RegisterCallbacks has enabled it.
        /// </summary>
        FocusManagement focusManagement;

        ShadowTextButton yesButton;
        ShadowTextButton noButton;

        #region Events
        public event ScreenEventDelegate ResetProgressEvent;
        public event ScreenEventDelegate GoBackEvent;
        #endregion

        #region Class Constructor
        public ConfirmResetProgressScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, 
            InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Confirm Exit Window", backgroundScene)
        {
            // Create and add the controls
            ShadowTextLabel root = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_ARE_YOU_SURE_YOU_WANT_TO_RESET_PROGRESS"],
                                          Color.White, Color.Black, 2, new Vector2(0.5f, 0.3f), GUILocation.Center);

            ShadowTextLabel description = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_RESET_EXPLANATION"],
                                          Color.White, Color.Black, 2, new Vector2(0.5f, 0.4f), GUILocation.Center);
            
            
            // Both buttons are built from these same three-entry arrays, so Yes and No look
            // identical, and editing an entry here changes both.
            float[] buttonsScale = new[] { 1f, 1.25f, 1.25f };
            Color[] buttonsColor = new[] { Color.LightGray, new Color(255, 150, 64), new Color(255, 150, 64) };
            yesButton = new BackgroundShadowTextButton(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_YES"], 
                buttonsScale, buttonsColor, new Vector2(0.3f, 0.6f), "Frontend/Buttons/ItemMenu", new Vector2(0.1f, 0.06f), GUILocation.Center);
            noButton = new BackgroundShadowTextButton(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_NO"], 
                buttonsScale, buttonsColor, new Vector2(0.7f, 0.6f), "Frontend/Buttons/ItemMenu", new Vector2(0.1f, 0.06f), GUILocation.Center);

            AddControl(root);
            AddControl(description);
            AddControl(yesButton);
            AddControl(noButton);

            // Setup control animations
            root.HidingOffset = new Vector2(0, -0.75f);
            description.HidingOffset = new Vector2(0, -0.5f);
            // The buttons get opposite horizontal offsets (-0.5 and +0.5) while the labels get
            // vertical ones, so the two buttons hide toward opposite sides.
            yesButton.HidingOffset = new Vector2(-0.5f, 0);
            noButton.HidingOffset = new Vector2(0.5f, 0);

            focusManagement = new FocusManagement(InputManager);
        }
        #endregion

        public override void LoadResources()
        {
            base.LoadResources();
        }

        #region Screen Methods
        public override void Activate(InputType inputType)
        {
            // Do the screen/game state management
            base.Activate(inputType);

            // Focus is reset on every activation, so the dialog always opens with Yes selected,
            // whatever was focused when it was last closed.
            yesButton.GainFocus();
            noButton.LoseFocus();

            // The loop casts the integers 0 through 5 to InputType, giving six entries that fill
            // the list's initial capacity of 6. Both buttons are handed this same list instance.
            List<InputType> validInputTypes = new List<InputType>(6);
            for (int i = 0; i <= 5; i++)
                validInputTypes.Add((InputType)i);

            yesButton.ValidInputTypes = validInputTypes;
            noButton.ValidInputTypes = validInputTypes;
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        protected override void RegisterCallbacks()
        {
            focusManagement.RegisterCallbacks(true);
            // Left and right are both bound to OnSelectNextControl. With only two buttons, moving
            // in either direction lands on the other one.
            focusManagement.UseLeftAndRightControls(true, OnSelectNextControl, OnSelectNextControl);

            // Unlike the handlers in the other screens, OnGamePadGoBackEvent here does not compare
            // the pad's player index, so B or Back from any pad raises GoBackEvent.
            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;

            // Yes is wired to OnQuitEvent, which raises ResetProgressEvent. No is wired to
            // OnGoBackEvent.
            yesButton.ButtonPressedEvent += OnQuitEvent;
            noButton.ButtonPressedEvent += OnGoBackEvent;
        }

        protected override void UnregisterCallbacks()
        {
            // Passing false undoes the registration made with true in RegisterCallbacks. The same
            // delegates are passed so that they can be removed.
            focusManagement.RegisterCallbacks(false);
            focusManagement.UseLeftAndRightControls(false, OnSelectNextControl, OnSelectNextControl);

            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;

            yesButton.ButtonPressedEvent -= OnQuitEvent;
            noButton.ButtonPressedEvent -= OnGoBackEvent;
        }
        #endregion

        #region Update & Render Methods
        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);
        }

        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            base.Render(elapsedInSecs, finalRenderTarget);
        }
        #endregion

        #region Event Handling
        public void OnGamePadGoBackEvent(Object sender, GamePadEventArgs args)
        {
            // The event field is null when nothing has subscribed, so the check turns the press
            // into a no-op instead of a NullReferenceException.
            if(GoBackEvent != null)
                GoBackEvent(this);
        }

        public void OnGoBackEvent(Object sender, EventArgs args)
        {
            if (GoBackEvent != null)
                GoBackEvent(this);
        }

        /// <summary>
        /// Raised by the Yes button. It forwards to ResetProgressEvent and passes this screen to
        /// the subscriber.
        /// </summary>
        public void OnQuitEvent(Object sender, EventArgs args)
        {
            if (ResetProgressEvent != null)
                ResetProgressEvent(this);
        }

        /// <summary>
        /// Toggles focus between the buttons. If Yes has focus, focus moves to No. In every other
        /// case, such as No focused or neither focused, focus goes to Yes.
        /// </summary>
        public void OnSelectNextControl()
        {
            if (yesButton.Focus)
            {
                yesButton.LoseFocus();
                noButton.GainFocus();
            }
            else
            {
                yesButton.GainFocus();
                noButton.LoseFocus();
            }
        }
        #endregion
    }
}

/*
 * Shows a localized quit-confirmation question with Yes and No buttons over the shared background
 * scene, and reports the player's choice through two events. The constructor builds and adds the
 * controls. Activate puts focus on Yes and sets which input types the buttons accept.
 * RegisterCallbacks wires left/right navigation, the B and Back pad buttons and both button
 * presses, and UnregisterCallbacks removes the same handlers. Yes raises QuitGameEvent, while No,
 * B and Back raise GoBackEvent, so the code that subscribes decides what quitting or going back
 * does.
 */
#region using directives

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Shared.GUI2D;
using Shared.Input;
using Shared.Utils;
using Shared.Particles;
using EcoFishSetupInfo;
using Shared.Localization;
using Shared.ResourceManagement;

#endregion

namespace EcoFishFrontend
{
    public class ConfirmExitScreen : EcoFishScreen
    {
        #region member variables

        /// <summary>
        /// Switched on in RegisterCallbacks and off in UnregisterCallbacks; its left and right
        /// controls both feed OnSelectNextControl.
        /// </summary>
        FocusManagement focusManagement;

        ShadowTextButton yesButton;
        ShadowTextButton noButton;

        #endregion

        #region constructors

        public ConfirmExitScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo,
                                 SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Confirm Exit Window", backgroundScene)
        {
            // title
            ShadowTextLabel exitLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_CONFIRM_EXIT_QUESTION"],
                                                            new Color(255, 255, 255), new Color(0, 0, 0), 2,
                                                            new Vector2(0.5f, 0.4f), GUILocation.Center);
            
            // create our labels
            float[] textScales = new float[] { 1.0f, 1.25f, 1.25f };
            // The same scale and colour arrays are passed to both buttons, so changing an entry
            // here restyles Yes and No together.
            Color[] textColors = new Color[] { Color.LightGray, new Color(255, 150, 64), new Color(255, 150, 64) };
            yesButton = new BackgroundShadowTextButton(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_YES"], 
                                                       textScales, textColors, new Vector2(0.3f, 0.6f),
                                                       "Frontend/Buttons/ItemMenu", new Vector2(0.1f, 0.06f), GUILocation.Center);
            noButton = new BackgroundShadowTextButton(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_NO"],
                                                       textScales, textColors, new Vector2(0.7f, 0.6f),
                                                       "Frontend/Buttons/ItemMenu", new Vector2(0.1f, 0.06f), GUILocation.Center);
            // add controls
            AddControl(exitLabel);
            AddControl(yesButton);
            AddControl(noButton);

            // set hiding offsets
            exitLabel.HidingOffset = new Vector2(0, -0.5f);
            // Yes sits left of centre and No right of it, and their hiding offsets point the
            // matching way; the title's offset is vertical instead.
            yesButton.HidingOffset = new Vector2(-0.5f, 0);
            noButton.HidingOffset = new Vector2(0.5f, 0);

            // create the focus manager
            focusManagement = new FocusManagement(InputManager);
        }

        #endregion

        #region private methods

        #endregion

        #region public methods

        public override void LoadResources()
        {
            base.LoadResources();
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            // Every activation resets focus to Yes, whichever button had it when the screen was
            // last left.
            yesButton.GainFocus();
            noButton.LoseFocus();

            List<InputType> validInputTypes = new List<InputType>();
            validInputTypes.Add(InputType.Gamepad1);
            validInputTypes.Add(InputType.Gamepad2);
            validInputTypes.Add(InputType.Gamepad3);
            validInputTypes.Add(InputType.Gamepad4);
            validInputTypes.Add(InputType.Keyboard);
            validInputTypes.Add(InputType.Touch);
            // A new list is built on each activation and the same list object is given to both
            // buttons, so they accept the same input types.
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
            // Left and right both call OnSelectNextControl; with two buttons, toggling focus gives
            // the same result in either direction.
            focusManagement.UseLeftAndRightControls(true, new FocusManagementDelegate(OnSelectNextControl), new FocusManagementDelegate(OnSelectNextControl));
            // B and Back both lead to GoBackEvent, the same outcome as pressing No.
            InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);

            yesButton.ButtonPressedEvent += new OnButtonPressed(OnQuitEvent);
            noButton.ButtonPressedEvent += new OnButtonPressed(OnGoBackEvent);
        }

        /// <summary>
        /// Must remove exactly what RegisterCallbacks added; the new delegates compare equal by
        /// target and method, so C# detaches the earlier ones, and any handler left attached would
        /// fire twice after the next registration.
        /// </summary>
        protected override void UnregisterCallbacks()
        {
            focusManagement.RegisterCallbacks(false);
            focusManagement.UseLeftAndRightControls(false, new FocusManagementDelegate(OnSelectNextControl), new FocusManagementDelegate(OnSelectNextControl));
            InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);

            yesButton.ButtonPressedEvent -= new OnButtonPressed(OnQuitEvent);
            noButton.ButtonPressedEvent -= new OnButtonPressed(OnGoBackEvent);
        }

        #endregion

        #region public events

        public event ScreenEventDelegate QuitGameEvent;
        public event ScreenEventDelegate GoBackEvent;

        #endregion

        #region public accessors

        #endregion

        #region XNA methods

        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);
        }

        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            base.Render(elapsedInSecs, finalRenderTarget);
        }

        #endregion


        #region event handling

        /// <summary>
        /// Ignores sender and args, so a B or Back release that reaches this handler raises
        /// GoBackEvent; with no subscribers nothing happens.
        /// </summary>
        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            if (GoBackEvent != null)
                GoBackEvent(this);
        }

        public void OnGoBackEvent(object sender, EventArgs args)
        {
            if (GoBackEvent != null)
                GoBackEvent(this);
        }

        /// <summary>
        /// With no subscriber to QuitGameEvent, pressing Yes does nothing.
        /// </summary>
        public void OnQuitEvent(object sender, EventArgs args)
        {
            if (QuitGameEvent != null)
                QuitGameEvent(this);
        }

        /// <summary>
        /// Moves focus to No only when Yes has it; otherwise, including when neither button has
        /// focus, Yes gains focus and No loses it.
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

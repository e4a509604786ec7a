/*
 * Builds the front-end main menu: a logo label and five buttons placed at fractional screen
 * positions, each button's press forwarded to a public screen event that the owner of the screen
 * subscribes to. The constructor creates and adds the controls. RegisterCallbacks and
 * UnregisterCallbacks attach and detach the same handlers in pairs. Activate clears every button's
 * focus so that the first up or down press lands on the play button. The two focus-cycling methods
 * walk the Controls collection by index, skipping controls not flagged for gamepad iteration.
 * Escape and the gamepad B and Back buttons raise ExitEvent only when the input comes from the
 * active input type.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Shared.GUI2D;
using Shared.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Shared.Localization;

namespace EcoFishFrontend
{
    /// <summary>
    /// Focus state lives on the controls themselves, so the screen finds the focused control by
    /// scanning Controls each time.
    /// </summary>
    public class MainMenuScreen : EcoFishScreen    
    {
        #region Constants

        /// <summary>
        /// Scale applied to the play button icon.
        /// </summary>
        const float MainButtonsScale = 0.8f;
        /// <summary>
        /// Scale shared by the shop and extras icons, which sit side by side below the play button.
        /// </summary>
        const float SecondaryButtonsScale = 0.85f;
        /// <summary>
        /// Scale shared by the options and exit icons, the smallest controls on the screen.
        /// </summary>
        const float MinorButtonsScale = 0.6f;

        const float TitleScale = 1f;

        /// <summary>
        /// Label scale for the three large text buttons (play, shop, extras).
        /// </summary>
        const float BigIconsTextScale = 0.9f;
        /// <summary>
        /// Label scale for the options button only.
        /// </summary>
        const float SmallIconsTextScale = 0.7f;

        /// <summary>
        /// Assigned as ShadowTextDisplacement on all four text buttons; the exit button has no text
        /// and does not use it.
        /// </summary>
        const int ButtonsShadowTextDisplacement = 1;

        #endregion

        #region Data

        /// <summary>
        /// Created at the end of the constructor with the screen's input manager. Activate,
        /// RegisterCallbacks and UnregisterCallbacks all use this instance.
        /// </summary>
        FocusManagement focusManagement;

        /// <summary>
        /// Button fields are kept, not just added to Controls, so that callbacks can be attached
        /// and detached by reference and Activate can clear their focus.
        /// </summary>
        ButtonWithText playButton;                
        ButtonWithText optionsButton;
        ButtonWithText extrasButton;        
        ButtonWithText shopButton;
        /// <summary>
        /// Plain Button, not ButtonWithText, so it has no label, text scale or shadow settings.
        /// </summary>
        Button exitButton;                

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenuScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect, EcoFishSetupInfo.GameSetupInfo setupInfo, SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Initial Screen", backgroundScene)
        {
            // Font asset shared by all four labelled buttons.
            String menuFont = "Fonts/FrontendMediumFont";

            // Dirección de los offsets.
            Vector2 BigButtonsTextOffsetDir = new Vector2(0.5f, 1.075f);
            // The options button uses this direction and the other labelled buttons use the big
            // one. The y factor here (1.15) is larger than theirs (1.075).
            Vector2 SmallButtonsTextOffsetDir = new Vector2(0.5f, 1.15f);

            // Imagen de la cabecera.
            Label fishLogoLabel = new Label(this, "Frontend/Labels/logo512", new Vector2(0.5f, 0.2f), GUILocation.Center);
            // HidingOffset signs differ by control: negative y for the logo and play button,
            // negative x for shop, positive x for extras and options, and positive y for exit.
            // Each matches that control's side of the layout.
            fishLogoLabel.HidingOffset = new Vector2(0f, -1.2f);
            fishLogoLabel.Scale = TitleScale;
            // OnSelectNextControl and OnSelectPrevControl step through Controls by index. Where
            // each control ends up in Controls therefore sets the gamepad and keyboard navigation
            // order.
            AddControl(fishLogoLabel);

            // Botón de jugar
            playButton = new ButtonWithText(this, new String[] { 
                "Frontend/Buttons/MainMenu/IconoPlay", "Frontend/Buttons/MainMenu/IconoPlayPressed", "Frontend/Buttons/MainMenu/IconoPlayPressed" },
                                                        new Vector2(0.5f, 0.475f), LocalizationManager.Instance["ID_PLAY"], BigButtonsTextOffsetDir, menuFont, GUILocation.Center);
            // Play sits centred horizontally at 0.475 of the height, between the logo at 0.2 and
            // the shop/extras row at 0.675.
            playButton.HidingOffset = new Vector2(0f, -1f);
            playButton.Scale = MainButtonsScale;
            playButton.TextScale = BigIconsTextScale;
            playButton.ShadowTextDisplacement = ButtonsShadowTextDisplacement;
            AddControl(playButton);

            // Botón de Tienda
            shopButton = new ButtonWithText(this, new String[] { 
                "Frontend/Buttons/MainMenu/IconoStore", "Frontend/Buttons/MainMenu/IconoStorePressed", "Frontend/Buttons/MainMenu/IconoStorePressed" },
                                                        new Vector2(0.3f, 0.675f), LocalizationManager.Instance["ID_SHOP"], BigButtonsTextOffsetDir, menuFont, GUILocation.Center);
            // Shop at x 0.3 and extras at x 0.7 mirror each other around the centre at the same
            // height, and their hiding offsets mirror in x as well.
            shopButton.HidingOffset = new Vector2(-1.2f, 0.2f);
            shopButton.Scale = SecondaryButtonsScale;
            shopButton.TextScale = BigIconsTextScale;
            shopButton.ShadowTextDisplacement = ButtonsShadowTextDisplacement;
            AddControl(shopButton);

            // Botón de extras
            extrasButton = new ButtonWithText(this, new String[] { 
                "Frontend/Buttons/MainMenu/IconoExtras", "Frontend/Buttons/MainMenu/IconoExtrasPressed", "Frontend/Buttons/MainMenu/IconoExtrasPressed" }, 
                                                        new Vector2(0.7f, 0.675f), LocalizationManager.Instance["ID_EXTRAS"], BigButtonsTextOffsetDir, menuFont, GUILocation.Center);
            extrasButton.HidingOffset = new Vector2(1.2f, 0.2f);
            extrasButton.Scale = SecondaryButtonsScale;
            extrasButton.TextScale = BigIconsTextScale;
            extrasButton.ShadowTextDisplacement = ButtonsShadowTextDisplacement;
            AddControl(extrasButton);

            // Botón de opciones
            Vector2 optionsButtonBasePos = new Vector2(0.9f, 0.875f);
            // Placed near the lower-right corner at (0.9, 0.875), just above the exit button's
            // row.
            optionsButton = new ButtonWithText(this, new String[] { 
                "Frontend/Buttons/MainMenu/IconoOptions", "Frontend/Buttons/MainMenu/IconoOptionsPressed", "Frontend/Buttons/MainMenu/IconoOptionsPressed" }, 
                                                        optionsButtonBasePos, LocalizationManager.Instance["ID_OPTIONS"], SmallButtonsTextOffsetDir, menuFont, GUILocation.Center);
            // Offset purely along x, unlike shop and extras, which also carry a 0.2 y component.
            optionsButton.HidingOffset = new Vector2(1.2f, 0f);
            optionsButton.Scale = MinorButtonsScale;
            optionsButton.TextScale = SmallIconsTextScale;
            optionsButton.ShadowTextDisplacement = ButtonsShadowTextDisplacement;            
            AddControl(optionsButton);

            // Botón de salir            
            exitButton = new Button(this, new String[] { 
                "Frontend/Buttons/iconoAtras", "Frontend/Buttons/iconoAtrasPressed", "Frontend/Buttons/iconoAtrasPressed" }, 
                                                        new Vector2(0.5f, 0.9f), GUILocation.Center);
            // Exit is centred at the bottom (0.5, 0.9), and its hiding offset points downward, the
            // opposite of the play button's.
            exitButton.HidingOffset = new Vector2(0f, 1f);
            exitButton.Scale = MinorButtonsScale;
            AddControl(exitButton);
            

            // Must exist before Activate or either callback method runs, since each of them
            // dereferences it without a null check.
            focusManagement = new FocusManagement(inputManager);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Activates the screen and removes the focus from every button.
        /// </summary>
        /// <param name="inputType"></param>
        public override void Activate(InputType inputType)
        {
            // The base activation runs first; afterwards the activating input type is handed to
            // the focus manager with the flag set to true.
            base.Activate(inputType);
            focusManagement.RestrictInputType(true, inputType);

            // With no button focused, the next call to OnSelectNextControl or OnSelectPrevControl
            // takes its no-focus branch and gives focus to playButton.
            playButton.LoseFocus();
            shopButton.LoseFocus();
            optionsButton.LoseFocus();
            extrasButton.LoseFocus();
            exitButton.LoseFocus();
        }

        /// <summary>
        /// Adds nothing beyond the base deactivation.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
        }

        #endregion

        #region Callbacks methods

        /// <summary>
        /// Events callbacks registration.
        /// </summary>
        protected override void RegisterCallbacks()
        {
            // OnSelectPrevControl is passed first and OnSelectNextControl second, matching the
            // up-then-down naming of UseUpAndDownControls.
            focusManagement.RegisterCallbacks(true);
            focusManagement.UseUpAndDownControls(true, new FocusManagementDelegate(OnSelectPrevControl), new FocusManagementDelegate(OnSelectNextControl));

            // Escape is handled in OnKeyReleased, which checks the key itself. Any other released
            // key reaches the handler but is ignored there.
            InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);
            InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            // Both B and Back route to the same handler, which does not check which button was
            // released, so either one exits.
            InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);

            // Each button handler only re-raises a screen-level event. The screen itself never
            // changes state on a press.
            playButton.ButtonPressedEvent += new OnButtonPressed(OnNormalGameEvent);
            shopButton.ButtonPressedEvent += new OnButtonPressed(OnShopButtonPressed);
            optionsButton.ButtonPressedEvent += new OnButtonPressed(OnOptionsEvent);
            extrasButton.ButtonPressedEvent += new OnButtonPressed(OnExtrasEvent);
            exitButton.ButtonPressedEvent += new OnButtonPressed(OnExitEvent);
        }

		/// <summary>
		/// Deregisters callbacks.
		/// </summary>
		protected override void UnregisterCallbacks()
        {
            // Mirrors RegisterCallbacks with false. The pair must stay in step, or handlers remain
            // attached after the screen unregisters.
            focusManagement.RegisterCallbacks(false);
            focusManagement.UseUpAndDownControls(false, new FocusManagementDelegate(OnSelectPrevControl), new FocusManagementDelegate(OnSelectNextControl));

            // Removing with a freshly created delegate works because C# delegate equality compares
            // the target object and the method, not the delegate instance.
            InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);
            InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);

            playButton.ButtonPressedEvent -= new OnButtonPressed(OnNormalGameEvent);
            shopButton.ButtonPressedEvent -= new OnButtonPressed(OnShopButtonPressed);
            optionsButton.ButtonPressedEvent -= new OnButtonPressed(OnOptionsEvent);
            extrasButton.ButtonPressedEvent -= new OnButtonPressed(OnExtrasEvent);
            exitButton.ButtonPressedEvent -= new OnButtonPressed(OnExitEvent);
        }

        #endregion

        #region Events

        /// <summary>
        /// Event launched when the normal game is required.
        /// </summary>
        public event ScreenEventDelegate GoToGameModeEvent;

        /// <summary>
        /// Event launched when the shop game is required.
        /// </summary>
        public event ScreenEventDelegate ShopEvent;

        /// <summary>
        /// Event launched when the config player game is required.
        /// </summary>
        public event ScreenEventDelegate ConfigPlayerEvent;

        /// <summary>
        /// Event launched when the options are required.
        /// </summary>
        public event ScreenEventDelegate GoToOptionsEvent;

        /// <summary>
        /// Event launched when the help is required.
        /// </summary>
        public event ScreenEventDelegate GoToHelpEvent;

        /// <summary>
        /// Event launched when the extras are required.
        /// </summary>
        public event ScreenEventDelegate GoToExtrasEvent;

        /// <summary>
        /// Event launched when the exit is required.
        /// </summary>
        public event ScreenEventDelegate ExitEvent;

        #endregion

        #region Update methods

        /// <summary>
        /// Game loop, updates the state.
        /// </summary>
        /// <param name="elapsedInSecs"></param>
        public override void Update(float elapsedInSecs)
        {
            // No per-frame logic of its own; all updating is left to the base screen.
            base.Update(elapsedInSecs);
        }

        #endregion

        #region Controls Focus Management

        /// <summary>
        /// Moves focus forward to the next control in Controls that is flagged for gamepad
        /// iteration, wrapping from the last index to the first.
        /// </summary>
        public void OnSelectNextControl()
        {
            IControl ControlWithFocus = null;
            foreach (IControl control in Controls)
            {
                // If more than one control reports focus, the last one found in Controls wins.
                if (control.Focus)
                    ControlWithFocus = control;
            }

            // The play button gets focus here whether or not it is flagged for gamepad iteration.
            if (ControlWithFocus == null)
            {
                // Give focus to the first control with IterateOverItWithTheGamePad to true "by default"
                playButton.GainFocus();
                return;
            }

            // The index is read before LoseFocus so that the search starts just after the control
            // that had focus.
            int controlIndex = GetControlIndex(ControlWithFocus);
            ControlWithFocus.LoseFocus();

            // With six controls, focus at index 5 wraps to start the search at index 0.
            controlIndex = (controlIndex + 1) % Controls.Count;
            int controlIndexCopy = controlIndex;
            while (true)
            {
                // A null from GetControl is skipped just like a control that is not flagged for
                // iteration.
                IControl nextControl = GetControl(controlIndexCopy);
                if (nextControl!=null && nextControl.IterateOverItWithTheGamePad)
                {
                    nextControl.GainFocus();
                    break;
                }
                else
                {
                    // Because the search starts one past the old focus, the previously focused
                    // control is the last index tried. If it is the only flagged control, it
                    // regains focus; if no control is flagged, every index is tried once and none
                    // is left focused.
                    controlIndexCopy = (controlIndexCopy + 1) % Controls.Count;
                    if (controlIndexCopy == controlIndex) // stop iterating and keep the last control with focus
                        break;
                }
            }
        }

        /// <summary>
        /// Same search as OnSelectNextControl, but stepping backward through Controls and wrapping
        /// from the first index to the last.
        /// </summary>
        public void OnSelectPrevControl()
        {
            IControl ControlWithFocus = null;
            foreach (IControl control in Controls)
            {
                if (control.Focus)
                    ControlWithFocus = control;
            }

            if (ControlWithFocus == null)
            {
                // Give focus to the first control with IterateOverItWithTheGamePad to true "by default"
                playButton.GainFocus();
                return;
            }

            // Controls cannot be empty at this point, because a focused control was found in it,
            // so the Count - 1 wrap below stays in range.
            int controlIndex = GetControlIndex(ControlWithFocus);
            ControlWithFocus.LoseFocus();

            // With six controls, focus at index 0 wraps to start the search at index 5; focus at
            // index 3 starts it at 2.
            controlIndex = (controlIndex != 0) ? (controlIndex - 1) : Controls.Count - 1;
            int controlIndexCopy = controlIndex;
            while (true)
            {
                IControl nextControl = GetControl(controlIndexCopy);
                if (nextControl != null && nextControl.IterateOverItWithTheGamePad)
                {
                    nextControl.GainFocus();
                    break;
                }
                else
                {
                    // Each step moves down one index, wrapping from 0 to Count - 1, and the loop
                    // stops once it returns to its starting index.
                    controlIndexCopy = (controlIndexCopy != 0) ? (controlIndexCopy - 1) : Controls.Count - 1;
                    if (controlIndexCopy == controlIndex) // stop iterating and keep the last control with focus
                        break;
                }
            }
        }

        #endregion

        #region Input

        /// <summary>
        /// Receives a key released.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Keyboard input is ignored unless the screen was activated for the keyboard.
            if (activeInputType != InputType.Keyboard)
                return;

            // Exit.
            if (args.key == Microsoft.Xna.Framework.Input.Keys.Escape)
            {
                if (ExitEvent != null)
                    ExitEvent(this);
            }
        }

        /// <summary>
        /// Receives a GamePad Button release event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // Compares the integer value of the active input type with the integer value of the
            // sending pad's player index. A pad whose index is 1 is therefore accepted only when
            // activeInputType's underlying value is also 1.
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            // Exit.
            if (ExitEvent != null)
                ExitEvent(this);
        }

        /// <summary>
        /// Go back required.
        /// </summary>
        public void OnGoBackEvent(object sender, GamePadEventArgs args)
        {
            // Exit.
            if (ExitEvent != null)
                ExitEvent(this);
        }

        /// <summary>
        /// Normal game required.
        /// </summary>
        public void OnNormalGameEvent(object sender, EventArgs args)
        {
            // The null check covers an event with no subscribers. The screen passes itself as the
            // only argument.
            if (GoToGameModeEvent != null)
                GoToGameModeEvent(this);
        }

        /// <summary>
        /// Options required.
        /// </summary>
        public void OnOptionsEvent(object sender, EventArgs args)
        {
            // Reached only through the options button press wired in RegisterCallbacks.
            if (GoToOptionsEvent != null)
                GoToOptionsEvent(this);
        }

        /// <summary>
        /// Help required.
        /// </summary>
        public void OnHelpEvent(object sender, EventArgs args)
        {
            // RegisterCallbacks attaches nothing to OnHelpEvent, so GoToHelpEvent is raised only
            // if other code calls this method.
            if (GoToHelpEvent != null)
                GoToHelpEvent(this);
        }

        /// <summary>
        /// The shop button has been pressed.
        /// </summary>
        public void OnShopButtonPressed(object sender, EventArgs args)
        {
            // Reached only through the shop button press wired in RegisterCallbacks.
            if (ShopEvent != null)
                ShopEvent(this);
        }

        /// <summary>
        /// The config player button has been pressed.
        /// </summary>
        public void OnConfigPlayerButtonPressed(object sender, EventArgs args)
        {
            // As with help, RegisterCallbacks attaches nothing to this handler, so
            // ConfigPlayerEvent is raised only if other code calls it.
            if (ConfigPlayerEvent != null)
                ConfigPlayerEvent(this);
        }

        /// <summary>
        /// Extras required.
        /// </summary>
        public void OnExtrasEvent(object sender, EventArgs args)
        {
            // Reached only through the extras button press wired in RegisterCallbacks.
            if (GoToExtrasEvent != null)
                GoToExtrasEvent(this);
        }

        /// <summary>
        /// Exit now.
        /// </summary>
        public void OnExitEvent(object sender, EventArgs args)
        {
            // ExitEvent is raised from three paths: this exit button handler, Escape in
            // OnKeyReleased, and B or Back in OnGamePadGoBackEvent.
            if (ExitEvent != null)
                ExitEvent(this);
        }

        /// <summary>
        /// Show GameCenter Acheivements
        /// </summary>
        public void OnShowGameCenterAchievements(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Show GameCenter Leaderboard
        /// </summary>
        public void OnShowGameCenterLeaderboard(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Show subscription pop-up
        /// </summary>
        public void OnSubscriptionButtonPressed(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Show MoreGames pop-up
        /// </summary>
        public void OnMoreGamesButtonPressed(object sender, System.EventArgs args)
        {
        }

        /// <summary>
        /// Show Invite friend pop-up
        /// </summary>
        public void OnInviteFriendButtonPressed(object sender, EventArgs args)
        {
        }        

        /// <summary>
        /// Show Social buttons
        /// </summary>
        public void OnShowSocialButtons(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Show GameCenter Buttons
        /// </summary>
        public void OnShowGameCenterButtons(object sender, EventArgs args)
        {
        }

        #endregion
    }
}

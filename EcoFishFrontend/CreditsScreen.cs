/*
 * Shows a credits screen with a title, a RollingText holding a header line, a blank line and 33
 * localized credit lines, and a back icon button at the bottom. Three inputs raise
 * GoBackToMainMenu: Escape while the keyboard is the active input type, gamepad B or Back from the
 * pad whose index matches the active input type, and pressing the back button. The screen only
 * raises the event, and the subscriber performs the screen change. RegisterCallbacks and
 * UnregisterCallbacks add and remove the same handlers and must stay symmetric.
 */
#region Using directives

using System;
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
    public class CreditsScreen : EcoFishScreen
    {
        ShadowTextLabel backLabel;
        /// <summary>
        /// Built in the constructor from three image paths. Presses are routed to
        /// OnBackButtonPressed while callbacks are registered.
        /// </summary>
        private Button backButton;

        /// <summary>
        /// Holds all the credit lines. AddCreditsText fills it in the constructor before it is
        /// added to the screen.
        /// </summary>
        RollingText credits;

        #region Events
        public event ScreenEventDelegate GoBackToMainMenu;
        #endregion

        #region Class Constructor
        public CreditsScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
            InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Credits", backgroundScene)
        {
            // Create and add the controls
            ShadowTextLabel root = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_CREDITS"],
                                          Color.White, Color.Black, 2, new Vector2(0.5f, 0.075f), GUILocation.Center);
            AddControl(root);
            // A negative y offset moves the title upward when it hides. The credits (+1) and the
            // back button (+1.2) hide downward instead.
            root.HidingOffset = new Vector2(0, -0.8f);
            

            credits = new RollingText(this, new Vector2(0.5f, 0.45f), new Vector2(0.75f, 0.6f), 
                "Fonts/FrontendBigFont", GUILocation.Center, 1f, Color.White, Color.Black, 1);
            credits.RollUpSpeed = 0.1f;
            // AddCreditsText adds 35 lines in order: the header, a blank line, then credit keys 1
            // to 33.
            AddCreditsText(credits);
            AddControl(credits);
            credits.HidingOffset = new Vector2(0, 1f);

            // The button takes three image paths. The last two are identical, so two of its states
            // share the pressed image.
            string[] backButtonCycle = new string[]
            {
                "Frontend/Buttons/iconoAtras",
                "Frontend/Buttons/iconoAtrasPressed",
                "Frontend/Buttons/iconoAtrasPressed"
            };
            backButton = new Button(this, backButtonCycle, new Vector2(0.5f, 0.9f), GUILocation.Center);
            // Scale 0.7 draws the back icon at 70% of its image size.
            backButton.Scale = 0.7f;
            AddControl(backButton);
            backButton.HidingOffset = new Vector2(0, 1.2f);

            
        }
        #endregion

        #region Screen Methods
        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);
        }

        protected override void RegisterCallbacks()
        {
            InputManager.KeyReleasedEvent += OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;

            // The same guard appears in UnregisterCallbacks, which keeps the subscribe and
            // unsubscribe pair balanced.
            if (backButton != null)
            {
                backButton.ButtonPressedEvent += OnBackButtonPressed;
            }
        }

        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;

            if (backButton != null)
            {
                backButton.ButtonPressedEvent -= OnBackButtonPressed;
            }
        }
        #endregion

        /// <summary>
        /// Fills the RollingText passed in, not the field of the same name, although the
        /// constructor passes that field. Lines appear in the order they are added.
        /// </summary>
        private void AddCreditsText(RollingText credits)
        {
            credits.AddLine(LocalizationManager.Instance["ID_ECLIPSE_GAMES"]);
            // The blank entry separates the header line from the numbered credit lines.
            credits.AddLine("");
            // The keys run ID_CREDITS_LINE1 to ID_CREDITS_LINE33 in sequence. Adding a credit
            // needs a new localization key and a new AddLine call here, placed in display order.
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE1"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE2"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE3"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE4"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE5"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE6"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE7"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE8"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE9"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE10"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE11"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE12"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE13"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE14"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE15"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE16"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE17"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE18"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE19"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE20"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE21"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE22"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE23"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE24"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE25"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE26"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE27"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE28"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE29"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE30"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE31"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE32"]);
            credits.AddLine(LocalizationManager.Instance["ID_CREDITS_LINE33"]);
          
        }

        #region Event Handling
        public void OnKeyReleased(Object sender, KeyEventArgs args)
        {
            // Keyboard releases are ignored unless the screen was activated for the keyboard.
            // Among the accepted releases, only Escape does anything.
            if (activeInputType != InputType.Keyboard)
                return;

            if (args.key == Keys.Escape)
            {
                if (GoBackToMainMenu != null)
                    GoBackToMainMenu(this);
            }
        }

        public void OnGamePadGoBackEvent(Object sender, GamePadEventArgs args)
        {
            // Compares the enums by their underlying integers, so the numbering of the gamepad
            // InputType values must match PlayerIndex. For example, a press from PlayerIndex.Two
            // (value 1) is accepted only when activeInputType's underlying value is also 1.
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            if (GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }

        /// <summary>
        /// The on-screen back button raises the same event as Escape and B, whatever the active
        /// input type.
        /// </summary>
        public void OnBackButtonPressed(Object sender, EventArgs args)
        {
            if (GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }
        #endregion
    }
}

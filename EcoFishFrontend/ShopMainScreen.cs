/*
 * Presents the shop hub: a title, three icon buttons for characters, items and player
 * configuration, and a back button at the bottom. Clicking a button, pressing Escape on the
 * keyboard, or pressing B or Back on the matching pad raises one of the screen's navigation
 * events, and whoever subscribed performs the screen switch. Handlers are attached in
 * RegisterCallbacks and detached one for one in UnregisterCallbacks. Activate gives focus back to
 * a control that still holds it, or else to the characters button. OnSelectNextControl and
 * OnSelectPrevControl cycle focus through Controls in list order, wrapping around and skipping
 * controls not open to gamepad navigation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Shared.Input;
using Shared.GUI2D;
using Logic;
using Shared.Localization;
using Shared.Graphics;
using Microsoft.Xna.Framework.Content;
using EcoFishSetupInfo;

namespace EcoFishFrontend
{
    public class ShopMainScreen : EcoFishScreen
    {
        #region Fields
        /// <summary>
        /// Scale shared by the three icon buttons; IconsTextScale likewise sets the size of their
        /// captions.
        /// </summary>
        public const float ButtonsScale = 1.25f;
        public const float ButtonConfigPlayerScale = 1f;
        public const float IconsTextScale = 0.8f;

        ButtonWithText buyCreditsButton;

        ButtonWithText shopCharactersButton;
        ButtonWithText shopItemsButton;
        ButtonWithText configPlayerButton;
        //
        // Events
        //
        public event ScreenEventDelegate GoBackToMenu;
        public event ScreenEventDelegate GoToShopCharacters;
        public event ScreenEventDelegate GoToShopSkins;
        public event ScreenEventDelegate GoToShopItems;
        public event ScreenEventDelegate GoToBuyCredits;
        public event ScreenEventDelegate GoToConfigPlayer;

        Button backButton;
        #endregion

        #region Constructors

        public ShopMainScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
                                InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Store Main Screen", backgroundScene)
        {
            // Title: Shop
            ShadowTextLabel titleLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_SHOP"],
                Color.White, Color.Black, 2, new Vector2(0.5f, 0.1f), GUILocation.Center);
            AddControl(titleLabel);
            titleLabel.HidingOffset = new Vector2(0f, -1f);

            {
                AddDoubloonsToScreen();
            }

            // Font path and text offset local variables
            String fontPath = "Fonts/FrontendMediumFont";
            // One caption offset reused by all three icon buttons, so each caption sits at the
            // same place relative to its icon.
            Vector2 textOffset = new Vector2(0.5f, 1.025f);

            // SHOP CHARACTERS
            String[] buttonShopCharacterTextures = new String[] { "Frontend/Buttons/Store/IconoBuyCharacters", "Frontend/Buttons/Store/IconoBuyCharactersPressed", "Frontend/Buttons/Store/IconoBuyCharactersPressed" };
            // Characters and items sit left and right at the same height, with player
            // configuration centred below them and the back button lowest.
            shopCharactersButton = new ButtonWithText(this, buttonShopCharacterTextures,
               new Vector2(0.25f, 0.4f), LocalizationManager.Instance["ID_SHOP_CHARACTERS"], textOffset, fontPath, GUILocation.Center);
            shopCharactersButton.Scale = ButtonsScale;
            shopCharactersButton.TextScale = IconsTextScale;
            shopCharactersButton.ShadowTextDisplacement = 1;
            AddControl(shopCharactersButton);

            // SHOP ITEMS
            String[] buttonShopItemsTextures = new String[] { "Frontend/Buttons/Store/IconoBuyItems", "Frontend/Buttons/Store/IconoBuyItemsPressed", "Frontend/Buttons/Store/IconoBuyItemsPressed" };
            shopItemsButton = new ButtonWithText(this, buttonShopItemsTextures,
                new Vector2(0.75f, 0.4f), LocalizationManager.Instance["ID_SHOP_ITEMS"], textOffset, fontPath, GUILocation.Center);
            shopItemsButton.Scale = ButtonsScale;
            shopItemsButton.TextScale = IconsTextScale;
            shopItemsButton.ShadowTextDisplacement = 1;
            AddControl(shopItemsButton);

            // CONFIG PLAYER
            String[] buttonConfigPlayerTextures = new String[] { "Frontend/Buttons/MainMenu/IconoConfigPlayer", "Frontend/Buttons/MainMenu/IconoConfigPlayerPressed", "Frontend/Buttons/MainMenu/IconoConfigPlayerPressed" };
            configPlayerButton = new ButtonWithText(this, buttonConfigPlayerTextures,
                new Vector2(0.5f, 0.65f), LocalizationManager.Instance["ID_CONFIG_PLAYER"], textOffset, fontPath, GUILocation.Center);
            configPlayerButton.Scale = ButtonsScale;
            configPlayerButton.TextScale = IconsTextScale;
            configPlayerButton.ShadowTextDisplacement = 1;
            AddControl(configPlayerButton);

            // Back button
            String[] buttonBackTextures = new String[] { "Frontend/Buttons/iconoAtras", "Frontend/Buttons/iconoAtrasPressed", "Frontend/Buttons/iconoAtrasPressed" };
            backButton = new Button(this, buttonBackTextures,
              new Vector2(0.5f, 0.9f), GUILocation.Center);
            backButton.Scale = 0.7f;
            AddControl(backButton);

            // Apply (supposedly) cool enter effect: slide to original position
            shopCharactersButton.HidingOffset = new Vector2(-0.75f, 0f);
            // Each hiding offset points away from the centre: the left button gets negative x, the
            // right button positive x, and the two lower buttons positive y.
            shopItemsButton.HidingOffset = new Vector2(0.75f, 0f);
            configPlayerButton.HidingOffset = new Vector2(0f, 0.75f);
            backButton.HidingOffset = new Vector2(0f, 1.0f);

        }

        #endregion

        #region Public Methods

        public override void Activate(InputType inputType)
        {
            // Call to base implementation
            base.Activate(inputType);

            // Restore focus to last widget selected
            bool noControlFocused = true;
            // Stops at the first control in list order that still reports focus and calls
            // GainFocus on it again; only that first one is handled.
            for (int i = 0; i < Controls.Count && noControlFocused != false; ++i)
            {
                if (Controls[i].Focus == true)
                {
                    noControlFocused = false;
                    Controls[i].GainFocus();
                }
            }

            // If there was not any widget with focus
            if (noControlFocused == true)
            {
                // Without any focused control the characters button becomes the default, the same
                // fallback the focus navigation methods use.
                shopCharactersButton.GainFocus();
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        /// <summary>
        /// Register any keyboard listeners or custom event handlers for a menu screen
        /// </summary>
        protected override void RegisterCallbacks()
        {
            // Escape, B and Back all lead to OnGoBackToExtras; this screen has no keyboard or pad
            // binding that confirms a choice.
            InputManager.KeyReleasedEvent += OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;

            shopCharactersButton.ButtonPressedEvent += OnShopCharacters;
            shopItemsButton.ButtonPressedEvent += OnShopItems;
            configPlayerButton.ButtonPressedEvent += OnConfigPlayer;
            
            backButton.ButtonPressedEvent += OnGoBackToExtras;
            if (buyCreditsButton != null)
            {
                buyCreditsButton.ButtonPressedEvent += OnBuyCredits;
            }
        }

        protected override void UnregisterCallbacks()
        {
            // Removes the same handlers one for one, so a later RegisterCallbacks does not add a
            // second copy of any of them.
            InputManager.KeyReleasedEvent -= OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;

            shopCharactersButton.ButtonPressedEvent -= OnShopCharacters;
            shopItemsButton.ButtonPressedEvent -= OnShopItems;
            configPlayerButton.ButtonPressedEvent -= OnConfigPlayer;
           
            backButton.ButtonPressedEvent -= OnGoBackToExtras;
            if (buyCreditsButton != null)
            {
                buyCreditsButton.ButtonPressedEvent -= OnBuyCredits;
            }
        }

        #endregion

        #region Focus Navigation

        public void OnSelectNextControl()
        {
            IControl activeController = null;
            // If more than one control reports focus, the last one in list order is treated as the
            // active one.
            foreach (IControl controller in Controls)
            {
                if (controller.Focus == true)
                {
                    activeController = controller;
                }
            }

            // Si ningun control esta activo
            if (activeController == null)
            {
                // With nothing focused, the first press lands on the characters button instead of
                // moving focus.
                shopCharactersButton.GainFocus();
                return;
            }

            // Indice del control activo
            int prevActiveControl = GetControlIndex(activeController);

            // Como el indice del control activo ya no lo estara
            activeController.LoseFocus();

            // Pasamos al siguiente
            prevActiveControl = (prevActiveControl + 1) % Controls.Count;

            // Hasta el control incluido que era el que estaba activo, indice iniciacial en prevActiveControl
            int lastControl = prevActiveControl;
            // Visits every index once, starting after the old control and ending on it. With 6
            // controls and focus at index 5, the order is 0,1,2,3,4,5, so the old control gets
            // focus back only if nothing else qualifies; if none qualifies, no control keeps
            // focus.
            do
            {
                // Obtenemos el control en prevActiveControl
                IControl control = GetControl(prevActiveControl);
                // Controls that come back null or opt out of gamepad iteration are skipped.
                if (control != null && control.IterateOverItWithTheGamePad == true)
                {
                    control.GainFocus();
                    return;
                }

                // Incrementamos prevActiveControl de forma circular
                prevActiveControl = (prevActiveControl + 1) % Controls.Count;
            } while (prevActiveControl != lastControl);
        }

        /// <summary>
        /// Works like OnSelectNextControl in the other direction, with the same search for the
        /// active control, the same default and the same wrap-around.
        /// </summary>
        public void OnSelectPrevControl()
        {
            IControl activeController = null;
            foreach (IControl controller in Controls)
            {
                if (controller.Focus == true)
                {
                    activeController = controller;
                }
            }

            // If no control is active
            if (activeController == null)
            {
                shopCharactersButton.GainFocus();
                return;
            }

            // Index of the active control
            int prevActiveControl = GetControlIndex(activeController);

            // we need to move the focus
            activeController.LoseFocus();

            // we need to move the focus to the previous item
            prevActiveControl = prevActiveControl == 0 ? Controls.Count - 1 : prevActiveControl - 1;

            // Until we get the element that had the focus first, prevActiveControl is the initial index
            int lastControl = prevActiveControl;
            // With 6 controls and focus at index 0, the search starts at 5 and runs 5,4,3,2,1,0,
            // again ending on the old control.
            do
            {
                // we get the control at prevActiveControl
                IControl control = GetControl(prevActiveControl);
                if (control != null && control.IterateOverItWithTheGamePad == true)
                {
                    control.GainFocus();
                    return;
                }

                // we decrement prevActiveControl in a circular way
                prevActiveControl = prevActiveControl == 0 ? Controls.Count - 1 : prevActiveControl - 1;
            } while (prevActiveControl != lastControl);
        }

        #endregion

        #region Events

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            if (activeInputType != InputType.Keyboard)
                return;

            // Escape is the only key handled here; other keys do nothing on this screen.
            if (args.key == Keys.Escape)
            {
                OnGoBackToExtras(sender, args);
            }
        }

        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // Uses the same numeric match between active input type and pad player index as the
            // level selection screen.
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            OnGoBackToExtras(sender, args);
        }

        /// <summary>
        /// Shared target for Escape, the B and Back pad buttons and the on-screen back button; it
        /// raises GoBackToMenu only when that event has a subscriber.
        /// </summary>
        public void OnGoBackToExtras(object sender, EventArgs args)
        {
            if (GoBackToMenu != null)
            {
                GoBackToMenu(this);
            }
        }

        public void OnBuyCredits(object sender, EventArgs args)
        {
            if (GoToBuyCredits != null)
            {
                GoToBuyCredits(this);
            }
        }

        /// <summary>
        /// Each of these handlers raises its navigation event only if it has a subscriber and
        /// leaves the actual screen change to that subscriber.
        /// </summary>
        public void OnShopCharacters(object sender, EventArgs args)
        {
            if (GoToShopCharacters != null)
            {
                GoToShopCharacters(this);
            }
        }

        public void OnShopItems(object sender, EventArgs args)
        {
            if (GoToShopItems != null)
            {
                GoToShopItems(this);
            }
        }

        public void OnConfigPlayer(object sender, EventArgs args)
        {
            if (GoToConfigPlayer != null)
            {
                GoToConfigPlayer(this);
            }
        }
        #endregion
    }
}

/*
 * Shows the shop entries of one category, chosen by ShopItemType, and runs the purchase dialog
 * that sits on top of that list. Activate rebuilds the list from the player's shopping info and
 * disables entries the user already owns. It also takes every message-box control off the screen,
 * so each visit opens with only the list, the back button and, for credits, the Facebook button.
 * Picking an entry sets purchaseItem, and Update compares that field with the showingMessageBox
 * flag each frame to open or close a box. Characters and items get a yes/no box priced in
 * doubloons, while credits start a purchase at once and later get a success or cancelled box with
 * an OK button. The button handlers only clear purchaseItem or buy through the user's economy
 * info, and closing the box is left to the next Update.
 */
using System;
using EcoFishSetupInfo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.GUI2D;
using Shared.Input;
using Shared.Localization;
using Button = Shared.GUI2D.Button;
using Label = Shared.GUI2D.Label;
using Shared.Utils;
using Microsoft.Xna.Framework.Content;

namespace EcoFishFrontend
{
    /// <summary>
    /// The screen will show the list of items available in the shop.
    /// </summary>
    public class ShopItemsScreen : EcoFishScreen
    {
        /// <summary>
        /// FillItemsList, ShowMessageBox, PurchaseCurrentItem and OnItemSelected all switch on this
        /// value. Activate reads it to fill the list and to decide on the Facebook button, so it
        /// has to be set before the screen is activated to take effect.
        /// </summary>
        public ShopItemType ShopItemType { get; set; }

        // The shopping information
        private ShoppingItemsInfo shoppingInfo;

        // The list of items available
        private ListStoreItemsControl listItems;

        // The button to go back
        private Button backButton;

        // The message box labels and buttons
        private BackgroundShadowTextButton yesButton;
        /// <summary>
        /// The yes and no buttons serve the doubloon confirmation box, and okButton serves the
        /// success and cancelled boxes. HideMessageBox tells the two kinds of box apart by which of
        /// yesButton or okButton is currently in the control list.
        /// </summary>
        private BackgroundShadowTextButton noButton;
        private BackgroundShadowTextButton okButton;
        /// <summary>
        /// The background and the two text lines below it are shared by every kind of box. They are
        /// built once in the constructor and never destroyed, and the Show and Hide methods only
        /// add them to the control list and remove them again.
        /// </summary>
        private Label messageBoxBg;
        private ShadowTextLabel messageBoxText1;
        private ShadowTextLabel messageBoxText2;

        // The like in facebook button
        private Button likeOnFacebookButton;


        // The item we are going to purchase
        private IShoppingItem purchaseItem;

        // Control to know when we are showing the message box
        private bool showingMessageBox;

        #region Public functions

        /// <summary>
        /// Builds every control once. Only the item list, the Facebook button and the back button
        /// go into the control list here. The message-box controls are created but left out until a
        /// box is shown.
        /// </summary>
        public ShopItemsScreen(ContentManager content,
                               GraphicsDevice graphics, 
                               SpriteBatch spriteBatch,
                               InputManager inputManager,
                               Rectangle windowRect,
                               GameSetupInfo setupInfo,
                               SimpleBgScene backgroundScene) :
            base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo,
                 "Shop Items Screen",
                 backgroundScene)
        {
            // Load the shopping info
            shoppingInfo = setupInfo.PlayerSetupInfo.ShoppingItemsInfo;


            // Add the doubloons
            AddDoubloonsToScreen();

            // Create the list of items
            listItems = new ListStoreItemsControl(this, "Fonts/FrontendMediumFont",
                              new Vector2(0.5f, 0.5f),
                              new Vector2(0.7f, 0.63f),
                              GUILocation.Center);
            // Like the positions and sizes passed to the constructors in this method, this height
            // is a value between 0 and 1.
            listItems.ItemHeight = 0.15f;

            // The list is added before the message-box controls are ever added, so it comes
            // earlier in the control list than any box put on top of it later.
            AddControl(listItems);

            // Now add the message box
            float[] scaleForYesNoButtons = new float[] { 1.0f, 1.0f, 1.0f };
            // The scale and colour arrays have three entries each, the same count as the
            // three-image resource arrays given to the plain buttons below. The yes, no and OK
            // buttons all share these same arrays.
            Color[] backgroundColorsForYesNoButtons = new Color[]
                                                  {
                                                      Color.White,
                                                      new Color(255, 150, 64),
                                                      new Color(255, 150, 64)
                                                  };

            // Not passed to AddControl here. ShowDoubloonsMessageBox and the other Show methods
            // add it when a box opens.
            messageBoxBg = new Label(this, "Frontend/StoreItems/backgroundConfirmacionTienda",
                               new Vector2(0.5f, 0.4f),
                               new Vector2(0.75f, 0.45f),
                               GUILocation.Center);

            messageBoxText1 = new ShadowTextLabel(this, "Fonts/FrontendMediumFont",
                                          LocalizationManager.Instance["ID_DO_YOU_WANT_TO_PURCHASE_"],
                                          Color.White, Color.Black,
                                          2,
                                          new Vector2(0.5f, 0.3f),
                                          GUILocation.Center);
            messageBoxText2 = new ShadowTextLabel(this, "Fonts/FrontendMediumFont",
                                          LocalizationManager.Instance["ID_FOR_"],
                                          Color.White, Color.Black,
                                          2,
                                          new Vector2(0.5f, 0.375f),
                                          GUILocation.Center);

            // Yes sits at 0.25 and no at 0.75 on the same row where OK is centred at 0.5. Yes/no
            // and OK are added by different Show methods, so the two sets are not expected on
            // screen together.
            yesButton = new BackgroundShadowTextButton(this, "Fonts/FrontendBigFont",
                                                         LocalizationManager.Instance["ID_YES"],
                                                         scaleForYesNoButtons,
                                                         backgroundColorsForYesNoButtons,
                                                         new Vector2(0.25f, 0.5f),
                                                         "Frontend/Buttons/ItemMenu",
                                                         new Vector2(0.15f, 0.06f), GUILocation.Center);
            noButton = new BackgroundShadowTextButton(this, "Fonts/FrontendBigFont",
                                                         LocalizationManager.Instance["ID_NO"],
                                                         scaleForYesNoButtons,
                                                         backgroundColorsForYesNoButtons,
                                                         new Vector2(0.75f, 0.5f),
                                                         "Frontend/Buttons/ItemMenu",
                                                         new Vector2(0.15f, 0.06f), GUILocation.Center);
            okButton = new BackgroundShadowTextButton(this, "Fonts/FrontendBigFont",
                                                        LocalizationManager.Instance["ID_OK"],
                                                        scaleForYesNoButtons,
                                                        backgroundColorsForYesNoButtons,
                                                        new Vector2(0.5f, 0.5f),
                                                        "Frontend/Buttons/ItemMenu",
                                                        new Vector2(0.15f, 0.06f), GUILocation.Center);

            string[] facebookLikeButtonsResources = new string[] { "Frontend/Buttons/Store/IconoFacebook",
                                                                   "Frontend/Buttons/Store/IconoFacebookPressed",
                                                                   "Frontend/Buttons/Store/IconoFacebookPressed" };
            // The Facebook button has three images, like the back button, and is drawn at half
            // scale near the top of the screen.
            likeOnFacebookButton = new Button(this, facebookLikeButtonsResources, 
                                              new Vector2(0.5f, 0.1f), GUILocation.Center);
            likeOnFacebookButton.Scale = 0.5f;
            likeOnFacebookButton.HidingOffset = new Vector2(0, -1);
            AddControl(likeOnFacebookButton);

            // Hide it by default
            likeOnFacebookButton.Visible = false;
            // Starts hidden and disabled; Activate turns it on only for the credits category.
            likeOnFacebookButton.Enabled = false;

            // Create the back button
            string[] backButtonResources = new string[] { "Frontend/Buttons/iconoAtras",
                                                   "Frontend/Buttons/iconoAtrasPressed",
                                                   "Frontend/Buttons/iconoAtrasPressed" };
            backButton = new Button(this, backButtonResources,
                                    new Vector2(0.5f, 0.9f),
                                    GUILocation.Center);
            backButton.Scale = 0.7f;
            AddControl(backButton);

            // Set the offset when hide
            backButton.HidingOffset = new Vector2(0, 1);
        }

        /// <summary>
        /// Fills the list before base.Activate so the entries exist when the list is activated and
        /// given focus. purchaseItem and showingMessageBox are not reset here.
        /// </summary>
        public override void Activate(InputType inputType)
        {
            // Fill the items list
            FillItemsList();

            // Activate it
            base.Activate(inputType);

            // Gain the focus for the list
            listItems.GainFocus();

            // Activate also the message box
            messageBoxBg.Activate(inputType);
            // The message-box controls are activated one by one here as well, since they sit
            // outside the control list most of the time.
            messageBoxText1.Activate(inputType);
            messageBoxText2.Activate(inputType);
            yesButton.Activate(inputType);
            noButton.Activate(inputType);
            okButton.Activate(inputType);

            // Keeping the three buttons disabled matters because OnKeyReleased checks
            // yesButton.Enabled to decide whether Left and Right should move focus. The IsControl
            // checks then remove any box controls a previous visit left in the control list.
            yesButton.Enabled = false;
            noButton.Enabled = false;
            okButton.Enabled = false;
            if (IsControl(messageBoxBg))
                RemoveControl(messageBoxBg);
            if (IsControl(messageBoxText1))
                RemoveControl(messageBoxText1);
            if (IsControl(messageBoxText2))
                RemoveControl(messageBoxText2);
            if (IsControl(yesButton))
                RemoveControl(yesButton);
            if (IsControl(noButton))
                RemoveControl(noButton);
            if (IsControl(okButton))
                RemoveControl(okButton);

            // Show the like in facebook button if it's the credits page
            bool showFacebookButton = (ShopItemType == ShopItemType.Credits);
            likeOnFacebookButton.Visible = showFacebookButton;
            likeOnFacebookButton.Enabled = showFacebookButton;
        }

        /// <summary>
        /// Deactivates the message-box controls directly before calling base.Deactivate, in step
        /// with Activate, which activated them directly.
        /// </summary>
        public override void Deactivate()
        {
            messageBoxBg.Deactivate();
            messageBoxText1.Deactivate();
            messageBoxText2.Deactivate();
            yesButton.Deactivate();
            noButton.Deactivate();
            okButton.Deactivate();

            base.Deactivate();
        }

        /// <summary>
        /// The gamepad B and Back buttons both lead to OnGamePadGoBackEvent. The yes, no and OK
        /// handlers are not attached here; the Show and Hide methods attach and detach them
        /// together with their box.
        /// </summary>
        protected override void RegisterCallbacks()
        {
            InputManager.KeyReleasedEvent += OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;

            if (backButton != null)
                backButton.ButtonPressedEvent += OnGoBackToStoreMain;

            listItems.ItemSelected += OnItemSelected;

            likeOnFacebookButton.ButtonPressedEvent += OnLikeInFacebook;
        }

        /// <summary>
        /// Mirrors RegisterCallbacks one for one. Any event added there needs its matching removal
        /// here, or the handler would stay subscribed after the screen is left.
        /// </summary>
        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;

            if (backButton != null)
                backButton.ButtonPressedEvent -= OnGoBackToStoreMain;

            listItems.ItemSelected -= OnItemSelected;

            likeOnFacebookButton.ButtonPressedEvent -= OnLikeInFacebook;
        }

        /// <summary>
        /// The message-box controls load their resources here directly, after base.LoadResources.
        /// </summary>
        public override void LoadResources()
        {
            base.LoadResources();

            messageBoxBg.LoadResources();
            messageBoxText1.LoadResources();
            messageBoxText2.LoadResources();
            yesButton.LoadResources();
            noButton.LoadResources();
            okButton.LoadResources();
        }

        #endregion

        #region Events and delegates

        /// <summary>
        /// Raised with this screen as its argument by Escape, by gamepad B or Back, and by the back
        /// button. Each raise site checks for null first, so the event can be left with no
        /// subscribers.
        /// </summary>
        public event ScreenEventDelegate GoBackToStoreMain;

        #endregion

        #region Private functions

        /// <summary>
        /// Called from Activate and again after a confirmed purchase, so newly owned entries show
        /// as disabled. Characters, costumes and items are sorted by price after filling.
        /// </summary>
        private void FillItemsList()
        {
            switch (ShopItemType)
            {
                case ShopItemType.Credits:
                    FillCreditsItemsList();
                    break;
                case ShopItemType.Characters:
                    FillCharactersItemsList();
                    listItems.SortItemsPerPrice();
                    break;
                case ShopItemType.Costumes:
                    FillCostumesItemsList();
                    listItems.SortItemsPerPrice();
                    break;
                case ShopItemType.Items:
                    FillDressItemsList();
                    listItems.SortItemsPerPrice();
                    break;
            }
        }

        private void FillCreditsItemsList()
        {
            listItems.ClearList();
            for (int i = 0; i < shoppingInfo.CreditsInfo.Count; i++)
            {
                CreditsShoppingInfo creditsShoppingInfo = shoppingInfo.CreditsInfo[i];
            }
        }

        /// <summary>
        /// Clears the list, then adds one entry per character in the order of CharactersInfo. The
        /// character's Name is used both as the localization key for the shown text and as a
        /// separate argument to AddItem.
        /// </summary>
        private void FillCharactersItemsList()
        {
            listItems.ClearList();

            for (int i = 0; i < shoppingInfo.CharactersInfo.Count; i++)
            {
                CharacterShoppingInfo characterShoppingInfo = shoppingInfo.CharactersInfo[i];

                listItems.AddItem(characterShoppingInfo.IconFilename.Filename, LocalizationManager.Instance[characterShoppingInfo.Name],
                                  characterShoppingInfo.Name, characterShoppingInfo.Price, CoinIconFilename);

                // Disable it if we already bought it
                bool isPurchased = setupInfo.User.EconomyInfo.IsCharacterPurchased(characterShoppingInfo);
                // NumItems - 1 is the index of the entry just added, so the enabled flag has to be
                // set right after AddItem. For example, on the third character NumItems is 3 and
                // index 2 is set. Sorting by price happens only after the loop, in FillItemsList.
                listItems.SetItemEnabled(listItems.NumItems - 1, !isPurchased);
            }
        }

        private void FillCostumesItemsList()
        {
        }

        /// <summary>
        /// Same steps as FillCharactersItemsList, but it reads ItemsInfo and checks ownership with
        /// IsItemPurchased.
        /// </summary>
        private void FillDressItemsList()
        {
            listItems.ClearList();
            for (int i = 0; i < shoppingInfo.ItemsInfo.Count; i++)
            {
                ItemShoppingInfo itemShoppingInfo = shoppingInfo.ItemsInfo[i];

                listItems.AddItem(itemShoppingInfo.IconFilename.Filename, LocalizationManager.Instance[itemShoppingInfo.Name],
                                  itemShoppingInfo.Name, itemShoppingInfo.Price, CoinIconFilename);

                // Disable it if we already bought it
                bool isPurchased = setupInfo.User.EconomyInfo.IsItemPurchased(itemShoppingInfo);
                listItems.SetItemEnabled(listItems.NumItems - 1, !isPurchased);
            }
        }
        
        /// <summary>
        /// A non-null purchaseItem means a purchase is pending, and showingMessageBox means a box
        /// is on screen. When the two disagree, the box is opened or closed to match, so a
        /// selection or a button press takes visible effect on the next frame.
        /// </summary>
        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);

            // Show or hide the message box
            if (!showingMessageBox && purchaseItem != null)
            {
                ShowMessageBox();
            }
            else if (showingMessageBox && purchaseItem == null)
            {
                HideMessageBox();
            }
        }

        /// <summary>
        /// Disables the button before anything else so it cannot be pressed again. It then records
        /// the like in the economy info and saves the user data. RefreshCredits runs last so the
        /// label shows the credit count after that change.
        /// </summary>
        public void PlayerLikeUsOnFacebookButton()
        {
            likeOnFacebookButton.Enabled = false;
            setupInfo.User.EconomyInfo.PlayerLikeUsOnFacebook();
            setupInfo.User.SaveUserData();
            RefreshCredits();
        }

        private string GetRealMoneyCostFromTier(int tier)
        {
            return "Not defined";
        }

        /// <summary>
        /// Writes the current credit count from the user's economy info into the credits label.
        /// Callers run it after anything that may change the balance.
        /// </summary>
        private void RefreshCredits()
        {
            creditsLabel.Text = setupInfo.User.EconomyInfo.Credits.ToString();
        }

        /// <summary>
        /// Casts purchaseItem to the concrete type for the current category. This cast matches
        /// because OnItemSelected uses the same ShopItemType to choose which lookup fills
        /// purchaseItem.
        /// </summary>
        private void ShowMessageBox()
        {
            switch (ShopItemType)
            {
                case ShopItemType.Credits:
                    ShowMessageBoxCredtisPurchase((CreditsShoppingInfo) purchaseItem);
                    break;
                case ShopItemType.Characters:
                    ShowMessageBoxCharacterPurchase((CharacterShoppingInfo) purchaseItem);
                    break;
                case ShopItemType.Items:
                    ShowMessageBoxItemPurchase((ItemShoppingInfo) purchaseItem);
                    break;
            }
        }

        /// <summary>
        /// The kind of box on screen is told only by which button is in the control list. Yes means
        /// the doubloon box and OK means a result box. Anything else, such as the in-progress box,
        /// which has neither button, is only logged.
        /// </summary>
        private void HideMessageBox()
        {
            // Decide which one is active
            if (IsControl(yesButton))
                HideDoubloonsMessageBox();
            else if (IsControl(okButton))
                HidePurchaseMessageBox();
            else
                Log.WriteErrorLine("What sort of message box have we got active?!");
        }

        /// <summary>
        /// Credits skip the yes/no step. The purchase starts at once, and a box with text only
        /// stays up until OnPurchaseOperationFinished swaps in a result box.
        /// </summary>
        private void ShowMessageBoxCredtisPurchase(CreditsShoppingInfo item)
        {
            PurchaseCurrentItem();
            ShowPurchaseUndergoingMessageBox();
        }

        /// <summary>
        /// Characters and items both use the shared doubloon confirmation box, given the entry's
        /// name key and price.
        /// </summary>
        private void ShowMessageBoxCharacterPurchase(CharacterShoppingInfo item)
        {
            ShowDoubloonsMessageBox(item.Name, item.Price);
        }

        private void ShowMessageBoxItemPurchase(ItemShoppingInfo item)
        {
            ShowDoubloonsMessageBox(item.Name, item.Price);
        }

        private void ShowDoubloonsMessageBox(string name, int price)
        {
            string line1 = LocalizationManager.Instance["ID_DO_YOU_WANT_TO_PURCHASE_"] + LocalizationManager.Instance[name];
            string line2 = LocalizationManager.Instance["ID_FOR_"] + price + " " + LocalizationManager.Instance["ID_DOUBLOONS"] + "?";
            messageBoxText1.Text = line1;
            messageBoxText2.Text = line2;

            listItems.Deactivate();
            if (backButton != null)
                backButton.Enabled = false;

            // Show the message box
            AddControl(messageBoxBg);
            AddControl(messageBoxText1);
            AddControl(messageBoxText2);
            AddControl(yesButton);
            AddControl(noButton);

            // Enabling yes makes Left and Right in OnKeyReleased switch focus between the two
            // buttons, starting from yes.
            yesButton.Enabled = true;
            noButton.Enabled = true;

            yesButton.GainFocus();

            // These handlers are attached on every showing and removed in HideDoubloonsMessageBox,
            // so each showing leaves exactly one subscription.
            yesButton.ButtonPressedEvent += OnYesButtonPressed;
            noButton.ButtonPressedEvent += OnNoButtonPressed;

            // Set last; from here Update waits for purchaseItem to become null before hiding the
            // box.
            showingMessageBox = true;
        }

        /// <summary>
        /// Reverses ShowDoubloonsMessageBox: it removes and disables the box controls, activates
        /// the list again with the current input type and detaches the yes/no handlers. Then it
        /// clears the flag so Update stops calling HideMessageBox.
        /// </summary>
        private void HideDoubloonsMessageBox()
        {
            // Hide the controls
            RemoveControl(messageBoxBg, true);
            RemoveControl(messageBoxText1, true);
            RemoveControl(messageBoxText2, true);
            RemoveControl(yesButton, true);
            RemoveControl(noButton, true);
            yesButton.Enabled = false;
            noButton.Enabled = false;

            listItems.Activate(activeInputType, false);
            if (backButton != null)
                backButton.Enabled = true;

            yesButton.ButtonPressedEvent -= OnYesButtonPressed;
            noButton.ButtonPressedEvent -= OnNoButtonPressed;

            showingMessageBox = false;
        }

        /// <summary>
        /// Shows only the background and text, with no buttons, and disables the list and back
        /// button. Nothing on this box clears purchaseItem; it stays until
        /// OnPurchaseOperationFinished replaces it.
        /// </summary>
        private void ShowPurchaseUndergoingMessageBox()
        {
            string line1 = LocalizationManager.Instance["ID_PURCHASE_OPERATION_UNDERGOING"];
            string line2 = "";
            messageBoxText1.Text = line1;
            messageBoxText2.Text = line2;

            listItems.Deactivate();
            if (backButton != null)
                backButton.Enabled = false;

            // Show the message box
            AddControl(messageBoxBg);
            AddControl(messageBoxText1);
            AddControl(messageBoxText2);

            showingMessageBox = true;
        }

        /// <summary>
        /// The IsControl guards are needed because this box usually follows the in-progress box,
        /// whose background and text lines are already in the control list. Only the missing
        /// controls are added, which here means the OK button.
        /// </summary>
        private void ShowPurchaseFinishedSuccessfullyMessageBox()
        {
            string line1 = LocalizationManager.Instance["ID_PURCHASE_OPERATION_FINISH_SUCCESSFULLY"];
            string line2 = "";
            messageBoxText1.Text = line1;
            messageBoxText2.Text = line2;

            listItems.Deactivate();
            if (backButton != null)
                backButton.Enabled = false;

            // Show the message box
            if (!IsControl(messageBoxBg))
                AddControl(messageBoxBg);
            if (!IsControl(messageBoxText1))
                AddControl(messageBoxText1);
            if (!IsControl(messageBoxText2))
                AddControl(messageBoxText2);
            if (!IsControl(okButton))
                AddControl(okButton);

            okButton.Enabled = true;

            // HidePurchaseMessageBox detaches this handler again when it removes the OK button.
            okButton.ButtonPressedEvent += OnOkButtonPressed;

            showingMessageBox = true;
        }

        /// <summary>
        /// Same steps as the success box but with the cancelled text. The guards let it follow the
        /// in-progress box without adding its controls twice.
        /// </summary>
        private void ShowPurchaseCancelledMessageBox()
        {
            string line1 = LocalizationManager.Instance["ID_PURCHASE_OPERATION_CANCELLED"];
            string line2 = "";
            messageBoxText1.Text = line1;
            messageBoxText2.Text = line2;

            listItems.Deactivate();
            if (backButton != null)
                backButton.Enabled = false;

            // Show the message box
            if (!IsControl(messageBoxBg))
                AddControl(messageBoxBg);
            if (!IsControl(messageBoxText1))
                AddControl(messageBoxText1);
            if (!IsControl(messageBoxText2))
                AddControl(messageBoxText2);
            if (!IsControl(okButton))
                AddControl(okButton);

            okButton.Enabled = true;

            okButton.ButtonPressedEvent += OnOkButtonPressed;

            showingMessageBox = true;
        }

        /// <summary>
        /// The OK cleanup runs only while OK is in the control list, so the handler is detached
        /// only when a result box attached it. Afterwards the list and back button work again.
        /// </summary>
        private void HidePurchaseMessageBox()
        {
            // Hide the controls
            RemoveControl(messageBoxBg, true);
            RemoveControl(messageBoxText1, true);
            RemoveControl(messageBoxText2, true);

            if (IsControl(okButton))
            {
                RemoveControl(okButton, true);
                okButton.Enabled = false;

                okButton.ButtonPressedEvent -= OnOkButtonPressed;
            }


            listItems.Activate(activeInputType, false);
            if (backButton != null)
                backButton.Enabled = true;

            showingMessageBox = false;
        }

        #endregion

        #region Functions to purchase
        /// <summary>
        /// Does nothing when nothing is selected. The `as` casts give null for a mismatched type,
        /// and the character and item branches check for that. Each purchase call returns whether
        /// it succeeded, and the result is only logged.
        /// </summary>
        private void PurchaseCurrentItem()
        {
            if (purchaseItem == null)
                return;

            switch (ShopItemType)
            {
                case ShopItemType.Credits:
                    {
                        CreditsShoppingInfo creditsInfo = purchaseItem as CreditsShoppingInfo;
                        PurchaseCreditsOption(creditsInfo);
                    }
                    break;
                case ShopItemType.Characters:
                    {
                        CharacterShoppingInfo characterInfo = purchaseItem as CharacterShoppingInfo;
                        if (characterInfo != null)
                        {
                            bool purchaseOk = setupInfo.User.EconomyInfo.PurchaseCharacter(characterInfo);
                            if (purchaseOk)
                                Log.WriteLine("Character " + characterInfo.Name + " purchased correctly");
                            else
                                Log.WriteErrorLine("Error purchasing " + characterInfo.Name);
                        }
                    }
                    break;
                case ShopItemType.Items:
                    {
                        ItemShoppingInfo itemInfo = purchaseItem as ItemShoppingInfo;
                        if (itemInfo != null)
                        {
                            bool purchaseOk = setupInfo.User.EconomyInfo.PurchaseItem(itemInfo);
                            if (purchaseOk)
                                Log.WriteLine("Item " + itemInfo.Name + " purchased correctly");
                            else
                                Log.WriteErrorLine("Error purchasing " + itemInfo.Name);
                        }
                    }
                    break;
            }

            // User data is saved once a category has been handled, whether or not the purchase
            // call succeeded.
            setupInfo.User.SaveUserData();
        }

        private void PurchaseCreditsOption(CreditsShoppingInfo creditsInfo)
        {
        }

        private void ShowNoAppStoreMessageBox()
        {
            string line1 = LocalizationManager.Instance["ID_APP_STORE_NOT_AVAILABLE_LINE_1"];
            string line2 = LocalizationManager.Instance["ID_APP_STORE_NOT_AVAILABLE_LINE_2"];
            messageBoxText1.Text = line1;
            messageBoxText2.Text = line2;

            listItems.Deactivate();

            // Show the message box
            AddControl(messageBoxBg);
            AddControl(messageBoxText1);
            AddControl(messageBoxText2);
        }

        #endregion

        #region Listener functions

        /// <summary>
        /// Ignored unless the keyboard is the active input type. Escape raises GoBackToStoreMain
        /// even while a box is shown.
        /// </summary>
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            if (activeInputType != InputType.Keyboard)
                return;

            if (args.key == Keys.Escape)
            {
                if (GoBackToStoreMain != null)
                    GoBackToStoreMain(this);
            }
            // Left and Right both toggle focus between yes and no, but only while yes is enabled,
            // which is while the doubloon box is up. With yes focused, either key moves focus to
            // no, and pressing again moves it back.
            if (args.key == Keys.Left || args.key == Keys.Right)
            {
                // Move the focus from one button to the other
                if (yesButton.Enabled)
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
            }
        }
        /// <summary>
        /// Goes on only when the numeric value of activeInputType equals the pressing gamepad's
        /// player index; presses from any other pad are dropped.
        /// </summary>
        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            if (GoBackToStoreMain != null)
                GoBackToStoreMain(this);
        }

        public void OnGoBackToStoreMain(object sender, EventArgs args)
        {
            if (GoBackToStoreMain != null)
                GoBackToStoreMain(this);
        }

        /// <summary>
        /// Maps the chosen entry's Id to its shopping info for the current category. A non-null
        /// result opens a box on the next Update. Costumes have no case, so purchaseItem is left as
        /// it was.
        /// </summary>
        public void OnItemSelected(object sender, StoreItem item)
        {
            switch (ShopItemType)
            {
                case ShopItemType.Credits:
                    purchaseItem = shoppingInfo.GetCreditsShoppingInfo(item.Id);
                    break;
                case ShopItemType.Characters:
                    purchaseItem = shoppingInfo.GetCharacterShoppingInfo(item.Id);
                    break;
                case ShopItemType.Items:
                    purchaseItem = shoppingInfo.GetItemShoppingInfo(item.Id);
                    break;
            }
        }

        /// <summary>
        /// The purchase reads purchaseItem, so it has to be cleared last. The list is refilled so
        /// the new entry shows as disabled, and the credits label is refreshed. Clearing
        /// purchaseItem lets Update close the box next frame.
        /// </summary>
        public void OnYesButtonPressed(object sender, EventArgs args)
        {
            // We bought the item, let's reload it
            PurchaseCurrentItem();
            FillItemsList();
            RefreshCredits();

            purchaseItem = null;
        }

        /// <summary>
        /// Clearing purchaseItem is all that is needed; Update sees no pending purchase and hides
        /// the doubloon box.
        /// </summary>
        public void OnNoButtonPressed(object sender, EventArgs args)
        {
            purchaseItem = null;
        }

        /// <summary>
        /// As with the no button, Update then calls HidePurchaseMessageBox on the next frame.
        /// </summary>
        public void OnOkButtonPressed(object sender, EventArgs args)
        {
            purchaseItem = null;
        }

        /// <summary>
        /// Public entry point for reporting how a credits purchase ended. It replaces the
        /// in-progress box with a success or cancelled box, and it refreshes the credits label in
        /// both cases.
        /// </summary>
        public void OnPurchaseOperationFinished(string productId, bool successful)
        {
            if (successful)
                ShowPurchaseFinishedSuccessfullyMessageBox();
            else
                ShowPurchaseCancelledMessageBox();

            RefreshCredits();
        }

        public void OnLikeInFacebook(object sender, EventArgs args)
        {
        }

        #endregion
    }
}

/*
 * Runs a menu screen where the player cycles through the skins, hats and face items they own, and
 * shows the result on a preview character drawn with its own orthographic camera. Each Activate
 * rebuilds the three owned lists from the user's purchases, finds the indexes that match the saved
 * character config, and creates the preview. Every press of an item button moves its index
 * forward, writes the new name into the user's config at once, and rebuilds the preview. Update
 * and Render drive the preview every frame, and SetHidingProportionToControls slides it in and out
 * with the controls. The back and shop actions only raise events for the owner of the screen to
 * handle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.GUI2D;
using Shared.Localization;
using Shared.Graphics;
using Shared.Input;
using System;
using System.Collections.Generic;
using EcoFishSetupInfo;
using Graphics;

namespace EcoFishFrontend
{
    public class ConfigurePlayerScreen:EcoFishScreen
    {
        /// <summary>
        /// Shared scale for buttons; in this screen only the store button uses it.
        /// </summary>
        public const float ButtonsScale = 1.0f;

        // ** Variables.
        private FocusManagement focusManagement;
        private ButtonWithText storeButton;
        private BackgroundShadowTextButton characterButton;
        private BackgroundShadowTextButton hatButton;
        private BackgroundShadowTextButton faceButton;
        private Button backButton;

        private EcoFishScreen screenToGoBackTo;

        /// <summary>
        /// Positions in ownedCharacters, ownedHats and ownedFaceItems. Index 0 is always the
        /// default entry, and the button handlers wrap with modulo, so the indexes stay inside
        /// their lists.
        /// </summary>
        private int selCharacterIndex;
        private int selHatIndex;
        private int selFaceItemIndex;

        /// <summary>
        /// Stays null until the first Activate calls UpdateCharacterSample, so Update and Render
        /// must not run before Activate.
        /// </summary>
        private Character sampleCharacter;
        private MegaTexture megaTexture;
        private MegaTextureBatch batchRenderer;
        private BasicEffect effect;
        private OrthographicCamera camera;
        private Vector3 fishPos;
        private ParticleSystemManager particlesManager;

        /// <summary>
        /// Entry 0 is always the default skin. Each Key is used both as a localization key and as
        /// the value saved to CurrentSkin.
        /// </summary>
        private List<PairStringCharRenderDesc> ownedCharacters = new List<PairStringCharRenderDesc>();
        /// <summary>
        /// Entry 0 of both item lists is one shared "none" entry whose Item is null, so the preview
        /// gets no extra part.
        /// </summary>
        private List<ItemShoppingInfo> ownedHats = new List<ItemShoppingInfo>();
        private List<ItemShoppingInfo> ownedFaceItems = new List<ItemShoppingInfo>();

        // ** Properties
        private Vector3 FishDefaultPos { get { return new Vector3(75, -15, 0); } }

        public EcoFishScreen ScreenToGoBackTo { get { return screenToGoBackTo; } set { screenToGoBackTo = value; } }

        // ** Public interface.
        public ConfigurePlayerScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
            InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Configure Player", backgroundScene)
        {
            string fontName = "Fonts/FrontendBigFont";

            AddDoubloonsToScreen();

            var buttonScales = new float[] { 1, 1, 1 };
            var fontColors = new Color[] { Color.White, new Color(255, 150, 64), new Color(255, 150, 64) };
            var titleLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont",
                LocalizationManager.Instance["ID_CONFIG_PLAYER"],
                Color.White, Color.Black, 2, new Vector2(0.5f, 0.1f), GUILocation.Center);
            base.AddControl(titleLabel);
            var charLabel = new ShadowTextLabel(this, fontName,
                LocalizationManager.Instance["ID_CHARACTER"] + ":",
                Color.White, Color.Black, 2, new Vector2(0.4f, 0.25f), GUILocation.TopRight);
            base.AddControl(charLabel);
            // Both item buttons start with placeholder text; GenerateCurrentConfig replaces it on
            // every Activate.
            characterButton = new BackgroundShadowTextButton(this, fontName, LocalizationManager.Instance["ID_DEFAULT"],
                buttonScales, fontColors, new Vector2(0.775f, 0.275f), "Frontend/Buttons/ItemMenu", new Vector2(0.275f, 0.06f), GUILocation.Center);
            base.AddControl(characterButton);
            var hatLabel = new ShadowTextLabel(this, fontName,
                LocalizationManager.Instance["ID_HAT"] + ":",
                Color.White, Color.Black, 2, new Vector2(0.4f, 0.40f), GUILocation.TopRight);
            base.AddControl(hatLabel);
            hatButton = new BackgroundShadowTextButton(this, fontName, LocalizationManager.Instance["ID_NONE"],
                buttonScales, fontColors, new Vector2(0.775f, 0.425f), "Frontend/Buttons/ItemMenu", new Vector2(0.275f, 0.06f), GUILocation.Center);
            base.AddControl(hatButton);
            var faceItemLabel = new ShadowTextLabel(this, fontName,
                LocalizationManager.Instance["ID_FACE_ITEM"] + ":",
                Color.White, Color.Black, 2, new Vector2(0.4f, 0.55f), GUILocation.TopRight);
            base.AddControl(faceItemLabel);
            faceButton = new BackgroundShadowTextButton(this, fontName, LocalizationManager.Instance["ID_NONE"],
                buttonScales, fontColors, new Vector2(0.775f, 0.575f), "Frontend/Buttons/ItemMenu", new Vector2(0.275f, 0.06f), GUILocation.Center);
            base.AddControl(faceButton);

            string[] storeButtonTextures = { "Frontend/Buttons/MainMenu/IconoStore", 
                    "Frontend/Buttons/MainMenu/IconoStorePressed",
                    "Frontend/Buttons/MainMenu/IconoStorePressed" };
            storeButton = new ButtonWithText(this, storeButtonTextures, new Vector2(0.75f, 0.85f), LocalizationManager.Instance["ID_SHOP"],
                new Vector2(0.50f, 1.025f), "Fonts/FrontendMediumFont", GUILocation.Center);
            storeButton.Scale = ButtonsScale;
            storeButton.TextScale = 0.8f;
            storeButton.ShadowTextDisplacement = 1;
            base.AddControl(storeButton);

            string[] backButtonTextures = { "Frontend/Buttons/iconoAtras", 
                    "Frontend/Buttons/iconoAtrasPressed",
                    "Frontend/Buttons/iconoAtrasPressed" };
            backButton = new Button(this, backButtonTextures, new Vector2(0.25f, 0.85f), GUILocation.Center);
            backButton.Scale = 0.7f;
            base.AddControl(backButton);

            // Sets where each control moves while the screen hides; the title and back button get
            // larger offsets than the rows between them.
            titleLabel.HidingOffset = new Vector2(0.0f, -1.2f);
            storeButton.HidingOffset = new Vector2(1.0f, 0.0f);
            charLabel.HidingOffset = new Vector2(0.0f, -1.0f);
            characterButton.HidingOffset = new Vector2(0.0f, -1.0f);
            hatLabel.HidingOffset = new Vector2(0.6f, 0.0f);
            hatButton.HidingOffset = new Vector2(1.0f, 0.0f);
            faceItemLabel.HidingOffset = new Vector2(0.0f, +1.0f);
            faceButton.HidingOffset = new Vector2(0.0f, +1.0f);
            backButton.HidingOffset = new Vector2(0.0f, 1.4f);

            // Handles focus for whichever input type Activate allows.
            focusManagement = new FocusManagement(inputManager);

            // Sample scene.
            effect = new BasicEffect(graphics);
            // Immediate mode and auto creation are switched on around the batch that the preview
            // renders through.
            megaTexture = new MegaTexture(graphics, 128, 128, 32);
            megaTexture.ImmediateMode = true;
            batchRenderer = new MegaTextureBatch(base.GraphicsDevice, effect, megaTexture);
            megaTexture.AutoCreation = true;

            // camera
            camera = new OrthographicCamera();
            camera.Center = Vector3.Zero;
            // The camera sits 100 units along +Z looking toward -Z, with Up along -Y, and shows a
            // view 300 units wide centred on the origin.
            camera.Distance = 100;
            camera.Direction = new Vector3(0, 0, -1);
            camera.Up = new Vector3(0, -1, 0);
            camera.Width = 300;

            // The particle canvas is centred on the origin and takes its size from the camera
            // extents as they are at this point.
            CanvasInfo canvasInfoAux = new CanvasInfo();
            canvasInfoAux.Left = -0.5f * camera.Width;
            canvasInfoAux.Width = camera.Width;
            canvasInfoAux.Top = -0.5f * camera.Height;
            canvasInfoAux.Height = camera.Height;

            particlesManager = new ParticleSystemManager(graphics, content, camera, canvasInfoAux);

            // Update the canvas size from the new aspect ratio.
            float ratio = ((float)windowRect.Width) / windowRect.Height;
            // Sets the height so the view keeps the window's aspect ratio. Example: a 1280x720
            // window gives a ratio of about 1.778, so Height is 168.75.
            camera.Height = 300 / ratio;

        }
        public override void Activate(InputType inputType)
        {
            // Only valid input type = Any or inputType.
            base.Activate(inputType);

            // Restricts input to the device that opened the screen, then resets focus to the
            // character button on each activation.
            focusManagement.RestrictInputType(true, inputType);
            storeButton.LoseFocus();
            characterButton.GainFocus();
            hatButton.LoseFocus();
            faceButton.LoseFocus();
            backButton.LoseFocus();

            // The lists are rebuilt on each activation, so purchases made in the store show up
            // when the player comes back.
            GenerateInitialInfo();

            // Let the screen start animating.
            fishPos = FishDefaultPos + new Vector3(200, 0, 0);
            // A zero-time update places the new preview before the first frame is drawn.
            sampleCharacter.Update(0, fishPos, -Vector3.UnitX, Vector3.UnitY);

        }
        protected override void RegisterCallbacks()
        {
            // Up and down on the focus manager cycle focus through this screen's prev/next
            // handlers.
            focusManagement.RegisterCallbacks(true);
            focusManagement.UseUpAndDownControls(true, OnSelectPrevControl, OnSelectNextControl);
            base.InputManager.KeyReleasedEvent += OnKeyReleased;
            // Both the B button and the Back button lead to the same go-back handler.
            base.InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            base.InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;

            characterButton.ButtonPressedEvent += OnChangeCharacterButton;
            hatButton.ButtonPressedEvent += OnChangeHatButton;
            faceButton.ButtonPressedEvent += OnChangeFaceButton;
            storeButton.ButtonPressedEvent += OnStoreButton;
            backButton.ButtonPressedEvent += OnGoBackToMenu;

        }
        protected override void UnregisterCallbacks()
        {
            focusManagement.RegisterCallbacks(false);
            focusManagement.UseUpAndDownControls(false, OnSelectPrevControl, OnSelectNextControl);
            base.InputManager.KeyReleasedEvent -= OnKeyReleased;
            base.InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            base.InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;

            characterButton.ButtonPressedEvent -= OnChangeCharacterButton;
            hatButton.ButtonPressedEvent -= OnChangeHatButton;
            faceButton.ButtonPressedEvent -= OnChangeFaceButton;
            storeButton.ButtonPressedEvent -= OnStoreButton;
            backButton.ButtonPressedEvent -= OnGoBackToMenu;
        }
        public event ScreenEventDelegate GoBackToMenu;
        public event ScreenEventDelegate GoToStore;

        // ** Overriden methods

        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);

            // The preview faces -X with Y as up, at the position the hiding animation last set.
            sampleCharacter.Update(elapsedInSecs, fishPos, -Vector3.UnitX, Vector3.UnitY);
        }
        public override void Render(float elapsedInSecs, RenderTarget2D target)
        {
            base.Render(elapsedInSecs, target);

            // No culling, so the preview's triangles are drawn whatever their winding.
            base.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            // Camera setup.
            camera.SetBasicEffect((BasicEffect)batchRenderer.Effect);

            sampleCharacter.Render(elapsedInSecs, camera);

            // Flush comes after the character's Render so its batched geometry is submitted within
            // this frame.
            batchRenderer.Flush();
        }
        protected override void SetHidingProportionToControls(float t)
        {
            base.SetHidingProportionToControls(t);
            // Only moves the preview while the screen is showing or shown. Example: t = 0.5 gives
            // X = 75 + 100 = 175.
            if ((State == ScreenState.Normal) || (State == ScreenState.Activating))
            {
                fishPos = FishDefaultPos + new Vector3(200 * t, 0, 0);
            }
        }
        // ** Protected methods
        protected void UpdateCharacterSample()
        {
            // Builds a new Character from the selected skin on every call. The face item is added
            // first and then the hat, and any "none" entry is skipped because its Item is null.
            sampleCharacter = new Character(base.GraphicsDevice, base.ContentManager, batchRenderer, particlesManager, ownedCharacters[selCharacterIndex].Value);
            var selFaceItemRenderData = ownedFaceItems[selFaceItemIndex].Item;
            if (selFaceItemRenderData != null) sampleCharacter.AddRenderPart(selFaceItemRenderData);
            var selHatRenderData = ownedHats[selHatIndex].Item;
            if (selHatRenderData != null) sampleCharacter.AddRenderPart(selHatRenderData);
        }
        protected void GenerateInitialInfo()
        {
            // Let's get those local variables out...
            var userConfig = setupInfo.User.CharacterConfig;
            var userEco = setupInfo.User.EconomyInfo;
            var playerSetupInfo = setupInfo.PlayerSetupInfo;
            var shoppingInfo = playerSetupInfo.ShoppingItemsInfo;

            // The order matters: the lists must exist before GenerateCurrentConfig maps the saved
            // names to indexes, and that must happen before the preview is built from those
            // indexes.
            GenerateOwnedCharacters(userEco, playerSetupInfo);
            GenerateOwnedItems(userEco, shoppingInfo);
            GenerateCurrentConfig(userConfig);
            UpdateCharacterSample();
        }
        protected void GenerateOwnedCharacters(UserEconomy economy, PlayerSetupInfo playerSetupInfo)
        {
            // Clearing keeps repeated activations from duplicating entries.
            ownedCharacters.Clear();

            // Add the default character.
            PairStringCharRenderDesc defPair = new PairStringCharRenderDesc(UserCharacterConfig.DefaultSkin, playerSetupInfo.RenderDesc);
            ownedCharacters.Add(defPair);

            // Purchased names with no matching skin are skipped without error; the same name
            // purchased twice would be listed twice.
            for (int i = 0; i < economy.CharactersPurchased.Count; ++i)
            {
                // An exception here would be way-acceptable.
                string characterName = economy.CharactersPurchased[i];
                CharacterRenderDesc skinDesc;
                if (playerSetupInfo.Skins.TryGetValue(characterName, out skinDesc) == true)
                {
                    PairStringCharRenderDesc newPair = new PairStringCharRenderDesc(characterName, skinDesc);
                    ownedCharacters.Add(newPair);
                }
            }
        }
        protected void GenerateOwnedItems(UserEconomy economy, ShoppingItemsInfo shoppingInfo)
        {
            // One instance serves as the "none" choice for both lists; its name is what gets saved
            // when nothing is worn.
            ItemShoppingInfo none = new ItemShoppingInfo();
            none.Name = UserCharacterConfig.DefaultItem;
            none.Item = null;
            ownedHats.Clear();
            ownedFaceItems.Clear();
            // And add the "None" hat.
            ownedHats.Add(none);
            ownedFaceItems.Add(none);

            for (int i = 0; i < economy.ItemsPurchased.Count; ++i)
            {
                ItemShoppingInfo info = shoppingInfo.GetItemShoppingInfo(economy.ItemsPurchased[i]);
                // Purchases that don't resolve are skipped, and resolved items of any type other
                // than Hat or Face are ignored.
                if (info == null) continue; // Oops!

                switch (info.ItemType)
                {
                    case ItemShoppingType.Hat: ownedHats.Add(info); break;
                    case ItemShoppingType.Face: ownedFaceItems.Add(info);  break;
                }
            }
        }
        protected void GenerateCurrentConfig(UserCharacterConfig charConfig)
        {
            // A saved name that is not in the list, for example a skin no longer owned, falls back
            // to index 0, which is the default skin or "none".
            selCharacterIndex = 0;
            for (int i = 0; i < ownedCharacters.Count; ++i)
            {
                if (ownedCharacters[i].Key == charConfig.CurrentSkin)
                {
                    selCharacterIndex = i;
                    break;
                }
            }
            selHatIndex = 0;
            for (int i = 0; i < ownedHats.Count; ++i)
            {
                if (ownedHats[i].Name == charConfig.HatItem)
                {
                    selHatIndex = i;
                    break;
                }
            }
            selFaceItemIndex = 0;
            for (int i = 0; i < ownedFaceItems.Count; ++i)
            {
                if (ownedFaceItems[i].Name == charConfig.FaceItem)
                {
                    selFaceItemIndex = i;
                    break;
                }
            }

            // Button captions are the localized forms of the selected names.
            characterButton.Text = LocalizationManager.Instance[ownedCharacters[selCharacterIndex].Key];
            hatButton.Text = LocalizationManager.Instance[ownedHats[selHatIndex].Name];
            faceButton.Text = LocalizationManager.Instance[ownedFaceItems[selFaceItemIndex].Name];

        }
        // ** Callbacks

        public void OnSelectNextControl()
        {
            // If more than one control reports focus, the last one in Controls order wins.
            IControl focused = null;
            foreach (IControl control in base.Controls)
            {
                if (control.Focus == true) focused = control;
            }

            // With nothing focused, focus goes to the character button instead of moving.
            if (focused == null)
            {
                characterButton.GainFocus();
                return;
            }
            int initialIndex = base.GetControlIndex(focused);

            focused.LoseFocus();

            // The search starts one step after the focused control and wraps. Example: with 8
            // controls and focus at 7, it starts at 0. Controls that opt out of gamepad iteration
            // are skipped, and the previously focused control can get focus back if it is the only
            // candidate.
            initialIndex = (initialIndex + 1) % Controls.Count;
            int currIndex = initialIndex;
            while (true)
            {
                IControl next = base.GetControl(currIndex);
                if ((next != null) && (next.IterateOverItWithTheGamePad == true))
                {
                    next.GainFocus();
                    break;
                }
                currIndex = (currIndex + 1) % Controls.Count;
                if (currIndex == initialIndex) break; // We have done a full iteration and have found no controller to use.
            }
        }
        public void OnSelectPrevControl()
        {
            IControl focused = null;
            foreach (IControl control in base.Controls)
            {
                if (control.Focus == true) focused = control;
            }

            if (focused == null)
            {
                characterButton.GainFocus();
                return;
            }
            int initialIndex = base.GetControlIndex(focused);

            focused.LoseFocus();

            // Steps backward and wraps: from index 0 the search starts at Controls.Count - 1.
            initialIndex = (initialIndex != 0 ? initialIndex - 1 : Controls.Count - 1);
            int currIndex = initialIndex;
            while (true)
            {
                IControl next = base.GetControl(currIndex);
                if ((next != null) && (next.IterateOverItWithTheGamePad == true))
                {
                    next.GainFocus();
                    break;
                }
                currIndex = (currIndex != 0 ? currIndex - 1 : Controls.Count - 1);
                if (currIndex == initialIndex) break; // We have done a full iteration and have found no controller to use.
            }
        }

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Escape is ignored unless the keyboard is the input type this screen was activated
            // with.
            if (activeInputType != InputType.Keyboard) return;
            // <ESC> goes back to the menu.
            if (args.key == Keys.Escape)
            {
                OnGoBackToMenu(sender, args);
            }
        }
        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // The cast relies on InputType's numeric values matching gamepad player indexes, so
            // only the pad that activated the screen can go back.
            Shared.Input.InputType inputType = (Shared.Input.InputType)args.playerIndex;
            if (activeInputType != inputType) return;

            OnGoBackToMenu(sender, args);
        }
        public void OnGoBackToMenu(object sender, EventArgs args)
        {
            // Raises GoBackToMenu if anyone subscribes; choices are already saved in the config by
            // the change handlers, so leaving needs no extra step.
            GoBackToMenu?.Invoke(this);
        }
        public void OnChangeCharacterButton(object sender, EventArgs args)
        {
            // Cycles forward and wraps. Example: with 3 owned skins, index 2 moves to 0. The
            // config is written immediately, with no confirm step.
            selCharacterIndex = (selCharacterIndex + 1) % ownedCharacters.Count;
            characterButton.Text = LocalizationManager.Instance[ownedCharacters[selCharacterIndex].Key];
            setupInfo.User.CharacterConfig.CurrentSkin = ownedCharacters[selCharacterIndex].Key;
            UpdateCharacterSample();
        }
        public void OnChangeHatButton(object sender, EventArgs args)
        {
            // Same cycle as for skins; reaching index 0 saves the "none" name, which removes the
            // hat from the preview.
            selHatIndex = (selHatIndex + 1) % ownedHats.Count;
            hatButton.Text = LocalizationManager.Instance[ownedHats[selHatIndex].Name];
            setupInfo.User.CharacterConfig.HatItem = ownedHats[selHatIndex].Name;
            UpdateCharacterSample();
        }
        public void OnChangeFaceButton(object sender, EventArgs args)
        {
            // Same cycle for face items; the rebuilt preview adds the face item before any hat.
            selFaceItemIndex = (selFaceItemIndex + 1) % ownedFaceItems.Count;
            faceButton.Text = LocalizationManager.Instance[ownedFaceItems[selFaceItemIndex].Name];
            setupInfo.User.CharacterConfig.FaceItem = ownedFaceItems[selFaceItemIndex].Name;
            UpdateCharacterSample();
        }
        public void OnStoreButton(object sender, EventArgs args)
        {
            // Raises GoToStore if anyone subscribes. When the store hands control back, Activate
            // rebuilds the owned lists.
            GoToStore?.Invoke(this);
        }


    }
}

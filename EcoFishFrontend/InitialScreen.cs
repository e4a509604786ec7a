using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

using EcoFishSetupInfo;
using Shared.Input;
using Shared.GUI2D;
using Shared.Localization;
using Shared.Utils;

namespace EcoFishFrontend
{
    /// <summary>
    /// Screen that appears before the main menu, where the user pushes A or selects her profile and saved game device.
    /// </summary>
    public class InitialScreen : EcoFishScreen
    {
        public enum ScreenState
        {
            WaitingForButtonPress,
            SigningInUser,
            SelectingStorage,
            Finished
        }

        public static string DefaultUserName = "user";

        private const float MinTimeToAllowAnotherExitMessageBox = 0.15f;

        public const float FadeInTime = 2.0f; // In seconds

        private StorageDevice device;
        private StorageContainer container;
        
        private ShadowTextLabel pressAToStartLabel;
        private ShadowTextLabel pressBToExitLabel;
        private Label aButtonLabel;
        private Label bButtonLabel;
        private float flashingTimer;
        private float fadeInTimer;
        private bool storageSelectorStarted;
        private float timerToAllowAnotherQuit;
        private ScreenState state = ScreenState.WaitingForButtonPress;
        public ScreenState State { get { return state; } }
        public string SignedInUserName { get; private set; }

        /// <summary>
        /// Indicates what type of player device a initial screen control is in progress.
        /// </summary>
        public InputType ActiveUserInputType { get; private set; }

        /// <summary>
        /// Gets the signed in user in the 1st player index.
        /// </summary>
        public SignedInGamer SignedInUser
        {
            get
            {
                PlayerIndex playerIndex = PlayerIndex.One;
                return XboxGamerUtils.FindSignedInGamer(playerIndex);
            }
        }

        /// <summary>
        /// Gets the StorageContainer opened by this screen
        /// <remarks>It can be null if no user is signed in or no drive is selected.</remarks>
        /// </summary>
        public StorageContainer StorageContainer
        {
            get { return container; }
        }

        /// <summary>
        /// Create a new InitialScreen.
        /// </summary>
        public InitialScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Initial Screen", backgroundScene)
        {
            // Keyboard is only a placeholder; each confirm handler overwrites it with the device
            // that actually started the screen before SetUpUser reads it.
            ActiveUserInputType = InputType.Keyboard; // Init to a default value to avoid crashes.

            // We need to set it to 0 to make sure that we have the first sign in event.
            // Because it will set it to > 0 if we have a sign in.
            ActivationTime = 0.0f;

            Label logo = new Label(this, "Frontend/Labels/Logo_First_Screen", new Vector2(0.5f, 0.35f),
                                   GUILocation.Center);
            AddControl(logo);

            // Create here the buttons and add them, but their positions will be set and fixed inmediately after.
            // The reason to do that is just to get their size and use it to calculate their positions.
            aButtonLabel = new Label(this, "Frontend/Labels/xboxControllerButtonABig", new Vector2(0.37f, 0.72f),
                                GUILocation.Center);
            AddControl(aButtonLabel);

            bButtonLabel = new Label(this, "Frontend/Labels/xboxControllerButtonB", new Vector2(0.414f, 0.873f),
                                GUILocation.Center);
            AddControl(bButtonLabel);

            pressAToStartLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_A_OR_ENTER_TO_START"],
                                                    Color.White, Color.Black, 2, new Vector2(0.5f, 0.725f), GUILocation.Center);
            AddControl(pressAToStartLabel);

            pressBToExitLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", LocalizationManager.Instance["ID_B_OR_ESC_TO_EXIT"],
                                                    Color.White, Color.Black, 2, new Vector2(0.5f, 0.875f), GUILocation.Center);
            AddControl(pressBToExitLabel);
        }

        public event ScreenEventDelegate ScreenFinishedEvent;
        public event ScreenEventDelegate QuitGameEvent;

        /// <summary>
        /// Class Destructor.
        /// </summary>
        ~InitialScreen()
        {
            // The finalizer detaches the static and input-manager handlers if the screen was never
            // deactivated.
            if (Active)
            {
                Deactivate();
            }
        }

        // Public Methods

        /****LOADING RESOURCES****/

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadResources()
        {
            base.LoadResources();
        }

        /// <summary>
        /// Get called when this screen will be the active screen.
        /// </summary>
        /// <param name="inputType">the type of input that activated this screen.</param>
        public override void Activate(InputType inputType)
        {
            // Initialize data members.
            // We set user name as default. If we have a sign in event, then we will change the user name.
            SignedInUserName = Environment.UserName;

            state = ScreenState.WaitingForButtonPress;
            storageSelectorStarted = false;

            // We register Callbacks only one time.
            if (!Active)
            {
                RegisterCallbacks(true);
            }

            // A container left from an earlier activation is released so a new one can take its
            // place.
            if (container != null && !container.IsDisposed)
            {
                container.Dispose();
                container = null;
            }

            // Init data controlling buttons flashing and fadein.
            flashingTimer = 0.0f;
            fadeInTimer = 0.0f;
            BackgroundImageColorMask = Color.Black;
            timerToAllowAnotherQuit = 0.0f;

            // Base method must be called at the end, because we need to code something before calling it.
            base.Activate(inputType);
        }

        ///<summary>
        /// Get called when some other Screen is going to be the foreground one.
        ///</summary>
        public override void Deactivate()
        {
            if (Active)
            {
                RegisterCallbacks(false);
            }

            base.Deactivate();
        }

        /// <summary>
        /// Update high level logic for the screen.
        /// </summary>
        /// <param name="elapsedInSecs">Elapsed time in seconds since last call.</param>
        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);

            // Input timers and the state machine advance only in the fully active state, not
            // during transitions.
            if (base.State != Shared.GUI2D.Screen.ScreenState.Normal)
            {
                // The rest of the update is for active state.
                return;
            }

            // This timer only grows while the screen is active, and Activate resets it to zero, so
            // a quit request needs at least MinTimeToAllowAnotherExitMessageBox seconds of active
            // time after each activation.
            timerToAllowAnotherQuit += elapsedInSecs;
            switch (state)
            {
                case ScreenState.WaitingForButtonPress:
                    UpdateWaitingForButtonPress(elapsedInSecs);
                    break;

                case ScreenState.SigningInUser:
                    // We can check signed in users every frame.
                    UpdateSigningInUser(elapsedInSecs);
                    break;

                case ScreenState.SelectingStorage:
                    UpdateSelectingStorage(elapsedInSecs);
                    break;

                case ScreenState.Finished:
                    UpdateFinished(elapsedInSecs);
                    break;
            }
        }

        /// <summary>
        /// Render the ui for this screen.
        /// </summary>
        /// <param name="elapsedInSecs">Elapsed time in seconds since last call.</param>
        /// <param name="finalRenderTarget">Not being used in this implementation.</param>
        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            RenderBackground(elapsedInSecs);

            SpriteBatch.Begin();
            foreach (var control in Controls)
                control.Render(elapsedInSecs);
            SpriteBatch.End();
        }

        // Update code for each state
        private void UpdateWaitingForButtonPress(float elapsedInSecs)
        {
            // Update fadeInTimer
            fadeInTimer += elapsedInSecs;
            // The mask climbs linearly from black to full brightness over FadeInTime and then
            // holds at 1, e.g. 0.5 s into a 2 s fade gives a mask of 0.25.
            float maskValue = Math.Min(1.0f, fadeInTimer / FadeInTime);
            BackgroundImageColorMask = new Color(maskValue, maskValue, maskValue);

            // Do the flashing stuff
            // We reset the timer to 1 second
            flashingTimer += elapsedInSecs;
            // A loop rather than a single subtraction keeps the timer inside [0, 1] even after a
            // long frame, e.g. an elapsed time of 2.4 s leaves 0.4.
            while (flashingTimer > 1.0f)
            {
                flashingTimer--;
            }

            // With the timer wrapped into [0, 1], the prompt is shown for the first half of every
            // second and hidden for the second half, e.g. at 1.3 s the timer is 0.3 and the label
            // is visible, at 1.7 s it is 0.7 and hidden.
            pressAToStartLabel.Visible = (flashingTimer <= 0.5f) ? true : false;
            aButtonLabel.Visible = (flashingTimer <= 0.5f) ? true : false;
        }

        private void UpdateSigningInUser(float elapsedInSecs)
        {
            if (!Guide.IsVisible)
            {
                // Since the taskmanager doesn't receive the selectdevice result, cancelling the select device dialog
                // will leave the state at this state forever. So we detect if we have canceled, so we have to reset the whole state.
                device = null;
                container = null;
            }
        }

        private void UpdateSelectingStorage(float elapsedInSecs)
        {
            if (!storageSelectorStarted)
            {
                StartSelectingStorageDevice();
            }
        }

        private void UpdateFinished(float elapsedInSecs)
        {
            // Finished is not left here, so the user is set up again and the event fires again on
            // every active frame until the owner deactivates or replaces this screen.
            SetUpUser();
            // If there is a callback, call it.
            if (ScreenFinishedEvent != null)
            {
                ScreenFinishedEvent(this);
            }
        }

        // Helper methods

        // Register game event system callbacks
        private void RegisterCallbacks(bool register)
        {
            if (register)
            {
                InputManager.KeyReleasedEvent += OnKeyReleased;
                InputManager.AGamePadButtonReleasedEvent += OnGamePadAButtonReleased;
                InputManager.BGamePadButtonReleasedEvent += OnGamePadBButtonReleased;
                InputManager.StartGamePadButtonReleasedEvent += OnGamePadStartButtonReleased;
                SignedInGamer.SignedIn += OnSignIn;
                SignedInGamer.SignedOut += OnSignOut;
            }
            else
            {
                InputManager.KeyReleasedEvent -= OnKeyReleased;
                InputManager.AGamePadButtonReleasedEvent -= OnGamePadAButtonReleased;
                InputManager.BGamePadButtonReleasedEvent -= OnGamePadBButtonReleased;
                InputManager.StartGamePadButtonReleasedEvent -= OnGamePadStartButtonReleased;
                SignedInGamer.SignedIn -= OnSignIn;
                SignedInGamer.SignedOut -= OnSignOut;
            }
        }

        private void StartSignInProcess()
        {
            // Sign-in is skipped entirely: the state goes straight to SelectingStorage, and the
            // next Update then runs the storage step, which finishes at once.
            state = ScreenState.SelectingStorage;
        }

        private void SignedIn()
        {
            SignedInGamer user = SignedInUser;
            if (user == null)
            {
                device = null;
                container = null;
                state = ScreenState.Finished;
                // With no gamer signed in at player index one, a fixed name is used and the flow
                // finishes without any storage device.
                SignedInUserName = "User";
            }
            else
            {
                SignedInUserName = user.Gamertag;
                state = ScreenState.SelectingStorage;
                StartSelectingStorageDevice();
            }
        }

        private void StartSelectingStorageDevice()
        {
            // The flag makes sure the selector runs only once per activation, even though both
            // Update and SignedIn can call it.
            if (!storageSelectorStarted)
            {
                storageSelectorStarted = true;
                StorageDeviceSelected();
            }
        }

        private void StorageDeviceSelected()
        {
            // Just set state to Finished since we don't open a storage device.
            state = ScreenState.Finished;
        }

        private void SetUpUser()
        {
            // A new UserInfo is built each time, so the input type and name must be final before
            // this runs; its data is loaded before the inventory is checked against the shop
            // items.
            setupInfo.User = new UserInfo(ActiveUserInputType);
            setupInfo.User.Name = SignedInUserName;
            setupInfo.User.LoadUserData();
            setupInfo.User.CheckInventory(setupInfo.PlayerSetupInfo.ShoppingItemsInfo);
        }

        ////////////// Event Callbacks ///////////////

        /// <summary>
        /// Reveive notification when a key is pressed.
        /// </summary>
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            if (!Active)
                return;

            if (args.key == Keys.Enter && state == ScreenState.WaitingForButtonPress)    // Hardcoded Enter key as A key Pressed
            {
                ActiveUserInputType = InputType.Keyboard;
                // SigningInUser is set only for a moment here, because StartSignInProcess moves
                // straight on to SelectingStorage.
                state = ScreenState.SigningInUser;
                StartSignInProcess();
            }
            else if (args.key == Keys.Escape && state == ScreenState.WaitingForButtonPress &&
                     timerToAllowAnotherQuit >= MinTimeToAllowAnotherExitMessageBox)
            {
                if (QuitGameEvent != null)
                {
                    QuitGameEvent(this);
                }
            }
        }

        public void OnGamePadAButtonReleased(object sender, GamePadEventArgs args)
        {
            if (!Active)
                return;

            if (state == ScreenState.WaitingForButtonPress)
            {
                ActiveUserInputType = args.playerIndex;
                state = ScreenState.SigningInUser;
                StartSignInProcess();
            }
        }

        public void OnGamePadBButtonReleased(object sender, GamePadEventArgs args)
        {
            // Unlike the other handlers this one has no Active check, so it relies on the state
            // and the quit timer alone to ignore presses.
            if (state == ScreenState.WaitingForButtonPress &&
                     timerToAllowAnotherQuit >= MinTimeToAllowAnotherExitMessageBox)
            {
                if (QuitGameEvent != null)
                {
                    QuitGameEvent(this);
                }
            }
        }

        public void OnGamePadStartButtonReleased(object sender, GamePadEventArgs args)
        {
            if (!Active)
                return;

            if (state == ScreenState.WaitingForButtonPress)
            {
                ActiveUserInputType = args.playerIndex;
                state = ScreenState.SigningInUser;
                StartSignInProcess();
            }
        }

        public void OnSignIn(object sender, SignedInEventArgs args)
        {
            // A sign-in event only matters once the player has confirmed; while the prompt is
            // still waiting it is ignored, and the name stays as set in Activate.
            if (SignedInUser != null && state != ScreenState.WaitingForButtonPress)
            {
                SignedIn();
            }
        }

        public void OnSignOut(object sender, SignedOutEventArgs args)
        {
            // Do nothing. It looks like we don't really need to do anything, but it seems sensible to provide a delegate in any case.
        }

        public void FinishedSelectingStorage(IAsyncResult result)
        {
        }
        
        public void FinishedOpeningContainer(IAsyncResult result)
        {
        }
    }
}

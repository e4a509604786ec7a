using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.Utils;
using Shared.GUI2D;
using Microsoft.Xna.Framework.Storage;
using Shared.Input;
using Shared.Localization;
using EcoFishSetupInfo;

namespace EcoFishFrontend
{
    /// <summary>
    /// Represents the postcards rewards screen
    /// </summary>
    public class PostcardsRewardsScreen : EcoFishScreen
    {
        #region CONSTS

        /// <summary>
        /// Buttons scale
        /// </summary>
        public const float ButtonsScale = 1.25f;

        #endregion CONSTS

        /// <summary>
        /// Left postcard button
        /// </summary>
        private RewardButton postcard1Button;

        /// <summary>
        /// Middle postcard button
        /// </summary>
        private RewardButton postcard2Button;

        /// <summary>
        /// Right postcard button
        /// </summary>
        private RewardButton postcard3Button;

        /// <summary>
        /// Back to extras button
        /// </summary>
        private Button backButton;

        /// <summary>
        /// The label to show when the postcard is not unlocked
        /// </summary>
        private ShadowTextLabel needToUnlockLabel;

        /// <summary>
        /// Event called when user goes back to extras
        /// </summary>
        public event ScreenEventDelegate GoBackToExtras;

        /// <summary>
        /// Event called when user go to postcard screen
        /// </summary>
        public event ScreenEventDelegate GoToPostcardScreen;

        /// <summary>
        /// Shortcut for user rewards info
        /// </summary>
        private RewardsInfo UserRewardsInfo
        {
            // Returns null instead of throwing when setup or user data is absent, so the postcard
            // handlers can treat that case as locked.
            get
            {
                if (setupInfo != null && setupInfo.User != null)
                {
                    return setupInfo.User.RewardsInfo;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The constructor for the postcards rewards screen
        /// </summary>
        /// <param name="content">The content manager</param>
        /// <param name="graphics">The graphics manager</param>
        /// <param name="spriteBatch">An already created sprite batch</param>
        /// <param name="inputManager">The input manager</param>
        /// <param name="windowRect">The window rectangle</param>
        /// <param name="setupInfo">The game setup info</param>
        public PostcardsRewardsScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, SimpleBgScene backgroundScene) :
            base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Game Mode Screen", backgroundScene)
        {
            // Title
            ShadowTextLabel title = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_POSTCARDS"], Color.White, Color.Black, 2, new Vector2(0.5f, 0.1f), GUILocation.Center);
            AddControl(title);

            // Postcard 1
            string[] imageFilenames = { "Frontend/Buttons/Postcards/IconoPostcards2", "Frontend/Buttons/Postcards/IconoPostcards2_pressed", "Frontend/Buttons/Postcards/IconoPostcards2_pressed" };
            // The pressed image is used twice in the array, presumably for both pressed and
            // focused states; the blocked image is shown while Locked is true.
            postcard1Button = new RewardButton(this, imageFilenames, "Frontend/Buttons/Postcards/IconoPostcards_blocked", new Vector2(0.25f, 0.525f), GUILocation.Center);
            postcard1Button.Scale = ButtonsScale;
            AddControl(postcard1Button);
            // Postcard 2
            imageFilenames = new string[] { "Frontend/Buttons/Postcards/IconoPostcards3", "Frontend/Buttons/Postcards/IconoPostcards3_pressed", "Frontend/Buttons/Postcards/IconoPostcards3_pressed" };
            // The middle card sits slightly higher (0.475 against 0.525) than the outer two,
            // giving the row a small arch.
            postcard2Button = new RewardButton(this, imageFilenames, "Frontend/Buttons/Postcards/IconoPostcards_blocked", new Vector2(0.5f, 0.475f), GUILocation.Center);
            postcard2Button.Scale = ButtonsScale;
            AddControl(postcard2Button);
            // Postcard 3
            imageFilenames = new string[] { "Frontend/Buttons/Postcards/IconoPostcards1", "Frontend/Buttons/Postcards/IconoPostcards1_pressed", "Frontend/Buttons/Postcards/IconoPostcards1_pressed" };
            postcard3Button = new RewardButton(this, imageFilenames, "Frontend/Buttons/Postcards/IconoPostcards_blocked", new Vector2(0.75f, 0.525f), GUILocation.Center);
            postcard3Button.Scale = ButtonsScale;
            AddControl(postcard3Button);

            // Label
            needToUnlockLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", LocalizationManager.Instance["ID_POSTCARD_NOT_UNLOCKED"], Color.Red, Color.Black, 1, new Vector2(0.5f, 0.7f), GUILocation.Center);
            // Hidden until an attempt to open a locked postcard; Activate hides it again so a
            // warning never carries over between visits.
            needToUnlockLabel.Visible = false;
            AddControl(needToUnlockLabel);

            // Animations
            title.HidingOffset = new Vector2(0f, -1.2f);
            // The side cards slide in diagonally from their own sides and the middle one drops
            // from above, matching their positions on screen.
            postcard1Button.HidingOffset = new Vector2(-0.75f, 0.25f);
            postcard2Button.HidingOffset = new Vector2(0f, -1f);
            postcard3Button.HidingOffset = new Vector2(0.75f, 0.25f);
            needToUnlockLabel.HidingOffset = new Vector2(0f, 0.75f);

            // Back Button
            imageFilenames = new string[] { "Frontend/Buttons/iconoAtras", "Frontend/Buttons/iconoAtrasPressed", "Frontend/Buttons/iconoAtrasPressed" };
            backButton = new Button(this, imageFilenames, new Vector2(0.5f, 0.9f), GUILocation.Center);
            backButton.Scale = 0.7f;
            AddControl(backButton);
            // Animation
            backButton.HidingOffset = new Vector2(0f, 1f);
        }

        #region Show and Hide

        /// <summary>
        /// Activates the postcards rewards screen
        /// </summary>
        /// <param name="inputType">The input type used for this activation</param>
        public override void Activate(InputType inputType)
        {
            // Base activation runs first so activeInputType and the control states are set before
            // focus and lock flags are adjusted.
            base.Activate(inputType);
            // No critical label
            needToUnlockLabel.Visible = false;

            // Select the control by default if not selected
            bool selectDefaultControl = true;
            // Stops at the first focused control and re-applies its focus, so returning to this
            // screen keeps the card that was chosen before.
            for (int i = 0; i < Controls.Count && selectDefaultControl != false; i++)
            {
                if (Controls[i].Focus)
                {
                    selectDefaultControl = false;
                    Controls[i].GainFocus();
                }
            }
            // Set the locked setting into the postcards
            RewardsInfo rewardsInfo = setupInfo.User.RewardsInfo;
            postcard1Button.Locked = !rewardsInfo.PostcardsUnlocked[0];
            postcard2Button.Locked = !rewardsInfo.PostcardsUnlocked[1];
            postcard3Button.Locked = !rewardsInfo.PostcardsUnlocked[2];

            // Set the default control
            if (selectDefaultControl)
            {
                // Only when nothing had focus; the first card gets focus even if it is locked.
                postcard1Button.GainFocus();
            }
            
        }

        /// <summary>
        /// Desactivates current screen. You have to register Again the callbacks if
        /// you want to make the activate and deactivate again
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
        }

        /// <summary>
        /// Register some callbacks
        /// </summary>
        protected override void RegisterCallbacks()
        {
            // Each += here must be matched by a -= in UnregisterCallbacks, or a handler stays
            // attached and runs more than once after reactivation.
            InputManager.KeyReleasedEvent += OnKeyReleased;
            // B and Back both lead to the same handler, so either gamepad button returns to
            // extras.
            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            // Buttons
            postcard1Button.ButtonPressedEvent += OnPostcard1ButtonPressed;
            postcard2Button.ButtonPressedEvent += OnPostcard2ButtonPressed;
            postcard3Button.ButtonPressedEvent += OnPostcard3ButtonPressed;
            backButton.ButtonPressedEvent += OnGoBackToExtras;
        }

        /// <summary>
        /// Unregister some callbacks
        /// </summary>
        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            // Buttons
            postcard1Button.ButtonPressedEvent -= OnPostcard1ButtonPressed;
            postcard2Button.ButtonPressedEvent -= OnPostcard2ButtonPressed;
            postcard3Button.ButtonPressedEvent -= OnPostcard3ButtonPressed;
            backButton.ButtonPressedEvent -= OnGoBackToExtras;
        }

        #endregion Show and Hide

        #region Events

        /// <summary>
        /// Manages the input control
        /// </summary>
        public void OnSelectNextControl()
        {
            // Select the next selectable control starting at the focused one
            IControl focusedControl = null;
            // If more than one control reports focus, the last one in Controls wins.
            foreach (IControl control in Controls)
            {
                if (control.Focus)
                {
                    focusedControl = control;
                }
            }
            // Select the first control if none selected
            if (focusedControl == null)
            {
                postcard1Button.GainFocus();
                return;
            }
            // Else select the next
            else
            {
                int fromIndex = GetControlIndex(focusedControl);
                focusedControl.LoseFocus();
                // The search wraps around the end of the list; for example, with 6 controls and
                // focus at index 5, it restarts at 0.
                fromIndex = (fromIndex + 1) % Controls.Count;
                int toIndex = fromIndex;
                IControl control;
                do
                {
                    control = GetControl(toIndex);
                    if (control != null)
                    {
                        // Only select it if can be selectected on Gamepad
                        if (control.IterateOverItWithTheGamePad == true)
                        {
                            control.GainFocus();
                            break;
                        }
                    }
                    toIndex = (toIndex + 1) % Controls.Count;
                }
                while (toIndex != fromIndex);
            }
        }

        /// <summary>
        /// Manages the input control previously
        /// </summary>
        public void OnSelectPrevControl()
        {
            // Select the prev selectable control starting at the focused one
            IControl focusedControl = null;
            foreach (IControl control in Controls)
            {
                if (control.Focus)
                {
                    focusedControl = control;
                }
            }
            // Select the first control if none selected
            if (focusedControl == null)
            {
                postcard1Button.GainFocus();
                return;
            }
            // Else select the previous
            else
            {
                int fromIndex = GetControlIndex(focusedControl);
                focusedControl.LoseFocus();
                // Wraps backwards: from index 0 the search continues at the last control,
                // Controls.Count - 1.
                fromIndex = (fromIndex != 0) ? fromIndex - 1 : Controls.Count - 1;
                int toIndex = fromIndex;
                IControl control;
                do
                {
                    control = GetControl(toIndex);
                    if (control != null)
                    {
                        // Only select it if can be selectected on Gamepad
                        if (control.IterateOverItWithTheGamePad == true)
                        {
                            control.GainFocus();
                            break;
                        }
                    }
                    toIndex = (toIndex != 0) ? toIndex - 1 : Controls.Count - 1;
                }
                while (toIndex != fromIndex);
            }
        }

        /// <summary>
        /// The user had pressed the back button
        /// </summary>
        /// <param name="sender">Message sender</param>
        /// <param name="args">Key event args</param>
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Escape only counts when the screen was activated by keyboard, so a key press does
            // not back out of a gamepad session.
            if (activeInputType != InputType.Keyboard)
            {
                return;
            }
            if (args.key == Keys.Escape)
            {
                OnGoBackToExtras(sender, args);
            }
        }

        /// <summary>
        /// The user had pressed the back button
        /// </summary>
        /// <param name="sender">Message sender</param>
        /// <param name="args">Gamepad event args</param>
        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // Relies on the InputType values for gamepads matching PlayerIndex numbers, so only
            // the pad that activated the screen can go back.
            if ((int)activeInputType != (int)args.playerIndex)
            {
                return;
            }
            OnGoBackToExtras(sender, args);
        }

        /// <summary>
        /// The user pressed back to extras button
        /// </summary>
        /// <param name="sender">The message sender</param>
        /// <param name="args">Event params</param>
        public void OnGoBackToExtras(object sender, EventArgs args)
        {
            if (GoBackToExtras != null)
            {
                GoBackToExtras(this);
            }
        }

        /// <summary>
        /// On postcard 1 button pressed, checks if the postcard is unlocked
        /// </summary>
        /// <param name="sender">Message sender</param>
        /// <param name="args">Event args</param>
        public void OnPostcard1ButtonPressed(object sender, EventArgs args)
        {
            // Null rewards data or an array that is too short counts as locked rather than
            // throwing.
            if (UserRewardsInfo == null || UserRewardsInfo.PostcardsUnlocked.Length < 1 || !UserRewardsInfo.PostcardsUnlocked[0])
            {
                needToUnlockLabel.Visible = true;
            }
            else
            {
                // Load level set 1
                setupInfo.LevelSet = 0;
                // Go to the postcard screen
                if (GoToPostcardScreen != null)
                {
                    GoToPostcardScreen(this);
                }
            }
        }

        /// <summary>
        /// On postcard 2 button pressed, checks if the postcard is unlocked
        /// </summary>
        /// <param name="sender">Message sender</param>
        /// <param name="args">Event args</param>
        public void OnPostcard2ButtonPressed(object sender, EventArgs args)
        {
            if (UserRewardsInfo == null || UserRewardsInfo.PostcardsUnlocked.Length < 2 || !UserRewardsInfo.PostcardsUnlocked[1])
            {
                needToUnlockLabel.Visible = true;
            }
            else
            {
                needToUnlockLabel.Visible = false;
                // Load level set 2
                setupInfo.LevelSet = 1;
                // Go to the postcard screen
                if (GoToPostcardScreen != null)
                {
                    GoToPostcardScreen(this);
                }
            }
        }

        /// <summary>
        /// On postcard 3 button pressed, checks if the postcard is unlocked
        /// </summary>
        /// <param name="sender">Message sender</param>
        /// <param name="args">Event args</param>
        public void OnPostcard3ButtonPressed(object sender, EventArgs args)
        {
            if (UserRewardsInfo == null || UserRewardsInfo.PostcardsUnlocked.Length < 3 || !UserRewardsInfo.PostcardsUnlocked[2])
            {
                needToUnlockLabel.Visible = true;
            }
            else
            {
                needToUnlockLabel.Visible = false;
                // Load level set 3
                setupInfo.LevelSet = 2;
                // Go to the postcard screen
                if (GoToPostcardScreen != null)
                {
                    GoToPostcardScreen(this);
                }
            }
        }

        /// <summary>
        /// On postcard 4 button pressed, checks if the postcard is unlocked
        /// </summary>
        /// <param name="sender">Message sender</param>
        /// <param name="args">Event args</param>
        public void OnPostcard4ButtonPressed(object sender, EventArgs args)
        {
            // Handlers four and five follow the same pattern for indexes 3 and 4 and are never
            // attached to a button in RegisterCallbacks.
            if (UserRewardsInfo == null ||UserRewardsInfo.PostcardsUnlocked.Length < 4 || !UserRewardsInfo.PostcardsUnlocked[3])
            {
                needToUnlockLabel.Visible = true;
            }
            else
            {
                needToUnlockLabel.Visible = false;
                // Load level set 4
                setupInfo.LevelSet = 3;
                // Go to the postcard screen
                if (GoToPostcardScreen != null)
                {
                    GoToPostcardScreen(this);
                }
            }
        }

        /// <summary>
        /// On postcard 5 button pressed, checks if the postcard is unlocked
        /// </summary>
        /// <param name="sender">Message sender</param>
        /// <param name="args">Event args</param>
        public void OnPostcard5ButtonPressed(object sender, EventArgs args)
        {
            if (UserRewardsInfo == null || UserRewardsInfo.PostcardsUnlocked.Length < 5 || !UserRewardsInfo.PostcardsUnlocked[4])
            {
                needToUnlockLabel.Visible = true;
            }
            else
            {
                needToUnlockLabel.Visible = false;
                // Load level set 5
                setupInfo.LevelSet = 4;
                // Go to the postcard screen
                if (GoToPostcardScreen != null)
                {
                    GoToPostcardScreen(this);
                }
            }
        }

        #endregion Events
    }
}

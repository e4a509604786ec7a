/*
 * Shows a grid-like ring of eight enemy info buttons, a back button and a hidden "not unlocked"
 * label, and turns presses on them into screen-change events. The constructor builds and places
 * every control once. Each time the screen is shown, Activate restores focus and refreshes each
 * button's lock state from the user's rewards flags. RegisterCallbacks and UnregisterCallbacks
 * wire keyboard, gamepad and button events as a matched pair. An unlocked enemy press stores that
 * enemy's index (0 to 7) in setupInfo.LevelSet before raising GoToEnemyInfoScreen, while Escape,
 * B, Back or the back button raise GoBackToExtras.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Shared.GUI2D;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Shared.Graphics;
using Shared.Input;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using EcoFishSetupInfo;
using Shared.Localization;

namespace EcoFishFrontend
{
    /// <summary>
    /// Enemies Info Screen
    /// </summary>
    public class EnemiesInfoRewardsScreen : EcoFishScreen
    {
        /// <summary>
        /// Scale for the enemy buttons
        /// </summary>
        public const float ButtonsScale = 1.0f;

        #region Members

        /// <summary>
        /// Enemy Button
        /// </summary>
        private RewardButton enemyInfo1Button;

        /// <summary>
        /// Enemy Button
        /// </summary>
        private RewardButton enemyInfo2Button;

        /// <summary>
        /// Enemy Button
        /// </summary>
        private RewardButton enemyInfo3Button;

        /// <summary>
        /// Enemy Button
        /// </summary>
        private RewardButton enemyInfo4Button;

        /// <summary>
        /// Enemy Button
        /// </summary>
        private RewardButton enemyInfo5Button;

        /// <summary>
        /// Enemy Button
        /// </summary>
        private RewardButton enemyInfo6Button;

        /// <summary>
        /// Enemy Button
        /// </summary>
        private RewardButton enemyInfo7Button;

        /// <summary>
        /// Enemy Button
        /// </summary>
        private RewardButton enemyInfo8Button;

        /// <summary>
        /// Back Button
        /// </summary>
        private Button backButton;

        /// <summary>
        /// Label displayed when the enemy popup is not unlocked
        /// </summary>
        private ShadowTextLabel needToUnlockLabel;
        #endregion

        /// <summary>
        /// User rewards info
        /// </summary>
        private RewardsInfo UserRewardsInfo
        {
            // Returns the user's rewards only when both setupInfo and its User exist, and null
            // otherwise, so the enemy handlers can treat a missing user the same as a locked entry
            // instead of throwing.
            get 
            {
                // The && short-circuits, so User is read only after setupInfo is known to be
                // non-null.
                if ((setupInfo != null) && (setupInfo.User != null))
                {
                    // The result is read again on every access and is not cached, so it always
                    // reflects the current user in setupInfo.
                    return setupInfo.User.RewardsInfo;
                }
                // A null here makes every enemy handler show the needToUnlockLabel and return
                // early.
                return null;
            }
        }

        #region Callbacks

        /// <summary>
        /// Go back to ExtrasScreen event
        /// </summary>
        public event ScreenEventDelegate GoBackToExtras;

        /// <summary>
        /// Go To the Enemy Popup event
        /// </summary>
        public event ScreenEventDelegate GoToEnemyInfoScreen;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="content">Content Manager</param>
        /// <param name="spriteBatch">Drawing objects</param>
        /// <param name="inputManager">InputManager</param>
        /// <param name="windowRect">Rectangle of the window on which we draw the game</param>
        /// <param name="setupInfo">Game Info</param>
        public EnemiesInfoRewardsScreen(
            ContentManager content,
            GraphicsDevice graphics,
            SpriteBatch spriteBatch,
            InputManager inputManager,
            Rectangle windowRect,
            GameSetupInfo setupInfo,
            SimpleBgScene backgroundScene)
            : base(
            content,
            graphics,
            spriteBatch,
            inputManager,
            windowRect,
            setupInfo,
            "Game Mode Screen",
            backgroundScene)
        {
            #region Controls

            //
            // Enemy Buttons
            //

            enemyInfo1Button = new RewardButton(this,
                                          new string[]
								            {
								                "Frontend/Buttons/Enemies/IconoEnemiesErizo",
								                "Frontend/Buttons/Enemies/IconoEnemiesErizo_pressed",
								                "Frontend/Buttons/Enemies/IconoEnemiesErizo_pressed"
								            },
                                            "Frontend/Buttons/Enemies/IconoEnemiesErizo_blocked",
                                          new Vector2(0.4f, 0.1f),
                                          GUILocation.Center);
            // Every enemy button takes the shared ButtonsScale constant, so changing that one
            // value resizes all eight together.
            enemyInfo1Button.Scale = ButtonsScale;
            // Positions are fractions between 0 and 1. Buttons 1 to 4 run down the left side at x
            // 0.4, 0.3, 0.3, 0.4, and buttons 5 to 8 run back up the right side at x 0.6, 0.7,
            // 0.7, 0.6, forming a ring around the screen centre.
            AddControl(enemyInfo1Button);

            // Like the other enemy buttons, this one takes three image paths with the last two
            // identical, plus a separate blocked image as the fourth argument.
            enemyInfo2Button = new RewardButton(this,
                                          new string[]
								            {
								                "Frontend/Buttons/Enemies/IconoEnemiesJelly",
								                "Frontend/Buttons/Enemies/IconoEnemiesJelly_pressed",
								                "Frontend/Buttons/Enemies/IconoEnemiesJelly_pressed"
								            },
                                            "Frontend/Buttons/Enemies/IconoEnemiesJelly_blocked",
                                          new Vector2(0.3f, 0.3f),
                                          GUILocation.Center);
            // Same scale as the other seven buttons.
            enemyInfo2Button.Scale = ButtonsScale;
            AddControl(enemyInfo2Button);

            // Button 3 sits at (0.3, 0.5), the lowest point on the left before the ring turns back
            // toward the bottom pair.
            enemyInfo3Button = new RewardButton(this,
                                          new string[]
								            {
								                "Frontend/Buttons/Enemies/IconoEnemiesCrab",
								                "Frontend/Buttons/Enemies/IconoEnemiesCrab_pressed",
								                "Frontend/Buttons/Enemies/IconoEnemiesCrab_pressed"
								            },
                                          "Frontend/Buttons/Enemies/IconoEnemiesCrab_blocked",
                                          new Vector2(0.3f, 0.5f),
                                          GUILocation.Center);
            enemyInfo3Button.Scale = ButtonsScale;
            AddControl(enemyInfo3Button);

            // Button 4 at (0.4, 0.7) and button 5 at (0.6, 0.7) form the bottom of the ring,
            // mirrored around x = 0.5.
            enemyInfo4Button = new RewardButton(this,
                                          new string[]
								            {
								                "Frontend/Buttons/Enemies/IconoEnemiesOctopuss",
								                "Frontend/Buttons/Enemies/IconoEnemiesOctopuss_pressed",
								                "Frontend/Buttons/Enemies/IconoEnemiesOctopuss_pressed"
								            },
                                            "Frontend/Buttons/Enemies/IconoEnemiesOctopuss_blocked",
                                          new Vector2(0.4f, 0.7f),
                                          GUILocation.Center);
            enemyInfo4Button.Scale = ButtonsScale;
            AddControl(enemyInfo4Button);

            enemyInfo5Button = new RewardButton(this,
                                          new string[]
								            {
								                "Frontend/Buttons/Enemies/IconoEnemiesKamikaze",
								                "Frontend/Buttons/Enemies/IconoEnemiesKamikaze_pressed",
								                "Frontend/Buttons/Enemies/IconoEnemiesKamikaze_pressed"
								            },
                                            "Frontend/Buttons/Enemies/IconoEnemiesKamikaze_blocked",
                                          new Vector2(0.6f, 0.7f),
                                          GUILocation.Center);
            enemyInfo5Button.Scale = ButtonsScale;
            AddControl(enemyInfo5Button);

            // Button 6 mirrors button 3 across x = 0.5: 0.3 becomes 0.7 at the same height 0.5.
            enemyInfo6Button = new RewardButton(this,
                                          new string[]
								            {
								                "Frontend/Buttons/Enemies/IconoEnemiesBomber",
								                "Frontend/Buttons/Enemies/IconoEnemiesBomber_pressed",
								                "Frontend/Buttons/Enemies/IconoEnemiesBomber_pressed"
								            },
                                            "Frontend/Buttons/Enemies/IconoEnemiesBomber_blocked",
                                          new Vector2(0.7f, 0.5f),
                                          GUILocation.Center);
            enemyInfo6Button.Scale = ButtonsScale;
            AddControl(enemyInfo6Button);

            enemyInfo7Button = new RewardButton(this,
                                          new string[]
								            {
								                "Frontend/Buttons/Enemies/IconoEnemiesHunter",
								                "Frontend/Buttons/Enemies/IconoEnemiesHunter_pressed",
								                "Frontend/Buttons/Enemies/IconoEnemiesHunter_pressed"
								            },
                                            "Frontend/Buttons/Enemies/IconoEnemiesHunter_blocked",
                                          new Vector2(0.7f, 0.3f),
                                          GUILocation.Center);
            enemyInfo7Button.Scale = ButtonsScale;
            AddControl(enemyInfo7Button);

            // Button 8 mirrors button 1: (0.4, 0.1) becomes (0.6, 0.1), closing the ring at the
            // top.
            enemyInfo8Button = new RewardButton(this,
                                          new string[]
								            {
								                "Frontend/Buttons/Enemies/IconoEnemiesProta",
								                "Frontend/Buttons/Enemies/IconoEnemiesProta_pressed",
								                "Frontend/Buttons/Enemies/IconoEnemiesProta_pressed"
								            },
                                            "Frontend/Buttons/Enemies/IconoEnemiesProta_blocked",
                                          new Vector2(0.6f, 0.1f),
                                          GUILocation.Center);
            enemyInfo8Button.Scale = ButtonsScale;
            AddControl(enemyInfo8Button);

            // The text comes from the localization table and is drawn red with a black shadow at
            // the screen centre (0.5, 0.5), inside the ring of buttons.
            needToUnlockLabel = new ShadowTextLabel(this,
                "Fonts/FrontendMediumFont",
                LocalizationManager.Instance["ID_CHARACTER_INFO_PAGE_NOT_UNLOCKED"],
                Color.Red,
                Color.Black,
                1,
                new Vector2(0.5f, 0.5f),
                GUILocation.Center);
            // Starts hidden; it becomes visible only when a locked enemy button is pressed, and
            // Activate hides it again on every visit.
            needToUnlockLabel.Visible = false;
            AddControl(needToUnlockLabel);

            #endregion

            #region Hiding offsets

            // Each hiding offset points away from the ring on the button's own side. Left buttons
            // get a negative x and right buttons a positive x. Partners mirror each other with the
            // x sign flipped: 1 and 8, 2 and 7, 3 and 6, 4 and 5.
            enemyInfo1Button.HidingOffset = new Vector2(-0.25f, -1.0f);
            enemyInfo2Button.HidingOffset = new Vector2(-0.75f, -0.5f);
            enemyInfo3Button.HidingOffset = new Vector2(-0.75f, 0.5f);
            // Bottom buttons use y = 1.0 and top buttons y = -1.0, while the side buttons 2, 3, 6
            // and 7 use the smaller 0.5 vertical and larger 0.75 horizontal component.
            enemyInfo4Button.HidingOffset = new Vector2(-0.25f, 1.0f);
            enemyInfo5Button.HidingOffset = new Vector2(0.25f, 1.0f);
            enemyInfo6Button.HidingOffset = new Vector2(0.75f, 0.5f);
            enemyInfo7Button.HidingOffset = new Vector2(0.75f, -0.5f);
            enemyInfo8Button.HidingOffset = new Vector2(0.25f, -1.0f);

            // The label's offset points straight down with no horizontal part.
            needToUnlockLabel.HidingOffset = new Vector2(0.0f, 1.0f);
            #endregion

            #region Back button

            // The back button is centred horizontally near the bottom edge at y 0.9, below the
            // ring.
            backButton = new Button(this,
                new string[]
                {
                    "Frontend/Buttons/iconoAtras",
                    "Frontend/Buttons/iconoAtrasPressed",
                    "Frontend/Buttons/iconoAtrasPressed"
                },
                new Vector2(0.5f, 0.9f),
                GUILocation.Center);
            // Drawn at 0.7, smaller than the enemy buttons' 1.0.
            backButton.Scale = 0.7f;
            AddControl(backButton);

            // Its downward offset of 1.2 is larger than the 1.0 used by the bottom enemy buttons.
            backButton.HidingOffset = new Vector2(0.0f, 1.2f);

            #endregion
        }


        #endregion

        #region Activation and Deactivation

        /// <summary>
        /// Activation method
        /// </summary>
        /// <param name="inputType">Input type that activates the Screen</param>
        public override void Activate(InputType inputType)
        {
            // The base activation runs first, then this screen adjusts its own controls on top of
            // it.
            base.Activate(inputType);
            // Clears any "not unlocked" message left over from an earlier visit.
            needToUnlockLabel.Visible = false;
            // If a control still holds focus from before, it re-runs GainFocus on the first such
            // control so the player returns to the same spot. Otherwise the first enemy button
            // gets focus.
            if (Controls.Any(cont => cont.Focus))
            {
                Controls.First(cont => cont.Focus).GainFocus();
            }
            else
            {
                enemyInfo1Button.GainFocus();
            }

            // Unlike UserRewardsInfo, this reads setupInfo.User.RewardsInfo directly. Activation
            // therefore needs setupInfo, User and RewardsInfo to be non-null and
            // EnemiesInfoUnlocked to have at least eight entries, or the indexing below throws.
            RewardsInfo rewardsInfo = setupInfo.User.RewardsInfo;

            // Button n uses flag n-1, and Locked is the inverse of that flag. For example,
            // EnemiesInfoUnlocked[0] = false locks button 1. The same zero-based index is what the
            // matching handler writes to LevelSet.
            enemyInfo1Button.Locked = !rewardsInfo.EnemiesInfoUnlocked[0];
            enemyInfo2Button.Locked = !rewardsInfo.EnemiesInfoUnlocked[1];
            enemyInfo3Button.Locked = !rewardsInfo.EnemiesInfoUnlocked[2];
            enemyInfo4Button.Locked = !rewardsInfo.EnemiesInfoUnlocked[3];
            enemyInfo5Button.Locked = !rewardsInfo.EnemiesInfoUnlocked[4];
            enemyInfo6Button.Locked = !rewardsInfo.EnemiesInfoUnlocked[5];
            enemyInfo7Button.Locked = !rewardsInfo.EnemiesInfoUnlocked[6];
            enemyInfo8Button.Locked = !rewardsInfo.EnemiesInfoUnlocked[7];
        }

        /// <summary>
        /// Deactivation method
        /// </summary>
        public override void Deactivate()
        {
            // Adds nothing beyond the base deactivation.
            base.Deactivate();
        }

        #endregion

        #region Register Callbacks

        /// <summary>
        /// Register callbacks
        /// </summary>
        protected override void RegisterCallbacks()
        {
            // Three input events and nine button events are subscribed here. Every += must have a
            // matching -= in UnregisterCallbacks, or the handlers would stack and fire more than
            // once per press.
            InputManager.KeyReleasedEvent += OnKeyReleased;
            // The B and Back gamepad buttons share one handler, so either returns to the extras
            // screen.
            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;

            // Each enemy button has its own handler because each one checks and writes a different
            // index.
            enemyInfo1Button.ButtonPressedEvent += OnEnemyInfo1ButtonPressed;
            enemyInfo2Button.ButtonPressedEvent += OnEnemyInfo2ButtonPressed;
            enemyInfo3Button.ButtonPressedEvent += OnEnemyInfo3ButtonPressed;
            enemyInfo4Button.ButtonPressedEvent += OnEnemyInfo4ButtonPressed;
            enemyInfo5Button.ButtonPressedEvent += OnEnemyInfo5ButtonPressed;
            enemyInfo6Button.ButtonPressedEvent += OnEnemyInfo6ButtonPressed;
            enemyInfo7Button.ButtonPressedEvent += OnEnemyInfo7ButtonPressed;
            enemyInfo8Button.ButtonPressedEvent += OnEnemyInfo8ButtonPressed;
            // The on-screen back button goes straight to the same method that Escape and the
            // gamepad buttons end up calling.
            backButton.ButtonPressedEvent += OnGoBackToExtras;
        }

        #endregion

        #region Unregister Callbacks
        /// <summary>
        /// Unregister callbacks
        /// </summary>
        protected override void UnregisterCallbacks()
        {
            // Mirrors RegisterCallbacks line for line; anything added there must be removed here.
            InputManager.KeyReleasedEvent -= OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;


            // Removes the nine button subscriptions in the same order they were added.
            enemyInfo1Button.ButtonPressedEvent -= OnEnemyInfo1ButtonPressed;
            enemyInfo2Button.ButtonPressedEvent -= OnEnemyInfo2ButtonPressed;
            enemyInfo3Button.ButtonPressedEvent -= OnEnemyInfo3ButtonPressed;
            enemyInfo4Button.ButtonPressedEvent -= OnEnemyInfo4ButtonPressed;
            enemyInfo5Button.ButtonPressedEvent -= OnEnemyInfo5ButtonPressed;
            enemyInfo6Button.ButtonPressedEvent -= OnEnemyInfo6ButtonPressed;
            enemyInfo7Button.ButtonPressedEvent -= OnEnemyInfo7ButtonPressed;
            enemyInfo8Button.ButtonPressedEvent -= OnEnemyInfo8ButtonPressed;
            backButton.ButtonPressedEvent -= OnGoBackToExtras;
        }
        #endregion

        #region Control Selection
        /// <summary>
        /// Select the next control in the screen
        /// </summary>
        public void OnSelectNextControl()
        {
            //look for the control that is focused
            IControl currentControl = null;
            // The loop does not stop at the first match, so if several controls report focus, the
            // last one in Controls is used.
            foreach (IControl control in Controls)
            {
                if (control.Focus)
                    currentControl = control;
            }

            // With nothing focused, focus goes to the first enemy button and no other control
            // changes.
            if (currentControl == null)
            {
                enemyInfo1Button.GainFocus();
            }
            else
            {
                // The index is read before LoseFocus so the search starts from the control that
                // was focused.
                int currentControlIndex = GetControlIndex(currentControl);

                currentControl.LoseFocus();

                // Steps forward with wrap-around. For example, with 10 controls, index 9 becomes
                // (9 + 1) % 10 = 0.
                currentControlIndex = (currentControlIndex + 1) % Controls.Count;

                // The search begins at the already-advanced index and remembers it as the stopping
                // point, so each index is tested at most once.
                int targetIndex = currentControlIndex;

                // A do-while tests the starting index at least once. If no control is iterable
                // with the gamepad, the loop ends with nothing focused, not even the control that
                // lost focus above.
                do
                {
                    //advance to the next control
                    IControl ctl = GetControl(targetIndex);

                    //test if a control was found in the updated index and if they're interested in being focused

                    if (ctl != null && ctl.IterateOverItWithTheGamePad)
                    {
                        // Focuses the first control found in forward order that opts into gamepad
                        // iteration, then stops searching.
                        ctl.GainFocus();
                        return;
                    }
                    else
                    {
                        // Skips null entries and controls that do not opt in, wrapping past the
                        // end as above.
                        targetIndex = (targetIndex + 1) % Controls.Count;
                    }
                }
                while (targetIndex != currentControlIndex);
            }
        }

        /// <summary>
        /// Select the previous control in the screen
        /// </summary>
        public void OnSelectPrevControl()
        {
            //look for the control that is focused
            IControl currentControl = null;
            // Same search as OnSelectNextControl: the last focused control in Controls wins.
            foreach (IControl control in Controls)
            {
                if (control.Focus)
                    currentControl = control;
            }

            if (currentControl == null)
            {
                // With nothing focused, stepping backwards also lands on the first enemy button,
                // not the last control.
                enemyInfo1Button.GainFocus();
            }
            else
            {
                // The index is taken before focus is dropped.
                int currentControlIndex = GetControlIndex(currentControl);

                currentControl.LoseFocus();

                // Steps backward with explicit wrap, since % would give a negative result here.
                // For example, index 0 with 10 controls becomes 9, and index 4 becomes 3.
                currentControlIndex = currentControlIndex == 0 ? Controls.Count - 1 : currentControlIndex - 1;

                // The start point is kept so the loop stops after one full backward lap.
                int targetIndex = currentControlIndex;
                // As in the forward case, if no control is iterable with the gamepad, the loop
                // finishes with no control holding focus.
                do
                {
                    //go back to the previous control
                    IControl ctl = GetControl(targetIndex);

                    //test if a control was found in the updated index and if they're interested in being focused
                    if (ctl != null && ctl.IterateOverItWithTheGamePad)
                    {
                        // Focuses the nearest earlier control that opts into gamepad iteration.
                        ctl.GainFocus();
                        return;
                    }
                    else
                    {
                        // Moves one step back, wrapping from 0 to Controls.Count - 1.
                        targetIndex = targetIndex == 0 ? Controls.Count - 1 : targetIndex - 1;
                    }
                }
                while (targetIndex != currentControlIndex);
            }
        }

        #endregion

        #region Input Listeners

        /// <summary>
        /// Key released event trigger
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Event arguments</param>
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Key releases are ignored unless the screen was activated by the keyboard, so keys
            // pressed while a gamepad drives the screen have no effect here.
            if (activeInputType != InputType.Keyboard)
                return;

            // Only Escape acts; every other released key is ignored.
            if (args.key == Keys.Escape)
            {
                OnGoBackToExtras(sender, args);
            }
        }

        /// <summary>
        /// Gamepad released event trigger for B and Back buttons
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Event arguments</param>
        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // The pad's player index is cast to InputType and compared with the active input. This
            // assumes InputType's gamepad values line up with player index numbers, so only the
            // pad that activated the screen can go back.
            if (activeInputType != (InputType)args.playerIndex)
                return;

            // The gamepad path reuses the same exit as the back button and Escape.
            OnGoBackToExtras(sender, args);
        }

        /// <summary>
        /// Trigger for the BackButton goes back to Extras Screen
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Event arguments</param>
        public void OnGoBackToExtras(object sender, EventArgs args)
        {
            // The event may have no subscribers, so it is raised only when non-null. Otherwise
            // nothing happens.
            if (GoBackToExtras != null)
            {
                // Passes this screen, not the original sender, to subscribers.
                GoBackToExtras(this);
            }
        }

        /// <summary>
        /// Trigger for the Enemy Info 1 Button
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Event arguments</param>
        public void OnEnemyInfo1ButtonPressed(object sender, EventArgs args)
        {
            // Checks run in order: user rewards missing, array too short, then the flag at index
            // 0. Any failure counts as locked, shows the label and returns without raising an
            // event. For example, an empty array gives 0 < 1, which is locked.
            if ((UserRewardsInfo == null) || (UserRewardsInfo.EnemiesInfoUnlocked.Length < 1) || (!UserRewardsInfo.EnemiesInfoUnlocked[0]))
            {
                needToUnlockLabel.Visible = true;
                return;
            }
            // The chosen enemy's zero-based index is stored in setupInfo.LevelSet. It is set
            // before the event is raised, so a subscriber opening the info screen can read it.
            setupInfo.LevelSet = 0;
            // Nothing happens if no one has subscribed to GoToEnemyInfoScreen.
            if (GoToEnemyInfoScreen != null)
            {
                GoToEnemyInfoScreen(this);
            }
        }

        /// <summary>
        /// Trigger for the Enemy Info 2 Button
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Event arguments</param>
        public void OnEnemyInfo2ButtonPressed(object sender, EventArgs args)
        {
            // Same locked test with index 1. An array of length 1 fails here because 1 < 2, even
            // if entry 0 is true.
            if ((UserRewardsInfo == null) || (UserRewardsInfo.EnemiesInfoUnlocked.Length < 2) || (!UserRewardsInfo.EnemiesInfoUnlocked[1]))
            {
                needToUnlockLabel.Visible = true;
                return;
            }
            // On success, this handler hides any label shown by an earlier press on a locked
            // button.
            needToUnlockLabel.Visible = false;

            // Index 1 for the second enemy, matching the flag tested above.
            setupInfo.LevelSet = 1;
            if (GoToEnemyInfoScreen != null)
            {
                GoToEnemyInfoScreen(this);
            }
        }

        /// <summary>
        /// Trigger for the Enemy Info 3 Button
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Event arguments</param>
        public void OnEnemyInfo3ButtonPressed(object sender, EventArgs args)
        {
            // Needs at least three entries and entry 2 set.
            if ((UserRewardsInfo == null) || (UserRewardsInfo.EnemiesInfoUnlocked.Length < 3) || (!UserRewardsInfo.EnemiesInfoUnlocked[2]))
            {
                needToUnlockLabel.Visible = true;
                return;
            }
            needToUnlockLabel.Visible = false;

            // Stores index 2, the same value used for button 3's Locked state in Activate.
            setupInfo.LevelSet = 2;
            if (GoToEnemyInfoScreen != null)
            {
                GoToEnemyInfoScreen(this);
            }
        }

        /// <summary>
        /// Trigger for the Enemy Info 4 Button
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Event arguments</param>
        public void OnEnemyInfo4ButtonPressed(object sender, EventArgs args)
        {
            // Needs at least four entries and entry 3 set.
            if ((UserRewardsInfo == null) || (UserRewardsInfo.EnemiesInfoUnlocked.Length < 4) || (!UserRewardsInfo.EnemiesInfoUnlocked[3]))
            {
                needToUnlockLabel.Visible = true;
                return;
            }
            needToUnlockLabel.Visible = false;

            // Stores index 3 for the fourth enemy.
            setupInfo.LevelSet = 3;
            if (GoToEnemyInfoScreen != null)
            {
                GoToEnemyInfoScreen(this);
            }
        }

        /// <summary>
        /// Trigger for the Enemy Info 5 Button
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Event arguments</param>
        public void OnEnemyInfo5ButtonPressed(object sender, EventArgs args)
        {
            // Needs at least five entries and entry 4 set.
            if ((UserRewardsInfo == null) || (UserRewardsInfo.EnemiesInfoUnlocked.Length < 5) || (!UserRewardsInfo.EnemiesInfoUnlocked[4]))
            {
                needToUnlockLabel.Visible = true;
                return;
            }
            needToUnlockLabel.Visible = false;

            // Stores index 4 for the fifth enemy.
            setupInfo.LevelSet = 4;
            if (GoToEnemyInfoScreen != null)
            {
                GoToEnemyInfoScreen(this);
            }
        }

        /// <summary>
        /// Trigger for the Enemy Info 6 Button
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Event arguments</param>
        public void OnEnemyInfo6ButtonPressed(object sender, EventArgs args)
        {
            // For example, an array of length 5 fails here because 5 < 6, so the label appears
            // without reading index 5.
            if ((UserRewardsInfo == null) || (UserRewardsInfo.EnemiesInfoUnlocked.Length < 6) || (!UserRewardsInfo.EnemiesInfoUnlocked[5]))
            {
                needToUnlockLabel.Visible = true;
                return;
            }
            needToUnlockLabel.Visible = false;

            // Stores index 5 for the sixth enemy.
            setupInfo.LevelSet = 5;
            if (GoToEnemyInfoScreen != null)
            {
                GoToEnemyInfoScreen(this);
            }
        }

        /// <summary>
        /// Trigger for the Enemy Info 7 Button
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Event arguments</param>
        public void OnEnemyInfo7ButtonPressed(object sender, EventArgs args)
        {
            // Needs at least seven entries and entry 6 set.
            if ((UserRewardsInfo == null) || (UserRewardsInfo.EnemiesInfoUnlocked.Length < 7) || (!UserRewardsInfo.EnemiesInfoUnlocked[6]))
            {
                needToUnlockLabel.Visible = true;
                return;
            }
            needToUnlockLabel.Visible = false;

            // Stores index 6 for the seventh enemy.
            setupInfo.LevelSet = 6;
            if (GoToEnemyInfoScreen != null)
            {
                GoToEnemyInfoScreen(this);
            }
        }

        /// <summary>
        /// Trigger for the Enemy Info 8 Button
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Event arguments</param>
        public void OnEnemyInfo8ButtonPressed(object sender, EventArgs args)
        {
            // The last button needs all eight entries to exist, the same length Activate already
            // requires, and entry 7 set.
            if ((UserRewardsInfo == null) || (UserRewardsInfo.EnemiesInfoUnlocked.Length < 8) || (!UserRewardsInfo.EnemiesInfoUnlocked[7]))
            {
                needToUnlockLabel.Visible = true;
                return;
            }
            needToUnlockLabel.Visible = false;

            // Index 7 is the highest value any handler writes to LevelSet.
            setupInfo.LevelSet = 7;
            if (GoToEnemyInfoScreen != null)
            {
                // The screen that opens next reads LevelSet to know which of the eight enemies was
                // chosen.
                GoToEnemyInfoScreen(this);
            }
        }


        #endregion
    }
}

using EcoFishSetupInfo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Shared.GUI2D;
using Shared.Input;
using Shared.Localization;
using System;

namespace EcoFishFrontend
{
  /// <summary>
  /// Screen where the player can choose between the different extras of the game
	/// </summary>
	public class ExtrasScreen : EcoFishScreen 
	{// public members

		public event ScreenEventDelegate StoryEvent;
		public event ScreenEventDelegate EnemiesInfoEvent;
		public event ScreenEventDelegate PostcardsEvent;
		public event ScreenEventDelegate GoToCreditsScreen;
		public event ScreenEventDelegate GoBackToMenu;

		/// <summary>
		/// All four extras buttons share this scale. The back button uses its own smaller scale.
		/// </summary>
		public const float ButtonsScale = 1.25f;					//< Scale for all the buttons of the menu


		// private members

		private ButtonWithText storyButton;				//< Button to show the story
		private ButtonWithText enemiesInfoButton;			//< Button to show the enemies info
		private ButtonWithText postcardsButton;				//< Button to show the postcards
		private ButtonWithText creditsButton;				//< Button to go to the credits screen
		private Button backButton;						//< Button to go back to main menu

		public ExtrasScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, SimpleBgScene backgroundScene)
			: base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Game Mode Screen", backgroundScene)
		{
			// Create the title label and add it to the screen
			ShadowTextLabel storyTitleLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_EXTRAS"], Color.White, Color.Black, 2, new Vector2(0.5f, 0.1f), GUILocation.Center);
			// The title slides upward when hidden, through the negative y offset set below.
			AddControl(storyTitleLabel);
			storyTitleLabel.HidingOffset = new Vector2(0, -1.2f);

			// Create the buttons and add them to the screen
			string fontName = "Fonts/FrontendMediumFont";
			// This label position is shared by all four text buttons. A y value just above 1 puts
			// each label slightly below its icon.
			Vector2 normalizedLabelPos = new Vector2(0.5f, 1.025f);
			// Story
			string[] buttonStoryTextureNames = { "Frontend/Buttons/Extras/IconoHistoria", "Frontend/Buttons/Extras/IconoHistoriaPressed", "Frontend/Buttons/Extras/IconoHistoriaPressed" };
			this.storyButton = new ButtonWithText(this, buttonStoryTextureNames, new Vector2(0.2f, 0.525f), LocalizationManager.Instance["ID_STORY"], normalizedLabelPos, fontName, GUILocation.Center);
			this.storyButton.Scale = ButtonsScale;
			this.storyButton.TextScale = 0.8f;
			this.storyButton.ShadowTextDisplacement = 1;
			this.AddControl(this.storyButton);
			// Enemies
			string[] buttonEnemiesTextureNames = { "Frontend/Buttons/Extras/IconoEnemies", "Frontend/Buttons/Extras/IconoEnemiesPressed", "Frontend/Buttons/Extras/IconoEnemiesPressed" };
			this.enemiesInfoButton = new ButtonWithText(this, buttonEnemiesTextureNames, new Vector2(0.4f, 0.425f), LocalizationManager.Instance["ID_ENEMIES_STORY"], normalizedLabelPos, fontName, GUILocation.Center);
			this.enemiesInfoButton.Scale = ButtonsScale;
			this.enemiesInfoButton.TextScale = 0.8f;
			this.enemiesInfoButton.ShadowTextDisplacement = 1;
			this.AddControl(this.enemiesInfoButton);
			// Postcards
			string[] buttonPostcardsTextureNames = { "Frontend/Buttons/Extras/IconoPostcards", "Frontend/Buttons/Extras/IconoPostcardsPressed", "Frontend/Buttons/Extras/IconoPostcardsPressed" };
			this.postcardsButton = new ButtonWithText(this, buttonPostcardsTextureNames, new Vector2(0.6f, 0.425f), LocalizationManager.Instance["ID_POSTCARDS"], normalizedLabelPos, fontName, GUILocation.Center);
			this.postcardsButton.Scale = ButtonsScale;
			this.postcardsButton.TextScale = 0.8f;
			this.postcardsButton.ShadowTextDisplacement = 1;
			this.AddControl(this.postcardsButton);
			// Credits
			string[] buttonCreditsTextureNames = { "Frontend/Buttons/Extras/IconoCredits", "Frontend/Buttons/Extras/IconoCreditsPressed", "Frontend/Buttons/Extras/IconoCreditsPressed" };
			this.creditsButton = new ButtonWithText(this, buttonCreditsTextureNames, new Vector2(0.8f, 0.525f), LocalizationManager.Instance["ID_CREDITS"], normalizedLabelPos, fontName, GUILocation.Center);
			this.creditsButton.Scale = ButtonsScale;
			this.creditsButton.TextScale = 0.8f;
			this.creditsButton.ShadowTextDisplacement = 1;
			this.AddControl(this.creditsButton);
			// Back
			string[] buttonBackTextureNames = { "Frontend/Buttons/iconoAtras", "Frontend/Buttons/iconoAtrasPressed", "Frontend/Buttons/iconoAtrasPressed" };
			this.backButton = new Button(this, buttonBackTextureNames, new Vector2(0.5f, 0.9f), GUILocation.Center);
			this.backButton.Scale = 0.7f;
			this.AddControl(this.backButton);

			// Hiding offsets setup
			storyButton.HidingOffset = new Vector2(-1.2f, 0.25f);
			// Each hiding offset points away from the centre toward the button's own side. The
			// outer buttons slide sideways, the inner ones up and out, and the back button down.
			enemiesInfoButton.HidingOffset = new Vector2(-0.8f, -0.5f);
			postcardsButton.HidingOffset = new Vector2(0.8f, -0.5f);
			creditsButton.HidingOffset = new Vector2(1.2f, 0.25f);
			backButton.HidingOffset = new Vector2(0, 1.2f);
		}

		/// <summary>
		/// Activates the screen
		/// </summary>
		/// <param name="inputType">Equal to TypeMouse if the screen was activated by the mouse, TypeKeyborad if it was by the keyboard and TypeGamePad if it was by the game pad</param>
		public override void Activate(InputType inputType)
		{
			base.Activate(inputType);

			// Losing the focus in all the buttons
			storyButton.LoseFocus();
			enemiesInfoButton.LoseFocus();
			postcardsButton.LoseFocus();
			creditsButton.LoseFocus();
			backButton.LoseFocus();
		}

		/// <summary>
		/// Disables the screen
		/// </summary>
		public override void Deactivate()
		{
			base.Deactivate();
		}

		/// <summary>
		/// Registers all the screen callbacks
		/// </summary>
		protected override void RegisterCallbacks()
		{
			InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);
			// The B button and the Back button share one handler, so either one goes back. Each
			// subscription here must have a matching removal in UnregisterCallbacks.
			InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
			InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;

			// Register to the button events
			storyButton.ButtonPressedEvent += new OnButtonPressed(OnStoryButtonPressed);
			enemiesInfoButton.ButtonPressedEvent += new OnButtonPressed(OnEnemiesInfoButtonPressed);
			postcardsButton.ButtonPressedEvent += new OnButtonPressed(OnPostcardsButtonPressed);
			creditsButton.ButtonPressedEvent += new OnButtonPressed(OnCreditsButtonPressed);
			backButton.ButtonPressedEvent += new OnButtonPressed(OnGoBackToMenu);
		}

		/// <summary>
		/// Unregisters all the screen callbacks
		/// </summary>
		protected override void UnregisterCallbacks()
		{
			// These removals must mirror RegisterCallbacks exactly. A handler left attached would
			// keep firing after the screen is deactivated.
			InputManager.KeyReleasedEvent -= OnKeyReleased;
			InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
			InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;

			// Unregister from the button events
			storyButton.ButtonPressedEvent -= OnStoryButtonPressed;
			enemiesInfoButton.ButtonPressedEvent -= OnEnemiesInfoButtonPressed;
			postcardsButton.ButtonPressedEvent -= OnPostcardsButtonPressed;
			creditsButton.ButtonPressedEvent -= OnCreditsButtonPressed;
			backButton.ButtonPressedEvent -= OnGoBackToMenu;
		}

		/// <summary>
		/// Moves the focus to the next control that can be selected with the game pad
		/// </summary>
		public void OnSelectNextControl()
		{
			IControl focusedControl = null;

			// If more than one control reports Focus, the last one in Controls wins, and only that
			// one loses focus below.
			foreach (IControl icontrol in Controls)
			{
				if (icontrol.Focus)
					focusedControl = icontrol;
			}

			// With no focused control, both directions start at the story button instead of
			// stepping from an index.
			if (focusedControl == null)
			{
				storyButton.GainFocus();
				return;
			}

			int indexFocusedControl = GetControlIndex(focusedControl);

			focusedControl.LoseFocus();

			// The index wraps past the end, so with 6 controls a focus at index 5 moves on to
			// index 0. The do-while starts at that next index and stops when it returns to it, so
			// every index is checked once, including the control that just lost focus.
			indexFocusedControl = (indexFocusedControl + 1) % Controls.Count;
			int i = indexFocusedControl;
			do
			{
				IControl icontrol = GetControl(i);

				if (icontrol != null && icontrol.IterateOverItWithTheGamePad)
				{
					icontrol.GainFocus();
					return;
				}

				// If no control is IterateOverItWithTheGamePad, the loop ends with nothing
				// focused, because the old control already lost focus above. The next call then
				// restarts at the story button.
				i = (i + 1) % Controls.Count;

			} while (i != indexFocusedControl);
		}

		/// <summary>
		/// Moves the focus to the previous control that can be selected with the game pad
		/// </summary>
		public void OnSelectPrevControl()
		{
			IControl focusedControl = null;

			foreach (IControl icontrol in Controls)
			{
				if (icontrol.Focus)
					focusedControl = icontrol;
			}

			if (focusedControl == null)
			{
				storyButton.GainFocus();
				return;
			}

			int indexFocusedControl = GetControlIndex(focusedControl);

			focusedControl.LoseFocus();

			// Stepping back from index 0 wraps to Controls.Count - 1, so with 6 controls it goes 0
			// -> 5. This is the mirror of OnSelectNextControl and gives the same single pass over
			// every index.
			indexFocusedControl = (indexFocusedControl != 0) ? (indexFocusedControl - 1) : (Controls.Count - 1);
			int i = indexFocusedControl;
			do
			{
				IControl icontrol = GetControl(i);

				if (icontrol != null && icontrol.IterateOverItWithTheGamePad)
				{
					icontrol.GainFocus();
					return;
				}

				i = (i != 0) ? (i - 1) : (Controls.Count - 1);

			} while (i != indexFocusedControl);
		}

		/// <summary>
		/// Event method called when a key has been released
		/// </summary>
		/// <param name="sender">Object that have generated this event</param>
		/// <param name="args">Parameters of the event that has ocurred</param>
		public void OnKeyReleased(object sender, KeyEventArgs args)
		{
			// Escape only counts while the keyboard is the active input type. Keys released while
			// another input type is active are ignored.
			if (activeInputType != InputType.Keyboard)
				return;

			// Check if it is a back key
			if (args.key == Microsoft.Xna.Framework.Input.Keys.Escape)
				OnGoBackToMenu(sender, args);
		}

		/// <summary>
		/// Event method called when the Go Back game pad button has been pressed
		/// </summary>
		/// <param name="sender">Object that have generated this event</param>
		/// <param name="args">Parameters of the event that has ocurred</param>
		public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
		{
			// The player index is cast to InputType, so only the pad whose index matches the
			// active input type can go back. This depends on the numeric values of InputType
			// matching the player indices.
			if (this.activeInputType != (InputType)args.playerIndex)
				return;

			OnGoBackToMenu(sender, args);
		}

		/// <summary>
		/// Called when the players want to go back to the menu by pressing the appropiate key
		/// </summary>
		public void OnGoBackToMenu(System.Object sender, System.EventArgs args)
		{
			// With no subscribers, going back does nothing.
			if (GoBackToMenu != null)
				GoBackToMenu(this);
		}

		/// <summary>
		/// Event method called when the story button is pressed
		/// </summary>
		/// <param name="sender">Object that have generated this event</param>
		/// <param name="args">Parameters of the event that has ocurred</param>
		public void OnStoryButtonPressed(System.Object sender, System.EventArgs args)
		{
			// GameType is set before StoryEvent is raised, so listeners already see the adventure game
			// when they handle the event.
			setupInfo.GameType = GameType.NormalGame;

			if (StoryEvent != null)
				StoryEvent(this);
		}

		/// <summary>
		/// Event method called when the enemies info button is pressed
		/// </summary>
		/// <param name="sender">Object that have generated this event</param>
		/// <param name="args">Parameters of the event that has ocurred</param>
		public void OnEnemiesInfoButtonPressed(System.Object sender, System.EventArgs args)
		{
			if (EnemiesInfoEvent != null)
				EnemiesInfoEvent(this);
		}

		/// <summary>
		/// Event method called when the postcards button is pressed
		/// </summary>
		/// <param name="sender">Object that have generated this event</param>
		/// <param name="args">Parameters of the event that has ocurred</param>
		public void OnPostcardsButtonPressed(System.Object sender, System.EventArgs args)
		{
			if (PostcardsEvent != null)
				PostcardsEvent(this);
		}

		/// <summary>
		/// Event method called when the credits button is pressed
		/// </summary>
		/// <param name="sender">Object that have generated this event</param>
		/// <param name="args">Parameters of the event that has ocurred</param>
		public void OnCreditsButtonPressed(System.Object sender, System.EventArgs args)
		{
			if (GoToCreditsScreen != null)
				GoToCreditsScreen(this);
		}

	}
}

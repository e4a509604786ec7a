#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Shared.Input;
#endregion

namespace Shared.GUI2D
{
	/// Control to display a message box and retrieve the response of the player
	/// Unity & Pause
	public class MessageBox : BasicControl
	{
		/// Timer to limit the repetition of the message box moving up and down
		private const float timePressingGamePadButtonToRepeat = 0.5f;	// 500 ms
		// ******************************************************************************
		/// General members
		/// Message shown
		private string text;
		/// Message box background rectangle coordinates
		private Rectangle messageBoxRect = new Rectangle();
		/// Buttons availaible to give a response to the message box
		private MessageBoxButtons buttonType;
		/// Message box background image
		private Texture2D messageBoxBackground;
		/// ******************************************************************************
		/// Buttons
		/// Ok, yes no accept cancel answering options
		private Button[] buttons;
		/// ******************************************************************************
		/// Graphical elements
		/// Message showed in the menu
		private TextLabel label;
		/// Exit message
		private MessageBoxExitMessage exitMesage = MessageBoxExitMessage.Invalid;
		/// ******************************************************************************
		/// Management of hooking inputs
		/// Timer returns true if the player has been pressing one of the gamepad buttons in a time larger than the specified amount
		private float timePressingGamePadButton = 0.0f;

		/// Raised when the message box gets closed, carrying the exit message
		public event OnExitMessageBox ExitMessageBoxEvent;

		/// Getter & Setters
		public override bool IterateOverItWithTheGamePad { get { return false; } }
		/// <summary>
		/// Returning true makes this box take all gamepad input, so controls under it do not react
		/// while it is open.
		/// </summary>
		public override bool IsAbsorbingGamePadInputs { get { return true; } }
		public string Text
		{
			get
			{
				return text;
			}
		}
		/// <summary>
		/// The stored rectangle is only exposed here; Render draws the background over the whole
		/// window rectangle, not over this one.
		/// </summary>
		public Rectangle MessageBoxRect { get { return messageBoxRect; } }
		public MessageBoxButtons ButtonType
		{
			get
			{
				return buttonType;
			}
		}
		public MessageBoxExitMessage ExitMessage
		{
			get { return exitMesage; }
		}
		protected float TimePressingGamePadButton
		{
			get { return timePressingGamePadButton; }
			set { timePressingGamePadButton = value; }
		}
		protected float TimePressingUpOrDownButtonToRepeat
		{
			get { return timePressingGamePadButtonToRepeat; }
		}

		/// ******************************************************************************
		/// Constructor
		public MessageBox(Screen owner, Rectangle rect, string message, MessageBoxButtons buttonsType) : base( owner )
		{
			// Copy input parameter
			text = message;
			messageBoxRect = rect;
			buttonType = buttonsType;

			// Size of button array is decided here
			switch (buttonsType)
			{
				// The array size decides how many entries LoadResources fills: Ok has one button,
				// the two-choice types have two. Any other value leaves the array null.
				case MessageBoxButtons.Ok:
					buttons = new Button[1];
					break;
				case MessageBoxButtons.YesNo:
					buttons = new Button[2];
					break;
				case MessageBoxButtons.AcceptCancel:
					buttons = new Button[2];
					break;
			}

			// New message box in the center of the screen
			label = new TextLabel( screen, "Fonts/FormalFontBig", message, Color.Black, new Vector2( 0.5f, 0.2f ) );
			label.Location = GUILocation.Center;

			// Load message box background
			messageBoxBackground = screen.ContentManager.Load<Texture2D>("FrontEnd/Backgrounds/MessageBoxBackground");	// 640x480 (scaled from 1280x960)
		}
		/// <summary>
		/// Same as the first constructor, but the message uses the given font instead of
		/// "Fonts/FormalFontBig".
		/// </summary>
		public MessageBox( Screen owner, Rectangle rect, string message, MessageBoxButtons buttonsType, string fontName )
			: base( owner )
		{
			// Copy input parameter
			text = message;
			messageBoxRect = rect;
			buttonType = buttonsType;

			// Size of button array is decided here
			switch( buttonsType )
			{
				case MessageBoxButtons.Ok:
					buttons = new Button[1];
					break;
				case MessageBoxButtons.YesNo:
					buttons = new Button[2];
					break;
				case MessageBoxButtons.AcceptCancel:
					buttons = new Button[2];
					break;
			}

			// New message box in the center of the screen
			label = new TextLabel( screen, fontName, message, Color.Black, new Vector2( 0.5f, 0.2f ) );
			label.Location = GUILocation.Center;

			// Load message box background
			messageBoxBackground = screen.ContentManager.Load<Texture2D>( "FrontEnd/Backgrounds/MessageBoxBackground" );	// 640x480 (scaled from 1280x960)
		}
		/// <summary>
		/// Same as above, and the message is drawn in the given colour instead of black.
		/// </summary>
		public MessageBox( Screen owner, Rectangle rect, string message, MessageBoxButtons buttonsType, string fontName, Color fontColor )
			: base( owner )
		{
			// Copy input parameter
			text = message;
			messageBoxRect = rect;
			buttonType = buttonsType;

			// Size of button array is decided here
			switch( buttonsType )
			{
				case MessageBoxButtons.Ok:
					buttons = new Button[1];
					break;
				case MessageBoxButtons.YesNo:
					buttons = new Button[2];
					break;
				case MessageBoxButtons.AcceptCancel:
					buttons = new Button[2];
					break;
			}

			// New message box in the center of the screen
			label = new TextLabel( screen, fontName, message, fontColor, new Vector2( 0.5f, 0.2f ) );
			label.Location = GUILocation.Center;

			// Load message box background
			messageBoxBackground = screen.ContentManager.Load<Texture2D>( "FrontEnd/Backgrounds/MessageBoxBackground" );	// 640x480 (scaled from 1280x960)
		}
		/// <summary>
		/// Same as above, and the message is centred on messageCenterPos (0-1 screen space) instead
		/// of (0.5, 0.2).
		/// </summary>
		public MessageBox( Screen owner, Rectangle rect, string message, MessageBoxButtons buttonsType, string fontName, Color fontColor, Vector2 messageCenterPos )
			: base( owner )
		{
			// Copy input parameter
			text = message;
			messageBoxRect = rect;
			buttonType = buttonsType;

			// Size of button array is decided here
			switch( buttonsType )
			{
				case MessageBoxButtons.Ok:
					buttons = new Button[1];
					break;
				case MessageBoxButtons.YesNo:
					buttons = new Button[2];
					break;
				case MessageBoxButtons.AcceptCancel:
					buttons = new Button[2];
					break;
			}

			// New message box in the center of the screen
			label = new TextLabel( screen, fontName, message, fontColor, messageCenterPos );
			label.Location = GUILocation.Center;

			// Load message box background
			messageBoxBackground = screen.ContentManager.Load<Texture2D>( "FrontEnd/Backgrounds/MessageBoxBackground" );	// 640x480 (scaled from 1280x960)
		}

		/// ******************************************************************************
		/// 
		#region Public IControl methods
		/// -------------------------------------------------------------------------------------------------
		/// Depending on the type set at construction it draws the message box and all its controls to match the inputType
		/// It saves the clicked button in variable @link Shared.GUI2D.MessageBox.exitMesage and call @link Shared.GUI2D.MessageBox.EndDialog
		public void ShowDialog( InputType inputType )
		{
			// Disable parent to avoid accepting input
			screen.Enable( false );
			// Act normally with this message box
			Activate( inputType );
		}
		/// This will be called by buttons when pressed
		protected void EndDialog()
		{
			// Parent can resume
			screen.Enable( true );
			// This control can be deactivated
			Deactivate();

			// Build exit arguments
			MessageBoxExitArgs args = new MessageBoxExitArgs();
			// exitMesage must already be set by a button callback, Escape or B before EndDialog
			// runs. It is never reset, so a later ShowDialog starts out holding the previous
			// answer.
			args.exitMessage = exitMesage;

			// If anybody is listening to exit message, send it
			if( ExitMessageBoxEvent != null )
			{
				// Listeners run after the box is deactivated and the parent is re-enabled, so a
				// handler can open another dialog on the same screen.
				ExitMessageBoxEvent( this, args );
			}
		}
		/// -------------------------------------------------------------------------------------------------
		/// Load all the fonts, images and common controls
		public override void LoadResources()
		{
			// Depending on the types of buttons it should draw differently
			switch( buttonType )
			{
				case MessageBoxButtons.Ok:
				{
					string[] okbutton = 
					{
						"FrontEnd/Buttons/Ok_Normal",
						"FrontEnd/Buttons/Ok_Focused",
						"FrontEnd/Buttons/Ok_Pressed",
					};
					// A single button sits at the horizontal centre at 40% of the height. The
					// two-button layouts place the pair at 35% and 65% of the width.
					buttons[0] = new Button( screen, okbutton, new Vector2( 0.5f, 0.4f ) );
					buttons[0].Location = GUILocation.Center;
					buttons[0].ButtonPressedEvent += new OnButtonPressed( OnOkButton );
					// Load buttons' content
					buttons[0].LoadResources();
				}
					break;
				case MessageBoxButtons.YesNo:
				{
					string[] yesbutton = 
					{
						"FrontEnd/Buttons/Yes_Normal",
						"FrontEnd/Buttons/Yes_Focused",
						"FrontEnd/Buttons/Yes_Pressed",
					};
					string[] nobutton = 
					{
						"FrontEnd/Buttons/No_Normal",
						"FrontEnd/Buttons/No_Focused",
						"FrontEnd/Buttons/No_Pressed",
					};
					buttons[0] = new Button( screen, yesbutton, new Vector2( 0.35f, 0.4f ) );
					buttons[0].Location = GUILocation.Center;
					buttons[0].ButtonPressedEvent += new OnButtonPressed( OnYesButton );
					// Load buttons' content
					buttons[0].LoadResources();
					buttons[1] = new Button( screen, nobutton, new Vector2( 0.65f, 0.4f ) );
					buttons[1].Location = GUILocation.Center;
					buttons[1].ButtonPressedEvent += new OnButtonPressed( OnNoButton );
					buttons[1].LoadResources();
				}
					break;
				case MessageBoxButtons.AcceptCancel:
				{
					string[] acceptbutton = 
					{
						"FrontEnd/Buttons/Accept_Normal",
						"FrontEnd/Buttons/Accept_Focused",
						"FrontEnd/Buttons/Accept_Pressed",
					};
					string[] cancelbutton = 
					{
						"FrontEnd/Buttons/Cancel_Normal",
						"FrontEnd/Buttons/Cancel_Focused",
						"FrontEnd/Buttons/Cancel_Pressed",
					};
					buttons[0] = new Button( screen, acceptbutton, new Vector2( 0.35f, 0.4f ) );
					buttons[0].Location = GUILocation.Center;
					buttons[0].ButtonPressedEvent += new OnButtonPressed( OnAcceptButton );
					// Load buttons' content
					buttons[0].LoadResources();
					buttons[1] = new Button( screen, cancelbutton, new Vector2( 0.65f, 0.4f ) );
					buttons[1].Location = GUILocation.Center;
					buttons[1].ButtonPressedEvent += new OnButtonPressed( OnCancelButton );
					buttons[1].LoadResources();
				}
					break;
			}
			
			// Load text
			label.LoadResources();
		}
		/// Activate this control based on the UsingKeyboard/Gamepad property
		/// Allows input forwarding and decides where the mouse appears
		public override void Activate( InputType inputType )
		{
			// Update inputType for all controls
			this.inputType = inputType;
			// Activate all controls in the menu
			label.Activate( inputType );
			// Buttons are only created in LoadResources, so LoadResources must run before Activate
			// or these entries are null.
			foreach( Button button in buttons )
			{
				button.Activate( inputType );
			}

			// Set focus on the default button (the second one if there are two, otherwise the only one)
			if( buttons.Length > 1 )
			{
				// With two buttons, the second one (No or Cancel) starts with focus.
				buttons[1].GainFocus();
			}
			else
			{
				buttons[0].GainFocus();
			}

			// Register callbacks here since they are not registered as usually
			RegisterCallbacks();

			// Finally set as active
			active = true;
		}
		/// Deactivate this control and all the controls therein
		/// Remove controls all their input-forwarding abilities and such
		public override void Deactivate()
		{
			// active is cleared before the children are deactivated, so this control stops
			// counting as active before its input handlers are removed.
			active = false;

			// Deregister callbacks since active is false
			UnregisterCallbacks();

			// Deactivate all controls in the menu
			label.Deactivate();
			foreach( Button button in buttons )
			{
				button.Deactivate();
			}
		}
		/// -------------------------------------------------------------------------------------------------
		/// Render background rectangle
		public override void Render(float elapsedInSecs)
		{
			// Background
			screen.SpriteBatch.Draw( messageBoxBackground, screen.WindowRect, Color.White );

			// Text
			label.Render(elapsedInSecs);

			// Render all buttons
			foreach( Button button in buttons )
			{
				button.Render(elapsedInSecs);
			}
		}
		/// Update all controls in the menu
		public override void Update(float elapsedInSecs)
		{
			// Overall update
			label.Update(elapsedInSecs);

			// Update all buttons
			foreach( Button button in buttons )
			{
				button.Update(elapsedInSecs);
			}
		}
		/// The message box itself does not take focus, its buttons do
		public override void GainFocus()
		{
		}
		/// The message box itself does not lose focus, its buttons do
		public override void LoseFocus()
		{
		}
		/// Register the input callbacks of the message box
		public override void RegisterCallbacks()
		{
			screen.InputManager.GamePadUpdateEvent += new OnGamePadEvent( OnGamePadUpdate );
			screen.InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent( OnBGamePadButtonReleased );
			screen.InputManager.KeyReleasedEvent += new OnKeyEvent( OnKeyReleased );
		}
		/// Unregister the input callbacks of the message box
		public override void UnregisterCallbacks()
		{
			// Removing with a new delegate works because delegate equality compares the target
			// object and the method.
			screen.InputManager.GamePadUpdateEvent -= new OnGamePadEvent( OnGamePadUpdate );
			screen.InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent( OnBGamePadButtonReleased );
			screen.InputManager.KeyReleasedEvent -= new OnKeyEvent( OnKeyReleased );
		}
		/// Called when the gamepad state gets updated (used to move the focus between the buttons)
		public void OnGamePadUpdate(object sender, GamePadEventArgs args)
		{
			// Only the inputType is supposed to take care of input forwarding
			if( inputType != args.playerIndex )
			{
				return;
			}

			// Check previous state to see if we have been holding down for a long time
			int direction;
			// direction is non-zero on a new left or right press, or once the stick is held longer
			// than 0.5 s. The hold time is kept in the ref field between frames.
			XboxControllerHelper.CheckGamePadLeftAndRight( args, timePressingGamePadButtonToRepeat, out direction, ref timePressingGamePadButton );

			// If the user DID press the direction buttons, the focus needs to change
			if( 0 != direction )
			{
				// Find the button with focus in our list
				int focusedButtonIndex = -1;
				for( int i = 0; i < buttons.Length && focusedButtonIndex == -1; ++i )
				{
					if( buttons[i].Focus )
					{
						focusedButtonIndex = i;
					}
				}
				// Decide which button should take focus after the user pressed a direction button
				int nextFocusedButton;
				if( focusedButtonIndex >= 0 )
				{
					// The focusedButton's left button is the one pointed by the index-1 so we have to add elements to make up for the negative
					if( direction > 0 )
					{
						// Moving right wraps around. With two buttons, index 1 gives (1 + 1) % 2 =
						// 0.
						nextFocusedButton = ( focusedButtonIndex + 1 ) % buttons.Length;
					}
					else
					{
						// Moving left from the first button wraps to the last one.
						nextFocusedButton = ( focusedButtonIndex == 0 ) ? buttons.Length - 1 : focusedButtonIndex - 1;
					}
				}
				// There is no focused button
				else
				{
					// If no button has focus, any direction selects the first button.
					nextFocusedButton = 0;
				}

				// Change focus
				if( nextFocusedButton != -1 /*? it should exist because we are checking left-right combinations */
					&& nextFocusedButton != focusedButtonIndex /*? not the same focus than before */ )
				{
					// Loose focus on other buttons
					for( int i = 0; i < buttons.Length; ++i )
					{
						if( buttons[i].Focus )
						{
							buttons[i].LoseFocus();
						}
					}
				}
				// Gain focus on buttons[nextFocusedButton]
				buttons[nextFocusedButton].GainFocus();
			}	// if direction != 0
		}
		/// Called when a key gets released
		public void OnKeyReleased( object sender, KeyEventArgs args )
		{
			// Only the keyboard is supposed to take care of input forwarding
			if( InputType.Keyboard != inputType )
			{
				// Exit, you are not the one who should be controlling this button
				return;
			}

			// Check keys
			bool isRightDown = false;
			bool isLeftDown = false;
			// This reacts to released keys, so holding a key down moves the focus only once.
			switch( args.key )
			{
				// Escape emulates the back button of the gamepad
				case Keys.Escape:
					// Escape does nothing on an Ok box, so that box can only close through its
					// button.
					switch( buttonType )
					{
						case MessageBoxButtons.Ok:
							break;
						case MessageBoxButtons.AcceptCancel:
							exitMesage = MessageBoxExitMessage.Cancel;
							EndDialog();
							break;
						case MessageBoxButtons.YesNo:
							exitMesage = MessageBoxExitMessage.No;
							EndDialog();
							break;
					}
					break;
				case Keys.Left:
					isLeftDown = true;
					break;
				case Keys.Right:
					isRightDown = true;
					break;
				case Keys.Up:
					break;
			}

			// If the user pressed one of the direction keys....
			if( isRightDown || isLeftDown )
			{
				// Can not change if there is only one button
				if( buttons.Length > 1 )
				{
					// If there are only two options, let's just toggle between them
					if( buttons.Length == 2 )
					{
						// When one of two buttons has focus, Left and Right both just toggle the
						// focus.
						if( buttons[0].Focus )
						{
							buttons[0].LoseFocus();
							buttons[1].GainFocus();
						}
						else if( buttons[1].Focus )
						{
							buttons[1].LoseFocus();
							buttons[0].GainFocus();
						}
						else
						{
							// When neither button has focus, Left picks the second button and
							// Right picks the first.
							if( isLeftDown )
							{
								buttons[1].GainFocus();
							}
							else
							{
								buttons[0].GainFocus();
							}
						}
					}
					// If there are more than two options
					else
					{
						// Find the button with focus in our list
						int focusedButtonIndex = -1;
						for( int i = 0; i < buttons.Length && focusedButtonIndex < 0; ++i )
						{
							if( buttons[i].Focus )
							{
								focusedButtonIndex = i;
							}
						}
						// Decide which button should take focus after the user pressed a direction button
						int nextFocusedButton;
						if( isRightDown )
						{
							// With no button focused (index -1), Right gives (-1 + 1) % n = 0, the
							// first button. Left gives the last button.
							nextFocusedButton = ( focusedButtonIndex + 1 ) % buttons.Length;
						}
						else
						{
							nextFocusedButton = focusedButtonIndex > 0 ? focusedButtonIndex - 1 : buttons.Length - 1;
						}

						// Change focus
						if( focusedButtonIndex != -1 /*? it should exist because we are checking left-right combinations */ )
						{
							buttons[focusedButtonIndex].LoseFocus();
						}
						buttons[nextFocusedButton].GainFocus();
					}
				}	// if( buttons.Length > 1 )
			}	// if( isRightDown || isLeftDown )
		}
		/// -------------------------------------------------------------------------------------------------
		/// All messagebox need to listen to the gamepad back button to exit or no
		public void OnBGamePadButtonReleased(object sender, GamePadEventArgs args)
		{
			// Only the inputType is supposed to take care of input forwarding
			if( inputType == args.playerIndex )
			{
				// Exit taking it as a No
				switch( buttonType )
				{
					// B is ignored on an Ok box, the same as Escape.
					case MessageBoxButtons.Ok:
						break;
					case MessageBoxButtons.AcceptCancel:
						exitMesage = MessageBoxExitMessage.Cancel;
						EndDialog();
						break;
					case MessageBoxButtons.YesNo:
						exitMesage = MessageBoxExitMessage.No;
						EndDialog();
						break;
				}
			}
		}

		#endregion	// Public IControl methods

		// ******************************************************************************
		/// Callback received when OK button gets pressed
		public void OnOkButton(object sender, EventArgs args)
		{
			// Update output information
			exitMesage = MessageBoxExitMessage.Ok;

			// Exit
			EndDialog();
		}
		/// Callback received when YES button gets pressed
		public void OnYesButton(object sender, EventArgs args)
		{
			// Update output information
			exitMesage = MessageBoxExitMessage.Yes;

			// Exit
			EndDialog();
		}
		/// Callback received when NO button gets pressed
		public void OnNoButton(object sender, EventArgs args)
		{
			// Update output information
			exitMesage = MessageBoxExitMessage.No;

			// Exit
			EndDialog();
		}
		/// Callback received when Accept button gets pressed
		public void OnAcceptButton(object sender, EventArgs args)
		{
			// Update output information
			exitMesage = MessageBoxExitMessage.Accept;

			// Exit
			EndDialog();
		}
		/// Callback received when Cancel button gets pressed
		public void OnCancelButton(object sender, EventArgs args)
		{
			// Update output information
			exitMesage = MessageBoxExitMessage.Cancel;

			// Exit
			EndDialog();
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.Input;

namespace Shared.GUI2D
{
	/// <summary>
	/// Interface for GUI controls.
	/// It is actually completely virtual, it is an interface.
	/// Buttons and menus are assumed to have this class as a function parameter in the *init* and *render* methods.
	/// </summary>
	/// 
	/// Unity + ? Pause
	public interface IControl
	{
		// ******************************************************************************
		// Public Data Members
		/// If this panel should get inputs forwarded (of course its parent can still do it)
		/// Public Accesoror in case some debugginf tool wants to be able to check if it is enabled and display it
		bool Enabled { get; set; }
		/// Public Accesoror in case some debugginf tool wants to be able to check if it is visible and display it
		bool Visible { get; set; }
		/// Public Accesoror in case some debugginf tool wants to be able to check if it is active and display it
		bool Active { get; }
		/// Public Accesoror in case some debugginf tool wants to be able to check if it has focus and display it
		bool Focus { get; }
		/// This is called from time to time to make the mouse iterate in a ring like fashion over the input objects
		/// Pressing the left shoulder or X button should move to the next or previous input object accordingly
		bool IterateOverItWithTheGamePad { get; }
		/// Panels are absorbing all gamepad inputs to avoid other classes for listening (for instance menus should not listen chat windows)
		bool IsAbsorbingGamePadInputs { get; }

		/// Screen containing the menu is required by input classes to know the size of the window and therefore correct aspect ratios and such
		Screen Screen { get; set; }

		/// Input type (keyboard or any of the gamepads)
		InputType InputType { get; set; }

		/// Position related to the hiding off-screen point
		Vector2 HidingOffset { get; set; }
		/// Percentage of hiding (that is actual percentage of distance to hiding off-screen point)
		float HidingProportion { get; set; }

		// ******************************************************************************
		// Public Functions
		/// Load all the fonts, images and common controls
		void LoadResources();

		/// Activate this control allows input forwarding
		///    inputType = which input of the set of all possible inputs has the control, this typicapllt indicates the player index
		void Activate( InputType inputType );
		/// Deactivate this control and all the controls therein
		/// Remove controls all their input-forwarding abilities and such
		void Deactivate();

		/// ---------------------------------------------------------------------------------------------------------------
		/// Draw all controls in the menu
		/// Basic controls are: background image and position in screen, alpha, ...
		/// Advanced general purpose gui elements are: page, button, list of items, tab list, textlabel, text box...
		/// Table using a special drawer to highlight column names, teams, ranks or something similar
		/// Advanced menu types: menu, message box, yes no dialog, list in menu, start server parameters, client lobby, multiplayer lobby (list of servers), 
		void Render(float elapsedInSecs);
		/// Update this control (time elapsed since last game step is how it has been design to get called)
		/// Updates will take into account:
		/// - Pressed buttons (logic) and button states
		/// - Changing messages for back and help labels in case the mouse is over something
		/// - List with text scrolling up and down etc...
		void Update(float elapsedInSecs);

		/// Functions to get and drop focus
		void GainFocus();
		/// <summary>
		/// GainFocus and LoseFocus are a pair. MessageBox moves focus by calling LoseFocus on the
		/// old button and GainFocus on the new one, and checks Focus to find the current button, so
		/// an implementation must update Focus in both calls. A container such as MessageBox can
		/// leave both empty when only its children take focus.
		/// </summary>
		void LoseFocus();

		/// Register callbacks
		void RegisterCallbacks();
		/// Unregister callbacks
		void UnregisterCallbacks();

		/// Called when the mouse position gets updated, passes arguments with the complete information including the position of the mouse
		void OnMouseUpdateEvent( object sender, MouseEventArgs args );

		/// Called when the left mouse button gets pressed
		void OnLeftMouseButtonPressedEvent(object sender, MouseEventArgs args);
		/// Called when the left mouse button gets released
		void OnLeftMouseButtonReleasedEvent(object sender, MouseEventArgs args);

		/// Called when the right mouse button gets pressed
		void OnRightMouseButtonPressedEvent(object sender, MouseEventArgs args);
		/// Called when the right mouse button gets released
		void OnRightMouseButtonReleasedEvent(object sender, MouseEventArgs args);

		/// Called when the middle mouse button gets pressed
		void OnMiddleMouseButtonPressedEvent(object sender, MouseEventArgs args);
		/// Called when the middle mouse button gets released
		void OnMiddleMouseButtonReleasedEvent(object sender, MouseEventArgs args);
		// ****************************************************************************
	} // interface IControl
	
	/// ----------------
	#region Delegates for FM stuff
	/// <summary>
	/// Delegate definition of function used to get focus by any entity who wants
	/// Be aware if you pass it to the SetFocusManagementChangeFocus function
	///    this function **MUST** call the implementation's masterController.GainFocus()
	/// </summary>
	public delegate void FocusManagementDelegate();	// Focus management delegate
	#endregion
	/// ----------------
}

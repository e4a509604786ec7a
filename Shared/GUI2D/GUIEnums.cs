#region Using Statements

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
	/// ------------------------------------
	#region Enums
	/// <summary>
	/// GUIButtonState. Determine the state of a button: it's either idle / mouse over it or pressed
	/// </summary>
	public enum GUIButtonState
	{
		/// GUIButtonState Idle
		Idle = 0,								// 0 = no special mouse events over button
		/// When the mouse pointer slides over a button
		Focused = 1,							// 1 = mouse over button
		/// Being pressed by the mouse or the space bar etc
		Pressed = 2								// 2 = mouse button pressed on this button
	};
	#endregion

	/// <summary>
	/// Says which point of a control's position pos refers to: its top-left corner, its centre, or
	/// its top-right corner (see ButtonWithText.RenderText).
	/// </summary>
	public enum GUILocation
	{
		TopLeft,
		Center,
		TopRight
	}
}

namespace Shared.GUI2D
{
	/// <summary>
	/// Acceptable message box buttons.
	/// </summary>
	public enum MessageBoxButtons
	{ 
		/// <summary>
		/// Only one option - ok.
		/// </summary>
		Ok = 0,
		
		/// <summary>
		/// Two options - yes or no.
		/// </summary>
		YesNo,
		
		/// <summary>
		/// Two options - accept or cancel.
		/// </summary>
		AcceptCancel
	};
}

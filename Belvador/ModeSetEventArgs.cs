using System;

namespace Belvador
{
	/// <summary>
	/// Contains event arguments for the modeset event.
	/// </summary>
	public class ModeSetEventArgs : System.EventArgs
	{
		#region Data Members
		/// <summary>
		/// This holds the value of the requested mode.
		/// </summary>
		private int _Mode;
		#endregion

		#region Properties
		/// <summary>
		/// Read only accessor to the Operational Mode
		/// </summary>
		public int Mode
		{
			get
			{
				return _Mode;
			}
		}
		#endregion

		/// <summary>
		/// Assigns the specified parameters to the fields
		/// </summary>
		public ModeSetEventArgs(int mode)
		{
			// The mode is stored as given; no set of valid modes is enforced here.
			_Mode = mode;
		}
	}
}

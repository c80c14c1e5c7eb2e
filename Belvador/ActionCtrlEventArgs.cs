using System;

namespace Belvador
{
	/// <summary>
	/// Summary description for ActionCtrlEventArgs.
	/// </summary>
	public class ActionCtrlEventArgs : EventArgs
	{
		#region Data Members
		/// <summary>
		/// A long containing the SID
		/// </summary>
		private long _SID;

		/// <summary>
		/// an int containing the action command
		/// </summary>
		private int _ActionCommand;

		/// <summary>
		/// A bool containing the success of the action command requests
		/// </summary>
		private bool _isSuccess;

		/// <summary>
		/// A byte array containing the response data
		/// </summary>
		private byte[] _Data;
		#endregion

		#region Properties
		/// <summary>
		/// Read-Only access to the SID
		/// </summary>
		public long SID{get{return _SID;}}

		/// <summary>
		/// Read-Only access to the ActionCommand
		/// </summary>
		public int ActionCommand{get{return _ActionCommand;}}

		/// <summary>
		/// Read-Only access to isSuccess
		/// </summary>
		public bool isSuccess{get{return _isSuccess;}}

		/// <summary>
		/// Read-Only access to the response data
		/// </summary>
		public byte[] Data{get{return _Data;}}
		#endregion

		/// <summary>
		/// assigns all variables on creation of this object
		/// </summary>
		/// <param name="sid">a long containing the SID</param>
		/// <param name="actionCommand">an int containing the Command code</param>
		/// <param name="isSuccess">a bool containing the success of the request</param>
		/// <param name="data">a byte array containing extended data if any</param>
		public ActionCtrlEventArgs(long sid, int actionCommand, bool isSuccess, byte[] data)
		{
			// The command code is an int kept as given, with no check against known commands.
			_SID = sid;
			_ActionCommand = actionCommand;
			// Success is a separate flag, so a handler should check it before trusting Data.
			_isSuccess = isSuccess;
			// Extended response data may be absent, so this can be null, and it is stored by
			// reference.
			_Data = data;
		}
	}
}

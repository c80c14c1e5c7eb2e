using System;

namespace Belvador
{
	/// <summary>
	/// This return a requested area of the device's Flash memory.
	/// </summary>
	public class BootloaderEventArgs : System.EventArgs
	{
		#region Data Members

		/// <summary>
		/// A long containing the SID of the Sensor.
		/// </summary>
		private long _SID;

		/// <summary>
		/// A ushort containing the Command code.
		/// </summary>
		private ushort _Command;

		/// <summary>
		/// A ushort containing the sector number.
		/// </summary>
		private ushort _Sector;

		/// <summary>
		/// An int containing the Status code.
		/// </summary>
		private int _Status;
		#endregion

		#region Properties

		/// <summary>
		/// Read-Only access to the SID
		/// </summary>
		public long SID
		{
			get
			{
				return _SID;
			}
		}

		/// <summary>
		/// Read-Only access to the Command
		/// </summary>
		public ushort Command
		{
			get
			{
				return _Command;
			}
		}

		/// <summary>
		/// Read-Only access the Sector
		/// </summary>
		public ushort Sector
		{
			get
			{
				return _Sector;
			}
		}

		/// <summary>
		/// Read-Only access to the Status code
		/// </summary>
		public int Status
		{
			get
			{
				return _Status;
			}
		}
		#endregion

		/// <summary>
		/// Creates this object and saves the information.
		/// </summary>
		/// <param name="sid">A long containing the sensor SID.</param>
		/// <param name="cmd">A ushort containing the Command code.</param>
		/// <param name="sector">A ushort containing the Sector code.</param>
		/// <param name="status">An int containing the Status code.</param>
		public BootloaderEventArgs(long sid, ushort cmd, ushort sector, int status)
		{
			// Every value is fixed at construction and the type exposes no setters.
			_SID = sid;
			// Command and sector are ushort, so values above 65535 cannot be passed in without an
			// explicit cast.
			_Command = cmd;
			_Sector = sector;
			// Status is an int, unlike Command and Sector, so negative codes can be held.
			_Status = status;
		}
	}
}

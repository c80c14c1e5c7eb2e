using System;

namespace Belvador
{
	/// <summary>
	/// Summary description for ReadConfigEventArgs.
	/// </summary>
	public class ReadConfigEventArgs : System.EventArgs
	{
		#region Data Members

		/// <summary>
		/// This holds the value of the SensorID.
		/// </summary>
		private long _SensorID;

		/// <summary>
		/// This holds the value of the ConfigSection of the transmission.
		/// </summary>
		private int _ConfigSection;

		/// <summary>
		/// This holds the value of the Data of the transmission.
		/// </summary>
		private byte[] _Data;
		#endregion

		#region Properties

		/// <summary>
		/// Read only accessor to the SensorID
		/// </summary>
		public long SensorID
		{
			get
			{
				return _SensorID;
			}
		}

		/// <summary>
		/// Read only accessor to the ConfigSection
		/// </summary>
		public int ConfigSection
		{
			get
			{
				return _ConfigSection;
			}
		}

		/// <summary>
		/// Read only accessor to the Data
		/// </summary>
		public byte[] Data
		{
			get
			{
				// Returns the caller's array itself, which may be null or shared with other
				// handlers.
				return _Data;
			}
		}
		#endregion

		/// <summary>
		/// Assigns the specified parameters to the fields
		/// </summary>
		public ReadConfigEventArgs(long sensorID, int configSection, byte[] data)
		{
			// The section number and data are kept together so a handler can tell which block of
			// configuration the bytes came from.
			_SensorID = sensorID;
			_ConfigSection = configSection;
			// Stored by reference with no length check.
			_Data = data;
		}
	}
}

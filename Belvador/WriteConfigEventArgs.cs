using System;

namespace Belvador
{
	/// <summary>
	/// This class contains information when a WriteConfig command is sent.
	/// </summary>
	public class WriteConfigEventArgs : System.EventArgs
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
		#endregion

		/// <summary>
		/// Assigns the specified parameters to the fields
		/// </summary>
		public WriteConfigEventArgs(long sensorID, int configSection)
		{
			// Both values are stored without a range check, so any int is accepted as the section
			// number.
			_SensorID = sensorID;
			_ConfigSection = configSection;
		}
	}
}

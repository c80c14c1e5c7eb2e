using System;

namespace Belvador
{
	/// <summary>
	/// Provides arguments for the SensorFirmwareTransferStatus event.
	/// </summary>
	public class SensorFirmwareTransferStatusEventArgs : System.EventArgs
	{
		#region Data Members
		
		/// <summary>
		/// The SensorID for this update request.
		/// </summary>
		private long _SensorID;

		/// <summary>
		/// The status of the current transfer.
		/// </summary>
		private int _Status;
		#endregion

		#region Properties
		/// <summary>
		/// Access to the SensorID
		/// </summary>
		public long SensorID
		{
			get{return _SensorID;}
			// Writable, so the values can be changed after the event is raised.
			set{_SensorID = value;}
		}
		
		/// <summary>
		/// Access to the Status
		/// </summary>
		public int Status
		{
			get{return _Status;}
			// The status code is not range checked and any int is kept.
			set{_Status = value;}
		}
		#endregion

		/// <summary>
		/// Assigns the values to the class.
		/// </summary>
		/// <param name="sensorID">The ID of the sensor.</param>
		/// <param name="status">The status of the file transfer.</param>
		public SensorFirmwareTransferStatusEventArgs(long sensorID,int status)
		{
			// Goes through the property setters rather than the fields directly.
			SensorID = sensorID;
			Status = status;
		}
	}
}

using System;

namespace Belvador
{
	/// <summary>
	/// Provides arguments for the SensorFirmwareUpdate event.
	/// </summary>
	public class SensorFirmwareUpdateEventArgs : System.EventArgs
	{
		#region Data Members
		
		/// <summary>
		/// The SensorID for this update request.
		/// </summary>
		private long _SensorID;

		/// <summary>
		/// The FirmwareID for the new firmware.
		/// </summary>
		private long _FirmwareID;

		/// <summary>
		/// The length of the new firmware.
		/// </summary>
		private int _FirmwareSize;
		#endregion

		#region Properties
		/// <summary>
		/// Access to the SensorID
		/// </summary>
		public long SensorID
		{
			get{return _SensorID;}
			// Unlike most of these event types, this one has public setters, so a handler can
			// change the values the next handler sees.
			set{_SensorID = value;}
		}
		
		/// <summary>
		/// Access to the FirmwareID
		/// </summary>
		public long FirmwareID
		{
			get{return _FirmwareID;}
			set{_FirmwareID = value;}
		}
		
		/// <summary>
		/// Access to the FirmwareSize
		/// </summary>
		public int FirmwareSize
		{
			// The size is an int, so an image larger than int.MaxValue bytes cannot be described.
			get{return _FirmwareSize;}
			set{_FirmwareSize = value;}
		}
		#endregion

		/// <summary>
		/// Assigns the values to the class.
		/// </summary>
		/// <param name="sensorID">SensorID for this update.</param>
		/// <param name="firmwareID">The Firmware ID for the new version.</param>
		/// <param name="firmwareSize">The size of the new firmware image.</param>
		public SensorFirmwareUpdateEventArgs(long sensorID,long firmwareID,int firmwareSize)
		{
			// The constructor assigns through the properties, so any logic added to a setter also
			// runs here.
			SensorID = sensorID;
			FirmwareID = firmwareID;
			FirmwareSize = firmwareSize;
		}
	}
}

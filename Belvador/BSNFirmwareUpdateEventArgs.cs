using System;

namespace Belvador
{
	/// <summary>
	/// Provides arguments for the BSNFirmwareUpdate event.
	/// </summary>
	public class BSNFirmwareUpdateEventArgs : System.EventArgs
	{
		#region Data Members
		
		/// <summary>
		/// The GatewayID for this update request.
		/// </summary>
		private long _GatewayID;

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
		/// Access to the GatewayID
		/// </summary>
		public long GatewayID
		{
			get{return _GatewayID;}
			// The setters are public, so a handler can change the values seen by later handlers of
			// the same event.
			set{_GatewayID = value;}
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
			// An int, so it limits the largest image size this type can describe.
			get{return _FirmwareSize;}
			set{_FirmwareSize = value;}
		}
		#endregion

		/// <summary>
		/// Assigns the values to the class.
		/// </summary>
		/// <param name="gatewayID">GatewayID for this update.</param>
		/// <param name="firmwareID">The Firmware ID for the new version.</param>
		/// <param name="firmwareSize">The size of the new firmware image.</param>
		public BSNFirmwareUpdateEventArgs(long gatewayID,long firmwareID,int firmwareSize)
		{
			// Assigned through the properties, so a check added to a setter also applies here.
			GatewayID = gatewayID;
			FirmwareID = firmwareID;
			FirmwareSize = firmwareSize;
		}
	}
}

using System;

namespace Belvador
{
	/// <summary>
	/// Summary description for GPSMessageEventArgs.
	/// </summary>
	public class GPSMessageEventArgs : System.EventArgs
	{
		#region Data Members

		/// <summary>
		/// This holds the value of the GatewayID.
		/// </summary>
		private long _GatewayID;

		/// <summary>
		/// This holds the value of the State of the transmitting device.
		/// </summary>
		private int _State;

		/// <summary>
		/// This holds the value of the Data of the transmission.
		/// </summary>
		private byte[] _Data;

		/// <summary>
		/// This holds the value of the MessageDate of the transmission.
		/// </summary>
		private DateTime _MessageDate;
		#endregion

		#region Properties

		/// <summary>
		/// Read only accessor to the GatewayID
		/// </summary>
		public long GatewayID
		{
			get
			{
				return _GatewayID;
			}
		}

		/// <summary>
		/// Read only accessor to the State
		/// </summary>
		public int State
		{
			get
			{
				return _State;
			}
		}

		/// <summary>
		/// Read only accessor to the Data
		/// </summary>
		public byte[] Data
		{
			get
			{
				// Returns the array given to the constructor, not a copy; a change made by one
				// handler is seen by the others.
				return _Data;
			}
		}

		/// <summary>
		/// Read only accessor to the MessageDate
		/// </summary>
		public DateTime MessageDate
		{
			get
			{
				return _MessageDate;
			}
		}
		#endregion

		/// <summary>
		/// Assigns the specified parameters to the fields
		/// </summary>
		public GPSMessageEventArgs(long gatewayID, int state, byte[] data ,DateTime messageDate)
		{
			// The GPS message has no sensor ID; it is keyed by the gateway only.
			_GatewayID = gatewayID;
			_State = state;
			// Stored by reference, so the caller must not refill this buffer while handlers may
			// still read it.
			_Data = data;
			_MessageDate = messageDate;
		}
	}
}

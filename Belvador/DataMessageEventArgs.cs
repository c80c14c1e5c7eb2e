using System;

namespace Belvador
{
	/// <summary>
	/// This class reveals all of the information that can be passed in a data message.
	/// </summary>
	public class DataMessageEventArgs : System.EventArgs
	{
		#region Data Members

		/// <summary>
		/// This holds the value of the SnesorID.
		/// </summary>
		private long _SensorID;

		/// <summary>
		/// This holds the value of the Voltage level of the transmitting battery. 
		/// If set to 0, the device doesn't have a battery.
		/// </summary>
		private double _Voltage;

		/// <summary>
		/// This holds the value of the signal strength of the transmission.
		/// </summary>
		private int _SignalStrength;

		/// <summary>
		/// This holds the value of the link quality of the transmission.
		/// </summary>
		private int _LinkQuality;

		/// <summary>
		/// This holds the value of the State of the transmitting device.
		/// </summary>
		private int _State;

		/// <summary>
		/// This holds the value of the GatewayID of the transmission.
		/// </summary>
		private long _GatewayID;

		/// <summary>
		/// This holds the value of the Data of the transmission.
		/// </summary>
		private byte[] _Data;

		/// <summary>
		/// This holds the value of the MessageDate of the transmission.
		/// </summary>
		private DateTime _MessageDate;

		/// <summary>
		/// The authentication credential and message are stored as given, with no check against the
		/// data or each other.
		/// </summary>
		private uint _AuthCred;
		/// <summary>
		/// May be null; the constructor accepts any value for it.
		/// </summary>
		private byte[] _AuthMessage;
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
		/// Read only accessor to the Voltage
		/// </summary>
		public double Voltage
		{
			get
			{
				return _Voltage;
			}
		}

		/// <summary>
		/// Read only accessor to the SignalStrength
		/// </summary>
		public int SignalStrength
		{
			get
			{
				return _SignalStrength;
			}
		}

		/// <summary>
		/// Read only accessor to the LinkQuality
		/// </summary>
		public int LinkQuality
		{
			get
			{
				return _LinkQuality;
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
		/// Read only accessor to the Data
		/// </summary>
		public byte[] Data
		{
			get
			{
				// Returns the same array that was passed in, so changes made through it are seen
				// by every handler of this event.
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

		/// <summary>
		/// Read only accessor to the AuthCred
		/// </summary>
		public uint AuthCred
		{
			get
			{
				return _AuthCred;
			}
		}

		/// <summary>
		/// Read only accessor to the AuthMessage
		/// </summary>
		public byte[] AuthMessage
		{
			get
			{
				// Returns the stored array itself, which may be null.
				return _AuthMessage;
			}
		}
		#endregion

		/// <summary>
		/// Assigns the specified parameters to the fields
		/// </summary>
		public DataMessageEventArgs(long sensorID, double voltage, int signalStrength, int linkQuality, int state, long gatewayID, byte[] data, DateTime messageDate,uint authCred,byte[] authMessage)
		{
			// All fields are set only here, so the object cannot change after construction apart
			// from the contents of its arrays.
			_SensorID = sensorID;
			// Zero means the device has no battery, not that the battery is flat.
			_Voltage = voltage;
			_SignalStrength = signalStrength;
			_LinkQuality = linkQuality;
			_State = state;
			_GatewayID = gatewayID;
			// The array is kept by reference and not copied, so the caller must not reuse the
			// buffer after raising the event.
			_Data = data;
			_MessageDate = messageDate;
			_AuthCred = authCred;
			_AuthMessage = authMessage;
		}
	}
}

using System;

namespace Belvador
{
	/// <summary>
	/// Summary description for SensorIDEventArgs.
	/// </summary>
	public class SensorIDEventArgs : System.EventArgs
	{
		#region Data Members

		/// <summary>
		/// This holds the value of the SensorID.
		/// </summary>
		private long _SID;
		#endregion

		#region Properties

		/// <summary>
		/// Read only accessor to the SensorID
		/// </summary>
		public long SID
		{
			get
			{
				return _SID;
			}
		}
		#endregion

		/// <summary>
		/// Assigns the specified parameters to the fields
		/// </summary>
		public SensorIDEventArgs(long sid)
		{
			// Only the ID is carried; this type holds no other detail about the sensor.
			_SID = sid;
		}
	}
}

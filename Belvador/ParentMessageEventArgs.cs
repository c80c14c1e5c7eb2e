using System;

namespace Belvador
{
	/// <summary>
	/// This class provides the eventargs for the parent child change event.
	/// </summary>
	public class ParentMessageEventArgs : System.EventArgs
	{
		#region Data Members

		/// <summary>
		/// This holds the value of the SensorID.
		/// </summary>
		private long _SensorID;

		/// <summary>
		/// This holds the value of the ParentID.
		/// </summary>
		private long _ParentID;

        /// <summary>
        /// Optional; it is null when the constructor is called without a payload.
        /// </summary>
        private byte[] _Payload;

		#endregion //DataMembers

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
		/// Read only accessor to the ParentID
		/// </summary>
		public long ParentID
		{
			get
			{
				return _ParentID;
			}
		}

        public byte[] Payload
        {
            get
            {
                // May be null, so callers must check before reading its length.
                return _Payload;
            }
        }

        #endregion //Properties


        /// <summary>
        /// Assigns the sensorID and ParentID to the class properties.
        /// </summary>
        public ParentMessageEventArgs(long sensorID, long parentID, byte[] payload = null)
		{
			_SensorID = sensorID;
			_ParentID = parentID;
            // The default argument leaves this null, so only callers that pass a payload set it.
            _Payload = payload;
		}
	}
}

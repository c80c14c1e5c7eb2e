using System;

namespace Belvador
{
	/// <summary>
	/// Summary description for SensorStatusEventArgs.
	/// </summary>
	public class SensorStatusEventArgs : System.EventArgs
	{
		#region Data Members
		/// <summary>
		/// A long containing the ID of the sensor
		/// </summary>
		private long _ID;

		/// <summary>
		/// A ushort containing the type of the sensor
		/// </summary>
		private ushort _SensorType;
		
		/// <summary>
		/// An int containing the current status of the sensor
		/// </summary>
		private int _Status;
		
		/// <summary>
		/// A long containing the ID of the currently loaded cable
		/// </summary>
		private long _CableID;
		
		/// <summary>
		/// An int containing the Major revision of the cable
		/// </summary>
		private int _CableMajorRevision;
		
		/// <summary>
		/// An int containing the Minor revision Number of the cable
		/// </summary>
		private int _CableMinorRevision;
		#endregion
		
		#region Properties
		/// <summary>
		/// Read-Only access to the SensorID
		/// </summary>
		public long ID
		{
			// The property is named ID, not SensorID, so code matching on that name will not find
			// it.
			get
			{
				return _ID;
			}
		}

		/// <summary>
		/// Read-Only access to the SensorType
		/// </summary>
		public ushort SensorType
		{
			get
			{
				return _SensorType;
			}
		}

		/// <summary>
		/// Read-Only access to the Status
		/// </summary>
		public int Status
		{
			get
			{
				return _Status;
			}
		}

		/// <summary>
		/// Read-Only access to the CableID
		/// </summary>
		public long CableID
		{
			get
			{
				return _CableID;
			}
		}

		/// <summary>
		/// Read-Only access to the CableMajorRevision
		/// </summary>
		public int CableMajorRevision
		{
			get
			{
				return _CableMajorRevision;
			}
		}

		/// <summary>
		/// Read-Only access to the CableMinorRevision
		/// </summary>
		public int CableMinorRevision
		{
			get
			{
				return _CableMinorRevision;
			}
		}
		#endregion

		/// <summary>
		/// Assigns all of the data to the class
		/// </summary>
		/// <param name="id">A long containing the ID of the sensor</param>
		/// <param name="SensorType">A ushort containing the type of sensor</param>
		/// <param name="status">An int containing the status of the sensor</param>
		/// <param name="cableID">A long containing the ID of the cable loaded on the sensor</param>
		/// <param name="cableMajorRevision">An int containing the Major Revision of the cable</param>
		/// <param name="cableMinorRevision">An int containing the Minor Revision of the cable</param>
		public SensorStatusEventArgs(long id, ushort SensorType, int status, long cableID, int cableMajorRevision, int cableMinorRevision)
		{
			// All six values are set once here; the type has no setters.
			_ID = id;
			// The parameter name matches the property name, so the field must be assigned by its
			// underscore name.
			_SensorType = SensorType;
			_Status = status;
			// The cable ID is a long, while the revisions are separate ints.
			_CableID = cableID;
			// Major and minor revisions are kept apart, so compare major first, then minor.
			_CableMajorRevision = cableMajorRevision;
			_CableMinorRevision = cableMinorRevision;
		}
	}
}

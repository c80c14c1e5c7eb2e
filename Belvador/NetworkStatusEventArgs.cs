namespace Belvador
{
	/// <summary>
	/// Contains event arguments for the network status event.
	/// </summary>
	public class NetworkStatusEventArgs : System.EventArgs
	{
		#region Data Members
		/// <summary>
		/// A long containing the Gateway Serial Number
		/// </summary>
		private long _APSID;

		/// <summary>
		/// An int containing the number of devices associated with the GatewayID
		/// </summary>
		private int _NetDevCount;
		
		/// <summary>
		/// An int containing the Channel that is selected
		/// </summary>
		private int _SelectedChannel;
		
		/// <summary>
		/// An int containing the Belvador NetworkID of the sensor network
		/// </summary>
		private int _NetworkID;
		
		/// <summary>
		/// An int containing the current Operational Mode
		/// </summary>
		private int _CurrentMode;
		
		/// <summary>
		/// An int containing the current Gateway Status Code
		/// </summary>
		private int _Status;
		#endregion
		
		#region Properties
		/// <summary>
		/// Read-Only access to the APSID
		/// </summary>
		public long APSID
		{
			// Holds the gateway serial number, under the name used by the constructor parameter.
			get
			{
				return _APSID;
			}
		}

		/// <summary>
		/// Read-Only access to the NetDevCount
		/// </summary>
		public int NetDevCount
		{
			// The device count is kept as given, with no check that it is zero or more.
			get
			{
				return _NetDevCount;
			}
		}

		/// <summary>
		/// Read-Only access to the SelectedChannel
		/// </summary>
		public int SelectedChannel
		{
			get
			{
				return _SelectedChannel;
			}
		}

		/// <summary>
		/// Read-Only access to the NetworkID
		/// </summary>
		public int NetworkID
		{
			get
			{
				return _NetworkID;
			}
		}

		/// <summary>
		/// Read-Only access to the CurrentMode
		/// </summary>
		public int CurrentMode
		{
			get
			{
				return _CurrentMode;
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
		#endregion

		/// <summary>
		/// Assigns all of the data to the class
		/// </summary>
		/// <param name="apsid">A long containing the APSid of this gateway</param>
		/// <param name="devcount">An int containing the devicecount</param>
		/// <param name="chan">An int containing the currently selected Channel</param>
		/// <param name="nid">An int containing the Belvador NetworkID</param>
		/// <param name="mode">An int containing the current Operational mode</param>
		/// <param name="status">An int containing the current Status</param>
		public NetworkStatusEventArgs(long apsid, int devcount, int chan, int nid, int mode, int status)
		{
			// All values are set here once and the type exposes no setters.
			_APSID = apsid;
			_NetDevCount = devcount;
			_SelectedChannel = chan;
			// Channel and network ID are separate values.
			_NetworkID = nid;
			// The mode uses the same int codes passed to ModeSetEventArgs, if the caller keeps
			// them aligned.
			_CurrentMode = mode;
			_Status = status;
		}
	}
}

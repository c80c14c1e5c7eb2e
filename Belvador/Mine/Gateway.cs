/*
 * Keeps one gateway's identity, its reported firmware versions and the network settings to be sent
 * to it. GatewayID and GatewayType are fixed at construction, and the server, interval and address
 * fields change only through the three Update methods, each of which sets IsDirty to true.
 */
namespace Belvador.Mine
{
    public enum eGatewayType
    {
        WiredEthernet = 1,
        Cellular = 2,
    }

    /// <summary>
    /// A gateway's configuration. The Update methods store new values and mark the gateway dirty,
    /// so the configuration is pending until it is sent to the gateway.
    /// </summary>
    public class Gateway
    {
        /// <summary>
        /// The host starts empty, and Port and ReportInterval stay zero until their Update methods
        /// run.
        /// </summary>
        public Gateway(long gatewayID, eGatewayType gatewayType)
        {
            GatewayID = gatewayID;
            GatewayType = gatewayType;
            ServerHostAddress = string.Empty;
            // A new gateway uses DHCP.
            GatewayIP = "0.0.0.0";
            GatewaySubnet = "0.0.0.0";
            DefaultRouterIP = "0.0.0.0";
            GatewayDNS = "0.0.0.0";
            SecondaryDNS = "0.0.0.0";
        }

        public long GatewayID { get; private set; }
        public eGatewayType GatewayType { get; private set; }

        // Reported by the gateway.
        public string GatewayFirmwareVersion { get; set; }
        /// <summary>
        /// Setting the firmware versions does not mark the gateway dirty.
        /// </summary>
        public string RadioFirmwareVersion { get; set; }

        public string ServerHostAddress { get; private set; }
        public ushort Port { get; private set; }
        public int ReportInterval { get; private set; }
        public string GatewayIP { get; private set; }
        public string GatewaySubnet { get; private set; }
        public string DefaultRouterIP { get; private set; }
        public string GatewayDNS { get; private set; }
        public string SecondaryDNS { get; private set; }

        public bool IsDirty { get; private set; }

        public void UpdateServerInformation(string host, ushort port)
        {
            ServerHostAddress = host;
            Port = port;
            IsDirty = true;
        }

        public void UpdateReportInterval(int interval)
        {
            ReportInterval = interval;
            IsDirty = true;
        }

        /// <summary>
        /// All five addresses are replaced together and stored as given, without any format check,
        /// so changing one still needs the other four passed in.
        /// </summary>
        public void UpdateGatewayIP(string ip, string subnet, string router, string dns1, string dns2)
        {
            GatewayIP = ip;
            GatewaySubnet = subnet;
            DefaultRouterIP = router;
            GatewayDNS = dns1;
            SecondaryDNS = dns2;
            IsDirty = true;
        }
    }
}

using System;
using System.Windows.Forms;
using Belvador.Mine;

namespace SampleMineApplication
{
    static class Program
    {
        /// <summary>
        /// Shows the configuration of the gateway given on the command line: an optional gateway
        /// ID and gateway type.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            long gatewayID = args.Length > 0 ? long.Parse(args[0]) : 0;
            eGatewayType gatewayType = args.Length > 1 ? (eGatewayType)Enum.Parse(typeof(eGatewayType), args[1], true) : eGatewayType.WiredEthernet;

            Application.Run(new MineGateway(new Gateway(gatewayID, gatewayType)));
        }
    }
}

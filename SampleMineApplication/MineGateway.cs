using System;
using System.Windows.Forms;
using Belvador;
using Belvador.Mine;
using BaseApplication;
using System.Net;

namespace SampleMineApplication
{
    public partial class MineGateway : Form
    {
        /// <summary>
        /// Set only by the constructor; Load shows a message and closes the form when it is null.
        /// </summary>
        Belvador.Mine.Gateway _Gateway = null;

        public MineGateway(Belvador.Mine.Gateway gateway)
        {
            InitializeComponent();
           _Gateway = gateway;
        }

        private void MineGateway_Load(object sender, EventArgs e)
        {
            if(_Gateway == null)
            {
                MessageBox.Show("Gateway is null");
                Close();
                return;
            }

            txtGatewayID.Text = _Gateway.GatewayID.ToString();
            txtGatewayType.Text = _Gateway.GatewayType.ToString();
            txtGatewayFirmware.Text = _Gateway.GatewayFirmwareVersion;
            txtRadioFirmware.Text = _Gateway.RadioFirmwareVersion;
            txtHost.Text = _Gateway.ServerHostAddress;
            txtPort.Text = _Gateway.Port.ToString();
            txtReportInterval.Text = _Gateway.ReportInterval.ToString();

            if (_Gateway.GatewayType == eGatewayType.WiredEthernet)
            {
                cbUseDHCP.Checked = _Gateway.GatewayIP == "0.0.0.0";
                // Called directly because setting Checked to its current value raises no
                // CheckedChanged, so the panel and sizes would otherwise stay at their designer
                // defaults.
                cbUseDHCP_CheckedChanged(cbUseDHCP, null);
                txtIPAddress.Text = _Gateway.GatewayIP;
                txtSubnet.Text = _Gateway.GatewaySubnet;
                txtDefaultRouter.Text = _Gateway.DefaultRouterIP;
                txtPrimaryDNS.Text = _Gateway.GatewayDNS;
                txtSecondaryDNS.Text = _Gateway.SecondaryDNS;
            }
            else
            {
                cbUseDHCP.Visible = false;
                pnlStaticIP.Visible = false;
                boxConfiguration.Height = 133;
                Height = 271;
                txtIPAddress.Text = "0.0.0.0";
            }
            // The Pending box is disabled, so it only mirrors IsDirty as reread after each Update.
            cbSendConfiguration.Checked = _Gateway.IsDirty;
        }

        private void cbUseDHCP_CheckedChanged(object sender, EventArgs e)
        {
            if (cbUseDHCP.Checked)
            {
                pnlStaticIP.Visible = false;
                // The heights shrink the group and form to drop the hidden panel: 163 and 301 with
                // DHCP, 296 and 434 with a static address.
                boxConfiguration.Height = 163;
                Height = 301;
                // Unchecking DHCP does not bring back the earlier address, so the user must type
                // it again.
                txtIPAddress.Text = "0.0.0.0";
            }
            else
            {
                Height = 434;
                boxConfiguration.Height = 296;
                pnlStaticIP.Visible = true;
            }
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            string host = txtHost.Text;
            ushort port = 0;
            int interval = 0;
            IPAddress ip = null;

            string gatewayIP = txtIPAddress.Text;
            string gatewaySubnet = txtSubnet.Text;
            string gatewayRouter = txtDefaultRouter.Text;
            string gatewayDNS1 = txtPrimaryDNS.Text;
            string gatewayDNS2 = txtSecondaryDNS.Text;


            try
            {
                if (String.IsNullOrEmpty(host)) throw new Exception("Invalid Host");
                // ushort parsing rejects anything outside 0 to 65535, such as "70000".
                if (!ushort.TryParse(txtPort.Text, out port)) throw new Exception("Invalid Port");
                if (!int.TryParse(txtReportInterval.Text, out interval)) throw new Exception("Invalid Report Interval");
                if(gatewayIP == "0.0.0.0")
                {
                    gatewaySubnet = "0.0.0.0";
                    gatewayRouter = "0.0.0.0";
                    gatewayDNS1 = "0.0.0.0";
                    gatewayDNS2 = "0.0.0.0";
                }
                else
                {
                    // ip is only an out target; fields are checked in order and the first bad one
                    // is reported.
                    if (!IPAddress.TryParse(gatewayIP, out ip)) throw new Exception("Invalid Static IP Address");
                    if (!IPAddress.TryParse(gatewaySubnet, out ip)) throw new Exception("Invalid Subnet Mask");
                    if (!IPAddress.TryParse(gatewayRouter, out ip)) throw new Exception("Invalid Default Router");
                    if (!IPAddress.TryParse(gatewayDNS1, out ip)) throw new Exception("Invalid Primary DNS");
                    if (!IPAddress.TryParse(gatewayDNS2, out ip)) throw new Exception("Invalid Secondary DNS");
                }              
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // Returning here means no update call runs when any field fails.
                return;
            }

            _Gateway.UpdateServerInformation( host,  port );
            _Gateway.UpdateReportInterval(interval);
            _Gateway.UpdateGatewayIP(gatewayIP, gatewaySubnet, gatewayRouter, gatewayDNS1, gatewayDNS2);
            MineGateway_Load(this, null);
        }
    }
}

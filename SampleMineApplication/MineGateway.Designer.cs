namespace SampleMineApplication
{
    partial class MineGateway
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtGatewayType = new System.Windows.Forms.Label();
            this.txtGatewayID = new System.Windows.Forms.Label();
            this.lblGatewayID = new System.Windows.Forms.Label();
            this.lblGatewayFirmware = new System.Windows.Forms.Label();
            this.lblRadioFirmware = new System.Windows.Forms.Label();
            this.txtGatewayFirmware = new System.Windows.Forms.Label();
            this.txtRadioFirmware = new System.Windows.Forms.Label();
            this.boxConfiguration = new System.Windows.Forms.GroupBox();
            this.txtHost = new System.Windows.Forms.TextBox();
            this.lblHost = new System.Windows.Forms.Label();
            this.lblPort = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.lblReportInterval = new System.Windows.Forms.Label();
            this.txtReportInterval = new System.Windows.Forms.TextBox();
            this.lblIPAddress = new System.Windows.Forms.Label();
            this.txtIPAddress = new System.Windows.Forms.TextBox();
            this.cbUseDHCP = new System.Windows.Forms.CheckBox();
            this.lblSubnet = new System.Windows.Forms.Label();
            this.txtSubnet = new System.Windows.Forms.TextBox();
            this.lblDefaultRouter = new System.Windows.Forms.Label();
            this.txtDefaultRouter = new System.Windows.Forms.TextBox();
            this.lblPrimaryDNS = new System.Windows.Forms.Label();
            this.txtPrimaryDNS = new System.Windows.Forms.TextBox();
            this.lblSecondaryDNS = new System.Windows.Forms.Label();
            this.txtSecondaryDNS = new System.Windows.Forms.TextBox();
            this.pnlStaticIP = new System.Windows.Forms.Panel();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.cbSendConfiguration = new System.Windows.Forms.CheckBox();
            this.boxConfiguration.SuspendLayout();
            this.pnlStaticIP.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtGatewayType
            // 
            this.txtGatewayType.AutoSize = true;
            this.txtGatewayType.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtGatewayType.Location = new System.Drawing.Point(12, 29);
            this.txtGatewayType.Name = "txtGatewayType";
            this.txtGatewayType.Size = new System.Drawing.Size(71, 20);
            this.txtGatewayType.TabIndex = 19;
            this.txtGatewayType.Text = "Ethernet";
            this.txtGatewayType.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtGatewayID
            // 
            this.txtGatewayID.AutoSize = true;
            this.txtGatewayID.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtGatewayID.Location = new System.Drawing.Point(95, 9);
            this.txtGatewayID.Name = "txtGatewayID";
            this.txtGatewayID.Size = new System.Drawing.Size(54, 20);
            this.txtGatewayID.TabIndex = 18;
            this.txtGatewayID.Text = "12345";
            // 
            // lblGatewayID
            // 
            this.lblGatewayID.AutoSize = true;
            this.lblGatewayID.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGatewayID.Location = new System.Drawing.Point(12, 9);
            this.lblGatewayID.Name = "lblGatewayID";
            this.lblGatewayID.Size = new System.Drawing.Size(89, 20);
            this.lblGatewayID.TabIndex = 17;
            this.lblGatewayID.Text = "GatewayID";
            // 
            // lblGatewayFirmware
            // 
            this.lblGatewayFirmware.AutoSize = true;
            this.lblGatewayFirmware.Location = new System.Drawing.Point(13, 49);
            this.lblGatewayFirmware.Name = "lblGatewayFirmware";
            this.lblGatewayFirmware.Size = new System.Drawing.Size(94, 13);
            this.lblGatewayFirmware.TabIndex = 20;
            this.lblGatewayFirmware.Text = "Gateway Firmware";
            // 
            // lblRadioFirmware
            // 
            this.lblRadioFirmware.AutoSize = true;
            this.lblRadioFirmware.Location = new System.Drawing.Point(13, 62);
            this.lblRadioFirmware.Name = "lblRadioFirmware";
            this.lblRadioFirmware.Size = new System.Drawing.Size(80, 13);
            this.lblRadioFirmware.TabIndex = 21;
            this.lblRadioFirmware.Text = "Radio Firmware";
            // 
            // txtGatewayFirmware
            // 
            this.txtGatewayFirmware.AutoSize = true;
            this.txtGatewayFirmware.Location = new System.Drawing.Point(114, 49);
            this.txtGatewayFirmware.Name = "txtGatewayFirmware";
            this.txtGatewayFirmware.Size = new System.Drawing.Size(40, 13);
            this.txtGatewayFirmware.TabIndex = 22;
            this.txtGatewayFirmware.Text = "3.2.1.0";
            // 
            // txtRadioFirmware
            // 
            this.txtRadioFirmware.AutoSize = true;
            this.txtRadioFirmware.Location = new System.Drawing.Point(114, 62);
            this.txtRadioFirmware.Name = "txtRadioFirmware";
            this.txtRadioFirmware.Size = new System.Drawing.Size(40, 13);
            this.txtRadioFirmware.TabIndex = 23;
            this.txtRadioFirmware.Text = "2.3.0.0";
            // 
            // boxConfiguration
            // 
            this.boxConfiguration.Controls.Add(this.cbSendConfiguration);
            this.boxConfiguration.Controls.Add(this.btnUpdate);
            this.boxConfiguration.Controls.Add(this.pnlStaticIP);
            this.boxConfiguration.Controls.Add(this.cbUseDHCP);
            this.boxConfiguration.Controls.Add(this.lblReportInterval);
            this.boxConfiguration.Controls.Add(this.txtReportInterval);
            this.boxConfiguration.Controls.Add(this.lblPort);
            this.boxConfiguration.Controls.Add(this.txtPort);
            this.boxConfiguration.Controls.Add(this.lblHost);
            this.boxConfiguration.Controls.Add(this.txtHost);
            this.boxConfiguration.Location = new System.Drawing.Point(16, 88);
            this.boxConfiguration.Name = "boxConfiguration";
            this.boxConfiguration.Size = new System.Drawing.Size(306, 296);
            this.boxConfiguration.TabIndex = 24;
            this.boxConfiguration.TabStop = false;
            this.boxConfiguration.Text = "Configuration";
            // 
            // txtHost
            // 
            this.txtHost.Location = new System.Drawing.Point(101, 20);
            this.txtHost.Name = "txtHost";
            this.txtHost.Size = new System.Drawing.Size(121, 20);
            this.txtHost.TabIndex = 0;
            // 
            // lblHost
            // 
            this.lblHost.AutoSize = true;
            this.lblHost.Location = new System.Drawing.Point(6, 23);
            this.lblHost.Name = "lblHost";
            this.lblHost.Size = new System.Drawing.Size(29, 13);
            this.lblHost.TabIndex = 1;
            this.lblHost.Text = "Host";
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(6, 49);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(26, 13);
            this.lblPort.TabIndex = 3;
            this.lblPort.Text = "Port";
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(101, 46);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(121, 20);
            this.txtPort.TabIndex = 2;
            // 
            // lblReportInterval
            // 
            this.lblReportInterval.AutoSize = true;
            this.lblReportInterval.Location = new System.Drawing.Point(6, 75);
            this.lblReportInterval.Name = "lblReportInterval";
            this.lblReportInterval.Size = new System.Drawing.Size(77, 13);
            this.lblReportInterval.TabIndex = 5;
            this.lblReportInterval.Text = "Report Interval";
            // 
            // txtReportInterval
            // 
            this.txtReportInterval.Location = new System.Drawing.Point(101, 72);
            this.txtReportInterval.Name = "txtReportInterval";
            this.txtReportInterval.Size = new System.Drawing.Size(121, 20);
            this.txtReportInterval.TabIndex = 4;
            // 
            // lblIPAddress
            // 
            this.lblIPAddress.AutoSize = true;
            this.lblIPAddress.Location = new System.Drawing.Point(6, 5);
            this.lblIPAddress.Name = "lblIPAddress";
            this.lblIPAddress.Size = new System.Drawing.Size(88, 13);
            this.lblIPAddress.TabIndex = 7;
            this.lblIPAddress.Text = "Static IP Address";
            // 
            // txtIPAddress
            // 
            this.txtIPAddress.Location = new System.Drawing.Point(101, 2);
            this.txtIPAddress.Name = "txtIPAddress";
            this.txtIPAddress.Size = new System.Drawing.Size(121, 20);
            this.txtIPAddress.TabIndex = 6;
            // 
            // cbUseDHCP
            // 
            this.cbUseDHCP.AutoSize = true;
            this.cbUseDHCP.Location = new System.Drawing.Point(101, 99);
            this.cbUseDHCP.Name = "cbUseDHCP";
            this.cbUseDHCP.Size = new System.Drawing.Size(78, 17);
            this.cbUseDHCP.TabIndex = 8;
            this.cbUseDHCP.Text = "Use DHCP";
            this.cbUseDHCP.UseVisualStyleBackColor = true;
            this.cbUseDHCP.CheckedChanged += new System.EventHandler(this.cbUseDHCP_CheckedChanged);
            // 
            // lblSubnet
            // 
            this.lblSubnet.AutoSize = true;
            this.lblSubnet.Location = new System.Drawing.Point(6, 31);
            this.lblSubnet.Name = "lblSubnet";
            this.lblSubnet.Size = new System.Drawing.Size(41, 13);
            this.lblSubnet.TabIndex = 10;
            this.lblSubnet.Text = "Subnet";
            // 
            // txtSubnet
            // 
            this.txtSubnet.Location = new System.Drawing.Point(101, 28);
            this.txtSubnet.Name = "txtSubnet";
            this.txtSubnet.Size = new System.Drawing.Size(121, 20);
            this.txtSubnet.TabIndex = 9;
            // 
            // lblDefaultRouter
            // 
            this.lblDefaultRouter.AutoSize = true;
            this.lblDefaultRouter.Location = new System.Drawing.Point(6, 57);
            this.lblDefaultRouter.Name = "lblDefaultRouter";
            this.lblDefaultRouter.Size = new System.Drawing.Size(76, 13);
            this.lblDefaultRouter.TabIndex = 12;
            this.lblDefaultRouter.Text = "Default Router";
            // 
            // txtDefaultRouter
            // 
            this.txtDefaultRouter.Location = new System.Drawing.Point(101, 54);
            this.txtDefaultRouter.Name = "txtDefaultRouter";
            this.txtDefaultRouter.Size = new System.Drawing.Size(121, 20);
            this.txtDefaultRouter.TabIndex = 11;
            // 
            // lblPrimaryDNS
            // 
            this.lblPrimaryDNS.AutoSize = true;
            this.lblPrimaryDNS.Location = new System.Drawing.Point(6, 83);
            this.lblPrimaryDNS.Name = "lblPrimaryDNS";
            this.lblPrimaryDNS.Size = new System.Drawing.Size(67, 13);
            this.lblPrimaryDNS.TabIndex = 14;
            this.lblPrimaryDNS.Text = "Primary DNS";
            // 
            // txtPrimaryDNS
            // 
            this.txtPrimaryDNS.Location = new System.Drawing.Point(101, 80);
            this.txtPrimaryDNS.Name = "txtPrimaryDNS";
            this.txtPrimaryDNS.Size = new System.Drawing.Size(121, 20);
            this.txtPrimaryDNS.TabIndex = 13;
            // 
            // lblSecondaryDNS
            // 
            this.lblSecondaryDNS.AutoSize = true;
            this.lblSecondaryDNS.Location = new System.Drawing.Point(6, 109);
            this.lblSecondaryDNS.Name = "lblSecondaryDNS";
            this.lblSecondaryDNS.Size = new System.Drawing.Size(84, 13);
            this.lblSecondaryDNS.TabIndex = 16;
            this.lblSecondaryDNS.Text = "Secondary DNS";
            // 
            // txtSecondaryDNS
            // 
            this.txtSecondaryDNS.Location = new System.Drawing.Point(101, 106);
            this.txtSecondaryDNS.Name = "txtSecondaryDNS";
            this.txtSecondaryDNS.Size = new System.Drawing.Size(121, 20);
            this.txtSecondaryDNS.TabIndex = 15;
            // 
            // pnlStaticIP
            // 
            this.pnlStaticIP.Controls.Add(this.lblSecondaryDNS);
            this.pnlStaticIP.Controls.Add(this.txtIPAddress);
            this.pnlStaticIP.Controls.Add(this.txtSecondaryDNS);
            this.pnlStaticIP.Controls.Add(this.lblIPAddress);
            this.pnlStaticIP.Controls.Add(this.lblPrimaryDNS);
            this.pnlStaticIP.Controls.Add(this.txtSubnet);
            this.pnlStaticIP.Controls.Add(this.txtPrimaryDNS);
            this.pnlStaticIP.Controls.Add(this.lblSubnet);
            this.pnlStaticIP.Controls.Add(this.lblDefaultRouter);
            this.pnlStaticIP.Controls.Add(this.txtDefaultRouter);
            this.pnlStaticIP.Location = new System.Drawing.Point(0, 122);
            this.pnlStaticIP.Name = "pnlStaticIP";
            this.pnlStaticIP.Size = new System.Drawing.Size(300, 133);
            this.pnlStaticIP.TabIndex = 25;
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnUpdate.Location = new System.Drawing.Point(101, 262);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(121, 23);
            this.btnUpdate.TabIndex = 26;
            this.btnUpdate.Text = "Update";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // cbSendConfiguration
            // 
            this.cbSendConfiguration.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cbSendConfiguration.AutoSize = true;
            this.cbSendConfiguration.Enabled = false;
            this.cbSendConfiguration.Location = new System.Drawing.Point(228, 266);
            this.cbSendConfiguration.Name = "cbSendConfiguration";
            this.cbSendConfiguration.Size = new System.Drawing.Size(65, 17);
            this.cbSendConfiguration.TabIndex = 27;
            this.cbSendConfiguration.Text = "Pending";
            this.cbSendConfiguration.UseVisualStyleBackColor = true;
            // 
            // MineGateway
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(329, 396);
            this.Controls.Add(this.boxConfiguration);
            this.Controls.Add(this.txtRadioFirmware);
            this.Controls.Add(this.txtGatewayFirmware);
            this.Controls.Add(this.lblRadioFirmware);
            this.Controls.Add(this.lblGatewayFirmware);
            this.Controls.Add(this.txtGatewayType);
            this.Controls.Add(this.txtGatewayID);
            this.Controls.Add(this.lblGatewayID);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MineGateway";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Mine Gateway";
            this.Load += new System.EventHandler(this.MineGateway_Load);
            this.boxConfiguration.ResumeLayout(false);
            this.boxConfiguration.PerformLayout();
            this.pnlStaticIP.ResumeLayout(false);
            this.pnlStaticIP.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label txtGatewayType;
        private System.Windows.Forms.Label txtGatewayID;
        private System.Windows.Forms.Label lblGatewayID;
        private System.Windows.Forms.Label lblGatewayFirmware;
        private System.Windows.Forms.Label lblRadioFirmware;
        private System.Windows.Forms.Label txtGatewayFirmware;
        private System.Windows.Forms.Label txtRadioFirmware;
        private System.Windows.Forms.GroupBox boxConfiguration;
        private System.Windows.Forms.Label lblSecondaryDNS;
        private System.Windows.Forms.TextBox txtSecondaryDNS;
        private System.Windows.Forms.Label lblPrimaryDNS;
        private System.Windows.Forms.TextBox txtPrimaryDNS;
        private System.Windows.Forms.Label lblDefaultRouter;
        private System.Windows.Forms.TextBox txtDefaultRouter;
        private System.Windows.Forms.Label lblSubnet;
        private System.Windows.Forms.TextBox txtSubnet;
        private System.Windows.Forms.CheckBox cbUseDHCP;
        private System.Windows.Forms.Label lblIPAddress;
        private System.Windows.Forms.TextBox txtIPAddress;
        private System.Windows.Forms.Label lblReportInterval;
        private System.Windows.Forms.TextBox txtReportInterval;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label lblHost;
        private System.Windows.Forms.TextBox txtHost;
        private System.Windows.Forms.Panel pnlStaticIP;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.CheckBox cbSendConfiguration;
    }
}

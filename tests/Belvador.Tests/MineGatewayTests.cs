using System;
using System.Linq;
using System.Windows.Forms;
using Belvador.Mine;
using SampleMineApplication;
using Xunit;

namespace Belvador.Tests
{
    /// <summary>
    /// The MineGateway dialog, through the real form and a real gateway.
    /// </summary>
    public class MineGatewayTests
    {
        /// <summary>
        /// Searches nested containers too and takes the first match; a missing name throws
        /// IndexOutOfRangeException, and a control of another type throws InvalidCastException.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        static MineGateway Show(Gateway gateway)
        {
            // The form is shown, not just constructed, because a child's Visible reads false while
            // its form is hidden; callers dispose it with using.
            var form = new MineGateway(gateway);
            form.Show();
            return form;
        }

        static void Type(Form form, string host, string port, string interval)
        {
            Find<TextBox>(form, "txtHost").Text = host;
            Find<TextBox>(form, "txtPort").Text = port;
            Find<TextBox>(form, "txtReportInterval").Text = interval;
        }

        /// <summary>
        /// Fills the five address boxes in the same order Addresses reads them back, so the arrays
        /// compare element by element; fewer than five addresses throws IndexOutOfRangeException.
        /// </summary>
        static void TypeStatic(Form form, params string[] addresses)
        {
            var names = new[] { "txtIPAddress", "txtSubnet", "txtDefaultRouter", "txtPrimaryDNS", "txtSecondaryDNS" };
            for (int i = 0; i < names.Length; i++)
                Find<TextBox>(form, names[i]).Text = addresses[i];
        }

        static string[] Addresses(Gateway gateway)
        {
            return new[] { gateway.GatewayIP, gateway.GatewaySubnet, gateway.DefaultRouterIP, gateway.GatewayDNS, gateway.SecondaryDNS };
        }

        /// <summary>
        /// What a gateway holds for every address when no static address is stored.
        /// </summary>
        static readonly string[] Zeros = Enumerable.Repeat("0.0.0.0", 5).ToArray();
        /// <summary>
        /// Ordered IP, subnet mask, router, primary DNS and secondary DNS, matching TypeStatic and
        /// Addresses.
        /// </summary>
        static readonly string[] Static = { "192.0.2.10", "255.255.255.0", "192.0.2.1", "192.0.2.53", "192.0.2.54" };

        [Fact]
        public void Update_StoresTypedValuesAndShowsPending()
        {
            var gateway = new Gateway(12345, eGatewayType.WiredEthernet);
            using (var form = Show(gateway))
            {
                Assert.Equal("12345", Find<Label>(form, "txtGatewayID").Text);
                Assert.False(Find<CheckBox>(form, "cbSendConfiguration").Checked);
                Type(form, "gateway.example", "3000", "15");

                // PerformClick runs the Click handler synchronously, so the asserts below see its
                // effects.
                Find<Button>(form, "btnUpdate").PerformClick();

                Assert.Equal("gateway.example", gateway.ServerHostAddress);
                Assert.Equal(3000, gateway.Port);
                Assert.Equal(15, gateway.ReportInterval);
                Assert.True(gateway.IsDirty);
                Assert.True(Find<CheckBox>(form, "cbSendConfiguration").Checked);
            }
        }

        [Fact]
        public void NonWiredGateway_TakesTheShortLayoutAndSendsZeroAddresses()
        {
            var gateway = new Gateway(7, eGatewayType.Cellular);
            using (var form = Show(gateway))
            {
                // A Cellular gateway hides the DHCP option and static panel and uses the short
                // layout: group box 133, form 271.
                Assert.False(Find<CheckBox>(form, "cbUseDHCP").Visible);
                Assert.False(Find<Panel>(form, "pnlStaticIP").Visible);
                Assert.Equal(133, Find<GroupBox>(form, "boxConfiguration").Height);
                Assert.Equal(271, form.Height);
                Assert.Equal("Cellular", Find<Label>(form, "txtGatewayType").Text);

                Type(form, "gateway.example", "3000", "15");
                // The hidden address boxes are ignored: even with text that is not an address,
                // Update stores zeros and brings up no message.
                TypeStatic(form, "0.0.0.0", "stale", "stale", "stale", "stale");
                Find<Button>(form, "btnUpdate").PerformClick();

                Assert.Equal(Zeros, Addresses(gateway));
                Assert.True(gateway.IsDirty);
                // The reload keeps the short layout.
                Assert.Equal(271, form.Height);
            }
        }

        [Fact]
        public void WiredGateway_UseDhcpSwitchesTheLayoutBothWays()
        {
            var gateway = new Gateway(7, eGatewayType.WiredEthernet);
            // With a static address already stored, the form opens with DHCP unchecked and the
            // panel filled from the gateway.
            gateway.UpdateGatewayIP(Static[0], Static[1], Static[2], Static[3], Static[4]);
            using (var form = Show(gateway))
            {
                var useDhcp = Find<CheckBox>(form, "cbUseDHCP");
                var panel = Find<Panel>(form, "pnlStaticIP");
                var box = Find<GroupBox>(form, "boxConfiguration");
                var ip = Find<TextBox>(form, "txtIPAddress");

                Assert.False(useDhcp.Checked);
                Assert.True(panel.Visible);
                // The full layout is group box 296 and form 434; hiding the panel takes 133 off
                // both, giving 163 and 301.
                Assert.Equal(new[] { 296, 434 }, new[] { box.Height, form.Height });
                Assert.Equal(Static[0], ip.Text);
                Assert.Equal(Static[4], Find<TextBox>(form, "txtSecondaryDNS").Text);

                useDhcp.Checked = true;
                Assert.False(panel.Visible);
                Assert.Equal(new[] { 163, 301 }, new[] { box.Height, form.Height });
                Assert.Equal("0.0.0.0", ip.Text);

                useDhcp.Checked = false;
                Assert.True(panel.Visible);
                Assert.Equal(new[] { 296, 434 }, new[] { box.Height, form.Height });
            }
        }

        [Fact]
        public void Update_StoresAStaticAddressOrZeroesStaleOnesUnderDhcp()
        {
            var gateway = new Gateway(7, eGatewayType.WiredEthernet);
            using (var form = Show(gateway))
            {
                var useDhcp = Find<CheckBox>(form, "cbUseDHCP");
                // A new wired gateway with no static address opens with DHCP ticked.
                Assert.True(useDhcp.Checked);

                useDhcp.Checked = false;
                Type(form, "gateway.example", "3000", "15");
                TypeStatic(form, Static);
                Find<Button>(form, "btnUpdate").PerformClick();
                Assert.Equal(Static, Addresses(gateway));
                Assert.False(useDhcp.Checked);

                // Ticking DHCP leaves the old text in the hidden boxes.
                useDhcp.Checked = true;
                Assert.Equal(Static[1], Find<TextBox>(form, "txtSubnet").Text);
                // Under DHCP, Update stores zeros rather than the old text still in the hidden
                // boxes.
                Find<Button>(form, "btnUpdate").PerformClick();
                Assert.Equal(Zeros, Addresses(gateway));
                Assert.True(useDhcp.Checked);
            }
        }

        /// <summary>
        /// Clicks Update and closes the message box that a bad field brings up.
        /// </summary>
        static void UpdateExpectingMessage(MineGateway form)
        {
            // Counts the forms closed other than the dialog under test; exactly one is expected.
            int closed = 0;
            // A Windows Forms timer ticks on the UI thread through the message loop, which a modal
            // dialog opened by the click keeps running, so the tick can close the dialog and let
            // PerformClick return.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the forms first, since closing a form removes it from
                    // OpenForms during the loop.
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                    {
                        open.Close();
                        closed++;
                    }
                };
                timer.Start();
                Find<Button>(form, "btnUpdate").PerformClick();
            }
            Assert.Equal(1, closed);
        }

        [Fact]
        public void Update_WithABadFieldLeavesTheGatewayUnchanged()
        {
            // Each row holds a host, a port, an interval and, when not null, a static IP typed
            // after unticking DHCP. Each row has exactly one bad field: an empty host, a
            // non-numeric port, a non-numeric interval or an octet above 255.
            var bad = new[]
            {
                new[] { "", "3000", "15", null },
                new[] { "gateway.example", "port", "15", null },
                new[] { "gateway.example", "3000", "soon", null },
                new[] { "gateway.example", "3000", "15", "192.0.2.300" },
            };
            foreach (var fields in bad)
            {
                // A fresh gateway and form for each row, so one row's state cannot carry into the
                // next.
                var gateway = new Gateway(7, eGatewayType.WiredEthernet);
                using (var form = Show(gateway))
                {
                    Type(form, fields[0], fields[1], fields[2]);
                    if (fields[3] != null)
                    {
                        Find<CheckBox>(form, "cbUseDHCP").Checked = false;
                        TypeStatic(form, fields[3], Static[1], Static[2], Static[3], Static[4]);
                    }

                    UpdateExpectingMessage(form);

                    // A rejected update stores none of the fields, not even the valid ones, and
                    // leaves both IsDirty and the send box unset.
                    Assert.Equal(string.Empty, gateway.ServerHostAddress);
                    Assert.Equal(0, gateway.Port);
                    Assert.Equal(0, gateway.ReportInterval);
                    Assert.Equal(Zeros, Addresses(gateway));
                    Assert.False(gateway.IsDirty);
                    Assert.False(Find<CheckBox>(form, "cbSendConfiguration").Checked);
                }
            }
        }
    }
}

using System.Windows.Forms;
using Belvador.Mine;
using SampleMineApplication;
using Xunit;

namespace Belvador.Tests
{
    public class MineGatewayTests
    {
        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void Update_StoresTypedValuesAndShowsPending()
        {
            var gateway = new Gateway(12345, eGatewayType.WiredEthernet);
            using (var form = new MineGateway(gateway))
            {
                form.Show();
                Find<TextBox>(form, "txtHost").Text = "gateway.example";
                Find<TextBox>(form, "txtPort").Text = "3000";
                Find<TextBox>(form, "txtReportInterval").Text = "15";

                Find<Button>(form, "btnUpdate").PerformClick();

                Assert.Equal("gateway.example", gateway.ServerHostAddress);
                Assert.Equal(3000, gateway.Port);
                Assert.Equal(15, gateway.ReportInterval);
                Assert.True(gateway.IsDirty);
                Assert.True(Find<CheckBox>(form, "cbSendConfiguration").Checked);
            }
        }
    }
}

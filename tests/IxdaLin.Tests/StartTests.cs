/*
 * Two UI tests drive the program's main form on the shared UI thread that UiThread keeps. The
 * first checks that this machine fails the device check, and that MainForm then shows the
 * unsupported-device dialog, whose OK ends the program. The second skips the check with
 * MainFormBehindCheck and gives the cloudpc a free port. It then walks the form to the tray and
 * back, by the tray menu and by an activate POST. It ends with the tray's Close, which must stop
 * the program and its web server. The cloudpc's earlier port is put back at the end.
 */
using System.Linq;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Properties;
using IxdaLin.UI.SubView;
using IxdaLin.UI.SubView.FormDialog;
using IxdaLin.Utils;
using Xunit;

namespace IxdaLin.Tests
{
    /// <summary>
    /// Program start: the device check, and the main form behind it (tray, main view, activate).
    /// </summary>
    public class StartTests
    {
        public StartTests()
        {
            // Calling a TestEnv member runs its static constructor, which moves the
            // application-data folder to a new temporary one and creates the tables before any
            // form reads them.
            TestEnv.Init();
        }

        [Fact]
        public void OnThisMachineTheDeviceCheckFailsAndTheUnsupportedDeviceDialogEndsTheProgram()
        {
            SMBIOS smbios = new SMBIOS();
            // The dialog awaited below depends on this machine failing the check, so the test
            // asserts that precondition first.
            Assert.False(smbios.IsPELRAVELManufacturerName() && smbios.IsPELRAVELAllowedProductName());

            using (UiThread ui = UiThread.Run(() => new MainForm()))
            {
                UnsupportedDeviceFormDialog dialog = ui.WaitForForm<UnsupportedDeviceFormDialog>();
                Assert.Equal(string.Format(strings.ErrorMsgUnsupportedDevice, Resources.AppName), ui.Text(dialog, "label_Message"));
                ui.Click(ui.Find<Label>(dialog, "label_OKButton"));
                Assert.True(ui.Ended(), "the program did not end after the dialog");
            }
        }

        [Fact]
        public void BehindTheCheckTheMainFormShowsMainUserControlHidesToTheTrayAndComesBackOnOpenOrActivate()
        {
            int cloudpcPort = TestEnv.InitiatedCloudpc().port;
            int port = ServerFixture.FreePort();
            // Stores a free port as the cloudpc's port, so the activate posts below go where the
            // services this form starts listen; the port read just before is written back in
            // finally.
            new CloudpcBusiness().UpdateCloudpcPort(port);
            try
            {
                using (UiThread ui = UiThread.Run(() => new MainFormBehindCheck()))
                {
                    MainForm form = (MainForm)ui.Form;
                    NotifyIcon notifyIcon = UiThread.Field<NotifyIcon>(form, "notifyIcon_Main");
                    ContextMenu tray = ui.WaitFor(() => notifyIcon.ContextMenu);
                    ui.WaitFor(() => form.Visible && ui.Find<Panel>(form, "panel_Main").Controls.OfType<MainUserControl>().Any());
                    PictureBox closeButton = ui.Find<PictureBox>(form, "pictureBox_Close");

                    ui.Click(closeButton);
                    ui.WaitFor(() => !form.Visible);
                    ui.On(() => tray.MenuItems[0].PerformClick());
                    ui.WaitFor(() => form.Visible);

                    ui.Click(closeButton);
                    ui.WaitFor(() => !form.Visible);
                    // The activate call of a second start, from 127.0.0.1.
                    Assert.True(TestEnv.WaitFor(() => ServerFixture.TryPost(port, "/rest/info/activate") != null), "the web server's answer");
                    ui.WaitFor(() => form.Visible);

                    ui.On(() => tray.MenuItems[1].PerformClick());
                    Assert.True(ui.Ended(), "the program did not end on the tray's Close");
                    Assert.True(TestEnv.WaitFor(() => ServerFixture.TryPost(port, "/rest/info/activate") == null), "the web server to stop");
                }
            }
            finally
            {
                new CloudpcBusiness().UpdateCloudpcPort(cloudpcPort);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;
using IxdaLin.UI.SubView;
using IxdaLin.UI.SubView.FormDialog;
using Registry = Microsoft.Win32.Registry;
using QRCoder;
using Xunit;

namespace IxdaLin.Tests
{
    /// <summary>
    /// The main window's pages as a user drives them: one MainForm holding MainUserControl, made as MainForm_Load makes it
    /// after the device check, lives on its own UI thread for the whole run (its pages stay registered as observers of
    /// the servers, so that thread keeps pumping). Clicks go through the controls' own Click events; modal dialogs are
    /// found among the open forms and answered from the test thread while the page waits in ShowDialog.
    /// </summary>
    public class PagesTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public PagesTests(ServerFixture server)
        {
            TestEnv.InitiatedCloudpc();
            this.server = server;
            Ui.Start();
        }

        [Fact]
        public void StatusShowsAUserOnlineWhileItsWebSocketClientIsLoggedIn()
        {
            string userid = ServerFixture.User("pages-state");
            Ui.Click(Ui.Main, "label_StateButton");
            Label state = Ui.Get(() => Ui.Field<Dictionary<string, Label>>(Ui.Page("stateUserControl"), "userStatusLabels")[userid]);
            Assert.Equal("-", Ui.Get(() => state.Text));

            using (server.LoggedIn(userid, "pages-state-d1"))
            {
                Assert.True(Ui.WaitFor(() => state.Text == "On"), "not shown online");
            }
            Assert.True(Ui.WaitFor(() => state.Text == "-"), "not shown offline");
        }

        [Fact]
        public void SettingsRenamesThePc()
        {
            string oldName = new CloudpcBusiness().GetCloudpc().cloudpcname;
            Control settings = Ui.ShowSettings();
            try
            {
                Ui.Do(() => Ui.Field<TextBox>(settings, "textBox_CloudpcNameSetting").Text = "  Pages PC  ");
                Ui.Click(settings, "label_SaveCloudpcNameButton");

                Assert.Equal("Pages PC", new CloudpcBusiness().GetCloudpc().cloudpcname);
                Assert.Equal("Pages PC", Ui.Get(() => Ui.Field<Label>(Ui.Main, "label_CloudpcName").Text));
            }
            finally
            {
                new CloudpcBusiness().UpdateCludpcName(oldName);
            }
        }

        [Fact]
        public void SettingsNotifyIntervalSavesTheChosenInterval()
        {
            Control settings = Ui.ShowSettings();
            ComboBox combo = Ui.Field<ComboBox>(settings, "comboBox_NotifySetting");
            int index = Ui.Get(() => combo.Items.IndexOf(strings.Setting_NotifyIntervalSetting_30min));
            try
            {
                Ui.Do(() => combo.SelectedIndex = index);

                Assert.Equal(1800, new CloudpcBusiness().GetCloudpc().filenotify_timeinterval);
                Assert.Equal(strings.Setting_NotifyIntervalSetting_30min, Ui.Get(() => Ui.Field<Label>(settings, "label_SelectNotifySetting").Text.Trim()));
            }
            finally
            {
                new CloudpcBusiness().UpdateFileNotifyTime(300);
            }
        }

        [Fact]
        public void SettingsStartOnBootTogglesTheRunValue()
        {
            Control settings = Ui.ShowSettings();
            Func<object> runValue = () => Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run")?.GetValue(Resources.AppName);
            bool wasOn = runValue() != null;

            Ui.Click(settings, "pictureBox_CheckStartOnBoot");
            Assert.Equal(!wasOn, runValue() != null);
            Ui.Click(settings, "label_CheckStartOnBoot");
            Assert.Equal(wasOn, runValue() != null);
            if (!wasOn)
            {
                Ui.Click(settings, "label_CheckStartOnBoot");
                Assert.Equal(Application.ExecutablePath, runValue());
                Ui.Click(settings, "label_CheckStartOnBoot");
                Assert.Null(runValue());
            }
        }

        [Fact]
        public void SettingsPortChangeRestartsTheServerAndATakenPortShowsTheHint()
        {
            Control settings = Ui.ShowSettings();
            TcpListener taken = new TcpListener(IPAddress.Any, ServerFixture.FreePort());
            taken.Start();
            int takenPort = ((IPEndPoint)taken.LocalEndpoint).Port;
            try
            {
                Ui.Do(() => Ui.Field<TextBox>(settings, "textBox_CloudpcPort").Text = takenPort.ToString());
                using (new Press(settings, "label_SaveCloudpcPortButton"))
                {
                }
                string hint = Ui.Answer<AlertFormDialog>(Ui.Close);
                int port = server.WaitListening();

                Assert.NotEqual(takenPort, port);
                Assert.Contains(string.Format(strings.Settings_PortAutoChangedHint, takenPort, port), hint);
                Assert.Equal(port, new CloudpcBusiness().GetCloudpc().port);
                Assert.Equal(port.ToString(), Ui.Get(() => Ui.Field<TextBox>(settings, "textBox_CloudpcPort").Text));
                Assert.Equal(200, (int)server.Post("/rest/info/version", new { })["rcode"]);
            }
            finally
            {
                taken.Stop();
            }
        }

        [Fact]
        public void SettingsLanguageSwitchRelocalizesEveryPageAndIsSaved()
        {
            CultureInfo zh = CultureInfo.GetCultureInfo("zh-TW");
            Func<string, string> zhText = key => strings.ResourceManager.GetString(key, zh);
            Control settings = Ui.ShowSettings();
            ComboBox combo = Ui.Field<ComboBox>(settings, "comboBox_LocaleSetting");
            string[] langs = LocaleHelper.Instance.GetSupportedLangs();
            try
            {
                Ui.Do(() => combo.SelectedIndex = Array.IndexOf(langs, "zh-TW"));

                Assert.Equal("zh-TW", new CloudpcBusiness().GetCloudpc().locale);
                Assert.Equal(zhText("Setting_LocaleLabel"), Ui.Get(() => Ui.Field<Label>(settings, "label_LocaleSetting").Text));
                Assert.Equal(new System.ComponentModel.ComponentResourceManager(typeof(SettingsUserControl)).GetString("label1.Text", zh),
                    Ui.Get(() => Ui.Field<Label>(settings, "label1").Text));
                Assert.Equal(zhText("SystemTray_Item_Open"), Ui.Get(() => Ui.Field<MenuItem>(Ui.Form, "menuItem_Main").Text));
                string[][] pages =
                {
                    new[] { "label_StateButton", "stateUserControl", "Account_NameLabel", "Main_StateButton" },
                    new[] { "label_AccountButton", "accountUserControl", "Account_AddAccountButton", "Main_AccountButton" },
                    new[] { "label_UsageButton", "diskUsageUserControl", "DataUsage_ClearAllButton", "Main_UsageButton" },
                    new[] { "label_NotifyButton", "notifyUserControl", "Notify_ClearAllButton", "Main_NotifyButton" },
                    new[] { "label_AboutButton", "aboutUserControl", "Main_AboutButton", "Main_AboutButton" },
                };
                foreach (string[] page in pages)
                {
                    Ui.Click(Ui.Main, page[0]);
                    Assert.Contains(zhText(page[2]), Ui.Get(() => Ui.Texts(Ui.Page(page[1]))));
                    Assert.Contains(zhText(page[3]), Ui.Get(() => Ui.Field<Label>(Ui.Main, page[0]).Text));
                }
                Ui.Do(() => Ui.Main.SwitchToAddAccountView());
                Assert.Contains(zhText("Account_AddAccountTitleLabel"), Ui.Get(() => Ui.Texts(Ui.Page("addAccountUserControl"))));
            }
            finally
            {
                Ui.ShowSettings();
                Ui.Do(() => combo.SelectedIndex = Array.IndexOf(langs, "en"));
            }
            Assert.Equal("en", new CloudpcBusiness().GetCloudpc().locale);
            Assert.Equal(strings.Main_StateButton, Ui.Get(() => Ui.Field<Label>(Ui.Main, "label_StateButton").Text.Trim()));
        }

        [Fact]
        public void SettingsChangeSysfolderMovesTheFolderButNotWhileIndexing()
        {
            string file = TestEnv.Sysfolder + "/Home/" + TestEnv.OwnerUserid + "/pages-move.txt";
            File.WriteAllText(file, "moved");
            string newSysfolder = TestEnv.Root + "/pages-move/" + Resources.SysFolderName;
            Control settings = Ui.ShowSettings();
            try
            {
                string many = Directory.CreateDirectory(TestEnv.Sysfolder + "/Home/" + TestEnv.OwnerUserid + "/pages-many").FullName;
                for (int i = 0; i < 300; i++)
                {
                    File.WriteAllText(many + "/f" + i + ".txt", "x");
                }
                FileIndexHelper.Instance.CreateFileIndex(many);
                using (new Press(settings, "label_ChangeSysfolderButton"))
                {
                    Assert.Contains(strings.ErrorMsgFileBusyIndexing, Ui.Answer<AlertFormDialog>(Ui.Close));
                }
                Directory.Delete(many, true);
                WaitIndexed();
                Assert.Equal(TestEnv.Sysfolder, new CloudpcBusiness().GetCloudpc().sysfolder);

                using (new Press(settings, "label_ChangeSysfolderButton"))
                {
                    Ui.ChooseFolder(Ui.Field<FolderBrowserDialog>(settings, "folderBrowserDialog_SysFolder"), TestEnv.Root + "/pages-move");
                }

                Assert.Equal(newSysfolder, new CloudpcBusiness().GetCloudpc().sysfolder);
                Assert.Equal(newSysfolder, Ui.Get(() => Ui.Field<Label>(settings, "label_SysfolderVal").Text));
                Assert.Equal("moved", File.ReadAllText(newSysfolder + "/Home/" + TestEnv.OwnerUserid + "/pages-move.txt"));
                Assert.False(Directory.Exists(TestEnv.Sysfolder));
            }
            finally
            {
                if (!Directory.Exists(TestEnv.Sysfolder))
                {
                    Directory.Move(newSysfolder, TestEnv.Sysfolder);
                }
                new CloudpcBusiness().UpdateSysFolder(TestEnv.Sysfolder);
                File.Delete(file);
                WaitIndexed();
            }
        }

        [Fact]
        public void MovingTheSystemFolderIntoItselfIsRefusedAndKeepsIt()
        {
            string file = TestEnv.Sysfolder + "/Home/" + TestEnv.OwnerUserid + "/pages-keep.txt";
            File.WriteAllText(file, "kept");
            WaitIndexed();
            Control settings = Ui.ShowSettings();
            using (new Press(settings, "label_ChangeSysfolderButton"))
            {
                Ui.ChooseFolder(Ui.Field<FolderBrowserDialog>(settings, "folderBrowserDialog_SysFolder"), TestEnv.Sysfolder);
                Ui.Answer<FileProcessingDialog>(dialog =>
                {
                    Assert.True(Ui.WaitFor(() => Ui.Field<PictureBox>(dialog, "pictureBox_Close").Visible), "no error shown");
                    Assert.Equal(string.Format(strings.ErrorMsgInvalidPELRAVELCloudDirectory, TestEnv.Sysfolder + "/" + Resources.SysFolderName),
                        Ui.Get(() => Ui.Field<Label>(dialog, "label_Info").Text));
                    Ui.Click(dialog, "pictureBox_Close");
                });
            }
            Assert.Equal(TestEnv.Sysfolder, new CloudpcBusiness().GetCloudpc().sysfolder);
            Assert.Equal("kept", File.ReadAllText(file));
            Assert.False(Directory.Exists(TestEnv.Sysfolder + "/" + Resources.SysFolderName));
            File.Delete(file);
        }

        [Fact]
        public void AccountsListShowsEveryUserWithItsDevicesInTheHeadersColumns()
        {
            string userid = ServerFixture.User("pages-list");
            server.Login(userid, "pages-list-d1");
            Ui.Click(Ui.Main, "label_AccountButton");
            Control accounts = Ui.Page("accountUserControl");
            TableLayoutPanel table = Ui.Field<TableLayoutPanel>(accounts, "accountTablePanel");

            string[] row = Ui.Get(() => Enumerable.Range(0, table.RowCount)
                .Select(r => Enumerable.Range(0, 6).Select(c => table.GetControlFromPosition(c, r)?.Text).ToArray())
                .First(cells => cells[1] == "User " + userid));
            Assert.Equal("1", row[4]);
            int[] body = Ui.Get(() => table.GetColumnWidths());
            int[] header = Ui.Get(() => Ui.Field<TableLayoutPanel>(accounts, "headerTablePanel").GetColumnWidths());
            Assert.Equal(header[0], body[0] + body[1]);
            Assert.Equal(header.Skip(2).Take(3), body.Skip(2).Take(3));
        }

        [Fact]
        public void AddAccountValidatesThenCreatesTheUserAndShowsItsQRCode()
        {
            string userid = "pages-add";
            string big = TestEnv.Root + "/pages-big.png";
            File.WriteAllBytes(big, new byte[Convert.ToInt32(Resources.MaxProfileimgSize) + 1]);
            Ui.Click(Ui.Main, "label_AccountButton");
            Ui.Click(Ui.Page("accountUserControl"), "label_AddAccountButton");
            Control add = Ui.Page("addAccountUserControl");
            Action<string, string, string> fill = (id, pd, pdConfirm) => Ui.Do(() =>
            {
                Ui.Field<TextBox>(add, "textBox_Account").Text = id;
                Ui.Field<TextBox>(add, "textBox_Pd").Text = pd;
                Ui.Field<TextBox>(add, "textBox_PdConfirm").Text = pdConfirm;
                Ui.Field<TextBox>(add, "textBox_Name").Text = "Added";
                Ui.Field<TextBox>(add, "textBox_Note").Text = "note";
            });
            foreach (var bad in new[] { Tuple.Create("x", "pd", strings.ErrorMsgInvalidUserid), Tuple.Create(TestEnv.OwnerUserid, "pd", strings.ErrorMsgUseridExists),
                Tuple.Create(userid, "other", strings.ErrorMsgPdNotEqual) })
            {
                fill(bad.Item1, "pd", bad.Item2);
                using (new Press(add, "label_CreateAccountButton"))
                {
                    Assert.Contains(bad.Item3, Ui.Answer<AlertFormDialog>(Ui.Close));
                }
            }
            FileDialog fileDialog = Ui.FileDialogOf(add);
            using (new Press(add, "label_ProfileImgButton"))
            {
                Ui.ChooseFile(fileDialog, big);
                Assert.Contains(strings.ErrorHintProfileimgTooLarge, Ui.Answer<AlertFormDialog>(Ui.Close));
            }
            Assert.Null(new UserBusiness().GetUservoByUserid(userid));

            fill(userid, "pd", "pd");
            using (new Press(add, "label_CreateAccountButton"))
            {
                Ui.Answer<QRCodeFormDialog>(dialog =>
                {
                    Assert.Contains(userid, Ui.Get(() => Ui.Texts(dialog)));
                    Assert.True(ShowsLoginQRCode(dialog, userid), "not the login QR code of " + userid);
                    Ui.Click(dialog, "pictureBox_Close");
                });
            }
            Assert.Equal("Added", new UserBusiness().GetUservoByUserid(userid).username);
            Assert.Same(Ui.Page("accountUserControl"), Ui.Get(() => Ui.Field<Panel>(Ui.Main, "panel_Right").Controls[0]));
        }

        [Fact]
        public void ManageAccountSavesNameNoteAndANewProfileImage()
        {
            string userid = ServerFixture.User("pages-manage");
            string png = TestEnv.Root + "/pages-face.png";
            using (Bitmap face = new Bitmap(200, 200))
            {
                face.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            Control manage = OpenManageAccount(userid);
            Ui.Do(() =>
            {
                Ui.Field<TextBox>(manage, "textBox_Name").Text = "Renamed";
                Ui.Field<TextBox>(manage, "textBox_Note").Text = "new note";
            });
            FileDialog fileDialog = Ui.FileDialogOf(manage);
            using (new Press(manage, "label_ProfileImgButton"))
            {
                Ui.ChooseFile(fileDialog, png);
            }
            using (new Press(manage, "label_SaveButton"))
            {
                Assert.Contains(strings.Account_SaveSuccessHint, Ui.Answer<AlertFormDialog>(Ui.Close));
            }

            Uservo uservo = new UserBusiness().GetUservoByUserid(userid);
            Assert.Equal("Renamed", uservo.username);
            Assert.Equal("new note", uservo.note);
            Assert.NotNull(new UserBusiness().GetUservoimg(userid));
        }

        [Fact]
        public void ManageAccountEditsThePassword()
        {
            string userid = ServerFixture.User("pages-pd");
            Control manage = OpenManageAccount(userid);
            using (new Press(manage, "label_EditPdButton"))
            {
                Ui.Answer<EditPdFormDialog>(dialog =>
                {
                    Ui.Do(() => { Ui.Field<TextBox>(dialog, "textBox_Pd").Text = "new-pd"; Ui.Field<TextBox>(dialog, "textBox_PdConfirm").Text = "other"; });
                    Ui.Click(dialog, "label_SaveButton");
                    Assert.Equal(strings.ErrorMsgPdNotEqual, Ui.Get(() => Ui.Field<Label>(dialog, "label_PdError").Text));
                    Ui.Do(() => Ui.Field<TextBox>(dialog, "textBox_PdConfirm").Text = "new-pd");
                    Ui.Click(dialog, "label_SaveButton");
                });
            }
            Assert.Equal(403, (int)server.Post("/rest/user/login", new { userid, pd = userid + "-pd", did = "pages-pd-d1" })["rcode"]);
            Assert.Equal(200, (int)server.Post("/rest/user/login", new { userid, pd = "new-pd", did = "pages-pd-d1" })["rcode"]);
        }

        [Fact]
        public void ManageAccountShowsTheQRCodeAndDeletesADevice()
        {
            string userid = ServerFixture.User("pages-device");
            using (WsClient phone = server.LoggedIn(userid, "pages-device-d1"))
            {
                Control manage = OpenManageAccount(userid);
                using (new Press(manage, "label_GenerateQRCodeButton"))
                {
                    Ui.Answer<QRCodeFormDialog>(dialog =>
                    {
                        Assert.True(ShowsLoginQRCode(dialog, userid), "not the login QR code of " + userid);
                        Ui.Click(dialog, "pictureBox_Close");
                    });
                }

                TableLayoutPanel devices = Ui.Field<TableLayoutPanel>(manage, "devicesTablePanel");
                Assert.StartsWith("Phone pages-device-d1(" + strings.Account_OnlineState, Ui.Get(() => devices.GetControlFromPosition(0, 0).Text));
                using (new Press(Ui.Get(() => devices.GetControlFromPosition(2, 0))))
                {
                    Assert.Contains(strings.Account_DeleteUserauthHint, Ui.Answer<ConfirmFormDialog>(dialog => Ui.Click(dialog, "label_ConfirmButton")));
                }
                Assert.Null(new UserBusiness().GetUserauthByUserIDAndDid(userid, "pages-device-d1"));
                Assert.True(phone.Closed.Wait(10000), "the device's connection was not closed");
                Assert.Equal(0, Ui.Get(() => Ui.Field<TableLayoutPanel>(manage, "devicesTablePanel").RowCount));
            }
        }

        [Fact]
        public void ManageAccountDeletesTheAccountAfterConfirmation()
        {
            string userid = ServerFixture.User("pages-delete");
            Control manage = OpenManageAccount(userid);
            using (new Press(manage, "label_DeleteAccountButton"))
            {
                Assert.Contains(strings.Account_DeleteAccountHint, Ui.Answer<ConfirmFormDialog>(dialog => Ui.Click(dialog, "pictureBox_Close")));
            }
            Assert.NotNull(new UserBusiness().GetUservoByUserid(userid));
            using (new Press(manage, "label_DeleteAccountButton"))
            {
                Ui.Answer<ConfirmFormDialog>(dialog => Ui.Click(dialog, "label_ConfirmButton"));
            }
            Assert.Null(new UserBusiness().GetUservoByUserid(userid));
            Assert.Same(Ui.Page("accountUserControl"), Ui.Get(() => Ui.Field<Panel>(Ui.Main, "panel_Right").Controls[0]));
        }

        [Fact]
        public void DataUsageShowsTheDriveInThePieAndClearsDataAfterConfirmation()
        {
            string file = TestEnv.Sysfolder + "/Home/" + TestEnv.OwnerUserid + "/pages-usage.txt";
            File.WriteAllText(file, "usage");
            FileIndexHelper.Instance.CreateFileIndex(TestEnv.Sysfolder);
            WaitIndexed();
            Ui.Click(Ui.Main, "label_UsageButton");
            Control usage = Ui.Page("diskUsageUserControl");
            Cloudpc cloudpc = new CloudpcBusiness().GetCloudpc();
            double[] pie = Ui.Get(() => Ui.Field<System.Windows.Forms.DataVisualization.Charting.Chart>(usage, "chart_Usage").Series[0].Points.Select(p => p.YValues[0]).ToArray());

            Assert.Equal(3, pie.Length);
            Assert.Equal(cloudpc.diskused, pie[0]);
            Assert.InRange(pie[1], new DriveInfo(Path.GetPathRoot(cloudpc.sysfolder)).AvailableFreeSpace - 100e6, cloudpc.disksize);
            Assert.InRange(pie[2], 0, cloudpc.disksize);
            Assert.Equal(cloudpc.disksize, pie.Sum());

            using (new Press(usage, "label_ClearAllDataButton"))
            {
                Assert.Contains(string.Format(strings.DataUsage_ClearAllHint, cloudpc.sysfolder), Ui.Answer<ConfirmFormDialog>(dialog => Ui.Click(dialog, "pictureBox_Close")));
            }
            Assert.True(File.Exists(file));
            using (new Press(usage, "label_ClearAllDataButton"))
            {
                Ui.Answer<ConfirmFormDialog>(dialog => Ui.Click(dialog, "label_ConfirmButton"));
            }
            Assert.False(File.Exists(file));
            Assert.True(Directory.Exists(Path.GetDirectoryName(file)));
        }

        /// <summary>Waits until the index is idle for a second (the folder watch may still bring the last changes).</summary>
        private static void WaitIndexed()
        {
            DateTime idleSince = DateTime.UtcNow;
            Assert.True(Ui.WaitFor(() =>
            {
                if (!FileIndexHelper.Instance.IsFileIndexFinished())
                {
                    idleSince = DateTime.UtcNow;
                }
                return DateTime.UtcNow - idleSince > TimeSpan.FromSeconds(1);
            }, 60000), "indexing did not finish");
        }

        private static Control OpenManageAccount(string userid)
        {
            Ui.Click(Ui.Main, "label_AccountButton");
            Control accounts = Ui.Page("accountUserControl");
            TableLayoutPanel table = Ui.Field<TableLayoutPanel>(accounts, "accountTablePanel");
            Control name = Ui.Get(() => table.Controls.Cast<Control>().First(c => (c.Tag as Uservo)?.userid == userid));
            Ui.Click(name);
            Control manage = Ui.Page("manageAccountUserControl");
            Assert.Same(manage, Ui.Get(() => Ui.Field<Panel>(Ui.Main, "panel_Right").Controls[0]));
            return manage;
        }

        /// <summary>Whether the dialog's picture is the QR code of the user's one-step login URL (module by module).</summary>
        private static bool ShowsLoginQRCode(QRCodeFormDialog dialog, string userid)
        {
            Cloudpc cloudpc = new CloudpcBusiness().GetCloudpc();
            Dictionary<string, string> keys = typeof(QRCodeLoginManager).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .Select(f => f.GetValue(QRCodeLoginManager.Instance)).OfType<Dictionary<string, string>>().First();
            string key = keys.First(k => k.Value == userid).Key;
            string url = $"https://{cloudpc.host}:{cloudpc.port}/qrcodeLogin.html?cloudpcid={cloudpc.cloudpcid}&qrcodekey={key}";
            Bitmap image = new Bitmap(Ui.Get(() => Ui.Field<PictureBox>(dialog, "pictureBox_QRCode").Image));
            foreach (QRCodeGenerator.ECCLevel level in Enum.GetValues(typeof(QRCodeGenerator.ECCLevel)))
            {
                List<System.Collections.BitArray> modules = new QRCodeGenerator().CreateQrCode(url, level).ModuleMatrix;
                int size = image.Width / modules.Count;
                if (Enumerable.Range(0, modules.Count).All(y => Enumerable.Range(0, modules.Count).All(x =>
                    modules[y][x] == (image.GetPixel(x * size + size / 2, y * size + size / 2).GetBrightness() < 0.5f))))
                {
                    return true;
                }
            }
            return false;
        }

        [Fact]
        public void AboutShowsTheProgramNameAndVersion()
        {
            Ui.Click(Ui.Main, "label_AboutButton");
            string texts = Ui.Get(() => Ui.Texts(Ui.Page("aboutUserControl")));

            Assert.Contains(Resources.AppName, texts);
            Assert.Contains(typeof(PCServiceServer).Assembly.GetName().Version.ToString(), texts);
        }

        [Fact]
        public void NotificationsPageBySixAndClearAllAfterConfirmation()
        {
            NotifyBusiness notifyBusiness = new NotifyBusiness();
            notifyBusiness.DeleteAllNotify();
            Uservo uservo = new UserBusiness().GetUservoByUserid(TestEnv.OwnerUserid);
            for (int i = 0; i < 8; i++)
            {
                notifyBusiness.SendAccountUpdatedNotify(uservo);
            }
            Ui.Click(Ui.Main, "label_NotifyButton");
            Control notify = Ui.Page("notifyUserControl");
            Func<int> rows = () => Ui.Get(() => Ui.Field<TableLayoutPanel>(notify, "notifyTablePanel").Controls.Count / 3);
            Func<string> pageInfo = () => Ui.Get(() => Ui.Field<Label>(notify, "label_PageInfo").Text.Trim());

            Assert.Equal(6, rows());
            Assert.Equal("1 / 2", pageInfo());
            Ui.Click(notify, "label_NextButon");
            Assert.Equal(2, rows());
            Assert.Equal("2 / 2", pageInfo());
            Ui.Click(notify, "label_NextButon");
            Assert.Equal("2 / 2", pageInfo());
            Ui.Click(notify, "label_PrevButton");
            Assert.Equal("1 / 2", pageInfo());

            using (new Press(notify, "label_RemoveNotifyButton"))
            {
                Assert.Contains(strings.Notify_ClearAllHint, Ui.Answer<ConfirmFormDialog>(dialog => Ui.Click(dialog, "pictureBox_Close")));
            }
            Assert.Equal(8, notifyBusiness.GetNotifyCount());
            using (new Press(notify, "label_RemoveNotifyButton"))
            {
                Ui.Answer<ConfirmFormDialog>(dialog => Ui.Click(dialog, "label_ConfirmButton"));
            }
            Assert.Equal(0, notifyBusiness.GetNotifyCount());
            Assert.Equal(0, rows());
            Assert.Equal("0 / 0", pageInfo());
        }
    }

    /// <summary>The UI thread, the main window on it, and the user's hands.</summary>
    internal static class Ui
    {
        private const int Timeout = 30000;
        private static Control anchor;
        private static Exception uiError;
        public static IxdaLin.MainForm Form;
        public static MainUserControl Main;

        public static void Start()
        {
            lock (typeof(Ui))
            {
                if (anchor != null)
                {
                    return;
                }
                Exception error = null;
                ManualResetEventSlim ready = new ManualResetEventSlim();
                Thread thread = new Thread(() =>
                {
                    // An exception a handler lets out is kept for the test instead of opening the exception dialog.
                    Application.ThreadException += (sender, e) => uiError = e.Exception;
                    try
                    {
                        Control control = new Control();
                        control.CreateControl();
                        Form = new IxdaLin.MainForm();
                        // What MainForm_Load does after the device check: the tray menu, MainUserControl in panel_Main.
                        Form.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), Form, "MainForm_Load");
                        Call(Form, "addContextMenu");
                        // A main window made earlier in this process (by another test class) still holds the names its
                        // pages registered under with the servers, which refuse a name twice; a fresh start has none.
                        foreach (string name in new[] { "StateUserControl", "AccountUserControl", "ManageAccountUserControl" })
                        {
                            WebSocketServer.Instance.RemoveWebsocketClientChangedObserver(name);
                        }
                        PCServiceServer.Instance.RemoveWebserverChangedObserver("SettingsUserControl");
                        Main = new MainUserControl(Form);
                        typeof(IxdaLin.MainForm).GetField("mainUserControl", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, Main);
                        Field<Panel>(Form, "panel_Main").Controls.Add(Main);
                        Form.PerformLocalization();
                        Form.Show();
                        anchor = control;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    ready.Set();
                    Application.Run();
                }) { IsBackground = true, Name = "PagesUi" };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                Assert.True(ready.Wait(Timeout), "the main window did not open");
                Assert.Null(error);
            }
        }

        /// <summary>Runs f on the UI thread and returns its result (its exception is thrown here).</summary>
        public static T Get<T>(Func<T> f)
        {
            T result = default(T);
            Exception error = null;
            IAsyncResult done = Post(() =>
            {
                try { result = f(); }
                catch (Exception ex) { error = ex; }
            });
            Assert.True(done.AsyncWaitHandle.WaitOne(Timeout), "the UI thread did not answer");
            error = error ?? Interlocked.Exchange(ref uiError, null);
            if (error != null)
            {
                throw new TargetInvocationException(error);
            }
            return result;
        }

        public static void Do(Action a)
        {
            Get<object>(() => { a(); return null; });
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs = 20000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!Get(condition))
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>Clicks the named control of the page or form (its Click event, as a mouse click raises it).</summary>
        public static void Click(Control owner, string name)
        {
            Click(Field<Control>(owner, name));
        }

        public static void Click(Control control)
        {
            Do(() => RaiseClick(control));
        }

        public static void RaiseClick(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Queues a on the UI thread as its own message loop would run it: without this thread's execution context,
        /// which would otherwise bring this thread's culture along and take back the culture a page sets.
        /// </summary>
        public static IAsyncResult Post(Action a)
        {
            using (ExecutionContext.SuppressFlow())
            {
                return anchor.BeginInvoke(a);
            }
        }

        /// <summary>Waits for a visible dialog of type T, hands it to answer and waits until it is gone; returns its texts.</summary>
        public static string Answer<T>(Action<T> answer) where T : Form
        {
            T dialog = null;
            Assert.True(WaitFor(() => (dialog = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible)) != null), typeof(T).Name + " did not open");
            string texts = Get(() => Texts(dialog));
            answer(dialog);
            Assert.True(WaitFor(() => !dialog.Visible), typeof(T).Name + " did not close");
            return texts;
        }

        public static void Close(Form dialog)
        {
            Do(() => dialog.Close());
        }

        /// <summary>
        /// The page's file dialog, set to open in an empty folder (Mono's dialog deadlocks when it is closed while it
        /// still makes thumbnails of the pictures in the folder it shows).
        /// </summary>
        public static FileDialog FileDialogOf(Control page)
        {
            FileDialog fileDialog = Field<FileDialog>(page, "openFileDialog_Profileimg");
            Do(() => fileDialog.InitialDirectory = Directory.CreateDirectory(TestEnv.Root + "/pages-empty").FullName);
            return fileDialog;
        }

        /// <summary>Picks the file in the open file dialog as a user types its path and presses Open.</summary>
        public static void ChooseFile(FileDialog fileDialog, string path)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            Assert.True(WaitFor(() => Field<Form>(fileDialog, "form")?.Visible == true), "the file dialog did not open");
            Do(() =>
            {
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(fileDialog)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", flags).GetValue(fileDialog)).PerformClick();
            });
        }

        /// <summary>Picks the folder in the folder browser (preset as its selected path) and presses OK.</summary>
        public static void ChooseFolder(FolderBrowserDialog folderDialog, string path)
        {
            Do(() => folderDialog.SelectedPath = path);
            Assert.True(WaitFor(() => Field<Form>(folderDialog, "form")?.Visible == true), "the folder dialog did not open");
            Do(() => Field<Button>(folderDialog, "okButton").PerformClick());
        }

        /// <summary>Texts of the control and all its children.</summary>
        public static string Texts(Control control)
        {
            return control.Text + "\n" + string.Join("\n", control.Controls.Cast<Control>().Select(Texts));
        }

        public static Control Page(string field)
        {
            return Field<Control>(Main, field);
        }

        public static Control ShowSettings()
        {
            Click(Main, "label_SettingButton");
            return Page("settingsUserControl");
        }

        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(owner, args);
        }
    }

    /// <summary>
    /// A click whose handler may open modal dialogs: it is posted to the UI thread, the test answers the dialogs in
    /// order (Ui.Answer), and Dispose waits until the handler has returned (closing what is left open if it does not).
    /// </summary>
    internal sealed class Press : IDisposable
    {
        private volatile bool returned;

        public Press(Control owner, string name) : this(Ui.Field<Control>(owner, name))
        {
        }

        public Press(Control control)
        {
            Ui.Post(() =>
            {
                try
                {
                    Ui.RaiseClick(control);
                }
                finally
                {
                    returned = true;
                }
            });
        }

        public void Dispose()
        {
            if (!Ui.WaitFor(() => returned))
            {
                Ui.Do(() => Application.OpenForms.OfType<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close()));
                Assert.True(returned, "the click did not return");
            }
        }
    }
}

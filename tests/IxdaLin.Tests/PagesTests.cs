/*
 * Drives the main window's pages through their controls, the way a user would, and checks both
 * what the pages show and what they store through the business classes or the server fixture. A
 * single form is built on a UI thread the first time a test instance is made. That form, its
 * MainUserControl and the fixture's server are then shared by every test in the class. Each test
 * opens its page by clicking the side button. Tests that change settings, folders or records
 * restore them in a finally block, because the next test sees the same window, database and system
 * folder. Private controls are reached by field name through UiThread.Field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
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
    /// after the device check (the fixture serves in place of the services) and opened from the tray, stays open for the
    /// whole run (its pages stay registered as observers of the servers).
    /// </summary>
    public class PagesTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Static because xUnit builds a new PagesTests for each test; the window made by the first
        /// constructor call is reused by all later tests.
        /// </summary>
        private static UiThread ui;
        private static MainUserControl main;
        private readonly ServerFixture server;

        /// <summary>
        /// Runs before every test. Only the first call, when ui is still null, builds and opens the
        /// window; later calls only store the fixture.
        /// </summary>
        public PagesTests(ServerFixture server)
        {
            TestEnv.InitiatedCloudpc();
            this.server = server;
            if (ui == null)
            {
                // The form is created on the helper's UI thread, and the field is read once
                // MainUserControl has been created.
                ui = UiThread.Run(() => new MainFormBehindCheck(false));
                main = ui.WaitFor(() => UiThread.Field<MainUserControl>(ui.Form, "mainUserControl"));
                // The program starts in the tray: the user opens the window from the tray menu.
                ui.On(() => UiThread.Field<NotifyIcon>(ui.Form, "notifyIcon_Main").ContextMenu.MenuItems[0].PerformClick());
                // The first page, shown once MainUserControl has loaded.
                ui.WaitFor(() => Page("stateUserControl")?.IsHandleCreated == true);
            }
        }

        /// <summary>
        /// Looks up a page held in a private field of MainUserControl. The constructor treats the
        /// result as possibly null (through ?.), because the wait may begin before the page exists.
        /// </summary>
        private static Control Page(string field)
        {
            return UiThread.Field<Control>(main, field);
        }

        /// <summary>
        /// Settings tests start here so that the settings page is shown no matter which page the
        /// previous test left in front; the page object itself is the one kept in the field.
        /// </summary>
        private static Control ShowSettings()
        {
            ui.Click(main, "label_SettingButton");
            return Page("settingsUserControl");
        }

        /// <summary>
        /// The page's file dialog, set to open in an empty folder (Mono's dialog deadlocks when it is closed while it
        /// still makes thumbnails of the pictures in the folder it shows).
        /// </summary>
        private static FileDialog FileDialogOf(Control page)
        {
            FileDialog fileDialog = UiThread.Field<FileDialog>(page, "openFileDialog_Profileimg");
            // Directory.CreateDirectory returns the existing folder when it is already there, so
            // repeated calls across tests reuse the same empty folder.
            ui.On(() => fileDialog.InitialDirectory = Directory.CreateDirectory(TestEnv.Root + "/pages-empty").FullName);
            return fileDialog;
        }

        [Fact]
        public void StatusShowsAUserOnlineWhileItsWebSocketClientIsLoggedIn()
        {
            // The fixture supplies this test's user id; the state page keeps one label per user,
            // keyed by id.
            string userid = ServerFixture.User("pages-state");
            ui.Click(main, "label_StateButton");
            // The Dictionary indexer throws if the page has no label for the user, which fails the
            // test before any state is checked.
            Label state = ui.On(() => UiThread.Field<Dictionary<string, Label>>(Page("stateUserControl"), "userStatusLabels")[userid]);
            Assert.Equal("-", ui.On(() => state.Text));

            // Disposing the logged-in client at the end of the using block is what must turn the
            // label back from "On" to "-".
            using (server.LoggedIn(userid, "pages-state-d1"))
            {
                ui.WaitFor(() => state.Text == "On");
            }
            ui.WaitFor(() => state.Text == "-");
        }

        [Fact]
        public void SettingsRenamesThePc()
        {
            // Read before the change so that the finally block can put the shared record back for
            // later tests.
            string oldName = new CloudpcBusiness().GetCloudpc().cloudpcname;
            Control settings = ShowSettings();
            try
            {
                // The padded input must come back trimmed: "  Pages PC  " is expected to be stored
                // and shown as "Pages PC".
                ui.On(() => UiThread.Field<TextBox>(settings, "textBox_CloudpcNameSetting").Text = "  Pages PC  ");
                ui.Click(settings, "label_SaveCloudpcNameButton");

                Assert.Equal("Pages PC", new CloudpcBusiness().GetCloudpc().cloudpcname);
                // The name label of the main control, outside the settings page, must follow the
                // rename as well.
                Assert.Equal("Pages PC", ui.On(() => UiThread.Field<Label>(main, "label_CloudpcName").Text));
            }
            finally
            {
                new CloudpcBusiness().UpdateCloudpcName(oldName);
            }
        }

        [Fact]
        public void SettingsNotifyIntervalSavesTheChosenInterval()
        {
            Control settings = ShowSettings();
            ComboBox combo = UiThread.Field<ComboBox>(settings, "comboBox_NotifySetting");
            // The item is found by its localized text, not by a fixed position, so a change in the
            // order of the list does not break the test.
            int index = ui.On(() => combo.Items.IndexOf(strings.Setting_NotifyIntervalSetting_30min));
            try
            {
                ui.On(() => combo.SelectedIndex = index);

                // Choosing the 30-minute item alone must save the value, with no save button, as
                // 1800, which is 30 × 60 seconds.
                Assert.Equal(1800, new CloudpcBusiness().GetCloudpc().filenotify_timeinterval);
                Assert.Equal(strings.Setting_NotifyIntervalSetting_30min, ui.On(() => UiThread.Field<Label>(settings, "label_SelectNotifySetting").Text.Trim()));
            }
            finally
            {
                // Sets the value back to 300, in the same unit as the 1800 checked above.
                new CloudpcBusiness().UpdateFileNotifyTime(300);
            }
        }

        [Fact]
        public void SettingsStartOnBootTogglesTheRunValue()
        {
            Control settings = ShowSettings();
            // Reads the current user's Windows Run key value named after the app; the ?. gives
            // null when the key itself is missing, and GetValue gives null when the value is
            // missing.
            Func<object> runValue = () => Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run")?.GetValue(Resources.AppName);
            bool wasOn = runValue() != null;

            // The picture box and the label are separate click targets, and each must flip the
            // setting; two clicks bring it back to where it started.
            ui.Click(settings, "pictureBox_CheckStartOnBoot");
            Assert.Equal(!wasOn, runValue() != null);
            ui.Click(settings, "label_CheckStartOnBoot");
            Assert.Equal(wasOn, runValue() != null);
            // The path value is checked only when the setting started off, because only then can
            // two more clicks turn it on and off again and leave it off as it was.
            if (!wasOn)
            {
                ui.Click(settings, "label_CheckStartOnBoot");
                Assert.Equal(Application.ExecutablePath, runValue());
                ui.Click(settings, "label_CheckStartOnBoot");
                Assert.Null(runValue());
            }
        }

        [Fact]
        public void SettingsPortChangeRestartsTheServerAndATakenPortShowsTheHint()
        {
            Control settings = ShowSettings();
            // Binds the port the fixture reports as free and keeps it bound, so the server cannot
            // use the port the test is about to enter.
            TcpListener taken = new TcpListener(IPAddress.Any, ServerFixture.FreePort());
            taken.Start();
            // The port is read back from the bound listener, not taken from FreePort, so the test
            // enters exactly the port that is taken.
            int takenPort = ((IPEndPoint)taken.LocalEndpoint).Port;
            try
            {
                ui.On(() => UiThread.Field<TextBox>(settings, "textBox_CloudpcPort").Text = takenPort.ToString());
                ui.Click(settings, "label_SaveCloudpcPortButton");
                // Shown once the server listens: it tries the taken port a few times first.
                string hint = ui.Answer<AlertFormDialog>(ui.Close, 60000);
                // The fixture reports the port the server actually listens on now, which must
                // differ from the taken one.
                int port = server.WaitListening();

                Assert.NotEqual(takenPort, port);
                // The hint names both ports, in the order of its format string: first the taken
                // port, then the one picked instead.
                Assert.Contains(string.Format(strings.Settings_PortAutoChangedHint, takenPort, port), hint);
                Assert.Equal(port, new CloudpcBusiness().GetCloudpc().port);
                Assert.Equal(port.ToString(), ui.On(() => UiThread.Field<TextBox>(settings, "textBox_CloudpcPort").Text));
                // A request made after the restart still gets rcode 200, so the server is serving
                // again after the port change.
                Assert.Equal(200, (int)server.Post("/rest/info/version", new { })["rcode"]);
            }
            finally
            {
                // Frees the port even when an assertion fails. The stored port is left as the one
                // the server picked.
                taken.Stop();
            }
        }

        [Fact]
        public void SettingsLanguageSwitchRelocalizesEveryPageAndIsSaved()
        {
            CultureInfo zh = CultureInfo.GetCultureInfo("zh-TW");
            // Expected texts are read from the zh-TW resources, so the test compares against the
            // same strings the app should load, not against literal translations.
            Func<string, string> zhText = key => strings.ResourceManager.GetString(key, zh);
            Control settings = ShowSettings();
            ComboBox combo = UiThread.Field<ComboBox>(settings, "comboBox_LocaleSetting");
            string[] langs = LocaleHelper.Instance.GetSupportedLangs();
            try
            {
                // Uses the combo's index, so the combo's items are expected to be in the order
                // that GetSupportedLangs returns.
                ui.On(() => combo.SelectedIndex = Array.IndexOf(langs, "zh-TW"));

                Assert.Equal("zh-TW", new CloudpcBusiness().GetCloudpc().locale);
                Assert.Equal(zhText("Setting_LocaleLabel"), ui.On(() => UiThread.Field<Label>(settings, "label_LocaleSetting").Text));
                // The text of label1 comes from the designer resources of SettingsUserControl, not
                // from the strings class, so it is looked up through a ComponentResourceManager
                // for the same culture.
                Assert.Equal(new System.ComponentModel.ComponentResourceManager(typeof(SettingsUserControl)).GetString("label1.Text", zh),
                    ui.On(() => UiThread.Field<Label>(settings, "label1").Text));
                // The tray menu, which belongs to the form and not to any page, must be
                // relocalized too.
                Assert.Equal(zhText("SystemTray_Item_Open"), ui.On(() => UiThread.Field<MenuItem>(ui.Form, "menuItem_Main").Text));
                // Each row holds: the side button field, the page field, a resource key for a text
                // expected on that page, and the resource key of the side button's own text. The
                // About row uses one key for both.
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
                    ui.Click(main, page[0]);
                    Assert.Contains(zhText(page[2]), ui.On(() => UiThread.Texts(Page(page[1]))));
                    Assert.Contains(zhText(page[3]), ui.On(() => UiThread.Field<Label>(main, page[0]).Text));
                }
                // No side button leads to the add-account page, so it is shown by calling the
                // switch method directly.
                ui.On(() => main.SwitchToAddAccountView());
                Assert.Contains(zhText("Account_AddAccountTitleLabel"), ui.On(() => UiThread.Texts(Page("addAccountUserControl"))));
            }
            finally
            {
                // The loop left another page in front, so settings is shown again before English
                // is chosen back.
                ShowSettings();
                ui.On(() => combo.SelectedIndex = Array.IndexOf(langs, "en"));
            }
            // These checks follow the finally block, so they prove that the reset to English is
            // itself saved and reaches the main control's buttons.
            Assert.Equal("en", new CloudpcBusiness().GetCloudpc().locale);
            Assert.Equal(strings.Main_StateButton, ui.On(() => UiThread.Field<Label>(main, "label_StateButton").Text.Trim()));
        }

        [Fact]
        public void SettingsChangeSysfolderMovesTheFolderButNotWhileIndexing()
        {
            string file = ServerFixture.Home(TestEnv.OwnerUserid) + "/pages-move.txt";
            File.WriteAllText(file, "moved");
            string newSysfolder = TestEnv.Root + "/pages-move/" + Resources.SysFolderName;
            // A shared folder holding a copy whose path repeats the system folder's.
            string copy = "/Home/" + TestEnv.OwnerUserid + "/pages-copy" + TestEnv.Sysfolder;
            DateTime now = DateTime.UtcNow;
            new SharefileBusiness().InsertOrUpdateSharefile(new Sharefile { filenamefull = TestEnv.Sysfolder + copy, fromuserid = TestEnv.OwnerUserid, touserid = "pages-friend", isdirectory = 1, cdate = now, udate = now });
            Control settings = ShowSettings();
            try
            {
                // Three hundred files are indexed so that indexing is still running when the
                // change button is pressed, which must be refused with the busy message.
                string many = Directory.CreateDirectory(ServerFixture.Home(TestEnv.OwnerUserid) + "/pages-many").FullName;
                for (int i = 0; i < 300; i++)
                {
                    File.WriteAllText(many + "/f" + i + ".txt", "x");
                }
                FileIndexHelper.Instance.CreateFileIndex(many);
                // Press is used where the click opens a modal dialog; the dialog is answered
                // inside the using block.
                using (ui.Press(settings, "label_ChangeSysfolderButton"))
                {
                    Assert.Contains(strings.ErrorMsgFileBusyIndexing, ui.Answer<AlertFormDialog>(ui.Close));
                }
                // With the extra files gone and indexing finished, the refused attempt must have
                // left the stored system folder unchanged.
                Directory.Delete(many, true);
                TestEnv.WaitIndexed();
                Assert.Equal(TestEnv.Sysfolder, new CloudpcBusiness().GetCloudpc().sysfolder);

                using (ui.Press(settings, "label_ChangeSysfolderButton"))
                {
                    // Choosing pages-move as the parent puts the system folder at
                    // pages-move/<SysFolderName>, which is the path expected in newSysfolder.
                    ui.ChooseFolder(UiThread.Field<FolderBrowserDialog>(settings, "folderBrowserDialog_SysFolder"), TestEnv.Root + "/pages-move");
                }

                Assert.Equal(newSysfolder, new CloudpcBusiness().GetCloudpc().sysfolder);
                Assert.Equal(newSysfolder, ui.On(() => UiThread.Field<Label>(settings, "label_SysfolderVal").Text));
                // The file written into the old home folder must now be readable under the same
                // relative path in the new folder.
                Assert.Equal("moved", File.ReadAllText(newSysfolder + "/Home/" + TestEnv.OwnerUserid + "/pages-move.txt"));
                Assert.False(Directory.Exists(TestEnv.Sysfolder));
                // The share record must now carry the new path, with the repeated inner part
                // unchanged.
                Assert.NotNull(new Dao.SharefileDAO().GetSharefile(newSysfolder + copy, TestEnv.OwnerUserid, "pages-friend", 1));
            }
            finally
            {
                // Moves the folder back only if the move happened, so the shared system folder is
                // in place again for the other tests.
                if (!Directory.Exists(TestEnv.Sysfolder))
                {
                    Directory.Move(newSysfolder, TestEnv.Sysfolder);
                }
                new CloudpcBusiness().UpdateSysFolder(TestEnv.Sysfolder);
                File.Delete(file);
                // Waits for indexing caused by the move back and the deletion before the next test
                // runs.
                TestEnv.WaitIndexed();
            }
        }

        [Fact]
        public void MovingTheSystemFolderIntoItselfIsRefusedAndKeepsIt()
        {
            string file = ServerFixture.Home(TestEnv.OwnerUserid) + "/pages-keep.txt";
            File.WriteAllText(file, "kept");
            TestEnv.WaitIndexed();
            Control settings = ShowSettings();
            using (ui.Press(settings, "label_ChangeSysfolderButton"))
            {
                // Choosing the system folder itself as the parent would place the folder inside
                // itself, at Sysfolder/<SysFolderName>.
                ui.ChooseFolder(UiThread.Field<FolderBrowserDialog>(settings, "folderBrowserDialog_SysFolder"), TestEnv.Sysfolder);
                ui.Answer<FileProcessingDialog>(dialog =>
                {
                    // The close box only becomes visible once the processing dialog has finished,
                    // so the error text is read after that.
                    ui.WaitFor(() => UiThread.Field<PictureBox>(dialog, "pictureBox_Close").Visible);
                    Assert.Equal(string.Format(strings.ErrorMsgInvalidPELRAVELCloudDirectory, TestEnv.Sysfolder + "/" + Resources.SysFolderName),
                        ui.On(() => UiThread.Field<Label>(dialog, "label_Info").Text));
                    ui.Click(dialog, "pictureBox_Close");
                });
            }
            // After the refusal, the stored folder, the file in it, and the absence of a nested
            // copy together show that nothing was moved.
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
            ui.Click(main, "label_AccountButton");
            Control accounts = Page("accountUserControl");
            TableLayoutPanel table = UiThread.Field<TableLayoutPanel>(accounts, "accountTablePanel");

            // Reads the first six cells of each row and picks the row whose second cell is "User
            // <id>"; First throws if no row matches.
            string[] row = ui.On(() => Enumerable.Range(0, table.RowCount)
                .Select(r => Enumerable.Range(0, 6).Select(c => table.GetControlFromPosition(c, r)?.Text).ToArray())
                .First(cells => cells[1] == "User " + userid));
            // The one login above is expected to show as "1" in the fifth column.
            Assert.Equal("1", row[4]);
            int[] body = ui.On(() => table.GetColumnWidths());
            int[] header = ui.On(() => UiThread.Field<TableLayoutPanel>(accounts, "headerTablePanel").GetColumnWidths());
            // The first header column spans the first two body columns. For example, body widths
            // of 40 and 160 need a header width of 200. Header columns 2 to 4 must match the body
            // columns exactly.
            Assert.Equal(header[0], body[0] + body[1]);
            Assert.Equal(header.Skip(2).Take(3), body.Skip(2).Take(3));
        }

        [Fact]
        public void AccountsShowATransferEndWhileAnotherUserTransfersAndAClosedPageIgnoresItsPendingUpdate()
        {
            string a = ServerFixture.User("pages-xfer-a"), b = ServerFixture.User("pages-xfer-b");
            server.Login(a, "pages-xfer-a1");
            server.Login(b, "pages-xfer-b1");
            ui.Click(main, "label_AccountButton");
            Label state = ui.On(() => UiThread.Field<Dictionary<string, Label>>(Page("accountUserControl"), "userStatusLabels")[a]);
            // Marks user a's device as uploading, which must bring the transfer text onto a's
            // label.
            ClientStatusManager.Instance.setUploadingfile(a, "pages-xfer-a1", true);
            ui.WaitFor(() => state.Text.Contains("File Transfering"));
            try
            {
                // Ends a's upload and starts a download for b in the same step: a's label must
                // lose the transfer text within the 3000 timeout even though another user is still
                // transferring.
                ClientStatusManager.Instance.setUploadingfile(a, "pages-xfer-a1", false);
                ClientStatusManager.Instance.setDownloadingfile(b, "pages-xfer-b1", true);
                ui.WaitFor(() => !state.Text.Contains("File Transfering"), 3000);
            }
            finally
            {
                // Ends b's download whatever the assertions did, so the shared status manager
                // holds no open transfer.
                ClientStatusManager.Instance.setDownloadingfile(b, "pages-xfer-b1", false);
            }

            // As the web server's threads raise it, on a page closed before its update is due.
            AccountUserControl closed = ui.On(() => new AccountUserControl(main));
            // Installs the capturing context on the test thread only while UploadingFile is
            // called, so work it posts there runs on the thread pool, the way the web server's
            // threads would run it.
            Continuations webServer = new Continuations();
            System.Threading.SynchronizationContext.SetSynchronizationContext(webServer);
            closed.UploadingFile(a, "pages-xfer-a1", true);
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            // Disposed right after the call, so any update still pending runs against a disposed
            // page.
            ui.On(() => closed.Dispose());
            // Gives the queued continuation time to run; any exception it throws is kept in Error.
            System.Threading.Thread.Sleep(500);
            Assert.Null(webServer.Error);
        }

        /// <summary>Runs the continuations on the thread pool and keeps what one of them throws.</summary>
        private sealed class Continuations : System.Threading.SynchronizationContext
        {
            /// <summary>
            /// Written from a pool thread and read by the test after the sleep. If more than one
            /// continuation throws, only the last exception is kept.
            /// </summary>
            public Exception Error;

            /// <summary>
            /// Only Post is overridden; Send falls back to the base class, which runs the callback
            /// directly on the calling thread.
            /// </summary>
            public override void Post(System.Threading.SendOrPostCallback d, object state)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                {
                    try { d(state); }
                    catch (Exception ex) { Error = ex; }
                });
            }
        }

        [Fact]
        public void AddAccountValidatesThenCreatesTheUserAndShowsItsQRCode()
        {
            string userid = "pages-add";
            string big = TestEnv.Root + "/pages-big.png";
            // One byte over the limit; the file only has to be too large, since the size check is
            // what is tested.
            File.WriteAllBytes(big, new byte[Convert.ToInt32(Resources.MaxProfileimgSize) + 1]);
            ui.Click(main, "label_AccountButton");
            ui.Click(Page("accountUserControl"), "label_AddAccountButton");
            Control add = Page("addAccountUserControl");
            // Sets account id, password and confirmation from the arguments; name and note are the
            // same for every case.
            Action<string, string, string> fill = (id, pd, pdConfirm) => ui.On(() =>
            {
                UiThread.Field<TextBox>(add, "textBox_Account").Text = id;
                UiThread.Field<TextBox>(add, "textBox_Pd").Text = pd;
                UiThread.Field<TextBox>(add, "textBox_PdConfirm").Text = pdConfirm;
                UiThread.Field<TextBox>(add, "textBox_Name").Text = "Added";
                UiThread.Field<TextBox>(add, "textBox_Note").Text = "note";
            });
            // Three failures: the one-letter id "x" is invalid, the owner's id already exists, and
            // "other" as the confirmation does not match "pd". The second item of each tuple is
            // passed as the confirmation.
            foreach (var bad in new[] { Tuple.Create("x", "pd", strings.ErrorMsgInvalidUserid), Tuple.Create(TestEnv.OwnerUserid, "pd", strings.ErrorMsgUseridExists),
                Tuple.Create(userid, "other", strings.ErrorMsgPdNotEqual) })
            {
                fill(bad.Item1, "pd", bad.Item2);
                using (ui.Press(add, "label_CreateAccountButton"))
                {
                    Assert.Contains(bad.Item3, ui.Answer<AlertFormDialog>(ui.Close));
                }
            }
            FileDialog fileDialog = FileDialogOf(add);
            using (ui.Press(add, "label_ProfileImgButton"))
            {
                ui.ChooseFile(fileDialog, big);
                Assert.Contains(strings.ErrorHintProfileimgTooLarge, ui.Answer<AlertFormDialog>(ui.Close));
            }
            // None of the rejected attempts, including the rejected image, may have created the
            // account.
            Assert.Null(new UserBusiness().GetUservoByUserid(userid));

            fill(userid, "pd", "pd");
            using (ui.Press(add, "label_CreateAccountButton"))
            {
                // The QR dialog appears only after a successful create; it must show the new id
                // and its login code before it is closed.
                ui.Answer<QRCodeFormDialog>(dialog =>
                {
                    Assert.Contains(userid, ui.On(() => UiThread.Texts(dialog)));
                    Assert.True(ShowsLoginQRCode(dialog, userid), "not the login QR code of " + userid);
                    ui.Click(dialog, "pictureBox_Close");
                });
            }
            Assert.Equal("Added", new UserBusiness().GetUservoByUserid(userid).username);
            // After creating the account, the right panel must show the account list again.
            Assert.Same(Page("accountUserControl"), ui.On(() => UiThread.Field<Panel>(main, "panel_Right").Controls[0]));
        }

        [Fact]
        public void ManageAccountSavesNameNoteAndANewProfileImage()
        {
            string userid = ServerFixture.User("pages-manage");
            string png = TestEnv.Root + "/pages-face.png";
            // A real 200×200 PNG, so the image chosen here is one that can be read as a picture.
            using (Bitmap face = new Bitmap(200, 200))
            {
                face.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            Control manage = OpenManageAccount(userid);
            ui.On(() =>
            {
                UiThread.Field<TextBox>(manage, "textBox_Name").Text = "Renamed";
                UiThread.Field<TextBox>(manage, "textBox_Note").Text = "new note";
            });
            FileDialog fileDialog = FileDialogOf(manage);
            using (ui.Press(manage, "label_ProfileImgButton"))
            {
                ui.ChooseFile(fileDialog, png);
            }
            using (ui.Press(manage, "label_SaveButton"))
            {
                // The save reports success in an alert, and only after it is closed are the stored
                // values checked.
                Assert.Contains(strings.Account_SaveSuccessHint, ui.Answer<AlertFormDialog>(ui.Close));
            }

            Uservo uservo = new UserBusiness().GetUservoByUserid(userid);
            Assert.Equal("Renamed", uservo.username);
            Assert.Equal("new note", uservo.note);
            // A stored image for the user shows that the chosen file was saved with the account.
            Assert.NotNull(new UserBusiness().GetUservoimg(userid));
        }

        [Fact]
        public void ManageAccountEditsThePassword()
        {
            string userid = ServerFixture.User("pages-pd");
            Control manage = OpenManageAccount(userid);
            using (ui.Press(manage, "label_EditPdButton"))
            {
                ui.Answer<EditPdFormDialog>(dialog =>
                {
                    // A mismatched confirmation must be reported in the dialog's own error label,
                    // and the dialog must stay open for the corrected try.
                    ui.On(() => { UiThread.Field<TextBox>(dialog, "textBox_Pd").Text = "new-pd"; UiThread.Field<TextBox>(dialog, "textBox_PdConfirm").Text = "other"; });
                    ui.Click(dialog, "label_SaveButton");
                    Assert.Equal(strings.ErrorMsgPdNotEqual, ui.On(() => UiThread.Field<Label>(dialog, "label_PdError").Text));
                    ui.On(() => UiThread.Field<TextBox>(dialog, "textBox_PdConfirm").Text = "new-pd");
                    ui.Click(dialog, "label_SaveButton");
                });
            }
            // The password the test expects the fixture set, userid + "-pd", must now be refused
            // with 403, and the new one accepted with 200.
            Assert.Equal(403, (int)server.Post("/rest/user/login", new { userid, pd = userid + "-pd", did = "pages-pd-d1" })["rcode"]);
            Assert.Equal(200, (int)server.Post("/rest/user/login", new { userid, pd = "new-pd", did = "pages-pd-d1" })["rcode"]);
        }

        [Fact]
        public void ManageAccountShowsTheQRCodeAndDeletesADevice()
        {
            string userid = ServerFixture.User("pages-device");
            // Keeps a device connected so that deleting it can be seen to close the connection.
            using (WsClient phone = server.LoggedIn(userid, "pages-device-d1"))
            {
                Control manage = OpenManageAccount(userid);
                using (ui.Press(manage, "label_GenerateQRCodeButton"))
                {
                    ui.Answer<QRCodeFormDialog>(dialog =>
                    {
                        Assert.True(ShowsLoginQRCode(dialog, userid), "not the login QR code of " + userid);
                        ui.Click(dialog, "pictureBox_Close");
                    });
                }

                TableLayoutPanel devices = UiThread.Field<TableLayoutPanel>(manage, "devicesTablePanel");
                // The first device row shows the device as a phone with its id, followed by its
                // online state.
                Assert.StartsWith("Phone pages-device-d1(" + strings.Account_OnlineState, ui.On(() => devices.GetControlFromPosition(0, 0).Text));
                // The control in the third column of the device row deletes that device.
                using (ui.Press(ui.On(() => devices.GetControlFromPosition(2, 0))))
                {
                    Assert.Contains(strings.Account_DeleteUserauthHint, ui.Answer<ConfirmFormDialog>(dialog => ui.Click(dialog, "label_ConfirmButton")));
                }
                Assert.Null(new UserBusiness().GetUserauthByUserIDAndDid(userid, "pages-device-d1"));
                Assert.True(phone.Closed.Wait(10000), "the device's connection was not closed");
                // The field is read again: it must now hold a new, empty table, while the table
                // captured earlier in devices must be disposed.
                Assert.Equal(0, ui.On(() => UiThread.Field<TableLayoutPanel>(manage, "devicesTablePanel").RowCount));
                Assert.True(ui.On(() => devices.IsDisposed), "the removed device table was not disposed");
            }
        }

        [Fact]
        public void ManageAccountDeletesTheAccountAfterConfirmation()
        {
            string userid = ServerFixture.User("pages-delete");
            Control manage = OpenManageAccount(userid);
            using (ui.Press(manage, "label_DeleteAccountButton"))
            {
                // Closing the confirmation with the close box counts as cancel, so the account
                // must still exist afterwards.
                Assert.Contains(strings.Account_DeleteAccountHint, ui.Answer<ConfirmFormDialog>(dialog => ui.Click(dialog, "pictureBox_Close")));
            }
            Assert.NotNull(new UserBusiness().GetUservoByUserid(userid));
            using (ui.Press(manage, "label_DeleteAccountButton"))
            {
                ui.Answer<ConfirmFormDialog>(dialog => ui.Click(dialog, "label_ConfirmButton"));
            }
            Assert.Null(new UserBusiness().GetUservoByUserid(userid));
            // After the deletion, the right panel goes back to the account list.
            Assert.Same(Page("accountUserControl"), ui.On(() => UiThread.Field<Panel>(main, "panel_Right").Controls[0]));
        }

        [Fact]
        public void DataUsageShowsTheDriveInThePieAndClearsDataAfterConfirmation()
        {
            string file = ServerFixture.Home(TestEnv.OwnerUserid) + "/pages-usage.txt";
            File.WriteAllText(file, "usage");
            // Indexes the system folder again and waits for it, so diskused includes the new file
            // before the pie is read.
            FileIndexHelper.Instance.CreateFileIndex(TestEnv.Sysfolder);
            TestEnv.WaitIndexed();
            ui.Click(main, "label_UsageButton");
            Control usage = Page("diskUsageUserControl");
            Cloudpc cloudpc = new CloudpcBusiness().GetCloudpc();
            double[] pie = ui.On(() => UiThread.Field<System.Windows.Forms.DataVisualization.Charting.Chart>(usage, "chart_Usage").Series[0].Points.Select(p => p.YValues[0]).ToArray());

            // The pie has three points: used space, a second value at least the drive's free space
            // minus a 100e6-byte allowance, and a third value in between. All three must add up to
            // disksize exactly.
            Assert.Equal(3, pie.Length);
            Assert.Equal(cloudpc.diskused, pie[0]);
            Assert.InRange(pie[1], new DriveInfo(Path.GetPathRoot(cloudpc.sysfolder)).AvailableFreeSpace - 100e6, cloudpc.disksize);
            Assert.InRange(pie[2], 0, cloudpc.disksize);
            Assert.Equal(cloudpc.disksize, pie.Sum());

            using (ui.Press(usage, "label_ClearAllDataButton"))
            {
                Assert.Contains(string.Format(strings.DataUsage_ClearAllHint, cloudpc.sysfolder), ui.Answer<ConfirmFormDialog>(dialog => ui.Click(dialog, "pictureBox_Close")));
            }
            // Cancelling with the close box must leave the file in place.
            Assert.True(File.Exists(file));
            using (ui.Press(usage, "label_ClearAllDataButton"))
            {
                ui.Answer<ConfirmFormDialog>(dialog => ui.Click(dialog, "label_ConfirmButton"));
            }
            Assert.False(File.Exists(file));
            // Confirming deletes the files but keeps the user's home folder itself.
            Assert.True(Directory.Exists(Path.GetDirectoryName(file)));
        }

        [Fact]
        public void UsagePageRefreshAndResetRunWhileNoCloudpcRecordIsStored()
        {
            Cloudpc cloudpc = new CloudpcBusiness().GetCloudpc();
            // Removes the stored record so the handlers run with no cloudpc row; the copy read
            // above is used to put it back.
            SQLiteManager.Instance.ExecuteStatement("DELETE FROM cloudpc");
            try
            {
                ui.Click(main, "label_UsageButton");
                foreach (string handler in new[] { "button_Refresh_Click", "button_Reset_Click" })
                {
                    // The handlers are private, so they are called through reflection on the UI
                    // thread; any exception they throw fails the test.
                    MethodInfo click = typeof(MainUserControl).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic);
                    ui.On(() => click.Invoke(main, new object[] { main, EventArgs.Empty }));
                }
            }
            finally
            {
                // Puts the saved record back and reindexes so the disk figures are current for
                // later tests.
                SQLiteManager.Instance.Insert(cloudpc);
                FileIndexHelper.Instance.CreateFileIndex(TestEnv.Sysfolder);
                TestEnv.WaitIndexed();
            }
        }

        private static Control OpenManageAccount(string userid)
        {
            ui.Click(main, "label_AccountButton");
            Control accounts = Page("accountUserControl");
            TableLayoutPanel table = UiThread.Field<TableLayoutPanel>(accounts, "accountTablePanel");
            // Finds the cell whose Tag is this user's Uservo; First throws if the user has no row
            // in the list.
            Control name = ui.On(() => table.Controls.Cast<Control>().First(c => (c.Tag as Uservo)?.userid == userid));
            ui.Click(name);
            Control manage = Page("manageAccountUserControl");
            // Clicking the name must replace the right panel's content with the manage page.
            Assert.Same(manage, ui.On(() => UiThread.Field<Panel>(main, "panel_Right").Controls[0]));
            return manage;
        }

        /// <summary>Whether the dialog's picture is the QR code of the user's one-step login URL (module by module).</summary>
        private static bool ShowsLoginQRCode(QRCodeFormDialog dialog, string userid)
        {
            Cloudpc cloudpc = new CloudpcBusiness().GetCloudpc();
            // Reads the QR login keys from the first private Dictionary<string, string> field of
            // the manager and takes the first key whose value is this user.
            Dictionary<string, string> keys = typeof(QRCodeLoginManager).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .Select(f => f.GetValue(QRCodeLoginManager.Instance)).OfType<Dictionary<string, string>>().First();
            string key = keys.First(k => k.Value == userid).Key;
            string url = $"https://{cloudpc.host}:{cloudpc.port}/qrcodeLogin.html?cloudpcid={cloudpc.cloudpcid}&qrcodekey={key}";
            // Copies the image on the UI thread so that the pixels can be read on the test thread.
            Bitmap image = new Bitmap(ui.On(() => UiThread.Field<PictureBox>(dialog, "pictureBox_QRCode").Image));
            // The error correction level used by the dialog is not known here, so each level is
            // tried, and any level whose code matches every module counts as a match.
            foreach (QRCodeGenerator.ECCLevel level in Enum.GetValues(typeof(QRCodeGenerator.ECCLevel)))
            {
                List<System.Collections.BitArray> modules = new QRCodeGenerator().CreateQrCode(url, level).ModuleMatrix;
                // Assumes the image starts at module zero with no border. Example: a 300-pixel
                // image with 25 modules gives 12 pixels per module, so module (3, 0) is sampled at
                // pixel (42, 6). A pixel darker than half brightness counts as a set module.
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
            ui.Click(main, "label_AboutButton");
            string texts = ui.On(() => UiThread.Texts(Page("aboutUserControl")));

            Assert.Contains(Resources.AppName, texts);
            // The version shown on the page must equal the version of the assembly that holds
            // PCServiceServer.
            Assert.Contains(typeof(PCServiceServer).Assembly.GetName().Version.ToString(), texts);
        }

        [Fact]
        public void NotificationsPageBySixAndClearAllAfterConfirmation()
        {
            NotifyBusiness notifyBusiness = new NotifyBusiness();
            // Starts from no notifications, so the counts below come only from the eight added
            // here.
            notifyBusiness.DeleteAllNotify();
            Uservo uservo = new UserBusiness().GetUservoByUserid(TestEnv.OwnerUserid);
            for (int i = 0; i < 8; i++)
            {
                notifyBusiness.SendAccountUpdatedNotify(uservo);
            }
            ui.Click(main, "label_NotifyButton");
            Control notify = Page("notifyUserControl");
            // Each notification takes three controls in the table, so the number of rows is the
            // control count divided by three.
            Func<int> rows = () => ui.On(() => UiThread.Field<TableLayoutPanel>(notify, "notifyTablePanel").Controls.Count / 3);
            Func<string> pageInfo = () => ui.On(() => UiThread.Field<Label>(notify, "label_PageInfo").Text.Trim());

            // Six notifications fit on a page, so eight give 6 + 2 rows over two pages.
            Assert.Equal(6, rows());
            Assert.Equal("1 / 2", pageInfo());
            ui.Click(notify, "label_NextButton");
            Assert.Equal(2, rows());
            Assert.Equal("2 / 2", pageInfo());
            // Next on the last page stays on page 2, and Prev goes back to page 1.
            ui.Click(notify, "label_NextButton");
            Assert.Equal("2 / 2", pageInfo());
            ui.Click(notify, "label_PrevButton");
            Assert.Equal("1 / 2", pageInfo());

            using (ui.Press(notify, "label_RemoveNotifyButton"))
            {
                Assert.Contains(strings.Notify_ClearAllHint, ui.Answer<ConfirmFormDialog>(dialog => ui.Click(dialog, "pictureBox_Close")));
            }
            // Cancelling leaves all eight stored.
            Assert.Equal(8, notifyBusiness.GetNotifyCount());
            using (ui.Press(notify, "label_RemoveNotifyButton"))
            {
                ui.Answer<ConfirmFormDialog>(dialog => ui.Click(dialog, "label_ConfirmButton"));
            }
            Assert.Equal(0, notifyBusiness.GetNotifyCount());
            Assert.Equal(0, rows());
            // With nothing left, the page shows no rows and its page info reads "0 / 0".
            Assert.Equal("0 / 0", pageInfo());
        }
    }
}

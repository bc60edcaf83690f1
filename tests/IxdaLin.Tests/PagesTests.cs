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
using Microsoft.Win32;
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

            Ui.ClickAndAnswer<ConfirmFormDialog>(notify, "label_RemoveNotifyButton", dialog => Ui.Click(dialog, "pictureBox_Close"));
            Assert.Equal(8, notifyBusiness.GetNotifyCount());
            Ui.ClickAndAnswer<ConfirmFormDialog>(notify, "label_RemoveNotifyButton", dialog => Ui.Click(dialog, "label_ConfirmButton"));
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
            IAsyncResult done = anchor.BeginInvoke((MethodInvoker)(() =>
            {
                try { result = f(); }
                catch (Exception ex) { error = ex; }
            }));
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
            Do(() => RaiseClick(Field<Control>(owner, name)));
        }

        private static void RaiseClick(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Clicks a control that opens a modal dialog of type T, hands the open dialog to answer (on this thread) and
        /// waits until the click's handler has returned. Returns the texts the dialog showed.
        /// </summary>
        public static string ClickAndAnswer<T>(Control owner, string name, Action<T> answer) where T : Form
        {
            return ClickAndAnswer(() => RaiseClick(Field<Control>(owner, name)), answer);
        }

        public static string ClickAndAnswer<T>(Action click, Action<T> answer) where T : Form
        {
            bool returned = false;
            anchor.BeginInvoke((MethodInvoker)(() =>
            {
                try { click(); }
                finally { returned = true; }
            }));
            T dialog = null;
            Assert.True(WaitFor(() => (dialog = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible)) != null), typeof(T).Name + " did not open");
            string texts = Get(() => Texts(dialog));
            answer(dialog);
            Assert.True(WaitFor(() => returned), "the click did not return after " + typeof(T).Name);
            return texts;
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
}

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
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
            TestEnv.Init();
        }

        [Fact]
        public void OnThisMachineTheDeviceCheckFailsAndTheUnsupportedDeviceDialogEndsTheProgram()
        {
            SMBIOS smbios = new SMBIOS();
            Assert.False(smbios.IsPELRAVELManufacturerName() && smbios.IsPELRAVELAllowedProductName());

            using (UiThread ui = UiThread.Run(() => new MainForm()))
            {
                UnsupportedDeviceFormDialog dialog = ui.WaitForForm<UnsupportedDeviceFormDialog>();
                Assert.Contains("not supported", ui.Text(dialog, "label_Message"));
                ui.Click(ui.Find<Label>(dialog, "label_OKButton"));
                Assert.True(ui.Ended(), "the program did not end after the dialog");
            }
        }

        [Fact]
        public void BehindTheCheckTheMainFormShowsMainUserControlHidesToTheTrayAndComesBackOnOpenOrActivate()
        {
            TestEnv.InitiatedCloudpc();
            using (UiThread ui = UiThread.Run(() => new MainFormBehindCheck()))
            {
                MainForm form = (MainForm)ui.Form;
                NotifyIcon notifyIcon = (NotifyIcon)UiThread.Field(form, "notifyIcon_Main");
                ContextMenu tray = ui.WaitFor(() => notifyIcon.ContextMenu);
                ui.WaitFor(() => form.Visible && ui.Find<Panel>(form, "panel_Main").Controls.OfType<MainUserControl>().Any());
                PictureBox closeButton = ui.Find<PictureBox>(form, "pictureBox_Close");

                ui.Click(closeButton);
                ui.WaitFor(() => !form.Visible);
                ui.On(() => tray.MenuItems[0].PerformClick());
                ui.WaitFor(() => form.Visible);

                ui.Click(closeButton);
                ui.WaitFor(() => !form.Visible);
                int port = new CloudpcBusiness().GetCloudpc().port;
                UiThread.Until(() => Answers(port), "the web server's answer");
                ui.WaitFor(() => form.Visible);

                ui.On(() => tray.MenuItems[1].PerformClick());
                Assert.True(ui.Ended(), "the program did not end on the tray's Close");
                UiThread.Until(() => !Answers(port), "the web server to stop");
            }
        }

        /// <summary>POSTs /rest/info/activate from 127.0.0.1; false when nothing listens on the port.</summary>
        private static bool Answers(int port)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create($"https://127.0.0.1:{port}/rest/info/activate");
            request.Method = "POST";
            request.ContentLength = 0;
            request.Timeout = 10000;
            request.ServerCertificateValidationCallback = (sender, cert, chain, errors) => true;
            try
            {
                request.GetResponse().Dispose();
                return true;
            }
            catch (WebException ex)
            {
                return ex.Status != WebExceptionStatus.ConnectFailure;
            }
        }
    }
    /// <summary>
    /// MainForm whose Load does what MainForm_Load does after the device check (which fails on this
    /// machine): the tables, the setup wizard, the tray menu, the services, MainUserControl.
    /// </summary>
    internal class MainFormBehindCheck : MainForm
    {
        protected override void OnLoad(EventArgs e)
        {
            SQLiteManager.Instance.CreateTableIfNotExists();
            bool wizardShown = ShowSetupWizardIfNeeded();
            if (!new CloudpcBusiness().IsCloudpcInitiated())
            {
                CloseFromSetupWizard();
            }
            if ((bool)UiThread.Field(this, "setupWizardClose"))
            {
                Close();
                return;
            }
            typeof(MainForm).GetMethod("addContextMenu", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            if (!wizardShown)
            {
                ServicesManager.Instance.InitServices();
            }
            MainUserControl mainUserControl = new MainUserControl(this);
            typeof(MainForm).GetField("mainUserControl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, mainUserControl);
            Panel panel = (Panel)Controls.Find("panel_Main", true)[0];
            panel.Controls.Clear();
            panel.Controls.Add(mainUserControl);
            PerformLocalization();
            Cloudpc cloudpc = new CloudpcBusiness().GetCloudpc();
            if (cloudpc != null && Directory.Exists(cloudpc.sysfolder))
            {
                Close();
                return;
            }
            mainUserControl.SwitchToSettingView();
        }
    }

    /// <summary>
    /// Runs a form with Application.Run on its own thread, as the program's main thread does, and
    /// lets a test act on it from outside; every wait is bounded.
    /// </summary>
    internal sealed class UiThread : IDisposable
    {
        public const int Timeout = 20000;
        public Form Form { get; private set; }
        private Thread thread;
        private Exception error;
        private System.Collections.Generic.List<Form> formsBefore;

        /// <summary>Mono keeps the forms of ended threads in OpenForms: a form of this run is one that was not there before.</summary>
        public bool Own(Form form)
        {
            return !formsBefore.Contains(form);
        }

        public static UiThread Run(Func<Form> create)
        {
            UiThread ui = new UiThread();
            ui.formsBefore = Application.OpenForms.Cast<Form>().ToList();
            ui.thread = new Thread(() =>
            {
                try
                {
                    Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException, true);
                    ui.Form = create();
                    Application.Run(ui.Form);
                }
                catch (Exception ex)
                {
                    ui.error = ex;
                }
            });
            ui.thread.SetApartmentState(ApartmentState.STA);
            ui.thread.IsBackground = true;
            ui.thread.Start();
            ui.WaitUntil(() => ui.error != null || (ui.Form != null && ui.Form.IsHandleCreated), "the form's handle");
            return ui;
        }

        /// <summary>A private field of the program's classes, as declared in target's type or a base.</summary>
        public static object Field(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field.GetValue(target);
                }
            }
            throw new MissingFieldException(name);
        }

        /// <summary>Runs f on the UI thread (also while a modal dialog of it is open).</summary>
        public T On<T>(Func<T> f)
        {
            Assert.Null(error);
            if (!Form.InvokeRequired)
            {
                return f();
            }
            IAsyncResult result = Form.BeginInvoke(f);
            Assert.True(result.AsyncWaitHandle.WaitOne(Timeout), "the UI thread did not answer");
            return (T)Form.EndInvoke(result);
        }

        public void On(Action a)
        {
            On(() => { a(); return true; });
        }

        /// <summary>Clicks a control as the mouse does.</summary>
        public void Click(Control control)
        {
            On(() => OnClick.Invoke(control, new object[] { EventArgs.Empty }));
        }

        /// <summary>Clicks a control that opens a modal dialog, without waiting for the dialog to close.</summary>
        public void ClickOpeningDialog(Control control)
        {
            Form.BeginInvoke((MethodInvoker)(() => OnClick.Invoke(control, new object[] { EventArgs.Empty })));
        }

        private static readonly MethodInfo OnClick = typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);

        public T Find<T>(Control root, string name) where T : Control
        {
            return On(() => (T)root.Controls.Find(name, true).First());
        }

        public string Text(Control root, string name)
        {
            return On(() => root.Controls.Find(name, true).First().Text);
        }

        public T WaitForForm<T>() where T : Form
        {
            return WaitFor(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && Own(f)));
        }

        public void WaitFor(Func<bool> condition)
        {
            WaitFor(() => condition() ? "" : null);
        }

        public T WaitFor<T>(Func<T> value) where T : class
        {
            T found = null;
            WaitUntil(() => (found = On(value)) != null, "the expected state of the form");
            return found;
        }

        private void WaitUntil(Func<bool> condition, string what)
        {
            Until(condition, what);
            Assert.Null(error);
        }

        public static void Until(Func<bool> condition, string what)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(Timeout);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }

        /// <summary>True when Application.Run has returned without an exception.</summary>
        public bool Ended(int milliseconds = Timeout)
        {
            return thread.Join(milliseconds) && error == null;
        }

        /// <summary>Closes the open dialogs one by one, then ends the thread's message loop.</summary>
        public void Dispose()
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(Timeout);
            while (thread.IsAlive && DateTime.UtcNow < end)
            {
                try
                {
                    Form.BeginInvoke((MethodInvoker)(() =>
                    {
                        Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != Form && f.Visible && Own(f));
                        if (top != null)
                        {
                            top.Close();
                        }
                        else
                        {
                            Application.ExitThread();
                        }
                    }));
                }
                catch (InvalidOperationException)
                {
                }
                thread.Join(500);
            }
        }
    }
}

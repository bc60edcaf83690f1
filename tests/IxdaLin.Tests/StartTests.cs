using System;
using System.Collections;
using System.Collections.Generic;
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
                Assert.Equal(string.Format(Properties.strings.ErrorMsgUnsupportedDevice, Properties.Resources.AppName), ui.Text(dialog, "label_Message"));
                ui.Click(ui.Find<Label>(dialog, "label_OKButton"));
                Assert.True(ui.Ended(), "the program did not end after the dialog");
            }
        }

        [Fact]
        public void BehindTheCheckTheMainFormShowsMainUserControlHidesToTheTrayAndComesBackOnOpenOrActivate()
        {
            int cloudpcPort = TestEnv.InitiatedCloudpc().port;
            int port = ServerFixture.FreePort();
            new CloudpcBusiness().UpdateCloudpcPort(port);
            try
            {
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
                    UiThread.Until(() => Answers(port), "the web server's answer");
                    ui.WaitFor(() => form.Visible);

                    ui.On(() => tray.MenuItems[1].PerformClick());
                    Assert.True(ui.Ended(), "the program did not end on the tray's Close");
                    UiThread.Until(() => !Answers(port), "the web server to stop");
                }
            }
            finally
            {
                new CloudpcBusiness().UpdateCloudpcPort(cloudpcPort);
                // The event log is trimmed at most every 6 hours of a process: the next start in this run
                // trims at once, as a program's first start does.
                typeof(EventlogCheckManager).GetField("lastCheckTime", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(EventlogCheckManager.Instance, DateTime.MinValue);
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
            // A main window made earlier in this process left its pages registered under these names, which
            // the servers take once and call when the server starts; a fresh start has none.
            foreach (string name in new[] { "StateUserControl", "AccountUserControl", "ManageAccountUserControl" })
            {
                WebSocketServer.Instance.RemoveWebsocketClientChangedObserver(name);
            }
            PCServiceServer.Instance.RemoveWebserverChangedObserver("SettingsUserControl");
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
    /// Shows a form as the program's main form and lets a test act on it from outside; every wait is bounded.
    /// Mono sends the await continuations of every UI thread to the one thread that first made its
    /// WindowsFormsSynchronizationContext, so the forms live on that thread (whose loop runs for the whole run:
    /// made here, unless another test's UI thread came first), and a form's closing stands for the end of
    /// Application.Run(form).
    /// </summary>
    internal sealed class UiThread : IDisposable
    {
        public const int Timeout = 20000;
        private static readonly SynchronizationContext Loop;
        private static UiThread current;
        public Form Form { get; private set; }
        private Thread thread;
        private Exception error;
        private readonly ManualResetEventSlim closed = new ManualResetEventSlim();
        private List<Form> formsBefore;
        private List<KeyValuePair<IDictionary, Hashtable>> observersBefore;
        private System.Globalization.CultureInfo cultureBefore;

        static UiThread()
        {
            ManualResetEventSlim made = new ManualResetEventSlim();
            Thread loop = new Thread(() =>
            {
                new WindowsFormsSynchronizationContext();
                made.Set();
                Application.Run();
            }) { IsBackground = true, Name = "UiThread" };
            loop.SetApartmentState(ApartmentState.STA);
            loop.Start();
            made.Wait(Timeout);
            Loop = new WindowsFormsSynchronizationContext();

            // An exception a handler lets out is kept for the test (without a handler Mono ends the loop).
            // Mono's own painting of a transparent control whose parent a step switch has just taken away
            // throws in Control.PaintControlBackground; it loses nothing but that paint.
            Application.ThreadException += (sender, e) =>
            {
                UiThread ui = current;
                bool monoPaint = e.Exception is NullReferenceException
                    && e.Exception.StackTrace.TrimStart().StartsWith("at System.Windows.Forms.Control.PaintControlBackground");
                if (ui != null && Thread.CurrentThread == ui.thread && !monoPaint)
                {
                    ui.error = e.Exception;
                }
            };
        }

        public static UiThread Run(Func<Form> create)
        {
            UiThread ui = new UiThread();
            ui.formsBefore = Application.OpenForms.Cast<Form>().ToList();
            ui.observersBefore = ObserverRegistries().Select(d => new KeyValuePair<IDictionary, Hashtable>(d, new Hashtable(d))).ToList();
            current = ui;
            using (ExecutionContext.SuppressFlow())
            {
                Loop.Post(state =>
                {
                    try
                    {
                        ui.thread = Thread.CurrentThread;
                        ui.cultureBefore = Thread.CurrentThread.CurrentUICulture;
                        Form form = create();
                        form.FormClosed += (sender, e) => ui.closed.Set();
                        ui.Form = form;
                        form.Show();
                    }
                    catch (Exception ex)
                    {
                        ui.error = ex;
                    }
                }, null);
            }
            ui.WaitUntil(() => ui.error != null || (ui.Form != null && ui.Form.IsHandleCreated), "the form's handle");
            return ui;
        }

        /// <summary>Mono keeps the forms of ended threads in OpenForms: a form of this run is one that was not there before.</summary>
        public bool Own(Form form)
        {
            return !formsBefore.Contains(form);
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
            ThrowError();
            if (!Form.InvokeRequired)
            {
                return f();
            }
            IAsyncResult result = Post(f);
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
            Post((MethodInvoker)(() => OnClick.Invoke(control, new object[] { EventArgs.Empty })));
        }

        private static readonly MethodInfo OnClick = typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Queues d on the UI thread as its message loop runs it, without this thread's execution context (whose
        /// culture would replace, for that call, the culture the program set on its UI thread).
        /// </summary>
        private IAsyncResult Post(Delegate d)
        {
            using (ExecutionContext.SuppressFlow())
            {
                return Form.BeginInvoke(d);
            }
        }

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
            ThrowError();
        }

        private void ThrowError()
        {
            if (error != null)
            {
                throw new TargetInvocationException("the UI thread failed", error);
            }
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

        /// <summary>True when the form has closed (the end of Application.Run(form)) without an exception.</summary>
        public bool Ended(int milliseconds = Timeout)
        {
            return closed.Wait(milliseconds) && error == null;
        }

        /// <summary>
        /// Where the program's servers and helpers keep the observers its pages register by name on Load.
        /// </summary>
        private static IEnumerable<IDictionary> ObserverRegistries()
        {
            yield return (IDictionary)Field(FileIndexHelper.Instance, "observers");
            yield return (IDictionary)Field(ServicesManager.Instance, "networkChangedObservers");
            yield return (IDictionary)Field(ClientStatusManager.Instance, "observers");
            yield return (IDictionary)Field(WebSocketServer.Instance, "websocketClientChangedObserver");
            yield return (IDictionary)Field(PCServiceServer.Instance, "webserverChangedObserver");
        }

        /// <summary>
        /// Closes the open dialogs one by one, then the form; and puts back the observers registered before,
        /// so the pages of this closed window do not stay registered in place of those of another test's.
        /// </summary>
        public void Dispose()
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(Timeout);
            while (Form != null && !Form.IsDisposed && DateTime.UtcNow < end)
            {
                try
                {
                    Post((MethodInvoker)(() =>
                    {
                        Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != Form && f.Visible && Own(f));
                        if (top != null)
                        {
                            top.Close();
                        }
                        else
                        {
                            Form.Dispose();
                        }
                    }));
                }
                catch (InvalidOperationException)
                {
                }
                Thread.Sleep(200);
            }
            // The next start begins in the culture the program found, not in the one this run chose.
            using (ExecutionContext.SuppressFlow())
            {
                Loop.Post(state => Thread.CurrentThread.CurrentUICulture = cultureBefore, null);
            }
            current = null;
            foreach (KeyValuePair<IDictionary, Hashtable> registry in observersBefore)
            {
                lock (registry.Key)
                {
                    foreach (object name in registry.Key.Keys.Cast<object>().ToList())
                    {
                        registry.Key.Remove(name);
                    }
                    foreach (DictionaryEntry entry in registry.Value)
                    {
                        registry.Key[entry.Key] = entry.Value;
                    }
                }
            }
        }
    }
}

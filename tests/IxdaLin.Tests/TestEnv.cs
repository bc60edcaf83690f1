using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.UI.SubView;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxdaLin.Tests
{
    /// <summary>
    /// Points the application-data folder (where SQLiteManager keeps its database) at a new temporary folder
    /// before any test touches the program, and creates the tables as MainForm_Load does after the device check.
    /// Call TestEnv.Init() first in every test class.
    /// </summary>
    public static class TestEnv
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ixdalin-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnv()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            SQLiteManager.Instance.CreateTableIfNotExists();
        }

        public static readonly string Sysfolder = Path.Combine(Root, "sys").Replace('\\', '/');
        public const string OwnerUserid = "owner";
        public const string OwnerPd = "owner-pd";

        public static void Init()
        {
        }

        /// <summary>
        /// The cloudpc as the setup wizard's account step leaves it: initiated with a system folder under Root and a first user.
        /// </summary>
        public static Cloudpc InitiatedCloudpc()
        {
            lock (Root)
            {
                CloudpcBusiness business = new CloudpcBusiness();
                if (!business.IsCloudpcInitiated())
                {
                    business.InitCloudpc(new Uservo { userid = OwnerUserid, pwd = OwnerPd, username = "Owner", note = "" },
                        new Cloudpc { sysfolder = Sysfolder, locale = "en" });
                }
                return business.GetCloudpc();
            }
        }

        /// <summary>Polls the condition every 100 ms; false when it still fails after the timeout.</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 30000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>Waits until the index is idle for a second (the folder watch may still bring the last changes).</summary>
        public static void WaitIndexed()
        {
            DateTime idleSince = DateTime.UtcNow;
            Assert.True(WaitFor(() =>
            {
                if (!FileIndexHelper.Instance.IsFileIndexFinished())
                {
                    idleSince = DateTime.UtcNow;
                }
                return DateTime.UtcNow - idleSince > TimeSpan.FromSeconds(1);
            }, 60000), "indexing did not finish");
        }
    }

    /// <summary>
    /// MainForm whose Load does what MainForm_Load does after the device check (which fails on this
    /// machine): the tables, the setup wizard, the tray menu, the services (unless the test serves them itself),
    /// MainUserControl.
    /// </summary>
    internal class MainFormBehindCheck : MainForm
    {
        private readonly bool startServices;

        public MainFormBehindCheck(bool startServices = true)
        {
            this.startServices = startServices;
        }

        protected override void OnLoad(EventArgs e)
        {
            SQLiteManager.Instance.CreateTableIfNotExists();
            bool wizardShown = ShowSetupWizardIfNeeded();
            if (!new CloudpcBusiness().IsCloudpcInitiated())
            {
                CloseFromSetupWizard();
            }
            if (UiThread.Field<bool>(this, "setupWizardClose"))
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
            if (!wizardShown && startServices)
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
    /// Shows a form as the program's main form and lets a test act on it from outside as a user does; every wait is
    /// bounded. Mono sends the await continuations of every UI thread to the one thread that first made its
    /// WindowsFormsSynchronizationContext, so the forms live on that thread (whose loop runs for the whole run), and a
    /// form's closing stands for the end of Application.Run(form). Clicks go through the controls' own Click events;
    /// modal dialogs are found among the open forms and answered from the test thread while the form waits in ShowDialog.
    /// </summary>
    internal sealed class UiThread : IDisposable
    {
        public const int Timeout = 20000;
        private static readonly SynchronizationContext Loop;
        private static Control Anchor;
        private static UiThread current;
        public Form Form { get; private set; }
        private Thread thread;
        private Exception error;
        private readonly ManualResetEventSlim closed = new ManualResetEventSlim();
        private List<Form> formsBefore;
        private List<KeyValuePair<IDictionary, Hashtable>> observersBefore;
        private CultureInfo cultureBefore;
        private UiThread previous;

        static UiThread()
        {
            ManualResetEventSlim made = new ManualResetEventSlim();
            Thread loop = new Thread(() =>
            {
                new WindowsFormsSynchronizationContext();
                Anchor = new Control();
                Anchor.CreateControl();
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
            ui.previous = current;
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
            Assert.True(TestEnv.WaitFor(() => ui.error != null || (ui.Form != null && ui.Form.IsHandleCreated)), "the form's handle");
            ui.ThrowError();
            return ui;
        }

        /// <summary>A form opened after this one (Mono keeps the forms of ended threads in OpenForms).</summary>
        private bool Own(Form form)
        {
            return !formsBefore.Contains(form);
        }

        /// <summary>A field of the program's classes, as declared in target's type or a base.</summary>
        public static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return (T)field.GetValue(target);
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// Runs f on the UI thread (also while a modal dialog of it is open); its exception is thrown here. From another
        /// thread it is always posted: Mono's InvokeRequired often answers false there, and the controls must not be touched there.
        /// </summary>
        public T On<T>(Func<T> f)
        {
            if (Thread.CurrentThread == thread)
            {
                return f();
            }
            ThrowError();
            T result = default(T);
            Exception failed = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            Post(() =>
            {
                try { result = f(); }
                catch (Exception ex) { failed = ex; }
                finally { done.Set(); }
            });
            Assert.True(done.Wait(Timeout), "the UI thread did not answer");
            if (failed != null)
            {
                throw new TargetInvocationException(failed);
            }
            ThrowError();
            return result;
        }

        public void On(Action a)
        {
            On(() => { a(); return true; });
        }

        /// <summary>Clicks a control as the mouse does.</summary>
        public void Click(Control control)
        {
            On(() => RaiseClick(control));
        }

        /// <summary>Clicks the control in the named field of the page or form.</summary>
        public void Click(Control owner, string field)
        {
            Click(Field<Control>(owner, field));
        }

        private static void RaiseClick(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// A click whose handler may open modal dialogs: the test answers them in order (Answer), and Dispose waits until
        /// the handler has returned (closing what is left open if it does not).
        /// </summary>
        public IDisposable Press(Control control)
        {
            return new Pressed(this, control);
        }

        public IDisposable Press(Control owner, string field)
        {
            return Press(Field<Control>(owner, field));
        }

        private sealed class Pressed : IDisposable
        {
            private readonly UiThread ui;
            private volatile bool returned;

            public Pressed(UiThread ui, Control control)
            {
                this.ui = ui;
                Post(() =>
                {
                    try
                    {
                        RaiseClick(control);
                    }
                    finally
                    {
                        returned = true;
                    }
                });
            }

            public void Dispose()
            {
                if (!TestEnv.WaitFor(() => returned))
                {
                    ui.On(() => Application.OpenForms.OfType<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close()));
                    Assert.True(returned, "the click did not return");
                }
            }
        }

        /// <summary>
        /// Queues a on the UI thread's loop (through its synchronization context, which answers also while the form waits
        /// hidden behind a modal one), without this thread's execution context (whose culture would replace, for that
        /// call, the culture the program set on its UI thread).
        /// </summary>
        private static void Post(Action a)
        {
            using (ExecutionContext.SuppressFlow())
            {
                Anchor.BeginInvoke(a);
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

        /// <summary>Texts of the control and all its children.</summary>
        public static string Texts(Control control)
        {
            return control.Text + "\n" + string.Join("\n", control.Controls.Cast<Control>().Select(Texts));
        }

        public T WaitForForm<T>(int timeoutMs = Timeout) where T : Form
        {
            return WaitFor(() => Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && Own(f)), timeoutMs);
        }

        /// <summary>Waits for a visible dialog of type T, hands it to answer and waits until it is gone; returns its texts.</summary>
        public string Answer<T>(Action<T> answer, int timeoutMs = Timeout) where T : Form
        {
            T dialog = WaitForForm<T>(timeoutMs);
            string texts = On(() => Texts(dialog));
            answer(dialog);
            WaitFor(() => !dialog.Visible);
            return texts;
        }

        public void Close(Form dialog)
        {
            On(() => dialog.Close());
        }

        /// <summary>
        /// Picks the folder in the folder browser that a click opened (set as its selected path) and presses OK; until
        /// its modal loop runs, the dialog forgets a click, so OK is pressed until it closes.
        /// </summary>
        public void ChooseFolder(FolderBrowserDialog folderDialog, string path)
        {
            On(() => folderDialog.SelectedPath = path);
            Form dialog = WaitFor(() => Field<Form>(folderDialog, "form") is Form form && form.Visible ? form : null);
            WaitFor(() =>
            {
                Field<Button>(folderDialog, "okButton").PerformClick();
                return !dialog.Visible;
            });
        }

        /// <summary>Picks the file in the open file dialog that a click opened, as a user types its path and presses Open.</summary>
        public void ChooseFile(FileDialog fileDialog, string path)
        {
            WaitFor(() => Field<Form>(fileDialog, "form")?.Visible == true);
            On(() =>
            {
                Field<ComboBox>(fileDialog, "fileNameComboBox").Text = path;
                Field<Button>(fileDialog, "openSaveButton").PerformClick();
            });
        }

        public void WaitFor(Func<bool> condition, int timeoutMs = Timeout)
        {
            WaitFor(() => condition() ? "" : null, timeoutMs);
        }

        public T WaitFor<T>(Func<T> value, int timeoutMs = Timeout) where T : class
        {
            T found = null;
            Assert.True(TestEnv.WaitFor(() => (found = On(value)) != null, timeoutMs), "timed out waiting for the expected state of the form");
            return found;
        }

        private void ThrowError()
        {
            Exception failed = Interlocked.Exchange(ref error, null);
            if (failed != null)
            {
                throw new TargetInvocationException("the UI thread failed", failed);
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
            yield return Field<IDictionary>(FileIndexHelper.Instance, "observers");
            yield return Field<IDictionary>(ServicesManager.Instance, "networkChangedObservers");
            yield return Field<IDictionary>(ClientStatusManager.Instance, "observers");
            yield return Field<IDictionary>(WebSocketServer.Instance, "websocketClientChangedObserver");
            yield return Field<IDictionary>(PCServiceServer.Instance, "webserverChangedObserver");
        }

        /// <summary>
        /// Closes the open dialogs one by one, then the form; puts back the observers registered before, so the pages of
        /// this closed window do not stay registered in place of those of another test's, and the UI culture, so the next
        /// start begins in the culture the program found.
        /// </summary>
        public void Dispose()
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(Timeout);
            while (Form != null && !Form.IsDisposed && DateTime.UtcNow < end)
            {
                Post(() =>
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
                });
                Thread.Sleep(200);
            }
            Post(() => Thread.CurrentThread.CurrentUICulture = cultureBefore);
            current = previous;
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

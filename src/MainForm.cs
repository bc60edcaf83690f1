/*
 * Runs the application's borderless main window as a tray-resident program. On load it checks the
 * device identity in production builds, creates the database tables, runs the setup wizard when
 * the cloud PC is not yet initiated, starts the services and places a MainUserControl in the
 * panel. Every close passes through MainForm_FormClosing, which turns a user close into hiding
 * unless one of three flags was set first, so each path that must really end the form sets its
 * flag before calling Close. A single tray click opens the configured sysfolder after a short
 * delay. A double click or a menu click restores the window and records a time that cancels that
 * pending folder open.
 */
using Microsoft.Win32;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.UI;
using IxdaLin.UI.SubView;
using IxdaLin.UI.SubView.FormDialog;
using IxdaLin.Utils;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace IxdaLin
{
    public partial class MainForm : BasicForm
    {
        /// <summary>
        /// Holds the most recently constructed instance, so code holding no reference to the form
        /// can still reach it, for example to call activateWindow.
        /// </summary>
        public static MainForm currentMainForm;
        /// <summary>
        /// Once set, each of these three flags makes MainForm_FormClosing let the next close
        /// proceed instead of hiding the form; none of them is ever reset to false.
        /// </summary>
        bool setupWizardClose = false;
        bool systemTrayClose = false;
        bool invalidDeviceClose = false;
        /// <summary>
        /// Stays null until addContextMenu runs, together with the two menu items below.
        /// </summary>
        ContextMenu contextMenu1;//定義系統右鍵菜單
        MenuItem menuItem_Main, menuItem_Exit;
        MainUserControl mainUserControl;
        /// <summary>
        /// The window handle is passed as an int; activateWindow narrows the process main window
        /// handle through long to fit this signature.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(int hWnd);
        bool notifyIconClicking;
        /// <summary>
        /// Holds the UTC time of the last tray double click or menu click. OpenSysFolder compares
        /// it against the current time, and the MinValue start lets the first single click through.
        /// </summary>
        DateTime notifyIconOtherClickTime = DateTime.MinValue;


        public MainForm()
        {
            InitializeComponent();
            currentMainForm = this;
            this.AutoScaleMode = AutoScaleMode.None;
        }

       

        /// <summary>
        /// Precondition: addContextMenu must already have run, because the menu items are only
        /// created there and are null before it.
        /// </summary>
        public void PerformLocalization()
        {
            menuItem_Main.Text = Properties.strings.SystemTray_Item_Open;
            menuItem_Exit.Text = Properties.strings.SystemTray_Item_Close;
           
        }

        /// <summary>
        /// Only sets the flag; the real close happens in MainForm_Load after the wizard's modal
        /// dialog returns and the flag is checked.
        /// </summary>
        public void CloseFromSetupWizard()
        {
            setupWizardClose = true;
           
        }


        /// <summary>
        /// Show Setup Wizard if needed
        /// </summary>
        /// <returns> true if setup wizard is shown</returns>
        public bool ShowSetupWizardIfNeeded()
        {
            // Returns true whenever the cloud PC was not initiated on entry, even if the user
            // closed the wizard early. The main window and the tray icon are hidden while the
            // modal wizard blocks.
            bool bRet = false;
            CloudpcBusiness cloudpcBusiness = new CloudpcBusiness();
            if (!cloudpcBusiness.IsCloudpcInitiated())
            {
                bRet = true;
                Hide();
                notifyIcon_Main.Visible = false;
                // The using block disposes the wizard as soon as ShowDialog returns.
                using (SetupWizardForm setupWizardForm = new SetupWizardForm(this))
                {
                    setupWizardForm.ShowDialog();
                }
                
                
            }
            // The tray icon is made visible again on both branches.
            notifyIcon_Main.Visible = true;
            return bRet;
        }


        private void MainForm_Load(object sender, EventArgs e)
        {
            // The manufacturer and product checks run only when PROD_FLAG is set.
            if (Program.PROD_FLAG)
            {
                SMBIOS sMBIOS = new SMBIOS();
                // Failing either the manufacturer check or the product name check is enough to
                // reject the device.
                if (!sMBIOS.IsPELRAVELManufacturerName() || !sMBIOS.IsPELRAVELAllowedProductName())
                {
                    // Set before Close so MainForm_FormClosing lets the form really close instead of
                    // hiding it.
                    invalidDeviceClose = true;
                    new UnsupportedDeviceFormDialog(this).ShowDialog(this);
                    Close();
                    return;
                }
            }


            // Runs on every start, before the wizard check.
            SQLiteManager.Instance.CreateTableIfNotExists();

            bool bIsSetupWizardShow = ShowSetupWizardIfNeeded();

            //confirm cloudpc is initiated

            CloudpcBusiness cloudpcBusiness = new CloudpcBusiness();
            // Re-checks after the wizard. If the wizard ended without initiating the cloud PC,
            // startup stops here even when the wizard never called CloseFromSetupWizard.
            if (!cloudpcBusiness.IsCloudpcInitiated())
            {
                logger.Debug("IsCloudpcInitiated is false");
                setupWizardClose = true;
            }
            
            

            // Because the flag is set, MainForm_FormClosing lets this Close really end the form
            // instead of hiding it.
            if (this.setupWizardClose)
            {
                this.Close();
                return;
            }

            // The tray menu is built only after the early-exit paths, so a rejected device or an
            // unfinished setup never gets one.
            addContextMenu();

            //start threads
            if (bIsSetupWizardShow == false)
            {

                // Services start only when no wizard was shown in this run. A failure here is
                // caught and logged, and does not stop startup.
                try
                {
                    ServicesManager.Instance.InitServices();

                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }

            }

            // The control receives this form as its owner.
            mainUserControl = new MainUserControl(this);
            panel_Main.Controls.Clear();
            panel_Main.Controls.Add(mainUserControl);
            // This call is safe here because addContextMenu above has already created the menu
            // items.
            PerformLocalization();

            CloudpcBusiness cloudpcBusinessForFolder = new CloudpcBusiness();
            Cloudpc cloudpc1 = cloudpcBusinessForFolder.GetCloudpc();
            // A missing record or a folder that does not exist on disk both fall through to the
            // settings view.
            if (cloudpc1 != null && Directory.Exists(cloudpc1.sysfolder))
            {
                // With no close flag set, MainForm_FormClosing turns this Close into a hide, so
                // startup ends with only the tray icon. Without the folder, the settings view is
                // shown instead.
                Close();
                return;
            }
            mainUserControl.SwitchToSettingView();
        }

        /// <summary>
        /// Confirm close by user or by os
        /// (strat windows 10 1903 clicking x will trigger form closing as well)
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            logger.Debug("MainForm_FormClosing");

            // The three flags are checked before CloseReason, so a flagged close is never
            // cancelled, whatever its reason.
            if (systemTrayClose)
            {
                return;
            }
            
            if(setupWizardClose)
            {
                return;
            }

            if(invalidDeviceClose)
            {
                return;
            }
            logger.Debug(String.Format("e.CloseReason:{0}", e.CloseReason));
            // Form.Close raises UserClosing, so the internal Close calls without a flag are turned
            // into a hide as well. Other reasons, such as a Windows shutdown or an application
            // exit, let the form close.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Setting e.Cancel is what stops the close; minimizing and hiding leave only the
                // tray icon.
                this.WindowState = FormWindowState.Minimized;
                Hide();
                e.Cancel = true;
            }



        }

        /// <summary>
        /// show a system tray
        /// </summary>
        private void addContextMenu()
        {

            // Creates new menu objects on each call; MainForm_Load calls it once.
            contextMenu1 = new System.Windows.Forms.ContextMenu();
            menuItem_Main = new System.Windows.Forms.MenuItem();
            menuItem_Exit = new System.Windows.Forms.MenuItem();

            // Initialize contextMenu1
            contextMenu1.MenuItems.AddRange(
                        new System.Windows.Forms.MenuItem[] { menuItem_Main, menuItem_Exit });


            menuItem_Main.Index = 0;
            menuItem_Main.Text = Properties.strings.SystemTray_Item_Open;
            menuItem_Main.Click += new System.EventHandler(this.menuItem_Main_Click);

            menuItem_Exit.Index = 1;
            menuItem_Exit.Text = Properties.strings.SystemTray_Item_Close;
            menuItem_Exit.Click += new System.EventHandler(this.menuItem_Exit_Click);

            // 為System Tray新增 Context Menu
            notifyIcon_Main.ContextMenu = contextMenu1;

            // To make for tip
            notifyIcon_Main.Text = "PELRAVEL Cloud Center";

            // To make sure status icon is showed
            notifyIcon_Main.Visible = true;



        }

        /// <summary>
        /// A double click also raises Click first, so this waits 250 ms and then skips the folder
        /// open if a double click or a menu click happened within the last second. Example: a
        /// double click 100 ms after the click leaves 150 ms, which is 1,500,000 ticks, below
        /// TicksPerSecond (10,000,000), so nothing opens.
        /// </summary>
        async void OpenSysFolder()
        {
            //wait 0.25 second and check if user clicking off notifyIcon
            await Task.Delay(250);

            DateTime currentTime = DateTime.UtcNow;
            logger.Debug(String.Format("{0}", currentTime.Ticks - notifyIconOtherClickTime.Ticks));
            if (currentTime.Ticks - notifyIconOtherClickTime.Ticks < TimeSpan.TicksPerSecond)
            {
                logger.Debug("notifyIcon recently clicked! skip");
                return;
            }

            // Being async void, this method has no caller to catch its errors, so failures in the
            // lookup or in Process.Start are only logged here.
            try
            {
                
                CloudpcBusiness cloudpcBusiness = new CloudpcBusiness();

                Cloudpc cloudpc = cloudpcBusiness.GetCloudpc();

                // Passing a directory path to Process.Start opens it in the shell's file browser.
                if (cloudpc != null && !string.IsNullOrEmpty(cloudpc.sysfolder) && Directory.Exists(cloudpc.sysfolder))
                    Process.Start((cloudpc.sysfolder??""));
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

        }

        private void menuItem_Main_Click(Object Sender, EventArgs e)
        {
            // Stamping the time here cancels a folder open still waiting in OpenSysFolder.
            notifyIconOtherClickTime = DateTime.UtcNow;
            logger.Debug(String.Format("menuItem_Main_Click:{0}", notifyIconOtherClickTime));

            this.Show();
            this.WindowState = FormWindowState.Normal;
            Activate();
        }
        private void menuItem_Exit_Click(Object Sender, EventArgs e)
        {
            notifyIconOtherClickTime = DateTime.UtcNow;
            logger.Debug(String.Format("menuItem_Exit_Click:${0}", notifyIconOtherClickTime));

            // Service threads are stopped before the close flag is set and Close runs.
            ServicesManager.Instance.stopThreads();
            
            // Without this flag MainForm_FormClosing would cancel the close and only hide the
            // form.
            systemTrayClose = true;
            // 關閉System Tray
           
            Close();
        }


        private void notifyIcon_Main_Click(object sender, EventArgs e)
        {
            logger.Debug("notifyIcon_Main_Click");
            OpenSysFolder();
        }

        /// <summary>
        /// double clikc icon to show the main form
        /// </summary>
        private void notifyIcon_Main_DoubleClick(object sender, EventArgs e)
        {
            // Stamps the time that makes the OpenSysFolder call started by the preceding Click
            // skip the folder open.
            notifyIconOtherClickTime = DateTime.UtcNow;
            logger.Debug(String.Format("notifyIcon_Main_DoubleClick:${0}", notifyIconOtherClickTime));

            this.Show();
            this.WindowState = FormWindowState.Normal;
            Activate();
        }

        public void activateWindow()
        {
            // Invoke marshals onto the UI thread and blocks until the delegate finishes, so this
            // can be called from a worker thread.
            this.Invoke(new MethodInvoker(() =>
            {
                this.Show();
                this.WindowState = FormWindowState.Normal;
                Activate();
                SetForegroundWindow((int)(long)Process.GetCurrentProcess().MainWindowHandle);
            }));
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {

        }

        private void button2_Click(object sender, EventArgs e)
        {

        }

        private void button_Minimize_Click(object sender, EventArgs e)
        {

            this.WindowState = FormWindowState.Minimized;
        }

        private void button_Close_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
            // MainForm_FormClosing cancels this Close and hides the form unless a close flag is set.
            Close();
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {

        }

        private void label_PELRAVELCloudPC_Click(object sender, EventArgs e)
        {

        }

        private void pictureBox2_Click(object sender, EventArgs e)
        {

        }

        private void panel_Main_Paint(object sender, PaintEventArgs e)
        {

        }

        private void notifyIcon_Main_MouseClick(object sender, MouseEventArgs e)
        {

        }

        private void notifyIcon_Main_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        private void pictureBox_Minimize_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Minimizes first; Close then reaches MainForm_FormClosing with UserClosing and is turned
        /// into a hide.
        /// </summary>
        private void pictureBox_Close_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
            Close();
        }

        private void MainForm_MouseDown(object sender, MouseEventArgs e)
        {
        }

        private void label_PELRAVELCloudPC_MouseDown(object sender, MouseEventArgs e)
        {
            PerformDragForm(sender, e);
        }

        private void pictureBox2_MouseDown(object sender, MouseEventArgs e)
        {
            PerformDragForm(sender, e);
        }
    }
}

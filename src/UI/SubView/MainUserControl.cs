/*
 * Runs the main screen: a fixed left menu of six clickable labels, and a right panel that shows
 * one sub-view at a time, created once on Load and swapped in by the SwitchTo methods. The
 * lower-left area shows the stored cloudpc record's name, IP and disk figures, read through
 * CloudpcBusiness each time UpdateUsageInfo runs. After Load the control registers as an observer
 * of network and file-index changes. Those callbacks may arrive off the UI thread, so they marshal
 * through Invoke and then refresh the same labels and the usage bar.
 */
using System;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Data;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;
using IxdaLin.Utils;

namespace IxdaLin.UI.SubView
{
    public partial class MainUserControl : BasicUserControl, NetworkChangedObserver, FileChangedObserver
    {
        /// <summary>
        /// Owning form, kept for window dragging and returned by GetMainform.
        /// </summary>
        MainForm mainForm;
        /// <summary>
        /// Sub-views for the right panel, all created in MainUserControl_Load with this control as
        /// their parent; the add-account and manage-account views have no menu label and are
        /// reached only through their public SwitchTo methods.
        /// </summary>
        StateUserControl stateUserControl;
        AccountUserControl accountUserControl;
        AddAccountUserControl addAccountUserControl;
        ManageAccountUserControl manageAccountUserControl;
        DataUsageUserControl diskUsageUserControl;
        NotifyUserControl notifyUserControl;
        AboutUserControl aboutUserControl;
        SettingsUserControl settingsUserControl;

        /// <summary>
        /// Sub-views are not built here, so none of the SwitchTo methods may run before the Load
        /// event has fired.
        /// </summary>
        public MainUserControl(MainForm mainForm) : base(mainForm)
        {
            InitializeComponent();
            this.mainForm = mainForm;
        }

        public override void PerformLocalization()
        {
            // The leading spaces push each menu caption right inside its 240-pixel label, past the
            // left edge where the selection image is drawn.
            string labelSpacingString = "        ";
            label_StateButton.Text = labelSpacingString + strings.Main_StateButton;
            label_SettingButton.Text = labelSpacingString + strings.Main_SettingButton;
            label_AccountButton.Text = labelSpacingString + strings.Main_AccountButton;
            label_UsageButton.Text = labelSpacingString + strings.Main_UsageButton;
            label_NotifyButton.Text = labelSpacingString + strings.Main_NotifyButton;
            label_AboutButton.Text = labelSpacingString + strings.Main_AboutButton;
            label_DataUsageLabel.Text = strings.Main_DataUsageTitleLabel + ": ";
        }

        public override void RenderUITheme()
        {
            // This is the colour of the covering panel, which hides the unused part of the
            // gradient bar.
            panel_ProgressVal.BackColor = ColorTranslator.FromHtml(Resources.UsageBarColor);
            label_StateButton.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_SettingButton.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_AccountButton.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_UsageButton.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_NotifyButton.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_AboutButton.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
        }

        /// <summary>
        /// Fills the whole background strip with a horizontal gradient (angle 0); the covering
        /// panel on top leaves only the used share visible.
        /// </summary>
        private void DataUsageBar_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rect = panel_ProgressBG.ClientRectangle;
            using (System.Drawing.Drawing2D.LinearGradientBrush brush =
                    new System.Drawing.Drawing2D.LinearGradientBrush(rect,
                    ColorTranslator.FromHtml(Resources.UsageBarGradient1),
                    ColorTranslator.FromHtml(Resources.UsageBarGradient2), 0f))
            {
                e.Graphics.FillRectangle(brush, rect);
            }
        }

        /// <summary>
        /// Order matters: sub-views first, because SwitchToStateView uses stateUserControl; locale
        /// before PerformLocalization, so the localized strings match the stored locale.
        /// </summary>
        private void MainUserControl_Load(object sender, EventArgs e)
        {
            logger.Debug("MainUserControl_Load");
            stateUserControl = new StateUserControl(this);
            accountUserControl = new AccountUserControl(this);
            addAccountUserControl = new AddAccountUserControl(this);
            manageAccountUserControl = new ManageAccountUserControl(this);
            settingsUserControl = new SettingsUserControl(this);
            diskUsageUserControl = new DataUsageUserControl(this);
            notifyUserControl = new NotifyUserControl(this);
            aboutUserControl = new AboutUserControl(this);


            // Perform localization
            LoadLocaleSetting();
            PerformLocalization();
            RenderUITheme();

            // Update usage information
            UpdateUsageInfo();

            // Not awaited: it polls in the background and refreshes the usage figures again once
            // indexing has finished.
            CheckFileindexFinishedJob();

            // Reset button
            ResetLabelButtonImage();
            // The initial selection is set by hand here, because SwitchToStateView does not change
            // the menu highlight.
            label_StateButton.Image = Resources.window_menu_bg_selected;
            ThemeManager.Instance.SetLabelFontBold(label_StateButton, true);

            // Switch to subview
            SwitchToStateView();

            // Observers are keyed by this type's name, and registered last so callbacks only reach
            // a fully built control.
            ServicesManager.Instance.AddNetworkChangedObserver(GetType().Name, this);

            FileIndexHelper.Instance.AddFileChangedObserver(GetType().Name, this);
        }

        private void MainUserControl_Leave(object sender, EventArgs e)
        {
            logger.Debug("MainUserControl_Leave");
        }

        /// <summary>
        /// Reloads the cloudpc record on every call. With no record it blanks the name and returns
        /// before touching the bar, so the bar keeps its old size.
        /// </summary>
        public void UpdateUsageInfo()
        {
            // Data usage bar
            CloudpcBusiness cloudpcBus = new CloudpcBusiness();
            Cloudpc cloudpc = cloudpcBus.GetCloudpc();

            if (cloudpc != null)
            {
                label_CloudpcName.Text = cloudpc.cloudpcname;
                label_ipaddr.Text = "IP: " + cloudpc.host;

                string MyIP = Utils.NetUtils.GetMyIP();
                // When a host is stored and differs from the local IP, the network handler runs
                // with the local IP: an empty local IP switches to the offline icon and hint,
                // otherwise the stored name and host are shown again.
                if (!string.IsNullOrEmpty(cloudpc.host) && !string.Equals(MyIP, cloudpc.host))
                {
                    NetworkIPAddrChanged(MyIP);
                }
            }
            else
            {
                logger.Error("cloudpc is null");

                label_CloudpcName.Text = "";
                return;
            }

            long diskused = cloudpc.diskused;
            long disksize = cloudpc.disksize;
            long diskremain = cloudpc.diskremain;
            string diskusedInStr = Utils.DataUsageUtil.ToReadableSize(diskused);
            string disksizeInStr = Utils.DataUsageUtil.ToReadableSize(disksize);
            string diskremainInStr = Utils.DataUsageUtil.ToReadableSize(diskremain);
            // A zero disksize (no size reported yet) shows an empty bar.
            float progress = disksize > 0 ? (float)diskused / (float)disksize : 0f;

            // The covering panel spans the unused fraction and is aligned to the right edge, so
            // the gradient shows from the left for the used part. Example: width 175, 500 used of
            // 2000 gives progress 0.25, cover width (int)(175*0.75)=131, placed at x=44.
            panel_ProgressVal.Size = new Size((int)(panel_ProgressBG.Size.Width * (1.0f - progress)), 5);
            panel_ProgressVal.Location = new Point(panel_ProgressBG.Size.Width - panel_ProgressVal.Size.Width, 0);

            label_ServiceUsedSpace.Text = strings.Main_DataUsageUsedLabel + diskusedInStr;
            label_AvailableSpace.Text = strings.Main_DataUsageAvailableLabel + diskremainInStr;
        }

        /// <summary>
        /// Async void so callers need not await it. Checks every 500 ms until indexing reports
        /// finished, then refreshes once. Started from the UI thread, the code after each await
        /// returns to that thread, so UpdateUsageInfo touches controls safely; each call runs its
        /// own loop.
        /// </summary>
        public async void CheckFileindexFinishedJob()
        {
            logger.Debug("CheckFileindexFinishedJob start");

            while (!FileIndexHelper.Instance.IsFileIndexFinished())
            {
                logger.Debug("CheckFileindexFinishedJob...");
                await Task.Delay(500);
            }

            logger.Debug("CheckFileindexFinishedJob end");

            UpdateUsageInfo();
        }

        /// <summary>
        /// Falls back to "en" only when no record exists. A null or unknown stored locale makes
        /// GetCultureInfo throw; the exception is logged and the thread's UI culture stays as it
        /// was.
        /// </summary>
        private void LoadLocaleSetting()
        {
            try
            {
                CloudpcBusiness bus = new CloudpcBusiness();
                Cloudpc cloudpc = bus.GetCloudpc();
                string localeString = "en";
                if (cloudpc !=null)
                {
                    localeString = cloudpc.locale;
                }

                Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(localeString);

                logger.Debug(string.Format("Thread.CurrentThread.CurrentUICulture 0 :{0}", Thread.CurrentThread.CurrentUICulture));
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

        }

        public void UpdateCloudpcName(string name)
        {
            label_CloudpcName.Text = name;
        }

        public void UpdateCloudpcPort(int port)
        {

        }

        /// <summary>
        /// Passing null leaves the right panel empty. The view stays hidden while it is added and
        /// OnViewSwitched runs, so it is shown only after that refresh.
        /// </summary>
        private void SwitchToView(MainSubUserControl mainSubUserControl)
        {
            panel_Right.Controls.Clear();
            if (mainSubUserControl != null)
            {
                mainSubUserControl.Hide();
                panel_Right.Controls.Add(mainSubUserControl);
                mainSubUserControl.OnViewSwitched();
                mainSubUserControl.Show();
            }
        }

        /// <summary>
        /// Changes only the right panel; callers set the menu highlight themselves, as the Load
        /// handler and the State click do.
        /// </summary>
        public void SwitchToStateView()
        {
            panel_Right.Controls.Clear();
            stateUserControl.Hide();
            panel_Right.Controls.Add(stateUserControl);
            stateUserControl.reloadAllUser();
            stateUserControl.Show();
        }

        /// <summary>
        /// Unlike the other SwitchTo methods, this one also moves the menu highlight, so other code
        /// can open settings and keep the menu in step.
        /// </summary>
        public void SwitchToSettingView()
        {
            ResetLabelButtonImage();
            label_SettingButton.Image = Resources.window_menu_bg_selected;
            ThemeManager.Instance.SetLabelFontBold(label_SettingButton, true);
            SwitchToView(settingsUserControl);
        }

        /// <summary>
        /// Unlike SwitchToView, this neither hides nor shows the view and leaves the menu highlight
        /// unchanged; fields are reset on every visit.
        /// </summary>
        public void SwitchToAddAccountView()
        {
            panel_Right.Controls.Clear();
            panel_Right.Controls.Add(addAccountUserControl);
            addAccountUserControl.ResetFields();
            addAccountUserControl.PerformLocalization();
            addAccountUserControl.RenderUITheme();
        }

        /// <summary>
        /// The user id is set before localization and theming run, each time the view is opened.
        /// </summary>
        public void SwitchToManageAccountView(string userid)
        {
            panel_Right.Controls.Clear();
            panel_Right.Controls.Add(manageAccountUserControl);
            manageAccountUserControl.SetCurrentUserid(userid);
            manageAccountUserControl.PerformLocalization();
            manageAccountUserControl.RenderUITheme();
        }

        public void SwitchToAccountView()
        {
            panel_Right.Controls.Clear();
            accountUserControl.Hide();
            panel_Right.Controls.Add(accountUserControl);
            accountUserControl.reloadAllUser();
            accountUserControl.PerformLocalization();
            accountUserControl.Show();
        }

        private void panel_Right_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Only presses on bare left-panel area reach this; presses on the menu labels raise their
        /// own Click events instead.
        /// </summary>
        private void panel_Left_MouseDown(object sender, MouseEventArgs e)
        {
            mainForm.PerformDragForm(sender, e);
        }

        public MainForm GetMainform()
        {
            return mainForm;
        }

        private void label_StateButton_Click(object sender, EventArgs e)
        {
            ResetLabelButtonImage();
            label_StateButton.Image = Resources.window_menu_bg_selected;
            ThemeManager.Instance.SetLabelFontBold(label_StateButton, true);
            SwitchToStateView();
        }

        private void label_SettingButton_Click(object sender, EventArgs e)
        {
            SwitchToSettingView();
        }

        private void label_AccountButton_Click(object sender, EventArgs e)
        {
            ResetLabelButtonImage();
            label_AccountButton.Image = Resources.window_menu_bg_selected;
            ThemeManager.Instance.SetLabelFontBold(label_AccountButton, true);
            SwitchToAccountView();
        }

        /// <summary>
        /// Refreshes the left-side usage figures whenever the disk view is opened.
        /// </summary>
        private void label_UsageButton_Click(object sender, EventArgs e)
        {
            ResetLabelButtonImage();
            label_UsageButton.Image = Resources.window_menu_bg_selected;
            ThemeManager.Instance.SetLabelFontBold(label_UsageButton, true);
            SwitchToView(diskUsageUserControl);
            UpdateUsageInfo();
        }

        private void label_NotifyButton_Click(object sender, EventArgs e)
        {
            ResetLabelButtonImage();
            label_NotifyButton.Image = Resources.window_menu_bg_selected;
            ThemeManager.Instance.SetLabelFontBold(label_NotifyButton, true);
            SwitchToView(notifyUserControl);
        }

        private void label_AboutButton_Click(object sender, EventArgs e)
        {
            ResetLabelButtonImage();
            label_AboutButton.Image = Resources.window_menu_bg_selected;
            ThemeManager.Instance.SetLabelFontBold(label_AboutButton, true);
            SwitchToView(aboutUserControl);
        }

        /// <summary>
        /// Callers must call this before marking their own label, or the new highlight would be
        /// cleared too.
        /// </summary>
        private void ResetLabelButtonImage()
        {
            label_StateButton.Image = null;
            label_SettingButton.Image = null;
            label_AccountButton.Image = null;
            label_UsageButton.Image = null;
            label_NotifyButton.Image = null;
            label_AboutButton.Image = null;

            ThemeManager tm = ThemeManager.Instance;

            tm.SetLabelFontBold(label_StateButton, false);
            tm.SetLabelFontBold(label_SettingButton, false);
            tm.SetLabelFontBold(label_AccountButton, false);
            tm.SetLabelFontBold(label_UsageButton, false);
            tm.SetLabelFontBold(label_NotifyButton, false);
            tm.SetLabelFontBold(label_AboutButton, false);
        }

        private void button_Refresh_Click(object sender, EventArgs e)
        {
            // Get service folder in database
            CloudpcBusiness bus = new CloudpcBusiness();
            Cloudpc cloudpc = bus.GetCloudpc();

            // Indexing starts only when a cloudpc record with a service folder is stored.
            if (cloudpc != null && !string.IsNullOrEmpty(cloudpc.sysfolder))
            {
                FileIndexHelper.Instance.CreateFileIndex(cloudpc.sysfolder);

                CheckFileindexFinishedJob();
            }
        }

        private void button_Reset_Click(object sender, EventArgs e)
        {
            // Clear database
            FileBusiness fileBusiness = new FileBusiness();
            fileBusiness.ClearFileIndex();

            // Get service folder in database
            CloudpcBusiness bus = new CloudpcBusiness();
            Cloudpc cloudpc = bus.GetCloudpc();

            if (cloudpc != null && !string.IsNullOrEmpty(cloudpc.sysfolder))
            {
                FileIndexHelper.Instance.CreateFileIndex(cloudpc.sysfolder);

                CheckFileindexFinishedJob();
            }
        }

        public void NetworkAvailabilityChanged(NetworkAvailabilityEventArgs e)
        {

        }

        /// <summary>
        /// An empty or null address counts as network loss.
        /// </summary>
        public void NetworkIPAddrChanged(string newip)
        {
            logger.Debug("newip:" + newip);
            UpdateUIWhenNetworkChanged(!string.IsNullOrEmpty(newip));
        }

        /// <summary>
        /// Invoke runs the update on the picture box's UI thread. On the online path the label
        /// shows the stored host, not the newip passed in.
        /// </summary>
        private void UpdateUIWhenNetworkChanged(bool available)
        {
            if (available)
            {
                // Update ipaddress
                pictureBox_ServiceStatusIcon.Invoke(new MethodInvoker(delegate
                {
                    pictureBox_ServiceStatusIcon.Image = Resources.device_online_icon;
                    // Get cloudpc
                    CloudpcBusiness cloudpcBus = new CloudpcBusiness();
                    Cloudpc cloudpc = cloudpcBus.GetCloudpc();

                    if (cloudpc != null)
                    {
                        label_CloudpcName.Text = cloudpc.cloudpcname;
                        label_ipaddr.Text = "IP: " + cloudpc.host;
                    }
                }));
            }
            else
            {
                pictureBox_ServiceStatusIcon.Invoke(new MethodInvoker(delegate
                {
                    pictureBox_ServiceStatusIcon.Image= Resources.device_offline_icon;
                    LoadCurrentCultureInfo();

                    label_ipaddr.Text = strings.Main_NoNetworkHint;
                }));
            }
        }

        public void fileChanged()
        {

        }

        /// <summary>
        /// Can be raised from any thread; Invoke runs the refresh on the UI thread, and an Invoke
        /// failure (such as a handle not yet created) is logged, not rethrown.
        /// </summary>
        public void fileIndexUpdated()
        {
            try
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    LoadCurrentCultureInfo();
                    UpdateUsageInfo();
                }));
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        public void otherFileUpdated()
        {

        }

        /// <summary>
        /// Starts the polling loop from the UI thread, so its final refresh also runs there.
        /// </summary>
        public void fileIndexStartUpdating()
        {
            try
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    LoadCurrentCultureInfo();
                    CheckFileindexFinishedJob();
                }));
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        private void button_TestFCM_Click(object sender, EventArgs e)
        {
        }
    }
}

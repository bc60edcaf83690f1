/*
 * Backs the settings page. On Load it fills the locale and notification dropdowns, the name, port
 * and folder fields from the stored cloudpc record, and the start-at-logon checkbox from the
 * registry, then registers itself with the web server and the file index as an observer. Edits are
 * written back through cloudpcBiz when the user confirms them; a port change restarts the server,
 * and the port it actually bound comes back through OnPortChanged. The cached currentCloudpcName
 * and currentCloudpcPort hold the last saved texts and are restored when input is blank or
 * invalid. File-index callbacks are marshalled to the UI thread to disable and later re-enable the
 * folder-change button while indexing runs.
 */
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;
using IxdaLin.UI.SubView.FormDialog;
using IxdaLin.Utils;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace IxdaLin.UI.SubView
{
    public partial class SettingsUserControl : MainSubUserControl, WebServerChangedObserver, FileChangedObserver
    {

        /// <summary>
        /// Tracks the start-at-logon state shown by the picture box. It is set on load from whether
        /// the Run value exists, and only ToggleStartOnBootSetting flips it.
        /// </summary>
        bool pictureBoxStartOnBootChecked;
        /// <summary>
        /// Index into fileNotifySettings of the shown interval; -1 means nothing has matched yet.
        /// LoadFileNotifySetting does not reset it, so on a reload with no match it keeps the
        /// earlier index instead of falling back to the last entry.
        /// </summary>
        int notifySettingSelectedIndex = -1;
        /// <summary>
        /// Port requested in SaveCloudpcPort, kept so OnPortChanged can compare it with the port
        /// the server stored. -1 means no request is pending; it is cleared only when the two ports
        /// differ.
        /// </summary>
        int newPortToTest = -1;
        /// <summary>
        /// Pairs of (stored interval value, display text). Combo item i shows Item2 of entry i, and
        /// the handler maps the selected index back to Item1. The array is rebuilt on every
        /// LoadFileNotifySetting so the texts follow the current UI culture.
        /// </summary>
        Tuple<int, string>[] fileNotifySettings;
        /// <summary>
        /// Last saved name and port texts; SaveCloudpcName and SaveCloudpcPort restore the boxes to
        /// these on blank or rejected input.
        /// </summary>
        string currentCloudpcName = "";
        string currentCloudpcPort = "";
        readonly Business.CloudpcBusiness cloudpcBiz = new Business.CloudpcBusiness();

        public SettingsUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The owning main control goes to the base constructor; SaveCloudpcName and
        /// ChangeSysfolder later call into mainUserControl, so this is the constructor they need.
        /// </summary>
        public SettingsUserControl(MainUserControl mainUserControl) : base(mainUserControl)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads every text from the strings table of the thread's current UI culture. It runs on
        /// Load and again after each locale change, so it sets texts only and touches no stored
        /// data.
        /// </summary>
        public override void PerformLocalization()
        {
            label_CloudpcNameSetting.Text = strings.Setting_CloudPCNameLabel;
            label_LocaleSetting.Text = strings.Setting_LocaleLabel;
            label_NotifySetting.Text = strings.Setting_NotifyILabel;
            label_SysfolderSetting.Text = strings.Setting_SysfolderPathLabel;
            label_ActivationSetting.Text = strings.Setting_ActivationLabel;
            label_CheckStartOnBoot.Text = strings.Setting_StartOnBootCheckbox;
            label_SaveCloudpcNameButton.Text = strings.Account_SaveButton;
            label_ChangeSysfolderButton.Text = strings.Setting_ChangeButton;
            label_SaveCloudpcPortButton.Text = strings.Account_SaveButton;
            // These two texts exist only in the page's own resources.
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsUserControl));
            label_CloudpcPort.Text = resources.GetString("label_CloudpcPort.Text");
            label1.Text = resources.GetString("label1.Text");
        }

        /// <summary>
        /// Colours come from hex strings in Resources converted with ColorTranslator.FromHtml.
        /// comboBox_DrawItem uses the same TextBoxBackColor and TextColor for unselected rows, so
        /// the closed combo and its open list stay alike. This is re-run after a locale change.
        /// </summary>
        public override void RenderUITheme()
        {
            ThemeManager themeManager = ThemeManager.Instance;
            themeManager.SetLabelButtonHelper(label_SaveCloudpcNameButton, "b2");
            themeManager.SetLabelButtonHelper(label_ChangeSysfolderButton, "b2");
            themeManager.SetLabelButtonHelper(label_SaveCloudpcPortButton, "b2");

            themeManager.SetTextBoxTheme(textBox_CloudpcNameSetting);
            themeManager.SetTextBoxTheme(textBox_CloudpcPort);
            panel_SysfolderSetting.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
            panel_CloudpcNameSetting.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
            panel_CloudpcPort.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);

            comboBox_LocaleSetting.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
            comboBox_NotifySetting.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
            themeManager.SetHeaderText(label_CloudpcNameSetting);
            themeManager.SetHeaderText(label_LocaleSetting);
            themeManager.SetHeaderText(label_NotifySetting);
            themeManager.SetHeaderText(label_SysfolderSetting);
            themeManager.SetHeaderText(label_CloudpcPort);
            themeManager.SetHeaderText(label_ActivationSetting);
            themeManager.FixLabelFont(label_SelectLocale, 10f);
            label_CheckStartOnBoot.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_SysfolderVal.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_SelectLocale.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_SelectNotifySetting.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);

            comboBox_LocaleSetting.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            comboBox_LocaleSetting.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
            comboBox_NotifySetting.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            comboBox_NotifySetting.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
        }

        /// <summary>
        /// Setting SelectedIndex in LoadLocale raises comboBox_LocaleSetting_SelectedIndexChanged.
        /// That applies the culture, rebuilds the notify list and saves the locale, so
        /// LoadFileNotifySetting effectively runs twice here. Its own SelectedIndex assignment
        /// raises the notify handler, which writes the same interval back.
        /// </summary>
        private void SettingsUserControl_Load(object sender, EventArgs e)
        {
            PerformLocalization();
            RenderUITheme();
            LoadLocale();
            LoadFileNotifySetting();
            var cloudpc = cloudpcBiz.GetCloudpc();
            textBox_CloudpcNameSetting.Text = cloudpc.cloudpcname;
            textBox_CloudpcPort.Text = $"{cloudpc.port}";
            currentCloudpcName = textBox_CloudpcNameSetting.Text;
            currentCloudpcPort = textBox_CloudpcPort.Text;
            label_SysfolderVal.Text = cloudpc.sysfolder;
            // CreateSubKey opens the per-user Run key, creating it if it is absent. The checkbox
            // counts as on whenever a value named AppName exists; the value's content is not
            // compared with the executable path.
            var rkApp = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            var curValue = rkApp.GetValue(Properties.Resources.AppName);
            rkApp.Close();
            logger.Info($"RegistryKey :{curValue}");
            if (curValue == null)
            {
                pictureBoxStartOnBootChecked = false;
                pictureBox_CheckStartOnBoot.Image = Resources.checkbox_unchecked;
            }
            else
            {
                pictureBoxStartOnBootChecked = true;
                pictureBox_CheckStartOnBoot.Image = Resources.checkbox_checked;
            }

            // Both registrations use the type name as key. They are what route OnPortChanged and
            // the fileIndex callbacks to this page.
            PCServiceServer.Instance.AddWebserverChangedObserver(GetType().Name, this);
            FileIndexHelper.Instance.AddFileChangedObserver(GetType().Name, this);
        }

        /// <summary>
        /// Rereads the stored record and overwrites the boxes and the cached values, so any unsaved
        /// typing in the name or port box is discarded.
        /// </summary>
        private void UpdateCloudpcField()
        {
            var cloudpc = cloudpcBiz.GetCloudpc();
            textBox_CloudpcNameSetting.Text = cloudpc.cloudpcname;
            textBox_CloudpcPort.Text = $"{cloudpc.port}";
            label_SysfolderVal.Text = cloudpc.sysfolder;
            currentCloudpcName = textBox_CloudpcNameSetting.Text;
            currentCloudpcPort = textBox_CloudpcPort.Text;
        }

        /// <summary>
        /// Runs on the UI thread as async void. After the refresh it waits one second, then loops
        /// while the stored sysfolder does not exist on disk. Each pass shows an alert, opens
        /// ChangeSysfolder and rereads the record. If the user cancels the folder dialog the path
        /// stays the same and the prompt repeats, so the loop ends only once a stored path exists.
        /// </summary>
        public override async void OnViewSwitched()
        {
            
            UpdateCloudpcField();
            await Task.Delay(1000);
            var cloudpc = cloudpcBiz.GetCloudpc();
            while(!Directory.Exists(cloudpc.sysfolder))
            {
                var alert = new AlertFormDialog(GetBasicForm(), "Error", strings.ErrorMsgChangeSysfolderHint);
                alert.ShowDialog();
                ChangeSysfolder();
                cloudpc = cloudpcBiz.GetCloudpc();   
            }
        }

        private void button_ChangeSysfolder_Click(object sender, EventArgs e)
        {
            ChangeSysfolder();
        }

        /// <summary>
        /// Refuses to run while the file index is busy. It checks before the folder dialog and
        /// again after it, because indexing can start while the dialog is open. With S for
        /// PathSeparatorChar and N for SysFolderName, a converted path P that does not end in S
        /// becomes P+S+N, and one that ends in S becomes P+N, so the separator is never doubled.
        /// </summary>
        private void ChangeSysfolder()
        {
            if(!FileIndexHelper.Instance.IsFileIndexFinished())
            {
                var alert = new AlertFormDialog(GetBasicForm(), strings.Dialog_ErrorTitle, strings.ErrorMsgFileBusyIndexing);
                alert.ShowDialog();
                return;
            }

            var dialogResult = folderBrowserDialog_SysFolder.ShowDialog();
            // Taken from the label before anything changes; it becomes the source path given to
            // FileProcessingDialog and the left side of the info text.
            var oldSysfolder = label_SysfolderVal.Text;
            try
            {
                
                if (dialogResult == DialogResult.OK)
                {
                    if (!FileIndexHelper.Instance.IsFileIndexFinished())  //double check in case if user clicks second time
                    {
                        var alert = new AlertFormDialog(GetBasicForm(), strings.Dialog_ErrorTitle, strings.ErrorMsgFileBusyIndexing);
                        alert.ShowDialog();
                        return;
                    }
                    var selectedPath = folderBrowserDialog_SysFolder.SelectedPath;
                    logger.Debug($"SelectedPath:{selectedPath}");
                    selectedPath = TextUtil.ToUnixPath(selectedPath);
                    var pathEnding = selectedPath.EndsWith(Resources.PathSeparatorChar) ? "" : Resources.PathSeparatorChar;
                    var newSysfolder = selectedPath + pathEnding + Properties.Resources.SysFolderName;
                    // The button stays disabled while the modal processing dialog is open and is
                    // enabled again once it returns.
                    label_ChangeSysfolderButton.Enabled = false;
                    var infoText = "";
                    // The arrow text is built only when both paths are known; otherwise the dialog
                    // gets an empty info text.
                    if(!String.IsNullOrEmpty(oldSysfolder) && !String.IsNullOrEmpty(newSysfolder))
                    {
                        infoText = $"{oldSysfolder} -> {newSysfolder}";
                    }
                    string title = strings.Setting_ChangeSysfolderHintDialogTitle;
                    var dialog = new FileProcessingDialog(GetBasicForm(), title, infoText, oldSysfolder, newSysfolder);
                    dialog.ShowDialog();
                    label_ChangeSysfolderButton.Enabled = true;
                    mainUserControl.CheckFileindexFinishedJob(); //in case if dialog circumvent the event
                    
                    // The label is reloaded from the stored record rather than set to
                    // newSysfolder, so it shows whatever the processing dialog actually saved.
                    var newCloudpc = cloudpcBiz.GetCloudpc();
                    label_SysfolderVal.Text = newCloudpc.sysfolder;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                var alert = new AlertFormDialog(GetBasicForm(), strings.Dialog_ErrorTitle, ex.Message);
                alert.ShowDialog();
            }
        }

        /// <summary>
        /// Runs on the UI thread, because fileIndexUpdated reaches it through BeginInvoke. It polls
        /// every 500 ms until indexing reports finished and then enables the button. Each call
        /// polls on its own, so repeated callbacks produce parallel loops that all end the same
        /// way.
        /// </summary>
        public async void CheckFileindexFinishedJob()
        {
            while(!FileIndexHelper.Instance.IsFileIndexFinished())
            {
                await Task.Delay(500);
            }
            label_ChangeSysfolderButton.Enabled = true;
        }

        /// <summary>
        /// Each item is the native name of supportedLangs[i], inserted at index i.
        /// comboBox_LocaleSetting_SelectedIndexChanged depends on that one-to-one order. A code
        /// unknown to CultureInfo is logged and shown as the raw code. If the stored locale matches
        /// no entry, index 0 is selected.
        /// </summary>
        private void LoadLocale()
        {
            comboBox_LocaleSetting.Items.Clear();
            var supportedLangs = LocaleHelper.Instance.GetSupportedLangs();
            logger.Debug($"Thread.CurrentThread.CurrentUICulture:{Thread.CurrentThread.CurrentUICulture}");
            string currentLang = cloudpcBiz.GetCloudpc().locale;
            logger.Debug("currentLang:" + currentLang);
            int selectedIndex = 0;
            for (int i = 0; i < supportedLangs.Length; i++)
            {
                string langText = supportedLangs[i];
                if (String.Equals(currentLang, langText))
                {
                    selectedIndex = i;
                }
                try
                {
                    langText = CultureInfo.GetCultureInfo(supportedLangs[i]).NativeName;
                }
                catch (CultureNotFoundException ex)
                {
                    logger.Error(ex.Message);
                }
                comboBox_LocaleSetting.Items.Insert(i, langText);
            }
            comboBox_LocaleSetting.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Rebuilds the list in the current language and selects the entry whose value equals the
        /// stored interval. For example, a stored 1800 selects index 2, and a stored 120 matches
        /// nothing, so on first load it falls to the last entry (value -1). If GetCloudpc returns
        /// null the combo is left empty.
        /// </summary>
        private void LoadFileNotifySetting()
        {
            comboBox_NotifySetting.Items.Clear();
            fileNotifySettings = new Tuple<int, string>[]
            {
                new Tuple<int, string>(60, strings.Setting_NotifyIntervalSetting_1min) ,
                new Tuple<int, string>(300, strings.Setting_NotifyIntervalSetting_5min) ,
                new Tuple<int, string>(1800, strings.Setting_NotifyIntervalSetting_30min) ,
                new Tuple<int, string>(3600, strings.Setting_NotifyIntervalSetting_1hour) ,
                new Tuple<int, string>(43200, strings.Setting_NotifyIntervalSetting_12hour) ,
                new Tuple<int, string>(86400, strings.Setting_NotifyIntervalSetting_24hour) ,
                new Tuple<int, string>(-1, strings.Setting_NotifyIntervalSetting_never) ,
            };

            var cloudpc = cloudpcBiz.GetCloudpc();
            if (cloudpc != null)
            {
                var currentFileNotifySetting = cloudpc.filenotify_timeinterval;
                logger.Debug($"currentFileNotifySetting:{currentFileNotifySetting}");
                for (int i = 0; i < fileNotifySettings.Length; i++)
                {
                    var itemTime = fileNotifySettings[i].Item1;
                    if (currentFileNotifySetting == itemTime)
                    {
                        notifySettingSelectedIndex = i;
                    }
                    comboBox_NotifySetting.Items.Insert(i, fileNotifySettings[i].Item2);
                }
                if (notifySettingSelectedIndex == -1)
                {
                    notifySettingSelectedIndex = fileNotifySettings.Length - 1;
                }
                // Guards the assignment, which throws if the index is out of range; the error is
                // logged and the combo keeps whatever selection it had.
                try
                {
                    comboBox_NotifySetting.SelectedIndex = notifySettingSelectedIndex;
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
        }

        /// <summary>
        /// The culture is set on the thread first, so the PerformLocalization calls and the rebuilt
        /// notify list that follow read strings in the new language. RenderUITheme is reapplied
        /// afterwards, and only then is the locale code saved. A bad code or an index of -1 throws
        /// before the save, which leaves the stored locale unchanged and logs the message.
        /// </summary>
        private void comboBox_LocaleSetting_SelectedIndexChanged(object sender, EventArgs e)
        {
            logger.Debug(comboBox_LocaleSetting.SelectedIndex.ToString());
            var supportedLangs = LocaleHelper.Instance.GetSupportedLangs();
            try
            {
                var cultureInfo = CultureInfo.GetCultureInfo(supportedLangs[comboBox_LocaleSetting.SelectedIndex]);
                Thread.CurrentThread.CurrentUICulture = cultureInfo;
                PerformLocalization();
                LoadFileNotifySetting();
                GetMainUserControl().PerformLocalization();
                GetMainUserControl().UpdateUsageInfo();
                GetMainUserControl().GetMainform().PerformLocalization();
                label_SelectLocale.Text = "  " + cultureInfo.NativeName;
                RenderUITheme();
                //save locale info
                cloudpcBiz.UpdateLocale(supportedLangs[comboBox_LocaleSetting.SelectedIndex]);
            }
            catch (CultureNotFoundException ex)
            {
                logger.Error(ex.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Saves the chosen interval and mirrors its text on the label, padded with two spaces like
        /// the locale label. Rebuilding the list after a locale change also fires this and rewrites
        /// the same value.
        /// </summary>
        private void comboBox_NotifySetting_SelectedIndexChanged(object sender, EventArgs e)
        {
            notifySettingSelectedIndex = comboBox_NotifySetting.SelectedIndex;
            if (notifySettingSelectedIndex < fileNotifySettings.Length)
            {
                var selectedSetting = fileNotifySettings[notifySettingSelectedIndex];
                logger.Debug($"{notifySettingSelectedIndex},{selectedSetting.Item1},{selectedSetting.Item2}");

                cloudpcBiz.UpdateFileNotifyTime(selectedSetting.Item1);
                label_SelectNotifySetting.Text = "  " + selectedSetting.Item2;
            }
        }

        private void textBox_CloudpcName_Leave(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Only Enter saves; the Leave handler wired in the designer does nothing, so leaving the
        /// box keeps the typed text unsaved.
        /// </summary>
        private void textBox_CloudpcNameSetting_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                SaveCloudpcName();
        }

        private void button_SaveCloudpcName_Click(object sender, EventArgs e)
        {
            SaveCloudpcName();
        }
        /// <summary>
        /// The text is trimmed before the check, so whitespace-only input counts as blank. Blank
        /// input restores the last saved name and writes nothing. Otherwise the name is saved even
        /// when it equals the current one, and the main control is updated with it.
        /// </summary>
        private void SaveCloudpcName()
        {
            textBox_CloudpcNameSetting.Text = textBox_CloudpcNameSetting.Text.Trim();
            if (String.IsNullOrEmpty(textBox_CloudpcNameSetting.Text))
            {
                textBox_CloudpcNameSetting.Text = currentCloudpcName;
                return;
            }

            var newName = textBox_CloudpcNameSetting.Text;
            cloudpcBiz.UpdateCloudpcName(newName);
            currentCloudpcName = newName;
            mainUserControl.UpdateCloudpcName(newName);
        }

        /// <summary>
        /// Blank input restores the cached port. Convert.ToInt32 throws on non-numeric or
        /// overflowing text; the catch logs it and restores the cached port. The unchanged check
        /// compares the raw text, so "08080" against a cached "8080" counts as a change. The box
        /// and cache are not updated here; OnPortChanged does that when the server reports.
        /// </summary>
        private void SaveCloudpcPort()
        {
            textBox_CloudpcPort.Text = textBox_CloudpcPort.Text.Trim();
            if (String.IsNullOrEmpty(textBox_CloudpcPort.Text))
            {
                textBox_CloudpcPort.Text = currentCloudpcPort;
                return;
            }

            var newPortStr = textBox_CloudpcPort.Text;

            try
            {
                int newPort = Convert.ToInt32(newPortStr);
                if (String.Equals(newPortStr, currentCloudpcPort))
                    return;
                PCServiceServer.Instance.RestartServerWithPort(newPort);
                newPortToTest = newPort;
                ServicesManager.Instance.StartMDNSService();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                textBox_CloudpcPort.Text = currentCloudpcPort;
            }
        }

        private void pictureBox_CheckStartOnBoot_Click(object sender, EventArgs e)
        {
            ToggleStartOnBootSetting();
        }

        private void label_CheckStartOnBoot_Click(object sender, EventArgs e)
        {
            ToggleStartOnBootSetting();
        }

        /// <summary>
        /// The flag flips first and then picks the branch. On, it writes AppName = executable path
        /// under the Run key; off, it deletes that value, and the false argument means an already
        /// missing value raises no error.
        /// </summary>
        private void ToggleStartOnBootSetting()
        {
            var rkApp = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            pictureBoxStartOnBootChecked = !pictureBoxStartOnBootChecked;

            if (pictureBoxStartOnBootChecked)
            {
                pictureBox_CheckStartOnBoot.Image = Resources.checkbox_checked;
                rkApp.SetValue(Properties.Resources.AppName, Application.ExecutablePath);
            }
            else
            {
                pictureBox_CheckStartOnBoot.Image = Resources.checkbox_unchecked;
                rkApp.DeleteValue(Properties.Resources.AppName, false);
            }
            rkApp.Close();
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void label_NotifySetting_Click(object sender, EventArgs e)
        {

        }

        private void button_StartServer_Click(object sender, EventArgs e)
        {
            PCServiceServer.Instance.Start();
        }

        private void button_SaveCloudpcPort_Click(object sender, EventArgs e)
        {
            SaveCloudpcPort();
        }

        /// <summary>
        /// The callback may come from a non-UI thread, so Invoke runs the body on the UI thread and
        /// waits for it. For example, if 8080 was requested but the stored port is 8081, the hint
        /// shows both numbers and the request is cleared. If the ports match, newPortToTest keeps
        /// its value.
        /// </summary>
        public void OnPortChanged(int port)
        {
            logger.Debug($"OnPortChanged:{port}");
            this.Invoke((MethodInvoker)delegate ()
            {
                LoadCurrentCultureInfo();

                var cloudpc = cloudpcBiz.GetCloudpc();
                textBox_CloudpcPort.Text = $"{cloudpc.port}";
                currentCloudpcPort = textBox_CloudpcPort.Text;
                if (newPortToTest != -1 && newPortToTest != cloudpc.port)
                {
                    var info = string.Format(strings.Settings_PortAutoChangedHint, newPortToTest, cloudpc.port);
                    newPortToTest = -1;
                    AlertFormDialog alert = new AlertFormDialog(GetBasicForm(), "Hint", info);
                    alert.ShowDialog();
                }
            });
        }

        #region COMBOBOX MODIFICATION
        /// <summary>
        /// Shared by both combos, which are OwnerDrawFixed. Index -1 is the empty edit area and is
        /// left undrawn. Selected rows get HighlightColor with white text; other rows use the theme
        /// colours. Text is drawn at the top-left of the row bounds, and the using blocks dispose
        /// both brushes. Drawing errors are logged instead of propagating.
        /// </summary>
        private void comboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            try
            {
                if (e.Index == -1)
                {
                    return;
                }
                else
                {
                    //default value or highlight
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        using (SolidBrush back = new SolidBrush(ColorTranslator.FromHtml(Resources.HighlightColor)), fore = new SolidBrush(Color.White))
                        {
                            e.Graphics.FillRectangle(back, e.Bounds);
                            e.Graphics.DrawString(combo.Items[e.Index].ToString(), e.Font, fore, new Point(e.Bounds.X, e.Bounds.Y));
                        }
                    }
                    else
                    {
                        using (SolidBrush back = new SolidBrush(ColorTranslator.FromHtml(Resources.TextBoxBackColor)), fore = new SolidBrush(ColorTranslator.FromHtml(Resources.TextColor)))
                        {
                            e.Graphics.FillRectangle(back, e.Bounds);
                            e.Graphics.DrawString(combo.Items[e.Index].ToString(), e.Font, fore, new Point(e.Bounds.X, e.Bounds.Y));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        #endregion
        /// <summary>
        /// Shows the locale combo and opens it. comboBox_LocaleSetting_DropDownClosed hides it
        /// again, so this label stands in for the closed control.
        /// </summary>
        private void label_SelectLocale_Click(object sender, EventArgs e)
        {
            comboBox_LocaleSetting.Visible = true;
            comboBox_LocaleSetting.DroppedDown = true;
        }

        /// <summary>
        /// Only opens the list; unlike the locale combo, this one's visibility is left as it is.
        /// </summary>
        private void label_SelectNotifySetting_Click(object sender, EventArgs e)
        {
            comboBox_NotifySetting.DroppedDown = true;
        }

        private void label_SaveCloudpcNameButton_Click(object sender, EventArgs e)
        {
            SaveCloudpcName();
        }

        private void label_SaveCloudpcPortButton_Click(object sender, EventArgs e)
        {
            SaveCloudpcPort();
        }

        /// <summary>
        /// ChangeSysfolder returns only after its modal dialogs close. After a 100 ms wait the
        /// normal button image is put back, replacing whatever image the label shows after the
        /// click.
        /// </summary>
        private async void label_ChangeSysfolderButton_Click(object sender, EventArgs e)
        {
            ChangeSysfolder();
            await Task.Delay(100);
            label_ChangeSysfolderButton.Image = Resources.btn_b2_normal;
        }

        public void fileChanged()
        {
            
        }

        /// <summary>
        /// Called by FileIndexHelper, possibly off the UI thread. BeginInvoke queues the disable
        /// without blocking the caller, and failures such as a control whose handle is not yet
        /// created are logged.
        /// </summary>
        public void fileIndexStartUpdating()
        {
            logger.Debug("fileIndexStartUpdating");
            try
            {
                this.BeginInvoke((MethodInvoker)delegate ()
                {
                    label_ChangeSysfolderButton.Enabled = false;
                });
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Queues CheckFileindexFinishedJob on the UI thread, which re-enables the button once the
        /// index reports finished.
        /// </summary>
        public void fileIndexUpdated()
        {
            logger.Debug("fileIndexUpdated");
            try
            {
                this.BeginInvoke((MethodInvoker)delegate ()
                {
                    CheckFileindexFinishedJob();
                });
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
        /// Hides the locale combo again after the label has opened it.
        /// </summary>
        private void comboBox_LocaleSetting_DropDownClosed(object sender, EventArgs e)
        {
            comboBox_LocaleSetting.Visible = false;
        }
    }
}

/*
 * Wizard step in which the user chooses between a default system-folder path and a custom one
 * before moving on. The isSysfolderCustom flag, set only through SetIsSysfolderCustom by clicking
 * either checkbox image or its label, decides which path ValidSysfolderPath tests and which path
 * the Next handler hands to the parent wizard. On load, if the drive root of the default path does
 * not exist, the control switches to custom mode and proposes a folder on the application-data
 * drive instead. Browsing for a folder appends the folder name and validates at once, with any
 * error shown in the red label.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using IxdaLin.Manager;
using IxdaLin.Utils;
using NLog;

namespace IxdaLin.UI.SubView.SetupWizard
{
    public partial class SysfolderSettingUserControl : BasicUserControl
    {
        /// <summary>
        /// One logger shared by all instances of this control, used for debug traces of roots and
        /// selected paths.
        /// </summary>
        static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Wizard host used for Prev/Next navigation and to receive the chosen path.
        /// </summary>
        private SetupWizardUserControl parentView;
        /// <summary>
        /// False means the DefaultSysFolderPath resource is used; true means the text in
        /// label_SysfolderPath is used. This matches the designer, which starts with the default
        /// checkbox checked.
        /// </summary>
        private bool isSysfolderCustom = false;

        public SysfolderSettingUserControl(SetupWizardUserControl parent)
            : base(parent)
        {
            // Must run first, because the calls below set text and colors on the controls it
            // creates.
            InitializeComponent();

            PerformLocalization();
            RenderUITheme();
            AddDraggableHeader();
            this.parentView = parent;
        }


        public override void PerformLocalization()
        {
            this.label_Title.Text = IxdaLin.Properties.strings.SysfolderSelectPathLabel;
            // Inserts the default path resource into the localized checkbox text through
            // String.Format.
            label_DefaultPath.Text = String.Format(IxdaLin.Properties.strings.SysfolderDefaultPathCheckbox, Properties.Resources.DefaultSysFolderPath);
            label_CustomPath.Text = IxdaLin.Properties.strings.SysfolderCustomPathCheckbox;
            label_ChangeSysfolderButton.Text = IxdaLin.Properties.strings.ChangeSysfolderCustomPathButton;
            label_PrevButton.Text = IxdaLin.Properties.strings.PrevButtn;
            label_NextButton.Text = IxdaLin.Properties.strings.NextButton;
        }

        public override void RenderUITheme()
        {
            // Theme colors are stored as HTML color strings in resources and converted here.
            this.panel_SysfolderPath.BackColor = System.Drawing.ColorTranslator.FromHtml(Properties.Resources.TextBoxBackColor);
            label_Title.ForeColor = System.Drawing.ColorTranslator.FromHtml(Properties.Resources.TextColor);
            label_DefaultPath.ForeColor = System.Drawing.ColorTranslator.FromHtml(Properties.Resources.TextColor);
            label_CustomPath.ForeColor = System.Drawing.ColorTranslator.FromHtml(Properties.Resources.TextColor);
            label_SysfolderPath.ForeColor = System.Drawing.ColorTranslator.FromHtml(Properties.Resources.TextColor);

            label_sysfolderError.ForeColor = Color.Red;

            // The "b2", "b3" and "b4" keys match the btn_b2, btn_b3 and btn_b4 images that the
            // designer assigns to these labels.
            ThemeManager.Instance.SetLabelButtonHelper(label_ChangeSysfolderButton, "b2");
            ThemeManager.Instance.SetLabelButtonHelper(label_PrevButton, "b3");
            ThemeManager.Instance.SetLabelButtonHelper(label_NextButton, "b4");
        }

        private void SysfolderSettingUserControl_Load(object sender, EventArgs e)
        {
            PerformLocalization();
            RenderUITheme();
            // Clears the designer placeholder text so no error shows until a validation fails.
            label_sysfolderError.Text = "";


            //Check Default Sysfolder Root exists
            CheckDefaultSysfolderRootExists();
        }

        private void CheckDefaultSysfolderRootExists()
        {
            // If the default path were "D:\Folder", the root would be "D:\"; a missing drive makes
            // Directory.Exists return false.
            var root = Path.GetPathRoot(Properties.Resources.DefaultSysFolderPath);
            logger.Debug(String.Format("Root: {0} exists:{1}", root, Directory.Exists(root)));
            if (!Directory.Exists(root))
            {
                // The root already ends with a separator: with AppData at
                // "C:\Users\x\AppData\Roaming" this gives "C:\", and the proposal becomes "C:\"
                // followed by SysFolderName.
                var currentRoot = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                logger.Debug(String.Format("currentRoot: {0} exists:{1}", currentRoot, Directory.Exists(currentRoot)));
                // Switching to custom mode does not clear the path text, so the proposal set below
                // remains visible and is the path Next will use.
                SetIsSysfolderCustom(true);

                label_SysfolderPath.Text = currentRoot + Properties.Resources.SysFolderName;
            }

        }

        private void label_Title_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Same logic as label_NextButton_Click: stays on this step unless validation passes.
        /// </summary>
        private void button_Next_Click(object sender, EventArgs e)
        {
            if (ValidSysfolderPath())
            {
                if (!isSysfolderCustom)
                {
                    parentView.SetCloudpcSysfolder(Properties.Resources.DefaultSysFolderPath);
                }
                else
                {
                    parentView.SetCloudpcSysfolder(label_SysfolderPath.Text);
                }

                parentView.switchToAccountSetting();
            }
        }

        private void button_Prev_Click(object sender, EventArgs e)
        {
            parentView.switchToLocaleSetting();
        }

        private void button_ChangeSysfolderPath_Click(object sender, EventArgs e)
        {
            SetIsSysfolderCustom(true);
            // Modal call: the control waits here until the dialog closes.
            DialogResult result = folderBrowserDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                
                var selectedPath = TextUtil.ToUnixPath(folderBrowserDialog1.SelectedPath);
                // Adds a slash only when one is missing, so "C:/" stays as it is and "C:/Data"
                // becomes "C:/Data/" before the folder name is appended.
                var avoidSlash = selectedPath.EndsWith("/") ? "" : "/";
                var newPath = selectedPath + avoidSlash + Properties.Resources.SysFolderName;
                label_SysfolderPath.Text = newPath;
                
                // The result is ignored here; the call only updates the error label. Next
                // validates again before it proceeds.
                ValidSysfolderPath();
            }

        }

        private void openFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            label_SysfolderPath.Text = openFileDialog1.FileName;
        }

        /// <summary>
        /// Tests the default or custom path, chosen by the flag, through SysfolderSettingHelper.
        /// Any exception becomes the error label text and the result false. The label is cleared
        /// first, so a passing test leaves it empty.
        /// </summary>
        private bool ValidSysfolderPath()
        {
            bool passValid = false;
            label_sysfolderError.Text = "";
            var selectPath = Properties.Resources.DefaultSysFolderPath;
            if (isSysfolderCustom)
            {
                selectPath = label_SysfolderPath.Text;
            }

            try
            {
                SysfolderSettingHelper.Instance.TestSysFolderPath(selectPath);
                passValid = true;
            }
            catch (ArgumentException argEx)
            {
                label_sysfolderError.Text = argEx.Message;
            }
            catch (Exception ex)
            {
                label_sysfolderError.Text = ex.Message;
            }

            return passValid;
        }

       
        /// <summary>
        /// Checks the displayed path. An existing non-empty folder fails with an "already exists"
        /// message. A missing folder is created and passes. Argument, NotSupported and access
        /// exceptions show a formatted message. Any other exception is only logged and returns
        /// false with no message.
        /// </summary>
        private bool CheckTextboxFilepath()
        {
            bool isFilepathPass = false;
            try
            {
                var path = label_SysfolderPath.Text;
                DirectoryInfo dir = new DirectoryInfo(path);
                if (dir.Exists)
                {
                    bool isEmpty = !Directory.EnumerateFileSystemEntries(path).Any();
                    if (!isEmpty)
                    {
                        label_sysfolderError.Text = IxdaLin.Properties.strings.ErrorMsgPELRAVELCloudDirectoryAlreadyExists;
                    }
                    else
                    {
                        isFilepathPass = true;
                    }

                }
                else
                {
                    Directory.CreateDirectory(path);
                    isFilepathPass = true;
                }
            }
            catch (NotSupportedException nse)
            {
                label_sysfolderError.Text = String.Format(IxdaLin.Properties.strings.ErrorMsgInvalidPELRAVELCloudDirectory, nse.Message);
            }

            catch (ArgumentException ae)
            { 
                label_sysfolderError.Text = String.Format(IxdaLin.Properties.strings.ErrorMsgInvalidPELRAVELCloudDirectory, ae.Message);
            }
            catch (UnauthorizedAccessException uae)
            {
                label_sysfolderError.Text = String.Format(IxdaLin.Properties.strings.ErrorMsgInvalidPELRAVELCloudDirectory, uae.Message);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return isFilepathPass;
        }

        private void folderBrowserDialog1_HelpRequest(object sender, EventArgs e)
        {
            string path = folderBrowserDialog1.SelectedPath;
            path = TextUtil.ToUnixPath(path);
            // Builds the path from the separator resource and HomeFolderName, where the browse
            // buttons use "/" and SysFolderName.
            label_SysfolderPath.Text = path + Properties.Resources.PathSeparatorChar + Properties.Resources.HomeFolderName;
            ValidSysfolderPath();
        }

        private void pictureBox_DefaultPathCheckbox_Click(object sender, EventArgs e)
        {

            SetIsSysfolderCustom(false);
        }

        private void pictureBox_CustomPathCheckbox_Click(object sender, EventArgs e)
        {
            SetIsSysfolderCustom(true);
        }

        private void label_DefaultPath_Click(object sender, EventArgs e)
        {
            SetIsSysfolderCustom(false);
        }

        private void label_CustomPath_Click(object sender, EventArgs e)
        {
            SetIsSysfolderCustom(true);
        }

        /// <summary>
        /// Keeps the flag and both checkbox images in step. Switching to default also clears the
        /// path and error text. Switching to custom keeps the existing text, so an earlier browsed
        /// path survives re-selecting custom.
        /// </summary>
        private void SetIsSysfolderCustom(bool custom)
        {
            this.isSysfolderCustom = custom;
            if (custom)
            {
                pictureBox_CustomPathCheckbox.Image = Properties.Resources.checkbox_checked;
                pictureBox_DefaultPathCheckbox.Image = Properties.Resources.checkbox_unchecked;
            }
            else
            {
                pictureBox_CustomPathCheckbox.Image = Properties.Resources.checkbox_unchecked;
                pictureBox_DefaultPathCheckbox.Image = Properties.Resources.checkbox_checked;
                label_SysfolderPath.Text = "";
                label_sysfolderError.Text = "";
            }
        }

        private void SysfolderSettingUserControl_Leave(object sender, EventArgs e)
        {
            // Logs only; leaving the step does not save or validate anything.
            logger.Debug($"SysfolderSettingUserControl_Leave");
        }

        private void label_PrevButton_Click(object sender, EventArgs e)
        {
            parentView.switchToLocaleSetting();
        }

        /// <summary>
        /// Declared async void so that Task.Delay can yield without blocking the UI thread. This
        /// runs whether the dialog was confirmed or cancelled.
        /// </summary>
        private async void label_ChangeSysfolderButton_Click(object sender, EventArgs e)
        {
            SetIsSysfolderCustom(true);
            DialogResult result = folderBrowserDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                logger.Debug("button_ChangeSysfolderPath_Click, SelectedPath:" + folderBrowserDialog1.SelectedPath);
                var selectedPath = TextUtil.ToUnixPath(folderBrowserDialog1.SelectedPath);
                var avoidSlash = selectedPath.EndsWith("/") ? "" : "/";

                // For example, choosing "E:\Work" gives "E:/Work/" followed by SysFolderName.
                var newPath = selectedPath + avoidSlash + Properties.Resources.SysFolderName;
                label_SysfolderPath.Text = newPath;
                ValidSysfolderPath();
            }

            // The WinForms synchronization context resumes after the await on the UI thread, so
            // setting Image below runs on the thread that owns the control.
            await Task.Delay(100);
            label_ChangeSysfolderButton.Image = Properties.Resources.btn_b6_normal;
        }

        private void label_NextButton_Click(object sender, EventArgs e)
        {
            // On failure the step stays in place and the message set by ValidSysfolderPath stays
            // visible.
            if (ValidSysfolderPath())
            {
                if (!isSysfolderCustom)
                {
                    parentView.SetCloudpcSysfolder(Properties.Resources.DefaultSysFolderPath);
                }
                else
                {
                    // The custom path is passed as displayed, in the forward-slash form produced
                    // by the browse handlers.
                    parentView.SetCloudpcSysfolder(label_SysfolderPath.Text);
                }
                parentView.switchToAccountSetting();
            }
        }
    }
}

/*
 * Hosts the setup wizard's steps inside panel_Container and shows one at a time. The Load handler
 * creates each step once, giving it this control as its parent, plus one Cloudpc that the steps
 * fill through SetCloudpcLocale and SetCloudpcSysfolder and read back through GetCloudpc. Steps
 * move the wizard on by calling the switchTo methods, and each one swaps the container's content
 * for the next step. Showing the download step marks setup finished on the parent form, and
 * showMainForm closes that form.
 */
using System;
using System.Windows.Forms;
using IxdaLin.Data.Database;
using IxdaLin.UI.SubView.SetupWizard;

namespace IxdaLin.UI.SubView
{
    public partial class SetupWizardUserControl : BasicUserControl
    {
        private SetupWizardForm parentForm;
        private LocaleSettingUserControl localeSettingUserControl;
        private SysfolderSettingUserControl sysfolderSettingUserControl;
        private AccountSettingUserControl accountSettingUserControl;
        private DownloadAppUserControl downloadAppUserControl;
        private TutorialUserControl tutorialUserControl;
        private Cloudpc cloudpc;
        /// <summary>
        /// Leaves parentForm null, so anything here that goes through the parent form throws
        /// NullReferenceException on a control built this way.
        /// </summary>
        public SetupWizardUserControl()
        {
            InitializeComponent();
        }
        public SetupWizardUserControl(SetupWizardForm parent)
            : base(parent)
        {
            InitializeComponent();
            PerformLocalization();
            RenderUITheme();
            parentForm = parent;
        }
        public override void PerformLocalization()
        {
        }
        public override void RenderUITheme()
        {
        }

        /// <summary>
        /// The step controls and cloudpc exist only after this runs; the Cloudpc setters throw
        /// NullReferenceException if called earlier.
        /// </summary>
        private void SetupWizardUserControl_Load(object sender, EventArgs e)
        {
            localeSettingUserControl = new LocaleSettingUserControl(this);
            sysfolderSettingUserControl = new SysfolderSettingUserControl(this);
            accountSettingUserControl = new AccountSettingUserControl(this);
            downloadAppUserControl = new DownloadAppUserControl(this);
            tutorialUserControl = new TutorialUserControl(this);
            cloudpc = new Cloudpc();
            switchToLocaleSetting();
        }

        public void switchToLocaleSetting()
        {
            // Clear detaches the current step without disposing it, so the same instance is reused
            // on a later switch. The first switch, made from Load, also removes panel1, the drag
            // strip.
            panel_Container.Controls.Clear();
            panel_Container.Controls.Add(localeSettingUserControl);
        }

        public void switchToSysfolderSetting()
        {
            panel_Container.Controls.Clear();
            panel_Container.Controls.Add(sysfolderSettingUserControl);
            // The step was built once at Load, so its text is localized again on every switch, not
            // only at creation.
            sysfolderSettingUserControl.PerformLocalization();
        }

        public void switchToAccountSetting()
        {
            panel_Container.Controls.Clear();
            panel_Container.Controls.Add(accountSettingUserControl);
            accountSettingUserControl.PerformLocalization();
        }

        public void switchToDownloadApp(Uservo uservo)
        {
            panel_Container.Controls.Clear();
            panel_Container.Controls.Add(downloadAppUserControl);
            downloadAppUserControl.SetUser(uservo);
            downloadAppUserControl.PerformLocalization();
            // Setup counts as finished as soon as the download step is shown, before the tutorial
            // step.
            parentForm.SetSetupFinished();

        }

        public void switchToTutorial(Uservo uservo)
        {
            panel_Container.Controls.Clear();
            panel_Container.Controls.Add(tutorialUserControl);
            tutorialUserControl.SetUser(uservo);
            tutorialUserControl.PerformLocalization();
        }

        public void showMainForm()
        {
            parentForm.Close();
        }

        public SetupWizardForm GetSetupWizardForm()
        {
            return parentForm;
        }

        public void SetCloudpcLocale(string locale)
        {
            this.cloudpc.locale = locale;
        }

        public void SetCloudpcSysfolder(string sysfolder)
        {
            this.cloudpc.sysfolder = sysfolder;
        }

        public Cloudpc GetCloudpc()
        {
            return this.cloudpc;
        }

        private void panel_Container_Paint(object sender, PaintEventArgs e)
        {

        }

        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            this.parentForm.PerformDragForm(sender, e);
        }
    }
}

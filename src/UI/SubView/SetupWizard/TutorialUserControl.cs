using System;
using System.Drawing;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;

namespace IxdaLin.UI.SubView.SetupWizard
{
    /// <summary>
    /// Wizard step 5: how the program is used; Finish closes the wizard.
    /// </summary>
    public partial class TutorialUserControl : BasicUserControl
    {
        private SetupWizardUserControl parentView;
        private Uservo uservo;

        public TutorialUserControl(SetupWizardUserControl parent) : base(parent)
        {
            InitializeComponent();
            PerformLocalization();
            RenderUITheme();
            AddDraggableHeader();
            this.parentView = parent;
        }

        public void SetUser(Uservo uservo)
        {
            this.uservo = uservo;
        }

        public override void PerformLocalization()
        {
            string sysfolder = parentView == null ? "" : parentView.GetCloudpc().sysfolder;
            label_Title.Text = String.Format("How to use {0}", Resources.AppName);
            label_Info.Text = String.Format("1. Put the files you want on your phone in {0}.\n\n2. Open the app on your phone and sign in as \"{1}\".\n\n3. {2} keeps running in the system tray: open this window from its menu.",
                sysfolder, uservo == null ? "" : uservo.userid, Resources.AppName);
            label_FinishButton.Text = "Finish";
        }

        public override void RenderUITheme()
        {
            label_Title.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_Info.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            ThemeManager.Instance.FixLabelFont(label_Title, 20F);
            ThemeManager.Instance.FixLabelFont(label_Info, 12F);
            ThemeManager.Instance.SetLabelButtonHelper(label_FinishButton, "b4");
        }

        private void label_FinishButton_Click(object sender, EventArgs e)
        {
            parentView.showMainForm();
        }
    }
}

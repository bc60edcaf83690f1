/*
 * Shows the wizard's closing step, whose info text is filled from the parent wizard's system
 * folder, the user's id and the application name. The constructor runs PerformLocalization before
 * parentView and uservo are assigned, so that first pass fills both blanks with empty strings.
 * SetUser only stores the user; its id appears the next time PerformLocalization runs. Finish
 * hands control back to the parent wizard's showMainForm.
 */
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
            // parentView and uservo are still null here, so sysfolder and userid both come out as
            // "".
            PerformLocalization();
            RenderUITheme();
            AddDraggableHeader();
            this.parentView = parent;
        }

        public void SetUser(Uservo uservo)
        {
            // Only stores the user; the labels keep their text until PerformLocalization is called
            // again.
            this.uservo = uservo;
        }

        public override void PerformLocalization()
        {
            string sysfolder = parentView == null ? "" : parentView.GetCloudpc().sysfolder;
            label_Title.Text = String.Format(strings.TutorialTitleLabel, Resources.AppName);
            // Format arguments: {0} the system folder, {1} the user id, {2} the application name;
            // the resource text must use these positions.
            label_Info.Text = String.Format(strings.TutorialInfoLabel,
                sysfolder, uservo == null ? "" : uservo.userid, Resources.AppName);
            label_FinishButton.Text = strings.FinishButton;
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

/*
 * Shows the app download step of the setup wizard and passes the account it was given on to the
 * parent's tutorial step.
 */
using System;
using System.Drawing;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;

namespace IxdaLin.UI.SubView.SetupWizard
{
    /// <summary>
    /// Wizard step 4, shown once the first account exists: where to get the phone app.
    /// </summary>
    public partial class DownloadAppUserControl : BasicUserControl
    {
        private SetupWizardUserControl parentView;
        /// <summary>
        /// Null until SetUser is called.
        /// </summary>
        private Uservo uservo;

        public DownloadAppUserControl(SetupWizardUserControl parent) : base(parent)
        {
            InitializeComponent();
            // Runs before SetUser can be called, so the first text has an empty userid. SetUser
            // only stores the account, and the text shows its userid the next time
            // PerformLocalization runs.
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
            label_Title.Text = strings.DownloadAppTitleLabel;
            label_Info.Text = String.Format(strings.DownloadAppInfoLabel,
                Resources.AppName, uservo == null ? "" : uservo.userid);
            label_NextButton.Text = strings.NextButton;
        }

        public override void RenderUITheme()
        {
            label_Title.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_Info.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            ThemeManager.Instance.FixLabelFont(label_Title, 20F);
            ThemeManager.Instance.FixLabelFont(label_Info, 12F);
            ThemeManager.Instance.SetLabelButtonHelper(label_NextButton, "b4");
        }

        private void label_NextButton_Click(object sender, EventArgs e)
        {
            // Passes on whatever SetUser stored, which is null if it was never called.
            parentView.switchToTutorial(uservo);
        }
    }
}

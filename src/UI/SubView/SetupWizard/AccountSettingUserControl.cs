/*
 * Collects an account id, username and password for a setup wizard step, checks them, and
 * initializes the wizard's cloud PC with the new user before moving on. The constructor that takes
 * the wizard host localizes the texts, applies theme colors and keeps the host, which both
 * navigation buttons and the cloud PC lookup go through. Next runs validUserInput, which checks
 * the fields in a fixed order and stops at the first error. If all checks pass, it builds a
 * Uservo, hands it with the host's Cloudpc to CloudpcBusiness.InitCloudpc, and advances to the
 * download step only if that call does not throw. Placeholder labels sit over the two password
 * boxes; they hide on click or focus and return when a box is left empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;
using IxdaLin.UI.SubView.FormDialog;
using IxdaLin.Utils;

namespace IxdaLin.UI.SubView.SetupWizard
{
    public partial class AccountSettingUserControl : BasicUserControl
    {

        /// <summary>
        /// Assigned only by the constructor that takes a parent; both Prev and Next navigate
        /// through it, and Next also reads the Cloudpc from it.
        /// </summary>
        private SetupWizardUserControl parentView;

        /// <summary>
        /// Builds the controls only, with no localization, theming or wizard host.
        /// </summary>
        public AccountSettingUserControl()
        {
            InitializeComponent();
        }

        public AccountSettingUserControl(SetupWizardUserControl parent) : base(parent)
        {
            // Must run first, because the following calls set properties on the controls it
            // creates.
            InitializeComponent();
            PerformLocalization();
            RenderUITheme();
            AddDraggableHeader();
            this.parentView = parent;

        }


        /// <summary>
        /// Overwrites the English texts set in the designer with the resource strings for the
        /// current language.
        /// </summary>
        public override void PerformLocalization()
        {
            label_Title.Text = IxdaLin.Properties.strings.CreateFirstAccountTitleLabel;
            label_Userid.Text = IxdaLin.Properties.strings.Account;
            label_Username.Text = IxdaLin.Properties.strings.Username;
            label_Pd.Text = IxdaLin.Properties.strings.EnterPdHintLabel; 
            label_PrevButton.Text = IxdaLin.Properties.strings.PrevButtn;
            label_NextButton.Text = IxdaLin.Properties.strings.NextButton;
            label_PlaceholderEnterPd.Text = IxdaLin.Properties.strings.Placeholder_EnterPd;
            label_PlaceholderConfirmPd.Text = IxdaLin.Properties.strings.Placeholder_EnterPdConfirm;
        }



        /// <summary>
        /// Each text box and its wrapping panel get the same back color, so the borderless box
        /// blends into the panel. The Resources colors are HTML color strings that ColorTranslator
        /// parses.
        /// </summary>
        public override void RenderUITheme()
        {
            label_UseridError.ForeColor = Color.Red;
            label_UsernameError.ForeColor = Color.Red;
            label_PdError.ForeColor = Color.Red;
            ThemeManager.Instance.SetTextBoxTheme(textBox_Userid);
            ThemeManager.Instance.SetTextBoxTheme(textBox_Username);
            ThemeManager.Instance.SetTextBoxTheme(textBox_Pd);
            ThemeManager.Instance.SetTextBoxTheme(textBox_ConfirmPd);		

            ThemeManager.Instance.SetLabelButtonHelper(label_PrevButton, "b3");
            ThemeManager.Instance.SetLabelButtonHelper(label_NextButton, "b4");		

            panel_Userid.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
            panel_Username.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
            panel_Pd.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
            panel_ConfirmPd.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);

            
            label_Title.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_Username.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_Userid.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_Pd.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);		
	
            label_PlaceholderEnterPd.ForeColor = ColorTranslator.FromHtml(Resources.PlaceholderColor);
            label_PlaceholderConfirmPd.ForeColor = ColorTranslator.FromHtml(Resources.PlaceholderColor);
            
            label_PrevButton.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_NextButton.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
        }

        private void label_Title_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Clears the designer's "error hint" texts so that no error shows until validation runs.
        /// </summary>
        private void AccountSettingUserControl_Load(object sender, EventArgs e)
        {
            label_UseridError.Text = "";
            label_UsernameError.Text = "";	
            label_PdError.Text = "";
        }

       
        private void button_Prev_Click(object sender, EventArgs e)
        {
            parentView.switchToSysfolderSetting();
        }



        /// <summary>
        /// Returns null when every check passes; otherwise it returns the first error message and
        /// shows it under its field. For example, with valid fields, password "abc" and
        /// confirmation "abd", the mismatch message goes to label_PdError and is returned.
        /// </summary>
        private string validUserInput()
        {

            // Cleared on every run so that messages from an earlier attempt do not remain once the
            // input is corrected.
            label_UseridError.Text = "";
            label_UsernameError.Text = "";	
            label_PdError.Text = "";
            label_PdConfirmError.Text = "";
            string error;

            error = DataValidator.validUserid(textBox_Userid.Text);
            if (error != null)
            {
                label_UseridError.Text = error;
                return error;
            }
            // The trimmed username is written back to the box, so the value that is validated is
            // the same one later stored in Uservo.
            textBox_Username.Text = textBox_Username.Text.Trim();
            error = DataValidator.ValidUsername(textBox_Username.Text);
            if (error != null)
            {
                label_UsernameError.Text = error;
                return error;
            }
            error = DataValidator.validPd(textBox_Pd.Text);
            if (error != null)
            {
                label_PdError.Text = error;
                return error;
            }

            // Ordinal, case-sensitive comparison, reached only after the password itself passes
            // validation.
            if (!String.Equals(textBox_Pd.Text, textBox_ConfirmPd.Text))
            {
                label_PdError.Text = strings.ErrorMsgPdNotEqual;
                return strings.ErrorMsgPdNotEqual;
            }
            return null;

        }


        /// <summary>
        /// The placeholder covers the text box, so a click lands on the label and has to move focus
        /// itself.
        /// </summary>
        private void label_PlaceholderEnterPd_Click(object sender, EventArgs e)
        {
            label_PlaceholderEnterPd.Hide();
            textBox_Pd.Focus(); // 将焦点设置到 TextBox 上

        }

        private void textBox_Pd_Enter(object sender, EventArgs e)
        { // 輸入框取得焦點
            label_PlaceholderEnterPd.Hide();
        }

        /// <summary>
        /// The placeholder comes back only for an empty box; any typed text keeps it hidden.
        /// </summary>
        private void textBox_Pd_Leave(object sender, EventArgs e)
        { // 輸入框失去焦點
            if (string.IsNullOrEmpty(textBox_Pd.Text))
            { // 判斷輸入框是否為空
                label_PlaceholderEnterPd.Show();
            }
        }

        private void label_PlaceHolderConfirmPd_Click(object sender, EventArgs e)
        {
            label_PlaceholderConfirmPd.Hide();
            textBox_ConfirmPd.Focus(); // 将焦点设置到 TextBox 上
        }


        private void textBox_ConfirmPd_Enter(object sender, EventArgs e)
        { // 輸入框取得焦點
            label_PlaceholderConfirmPd.Hide();
        }

        private void textBox_ConfirmPd_Leave(object sender, EventArgs e)
        { // 輸入框失去焦點
            if (string.IsNullOrEmpty(textBox_ConfirmPd.Text))
            { // 判斷輸入框是否為空
                label_PlaceholderConfirmPd.Show();
            }
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void label_Username_Click(object sender, EventArgs e)
        {

        }

        private void textBox_Username_TextChanged(object sender, EventArgs e)
        {

        }

        private void label_PrevButton_Click(object sender, EventArgs e)
        {
            parentView.switchToSysfolderSetting();
        }

        private void label_NextButton_Click(object sender, EventArgs e)
        {
            // The error is already displayed, so returning keeps the wizard on this step.
            if (validUserInput() != null) return;

            Uservo userinfo = new Uservo();
            userinfo.userid = textBox_Userid.Text;
            userinfo.pwd = textBox_Pd.Text;
            userinfo.username = textBox_Username.Text;
            // A new account starts with an empty note and zero disk usage.
            userinfo.note = "";
            userinfo.diskused = 0;

            Cloudpc cloudpc;
            cloudpc = parentView.GetCloudpc();

          
            // Any exception from initialization is logged and shown in an alert, and the method
            // returns, so the user stays on this step and can retry.
            try
            {
                CloudpcBusiness cloudpcBusiness = new CloudpcBusiness();
                cloudpcBusiness.InitCloudpc(userinfo, cloudpc);
            }
            catch (Exception exp)
            {
                logger.Error(exp);
                new AlertFormDialog(GetBasicForm(),"Error",exp.Message).ShowDialog();
                return;
            }

        

            // Reached only when InitCloudpc returned normally; the same userinfo is passed on to
            // the next step.
            parentView.switchToDownloadApp(userinfo);
        }
    }
}

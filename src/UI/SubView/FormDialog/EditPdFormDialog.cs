/*
 * Collects a new password twice, checks it and hands it to UserBusiness.UpdatePd for the account
 * given at construction. Pressing Enter in either box and clicking the save label both run SavePd,
 * so all checks live in one place. Validation errors, a mismatch or an exception from the update
 * all go into the red error label and keep the dialog open. Only a completed update sets
 * DialogResult.OK before closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Manager;
using IxdaLin.Properties;
using IxdaLin.Utils;

namespace IxdaLin.UI.SubView.FormDialog
{
    /// <summary>
    /// Sets a new password for an account. The dialog stays open with the reason shown until the
    /// password is valid and typed twice alike; closing it otherwise leaves the password unchanged.
    /// </summary>
    public class EditPdFormDialog : BasicForm
    {
        /// <summary>
        /// Account whose password is changed; fixed at construction and shown in the title.
        /// </summary>
        private string userid;

        private Label label_Title;
        private Label label_Pd;
        private Label label_PdConfirm;
        private Label label_PdError;
        private Panel panel_Pd;
        private Panel panel_PdConfirm;
        private TextBox textBox_Pd;
        private TextBox textBox_PdConfirm;
        private Label label_SaveButton;
        private PictureBox pictureBox_Close;

        public EditPdFormDialog(BasicForm parent, string userid)
        {
            InitializeComponent();
            Owner = parent;
            this.userid = userid;
            label_Title.Text = strings.Account_EditPdButton + " - " + userid;
            label_Pd.Text = strings.Placeholder_EnterPd;
            label_PdConfirm.Text = strings.Placeholder_EnterPdConfirm;
            // Starts empty so the red label stays blank until SavePd reports a problem.
            label_PdError.Text = "";
            label_SaveButton.Text = strings.Account_SaveButton;

            ThemeManager themeManager = ThemeManager.Instance;
            label_Title.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_Pd.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_PdConfirm.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_PdError.ForeColor = Color.Red;
            panel_Pd.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
            panel_PdConfirm.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
            themeManager.SetTextBoxTheme(textBox_Pd);
            themeManager.SetTextBoxTheme(textBox_PdConfirm);
            themeManager.SetLabelButtonHelper(label_SaveButton, "b4");
        }

        private void SavePd()
        {
            // DataValidator.validPd returns null for an acceptable password and a message
            // otherwise; the mismatch check runs only when it returned null, so a bad password
            // reports its own reason first.
            string error = DataValidator.validPd(textBox_Pd.Text);
            if (error == null && !string.Equals(textBox_Pd.Text, textBox_PdConfirm.Text))
            {
                error = strings.ErrorMsgPdNotEqual;
            }
            if (error != null)
            {
                label_PdError.Text = error;
                return;
            }

            try
            {
                new UserBusiness().UpdatePd(userid, textBox_Pd.Text);
                // Set before Close so a caller using ShowDialog sees OK only after UpdatePd
                // returned without throwing; the close icon never sets OK.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // The dialog stays open with the exception text, so the user can retry with the
                // same inputs.
                label_PdError.Text = ex.Message;
            }
        }

        private void label_SaveButton_Click(object sender, EventArgs e)
        {
            SavePd();
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Wired to both text boxes, so Enter in either field saves.
            if (e.KeyCode == Keys.Return)
                SavePd();
        }

        private void pictureBox_Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void label_Title_MouseDown(object sender, MouseEventArgs e)
        {
            PerformDragForm(sender, e);
        }

        private void InitializeComponent()
        {
            this.label_Title = new Label();
            this.label_Pd = new Label();
            this.label_PdConfirm = new Label();
            this.label_PdError = new Label();
            this.panel_Pd = new Panel();
            this.panel_PdConfirm = new Panel();
            this.textBox_Pd = new TextBox();
            this.textBox_PdConfirm = new TextBox();
            this.label_SaveButton = new Label();
            this.pictureBox_Close = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).BeginInit();
            this.panel_Pd.SuspendLayout();
            this.panel_PdConfirm.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_Title
            // 
            this.label_Title.BackColor = Color.Transparent;
            this.label_Title.Font = new Font(strings.UIDefaultFont, 12F, FontStyle.Bold);
            this.label_Title.Location = new Point(20, 12);
            this.label_Title.Name = "label_Title";
            this.label_Title.Size = new Size(340, 28);
            this.label_Title.TextAlign = ContentAlignment.MiddleLeft;
            this.label_Title.MouseDown += new MouseEventHandler(this.label_Title_MouseDown);
            // 
            // pictureBox_Close
            // 
            this.pictureBox_Close.BackColor = Color.Transparent;
            this.pictureBox_Close.Cursor = Cursors.Hand;
            this.pictureBox_Close.Image = Resources.window_btn__close_nor;
            this.pictureBox_Close.Location = new Point(376, 4);
            this.pictureBox_Close.Name = "pictureBox_Close";
            this.pictureBox_Close.Size = new Size(12, 12);
            this.pictureBox_Close.TabStop = false;
            this.pictureBox_Close.Click += new EventHandler(this.pictureBox_Close_Click);
            // 
            // label_Pd
            // 
            this.label_Pd.BackColor = Color.Transparent;
            this.label_Pd.Font = new Font(strings.UIDefaultFont, 10F);
            this.label_Pd.Location = new Point(40, 52);
            this.label_Pd.Name = "label_Pd";
            this.label_Pd.Size = new Size(320, 20);
            // 
            // panel_Pd
            // 
            this.panel_Pd.Controls.Add(this.textBox_Pd);
            this.panel_Pd.Location = new Point(40, 74);
            this.panel_Pd.Name = "panel_Pd";
            this.panel_Pd.Padding = new Padding(6, 5, 6, 5);
            this.panel_Pd.Size = new Size(320, 30);
            // 
            // textBox_Pd
            // 
            this.textBox_Pd.BorderStyle = BorderStyle.None;
            this.textBox_Pd.Dock = DockStyle.Fill;
            this.textBox_Pd.Font = new Font(strings.UIDefaultFont, 11F);
            this.textBox_Pd.Name = "textBox_Pd";
            this.textBox_Pd.UseSystemPasswordChar = true;
            this.textBox_Pd.KeyDown += new KeyEventHandler(this.textBox_KeyDown);
            // 
            // label_PdConfirm
            // 
            this.label_PdConfirm.BackColor = Color.Transparent;
            this.label_PdConfirm.Font = new Font(strings.UIDefaultFont, 10F);
            this.label_PdConfirm.Location = new Point(40, 112);
            this.label_PdConfirm.Name = "label_PdConfirm";
            this.label_PdConfirm.Size = new Size(320, 20);
            // 
            // panel_PdConfirm
            // 
            this.panel_PdConfirm.Controls.Add(this.textBox_PdConfirm);
            this.panel_PdConfirm.Location = new Point(40, 134);
            this.panel_PdConfirm.Name = "panel_PdConfirm";
            this.panel_PdConfirm.Padding = new Padding(6, 5, 6, 5);
            this.panel_PdConfirm.Size = new Size(320, 30);
            // 
            // textBox_PdConfirm
            // 
            this.textBox_PdConfirm.BorderStyle = BorderStyle.None;
            this.textBox_PdConfirm.Dock = DockStyle.Fill;
            this.textBox_PdConfirm.Font = new Font(strings.UIDefaultFont, 11F);
            this.textBox_PdConfirm.Name = "textBox_PdConfirm";
            this.textBox_PdConfirm.UseSystemPasswordChar = true;
            this.textBox_PdConfirm.KeyDown += new KeyEventHandler(this.textBox_KeyDown);
            // 
            // label_PdError
            // 
            this.label_PdError.BackColor = Color.Transparent;
            this.label_PdError.Font = new Font(strings.UIDefaultFont, 9F);
            this.label_PdError.Location = new Point(40, 168);
            this.label_PdError.Name = "label_PdError";
            this.label_PdError.Size = new Size(320, 20);
            // 
            // label_SaveButton
            // 
            this.label_SaveButton.BackColor = Color.Transparent;
            this.label_SaveButton.Cursor = Cursors.Hand;
            this.label_SaveButton.Font = new Font(strings.UIDefaultFont, 11F);
            this.label_SaveButton.Image = Resources.btn_b4_normal;
            this.label_SaveButton.Location = new Point(240, 196);
            this.label_SaveButton.Name = "label_SaveButton";
            this.label_SaveButton.Size = new Size(120, 30);
            this.label_SaveButton.TextAlign = ContentAlignment.MiddleCenter;
            this.label_SaveButton.Click += new EventHandler(this.label_SaveButton_Click);
            // 
            // EditPdFormDialog
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = SystemColors.WindowText;
            this.BackgroundImage = Resources.panel_bg;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(400, 244);
            this.Controls.Add(this.pictureBox_Close);
            this.Controls.Add(this.label_SaveButton);
            this.Controls.Add(this.label_PdError);
            this.Controls.Add(this.panel_PdConfirm);
            this.Controls.Add(this.label_PdConfirm);
            this.Controls.Add(this.panel_Pd);
            this.Controls.Add(this.label_Pd);
            this.Controls.Add(this.label_Title);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "EditPdFormDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).EndInit();
            this.panel_Pd.ResumeLayout(false);
            this.panel_Pd.PerformLayout();
            this.panel_PdConfirm.ResumeLayout(false);
            this.panel_PdConfirm.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

/*
 * Shows a message and closes with DialogResult.OK from the OK label. The parent is kept only to
 * centre the dialog when it loads. Colours, fonts and the button's hover images come from
 * ThemeManager after the texts are set, and the title label drags the borderless window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IxdaLin.Manager;
using IxdaLin.Properties;

namespace IxdaLin.UI.SubView.FormDialog
{
    /// <summary>
    /// A modal message with a title and an OK button, borderless like the program's other forms.
    /// It is centred on the parent when the parent is shown, otherwise on the screen.
    /// </summary>
    public class AlertFormDialog : BasicForm
    {
        private BasicForm parentForm;

        /// <summary>
        /// The parent is stored but not made the Owner, so nothing but the Load handler ties the
        /// dialog's position to it.
        /// </summary>
        public AlertFormDialog(BasicForm parent, string title, string message)
        {
            InitializeComponent();
            this.parentForm = parent;
            label_Title.Text = title;
            label_Message.Text = message;
            RenderUITheme();
        }

        private void RenderUITheme()
        {
            label_Title.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_Message.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_OKButton.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            // FixLabelFont keeps the current style and the title has no designer font, so bold is
            // applied in a second step that keeps the 12pt size.
            ThemeManager.Instance.FixLabelFont(label_Title, 12F);
            ThemeManager.Instance.SetLabelFontBold(label_Title, true);
            ThemeManager.Instance.FixLabelFont(label_Message, 10F);
            // Type "b4" matches the btn_b4_normal image set in InitializeComponent, so the hover
            // and pressed images belong to the same set.
            ThemeManager.Instance.SetLabelButtonHelper(label_OKButton, "b4");
        }

        private void AlertFormDialog_Load(object sender, EventArgs e)
        {
            // StartPosition is Manual, so this Location stands. For example, with parent bounds
            // (100, 50, 600×400) and this 400×200 form, the dialog lands at (100+100, 50+100) =
            // (200, 150).
            Rectangle area = (parentForm != null && parentForm.Visible) ? parentForm.Bounds : Screen.FromControl(this).WorkingArea;
            Location = new Point(area.X + (area.Width - Width) / 2, area.Y + (area.Height - Height) / 2);
        }

        private void label_OKButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Closes without setting DialogResult, so ShowDialog returns Cancel, not OK.
        /// </summary>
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
            this.label_Title = new System.Windows.Forms.Label();
            this.label_Message = new System.Windows.Forms.Label();
            this.label_OKButton = new System.Windows.Forms.Label();
            this.pictureBox_Close = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).BeginInit();
            this.SuspendLayout();
            // 
            // label_Title
            // 
            this.label_Title.BackColor = System.Drawing.Color.Transparent;
            this.label_Title.Location = new System.Drawing.Point(20, 12);
            this.label_Title.Name = "label_Title";
            this.label_Title.Size = new System.Drawing.Size(340, 28);
            this.label_Title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_Title.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label_Title_MouseDown);
            // 
            // label_Message
            // 
            this.label_Message.BackColor = System.Drawing.Color.Transparent;
            this.label_Message.Location = new System.Drawing.Point(20, 50);
            this.label_Message.Name = "label_Message";
            this.label_Message.Size = new System.Drawing.Size(360, 90);
            this.label_Message.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_OKButton
            // 
            this.label_OKButton.BackColor = System.Drawing.Color.Transparent;
            this.label_OKButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_OKButton.Image = global::IxdaLin.Properties.Resources.btn_b4_normal;
            this.label_OKButton.Location = new System.Drawing.Point(260, 152);
            this.label_OKButton.Name = "label_OKButton";
            this.label_OKButton.Size = new System.Drawing.Size(120, 30);
            this.label_OKButton.Text = "OK";
            this.label_OKButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_OKButton.Click += new System.EventHandler(this.label_OKButton_Click);
            // 
            // pictureBox_Close
            // 
            this.pictureBox_Close.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox_Close.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox_Close.Image = global::IxdaLin.Properties.Resources.window_btn__close_nor;
            this.pictureBox_Close.Location = new System.Drawing.Point(376, 4);
            this.pictureBox_Close.Name = "pictureBox_Close";
            this.pictureBox_Close.Size = new System.Drawing.Size(12, 12);
            this.pictureBox_Close.TabStop = false;
            this.pictureBox_Close.Click += new System.EventHandler(this.pictureBox_Close_Click);
            // 
            // AlertFormDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BackgroundImage = global::IxdaLin.Properties.Resources.panel_bg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(400, 200);
            this.Controls.Add(this.pictureBox_Close);
            this.Controls.Add(this.label_OKButton);
            this.Controls.Add(this.label_Message);
            this.Controls.Add(this.label_Title);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "AlertFormDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Load += new System.EventHandler(this.AlertFormDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label_Title;
        private System.Windows.Forms.Label label_Message;
        private System.Windows.Forms.Label label_OKButton;
        private System.Windows.Forms.PictureBox pictureBox_Close;
    }
}

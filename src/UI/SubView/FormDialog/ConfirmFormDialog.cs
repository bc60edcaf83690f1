/*
 * Asks a yes/no question in a borderless modal form owned by the parent. The confirm label sets
 * the result to true and closes; the close box only closes. After ShowDialog returns, callers read
 * the answer from GetConfirmResult, since DialogResult is never set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IxdaLin.Manager;
using IxdaLin.Properties;

namespace IxdaLin.UI.SubView.FormDialog
{
    /// <summary>
    /// Modal yes/no question. The caller reads GetConfirmResult after ShowDialog returns; closing the
    /// dialog any other way than by the confirm button answers no.
    /// </summary>
    public class ConfirmFormDialog : BasicForm
    {
        /// <summary>
        /// Stays false unless the confirm label is clicked, so Alt+F4 or the close box both mean
        /// no.
        /// </summary>
        private bool confirmResult = false;

        private Label label_Title;
        private Label label_Message;
        private Label label_ConfirmButton;
        private PictureBox pictureBox_Close;

        public ConfirmFormDialog(BasicForm parent, string title, string message)
        {
            InitializeComponent();
            // Setting Owner lets StartPosition CenterParent centre the dialog on the parent.
            Owner = parent;
            label_Title.Text = title;
            label_Message.Text = message;
            label_ConfirmButton.Text = strings.Dialog_ConfirmTitle;

            label_Title.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_Message.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            // Only the confirm label gets hover images; the title and message keep their designer
            // fonts, which already use the UI font.
            ThemeManager.Instance.SetLabelButtonHelper(label_ConfirmButton, "b4");
        }

        public bool GetConfirmResult()
        {
            return confirmResult;
        }

        private void label_ConfirmButton_Click(object sender, EventArgs e)
        {
            confirmResult = true;
            Close();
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
            this.label_Message = new Label();
            this.label_ConfirmButton = new Label();
            this.pictureBox_Close = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).BeginInit();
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
            // label_Message
            // 
            this.label_Message.BackColor = Color.Transparent;
            this.label_Message.Font = new Font(strings.UIDefaultFont, 10F);
            this.label_Message.Location = new Point(20, 50);
            this.label_Message.Name = "label_Message";
            this.label_Message.Size = new Size(360, 90);
            this.label_Message.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label_ConfirmButton
            // 
            this.label_ConfirmButton.BackColor = Color.Transparent;
            this.label_ConfirmButton.Cursor = Cursors.Hand;
            this.label_ConfirmButton.Font = new Font(strings.UIDefaultFont, 11F);
            this.label_ConfirmButton.Image = Resources.btn_b4_normal;
            this.label_ConfirmButton.Location = new Point(260, 152);
            this.label_ConfirmButton.Name = "label_ConfirmButton";
            this.label_ConfirmButton.Size = new Size(120, 30);
            this.label_ConfirmButton.TextAlign = ContentAlignment.MiddleCenter;
            this.label_ConfirmButton.Click += new EventHandler(this.label_ConfirmButton_Click);
            // 
            // ConfirmFormDialog
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = SystemColors.WindowText;
            this.BackgroundImage = Resources.panel_bg;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(400, 200);
            this.Controls.Add(this.pictureBox_Close);
            this.Controls.Add(this.label_ConfirmButton);
            this.Controls.Add(this.label_Message);
            this.Controls.Add(this.label_Title);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "ConfirmFormDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).EndInit();
            this.ResumeLayout(false);
        }
    }
}

/*
 * Encodes the given URL into a QR image in the constructor and shows it beside the account id; the
 * dialog holds no other state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IxdaLin.Properties;
using QRCoder;

namespace IxdaLin.UI.SubView.FormDialog
{
    /// <summary>
    /// Shows the one-step login URL of an account as a QR code for the phone app to scan.
    /// </summary>
    public class QRCodeFormDialog : BasicForm
    {
        private Label label_Title;
        private Label label_Userid;
        private PictureBox pictureBox_QRCode;
        private PictureBox pictureBox_Close;

        public QRCodeFormDialog(BasicForm parent, string userid, string url)
        {
            InitializeComponent();
            Owner = parent;
            label_Title.Text = strings.Account_QRCodeButton;
            label_Userid.Text = userid;
            label_Title.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_Userid.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);

            // The generator, code data and renderer are disposed when the block ends; only the
            // bitmap from GetGraphic is kept, assigned to the picture box.
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q))
            using (QRCode qrCode = new QRCode(data))
            {
                // Error correction level Q lets a reader recover from roughly a quarter of damaged
                // modules. The 5 pixels per module set the bitmap size, which the Zoom-mode box
                // then scales into its 260 by 260 area.
                pictureBox_QRCode.Image = qrCode.GetGraphic(5);
            }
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
            this.label_Userid = new Label();
            this.pictureBox_QRCode = new PictureBox();
            this.pictureBox_Close = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_QRCode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).BeginInit();
            this.SuspendLayout();
            // 
            // label_Title
            // 
            this.label_Title.BackColor = Color.Transparent;
            this.label_Title.Font = new Font(strings.UIDefaultFont, 12F, FontStyle.Bold);
            this.label_Title.Location = new Point(20, 12);
            this.label_Title.Name = "label_Title";
            this.label_Title.Size = new Size(260, 28);
            this.label_Title.TextAlign = ContentAlignment.MiddleLeft;
            this.label_Title.MouseDown += new MouseEventHandler(this.label_Title_MouseDown);
            // 
            // pictureBox_Close
            // 
            this.pictureBox_Close.BackColor = Color.Transparent;
            this.pictureBox_Close.Cursor = Cursors.Hand;
            this.pictureBox_Close.Image = Resources.window_btn__close_nor;
            this.pictureBox_Close.Location = new Point(296, 4);
            this.pictureBox_Close.Name = "pictureBox_Close";
            this.pictureBox_Close.Size = new Size(12, 12);
            this.pictureBox_Close.TabStop = false;
            this.pictureBox_Close.Click += new EventHandler(this.pictureBox_Close_Click);
            // 
            // label_Userid
            // 
            this.label_Userid.BackColor = Color.Transparent;
            this.label_Userid.Font = new Font(strings.UIDefaultFont, 11F);
            this.label_Userid.Location = new Point(20, 46);
            this.label_Userid.Name = "label_Userid";
            this.label_Userid.Size = new Size(280, 24);
            this.label_Userid.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pictureBox_QRCode
            // 
            this.pictureBox_QRCode.BackColor = Color.White;
            this.pictureBox_QRCode.Location = new Point(30, 80);
            this.pictureBox_QRCode.Name = "pictureBox_QRCode";
            this.pictureBox_QRCode.Size = new Size(260, 260);
            this.pictureBox_QRCode.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox_QRCode.TabStop = false;
            // 
            // QRCodeFormDialog
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = SystemColors.WindowText;
            this.BackgroundImage = Resources.panel_bg;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(320, 360);
            this.Controls.Add(this.pictureBox_Close);
            this.Controls.Add(this.pictureBox_QRCode);
            this.Controls.Add(this.label_Userid);
            this.Controls.Add(this.label_Title);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "QRCodeFormDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_QRCode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).EndInit();
            this.ResumeLayout(false);
        }
    }
}

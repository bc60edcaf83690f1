/*
 * Lays out the About page by hand in InitializeComponent and then fills in its texts and colours.
 * PerformLocalization and RenderUITheme run once from the constructor and again on every switch to
 * the page, so a language change or a new version number shows without rebuilding the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Manager;
using IxdaLin.Properties;

namespace IxdaLin.UI.SubView
{
    /// <summary>
    /// The About page: the program's name and the version that /rest/info/version reports.
    /// </summary>
    public class AboutUserControl : MainSubUserControl
    {
        private Label label_Title;
        private Label label_AppName;
        private Label label_Version;
        private PictureBox pictureBox_Line;

        public AboutUserControl(MainUserControl parent) : base(parent)
        {
            InitializeComponent();
            PerformLocalization();
            RenderUITheme();
        }

        public override void PerformLocalization()
        {
            label_Title.Text = strings.Main_AboutButton;
            label_AppName.Text = Resources.AppName;
            // Read as /rest/info/version reads it, so the page and the phone apps show the same number.
            label_Version.Text = new CloudpcBusiness().RestGetVersion().cloudpcversion;
        }

        public override void RenderUITheme()
        {
            label_Title.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_AppName.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_Version.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            // Only the font family changes to the language's UI font. The 12pt size stays, and so
            // does the Bold style set in InitializeComponent, since FixLabelFont keeps the label's
            // current style.
            ThemeManager.Instance.FixLabelFont(label_Title, 12f);
        }

        /// <summary>
        /// Re-reads the version on each visit to the page rather than only once at construction.
        /// </summary>
        public override void OnViewSwitched()
        {
            PerformLocalization();
            RenderUITheme();
        }

        private void InitializeComponent()
        {
            this.label_Title = new Label();
            this.label_AppName = new Label();
            this.label_Version = new Label();
            this.pictureBox_Line = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Line)).BeginInit();
            this.SuspendLayout();
            // 
            // label_Title
            // 
            this.label_Title.AutoSize = true;
            this.label_Title.BackColor = Color.Transparent;
            this.label_Title.Font = new Font("微軟正黑體", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(136)));
            this.label_Title.Location = new Point(20, 16);
            this.label_Title.Name = "label_Title";
            this.label_Title.Text = "About";
            // 
            // pictureBox_Line
            // 
            this.pictureBox_Line.Image = Resources.table_line;
            this.pictureBox_Line.Location = new Point(-5, 50);
            this.pictureBox_Line.Name = "pictureBox_Line";
            this.pictureBox_Line.Size = new Size(560, 6);
            this.pictureBox_Line.TabStop = false;
            // 
            // label_AppName
            // 
            this.label_AppName.BackColor = Color.Transparent;
            this.label_AppName.Font = new Font("微軟正黑體", 20F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(136)));
            this.label_AppName.Location = new Point(20, 150);
            this.label_AppName.Name = "label_AppName";
            this.label_AppName.Size = new Size(520, 40);
            this.label_AppName.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label_Version
            // 
            this.label_Version.BackColor = Color.Transparent;
            this.label_Version.Font = new Font("微軟正黑體", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.label_Version.Location = new Point(20, 200);
            this.label_Version.Name = "label_Version";
            this.label_Version.Size = new Size(520, 30);
            this.label_Version.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // AboutUserControl
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.Transparent;
            this.BackgroundImage = Resources.panel_bg;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.Controls.Add(this.label_Title);
            this.Controls.Add(this.pictureBox_Line);
            this.Controls.Add(this.label_AppName);
            this.Controls.Add(this.label_Version);
            this.DoubleBuffered = true;
            this.Name = "AboutUserControl";
            this.Size = new Size(560, 420);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Line)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

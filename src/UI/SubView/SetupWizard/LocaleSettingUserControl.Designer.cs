namespace IxdaLin.UI.SubView.SetupWizard
{
    partial class LocaleSettingUserControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 元件設計工具產生的程式碼

        private void InitializeComponent()
        {
            label_Title = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            label_NextButton = new System.Windows.Forms.Label();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // label_Title
            // 
            label_Title.Font = new System.Drawing.Font("微軟正黑體", 20F);
            label_Title.ForeColor = System.Drawing.SystemColors.Window;
            label_Title.Location = new System.Drawing.Point(130, 107);
            label_Title.Name = "label_Title";
            label_Title.Size = new System.Drawing.Size(543, 40);
            label_Title.TabIndex = 1;
            label_Title.Text = "Language";
            label_Title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            panel1.Location = new System.Drawing.Point(130, 159);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(460, 200);
            panel1.TabIndex = 42;
            // 
            // label_NextButton
            // 
            label_NextButton.Cursor = System.Windows.Forms.Cursors.Hand;
            label_NextButton.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 136);
            label_NextButton.ForeColor = System.Drawing.SystemColors.WindowText;
            label_NextButton.Image = Properties.Resources.btn_b4_normal;
            label_NextButton.Location = new System.Drawing.Point(620, 394);
            label_NextButton.Name = "label_NextButton";
            label_NextButton.Size = new System.Drawing.Size(120, 30);
            label_NextButton.TabIndex = 43;
            label_NextButton.Text = "Next";
            label_NextButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label_NextButton.Click += label_NextButton_Click;
            // 
            // pictureBox1
            // 
            pictureBox1.Image = Properties.Resources.table_line02;
            pictureBox1.Location = new System.Drawing.Point(28, 374);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(742, 6);
            pictureBox1.TabIndex = 49;
            pictureBox1.TabStop = false;
            // 
            // LocaleSettingUserControl
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.Color.Transparent;
            Controls.Add(pictureBox1);
            Controls.Add(label_NextButton);
            Controls.Add(panel1);
            Controls.Add(label_Title);
            ForeColor = System.Drawing.SystemColors.Window;
            Name = "LocaleSettingUserControl";
            Size = new System.Drawing.Size(800, 450);
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label label_Title;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label_NextButton;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}

namespace IxdaLin.UI.SubView.SetupWizard
{
    partial class TutorialUserControl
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
            label_Info = new System.Windows.Forms.Label();
            label_FinishButton = new System.Windows.Forms.Label();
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
            label_Title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_Info
            // 
            label_Info.Font = new System.Drawing.Font("微軟正黑體", 12F);
            label_Info.ForeColor = System.Drawing.SystemColors.Window;
            label_Info.Location = new System.Drawing.Point(130, 159);
            label_Info.Name = "label_Info";
            label_Info.Size = new System.Drawing.Size(560, 200);
            label_Info.TabIndex = 2;
            // 
            // label_FinishButton
            // 
            label_FinishButton.Cursor = System.Windows.Forms.Cursors.Hand;
            label_FinishButton.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 136);
            label_FinishButton.ForeColor = System.Drawing.SystemColors.WindowText;
            label_FinishButton.Image = Properties.Resources.btn_b4_normal;
            label_FinishButton.Location = new System.Drawing.Point(620, 394);
            label_FinishButton.Name = "label_FinishButton";
            label_FinishButton.Size = new System.Drawing.Size(120, 30);
            label_FinishButton.TabIndex = 43;
            label_FinishButton.Text = "Finish";
            label_FinishButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label_FinishButton.Click += label_FinishButton_Click;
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
            // TutorialUserControl
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.Color.Transparent;
            Controls.Add(pictureBox1);
            Controls.Add(label_FinishButton);
            Controls.Add(label_Info);
            Controls.Add(label_Title);
            ForeColor = System.Drawing.SystemColors.Window;
            Name = "TutorialUserControl";
            Size = new System.Drawing.Size(800, 450);
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label label_Title;
        private System.Windows.Forms.Label label_Info;
        private System.Windows.Forms.Label label_FinishButton;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}

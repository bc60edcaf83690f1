namespace IxdaLin.UI.SubView
{
    partial class MainUserControl
    {
        /// <summary> 
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置受控資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 元件設計工具產生的程式碼

        /// <summary> 
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.panel_Left = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label_ServiceUsedSpace = new System.Windows.Forms.Label();
            this.label_ipaddr = new System.Windows.Forms.Label();
            this.panel_ProgressBG = new System.Windows.Forms.Panel();
            this.panel_ProgressVal = new System.Windows.Forms.Panel();
            this.label_AvailableSpace = new System.Windows.Forms.Label();
            this.label_DataUsageLabel = new System.Windows.Forms.Label();
            this.label_CloudpcName = new System.Windows.Forms.Label();
            this.pictureBox_ServiceStatusIcon = new System.Windows.Forms.PictureBox();
            this.label_AboutButton = new System.Windows.Forms.Label();
            this.label_NotifyButton = new System.Windows.Forms.Label();
            this.label_UsageButton = new System.Windows.Forms.Label();
            this.label_StateButton = new System.Windows.Forms.Label();
            this.label_SettingButton = new System.Windows.Forms.Label();
            this.label_AccountButton = new System.Windows.Forms.Label();
            this.panel_Right = new System.Windows.Forms.Panel();
            this.panel_Left.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel_ProgressBG.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_ServiceStatusIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // panel_Left
            // 
            this.panel_Left.BackColor = System.Drawing.Color.Transparent;
            this.panel_Left.Controls.Add(this.panel1);
            this.panel_Left.Controls.Add(this.label_AboutButton);
            this.panel_Left.Controls.Add(this.label_NotifyButton);
            this.panel_Left.Controls.Add(this.label_UsageButton);
            this.panel_Left.Controls.Add(this.label_StateButton);
            this.panel_Left.Controls.Add(this.label_SettingButton);
            this.panel_Left.Controls.Add(this.label_AccountButton);
            this.panel_Left.Location = new System.Drawing.Point(0, 0);
            this.panel_Left.Name = "panel_Left";
            this.panel_Left.Size = new System.Drawing.Size(240, 420);
            this.panel_Left.TabIndex = 14;
            this.panel_Left.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_Left_MouseDown);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label_ServiceUsedSpace);
            this.panel1.Controls.Add(this.label_ipaddr);
            this.panel1.Controls.Add(this.panel_ProgressBG);
            this.panel1.Controls.Add(this.label_AvailableSpace);
            this.panel1.Controls.Add(this.label_DataUsageLabel);
            this.panel1.Controls.Add(this.label_CloudpcName);
            this.panel1.Controls.Add(this.pictureBox_ServiceStatusIcon);
            this.panel1.Location = new System.Drawing.Point(22, 280);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(217, 137);
            this.panel1.TabIndex = 16;
            // 
            // label_ServiceUsedSpace
            // 
            this.label_ServiceUsedSpace.AutoSize = true;
            this.label_ServiceUsedSpace.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_ServiceUsedSpace.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_ServiceUsedSpace.Location = new System.Drawing.Point(6, 86);
            this.label_ServiceUsedSpace.Name = "label_ServiceUsedSpace";
            this.label_ServiceUsedSpace.Size = new System.Drawing.Size(133, 17);
            this.label_ServiceUsedSpace.TabIndex = 20;
            this.label_ServiceUsedSpace.Text = "Service 已用 : 500 GB";
            // 
            // label_ipaddr
            // 
            this.label_ipaddr.AutoSize = true;
            this.label_ipaddr.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_ipaddr.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_ipaddr.Location = new System.Drawing.Point(25, 22);
            this.label_ipaddr.Name = "label_ipaddr";
            this.label_ipaddr.Size = new System.Drawing.Size(23, 17);
            this.label_ipaddr.TabIndex = 19;
            this.label_ipaddr.Text = "IP:";
            // 
            // panel_ProgressBG
            // 
            this.panel_ProgressBG.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.panel_ProgressBG.Controls.Add(this.panel_ProgressVal);
            this.panel_ProgressBG.Location = new System.Drawing.Point(8, 72);
            this.panel_ProgressBG.Name = "panel_ProgressBG";
            this.panel_ProgressBG.Size = new System.Drawing.Size(175, 5);
            this.panel_ProgressBG.TabIndex = 18;
            this.panel_ProgressBG.Paint += new System.Windows.Forms.PaintEventHandler(this.DataUsageBar_Paint);
            // 
            // panel_ProgressVal
            // 
            this.panel_ProgressVal.BackColor = System.Drawing.SystemColors.Window;
            this.panel_ProgressVal.Location = new System.Drawing.Point(-4, 0);
            this.panel_ProgressVal.Name = "panel_ProgressVal";
            this.panel_ProgressVal.Size = new System.Drawing.Size(50, 5);
            this.panel_ProgressVal.TabIndex = 19;
            // 
            // label_AvailableSpace
            // 
            this.label_AvailableSpace.AutoSize = true;
            this.label_AvailableSpace.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_AvailableSpace.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_AvailableSpace.Location = new System.Drawing.Point(6, 106);
            this.label_AvailableSpace.Name = "label_AvailableSpace";
            this.label_AvailableSpace.Size = new System.Drawing.Size(125, 17);
            this.label_AvailableSpace.TabIndex = 17;
            this.label_AvailableSpace.Text = "剩餘可用 : 1,362 GB";
            // 
            // label_DataUsageLabel
            // 
            this.label_DataUsageLabel.AutoSize = true;
            this.label_DataUsageLabel.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_DataUsageLabel.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_DataUsageLabel.Location = new System.Drawing.Point(6, 50);
            this.label_DataUsageLabel.Name = "label_DataUsageLabel";
            this.label_DataUsageLabel.Size = new System.Drawing.Size(63, 17);
            this.label_DataUsageLabel.TabIndex = 16;
            this.label_DataUsageLabel.Text = "儲存空間:";
            // 
            // label_CloudpcName
            // 
            this.label_CloudpcName.AutoSize = true;
            this.label_CloudpcName.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_CloudpcName.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_CloudpcName.Location = new System.Drawing.Point(25, 5);
            this.label_CloudpcName.Name = "label_CloudpcName";
            this.label_CloudpcName.Size = new System.Drawing.Size(106, 17);
            this.label_CloudpcName.TabIndex = 15;
            this.label_CloudpcName.Text = "Sample PC";
            // 
            // pictureBox_ServiceStatusIcon
            // 
            this.pictureBox_ServiceStatusIcon.Image = global::IxdaLin.Properties.Resources.device_online_icon;
            this.pictureBox_ServiceStatusIcon.Location = new System.Drawing.Point(8, 9);
            this.pictureBox_ServiceStatusIcon.Name = "pictureBox_ServiceStatusIcon";
            this.pictureBox_ServiceStatusIcon.Size = new System.Drawing.Size(22, 28);
            this.pictureBox_ServiceStatusIcon.TabIndex = 14;
            this.pictureBox_ServiceStatusIcon.TabStop = false;
            // 
            // label_AboutButton
            // 
            this.label_AboutButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_AboutButton.Font = new System.Drawing.Font("微軟正黑體", 11F, System.Drawing.FontStyle.Bold);
            this.label_AboutButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_AboutButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_AboutButton.Location = new System.Drawing.Point(-2, 220);
            this.label_AboutButton.Margin = new System.Windows.Forms.Padding(0);
            this.label_AboutButton.Name = "label_AboutButton";
            this.label_AboutButton.Size = new System.Drawing.Size(240, 42);
            this.label_AboutButton.TabIndex = 13;
            this.label_AboutButton.Text = "About";
            this.label_AboutButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_AboutButton.Click += new System.EventHandler(this.label_AboutButton_Click);
            // 
            // label_NotifyButton
            // 
            this.label_NotifyButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_NotifyButton.Font = new System.Drawing.Font("微軟正黑體", 11F, System.Drawing.FontStyle.Bold);
            this.label_NotifyButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_NotifyButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_NotifyButton.Location = new System.Drawing.Point(-2, 178);
            this.label_NotifyButton.Margin = new System.Windows.Forms.Padding(0);
            this.label_NotifyButton.Name = "label_NotifyButton";
            this.label_NotifyButton.Size = new System.Drawing.Size(240, 42);
            this.label_NotifyButton.TabIndex = 12;
            this.label_NotifyButton.Text = "Notify";
            this.label_NotifyButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_NotifyButton.Click += new System.EventHandler(this.label_NotifyButton_Click);
            // 
            // label_UsageButton
            // 
            this.label_UsageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_UsageButton.Font = new System.Drawing.Font("微軟正黑體", 11F, System.Drawing.FontStyle.Bold);
            this.label_UsageButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_UsageButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_UsageButton.Location = new System.Drawing.Point(-2, 136);
            this.label_UsageButton.Margin = new System.Windows.Forms.Padding(0);
            this.label_UsageButton.Name = "label_UsageButton";
            this.label_UsageButton.Size = new System.Drawing.Size(240, 42);
            this.label_UsageButton.TabIndex = 11;
            this.label_UsageButton.Text = "Disk";
            this.label_UsageButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_UsageButton.Click += new System.EventHandler(this.label_UsageButton_Click);
            // 
            // label_StateButton
            // 
            this.label_StateButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_StateButton.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_StateButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_StateButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_StateButton.Location = new System.Drawing.Point(-2, 10);
            this.label_StateButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 30);
            this.label_StateButton.Name = "label_StateButton";
            this.label_StateButton.Size = new System.Drawing.Size(240, 42);
            this.label_StateButton.TabIndex = 10;
            this.label_StateButton.Text = "State";
            this.label_StateButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_StateButton.Click += new System.EventHandler(this.label_StateButton_Click);
            // 
            // label_SettingButton
            // 
            this.label_SettingButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_SettingButton.Font = new System.Drawing.Font("微軟正黑體", 11F, System.Drawing.FontStyle.Bold);
            this.label_SettingButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_SettingButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_SettingButton.Location = new System.Drawing.Point(-2, 52);
            this.label_SettingButton.Margin = new System.Windows.Forms.Padding(0);
            this.label_SettingButton.Name = "label_SettingButton";
            this.label_SettingButton.Size = new System.Drawing.Size(240, 42);
            this.label_SettingButton.TabIndex = 9;
            this.label_SettingButton.Text = "Setting";
            this.label_SettingButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_SettingButton.Click += new System.EventHandler(this.label_SettingButton_Click);
            // 
            // label_AccountButton
            // 
            this.label_AccountButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_AccountButton.Font = new System.Drawing.Font("微軟正黑體", 11F, System.Drawing.FontStyle.Bold);
            this.label_AccountButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_AccountButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_AccountButton.Location = new System.Drawing.Point(-2, 94);
            this.label_AccountButton.Margin = new System.Windows.Forms.Padding(0);
            this.label_AccountButton.Name = "label_AccountButton";
            this.label_AccountButton.Size = new System.Drawing.Size(240, 42);
            this.label_AccountButton.TabIndex = 8;
            this.label_AccountButton.Text = "Account";
            this.label_AccountButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_AccountButton.Click += new System.EventHandler(this.label_AccountButton_Click);
            // 
            // panel_Right
            // 
            this.panel_Right.BackgroundImage = global::IxdaLin.Properties.Resources.panel_bg;
            this.panel_Right.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel_Right.Location = new System.Drawing.Point(240, 0);
            this.panel_Right.Name = "panel_Right";
            this.panel_Right.Size = new System.Drawing.Size(560, 420);
            this.panel_Right.TabIndex = 13;
            this.panel_Right.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_Right_Paint);
            // 
            // MainUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panel_Left);
            this.Controls.Add(this.panel_Right);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "MainUserControl";
            this.Size = new System.Drawing.Size(800, 420);
            this.Load += new System.EventHandler(this.MainUserControl_Load);
            this.Leave += new System.EventHandler(this.MainUserControl_Leave);
            this.panel_Left.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel_ProgressBG.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_ServiceStatusIcon)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.Panel panel_Left;
        private System.Windows.Forms.Panel panel_Right;
        private System.Windows.Forms.Label label_AccountButton;
        private System.Windows.Forms.Label label_AboutButton;
        private System.Windows.Forms.Label label_NotifyButton;
        private System.Windows.Forms.Label label_UsageButton;
        private System.Windows.Forms.Label label_StateButton;
        private System.Windows.Forms.Label label_SettingButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel_ProgressBG;
        private System.Windows.Forms.Panel panel_ProgressVal;
        private System.Windows.Forms.Label label_AvailableSpace;
        private System.Windows.Forms.Label label_DataUsageLabel;
        private System.Windows.Forms.Label label_CloudpcName;
        private System.Windows.Forms.PictureBox pictureBox_ServiceStatusIcon;
        private System.Windows.Forms.Label label_ipaddr;
        private System.Windows.Forms.Label label_ServiceUsedSpace;
    }
}

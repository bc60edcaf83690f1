namespace IxdaLin.UI.SubView
{
    partial class NotifyUserControl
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

        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label_RemoveNotifyButton = new System.Windows.Forms.Label();
            this.pictureBox_Line = new System.Windows.Forms.PictureBox();
            this.panel_NotifyHeader = new System.Windows.Forms.Panel();
            this.label_PageInfo = new System.Windows.Forms.Label();
            this.label_PrevButton = new System.Windows.Forms.Label();
            this.label_NextButton = new System.Windows.Forms.Label();
            this.panel_Notify = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Line)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::IxdaLin.Properties.Resources.table_line;
            this.pictureBox1.Location = new System.Drawing.Point(0, 360);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(560, 6);
            this.pictureBox1.TabIndex = 37;
            this.pictureBox1.TabStop = false;
            // 
            // label_RemoveNotifyButton
            // 
            this.label_RemoveNotifyButton.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_RemoveNotifyButton.Image = global::IxdaLin.Properties.Resources.btn_b6_normal;
            this.label_RemoveNotifyButton.Location = new System.Drawing.Point(416, 16);
            this.label_RemoveNotifyButton.Name = "label_RemoveNotifyButton";
            this.label_RemoveNotifyButton.Size = new System.Drawing.Size(124, 30);
            this.label_RemoveNotifyButton.TabIndex = 36;
            this.label_RemoveNotifyButton.Text = "Remove Notify";
            this.label_RemoveNotifyButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_RemoveNotifyButton.Click += new System.EventHandler(this.label_RemoveNotifyButton_Click);
            // 
            // pictureBox_Line
            // 
            this.pictureBox_Line.Image = global::IxdaLin.Properties.Resources.table_line;
            this.pictureBox_Line.Location = new System.Drawing.Point(1, 95);
            this.pictureBox_Line.Name = "pictureBox_Line";
            this.pictureBox_Line.Size = new System.Drawing.Size(560, 6);
            this.pictureBox_Line.TabIndex = 35;
            this.pictureBox_Line.TabStop = false;
            // 
            // panel_NotifyHeader
            // 
            this.panel_NotifyHeader.Location = new System.Drawing.Point(20, 55);
            this.panel_NotifyHeader.Name = "panel_NotifyHeader";
            this.panel_NotifyHeader.Size = new System.Drawing.Size(520, 40);
            this.panel_NotifyHeader.TabIndex = 34;
            // 
            // label_PageInfo
            // 
            this.label_PageInfo.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.label_PageInfo.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_PageInfo.ForeColor = System.Drawing.SystemColors.Window;
            this.label_PageInfo.Location = new System.Drawing.Point(51, 388);
            this.label_PageInfo.Name = "label_PageInfo";
            this.label_PageInfo.Size = new System.Drawing.Size(468, 21);
            this.label_PageInfo.TabIndex = 33;
            this.label_PageInfo.Text = "1 ~ 10 / 150";
            this.label_PageInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label_PrevButton
            // 
            this.label_PrevButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_PrevButton.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_PrevButton.ForeColor = System.Drawing.SystemColors.Window;
            this.label_PrevButton.Image = global::IxdaLin.Properties.Resources.btn_previous_nor;
            this.label_PrevButton.Location = new System.Drawing.Point(23, 388);
            this.label_PrevButton.Name = "label_PrevButton";
            this.label_PrevButton.Size = new System.Drawing.Size(22, 21);
            this.label_PrevButton.TabIndex = 32;
            this.label_PrevButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_PrevButton.Click += new System.EventHandler(this.label_PrevButton_Click);
            this.label_PrevButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label_PrevButton_MouseDown);
            this.label_PrevButton.MouseEnter += new System.EventHandler(this.label_PrevButton_MouseEnter);
            this.label_PrevButton.MouseLeave += new System.EventHandler(this.label_PrevButton_MouseLeave);
            this.label_PrevButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.label_PrevButton_MouseUp);
            // 
            // label_NextButton
            // 
            this.label_NextButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_NextButton.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_NextButton.ForeColor = System.Drawing.SystemColors.Window;
            this.label_NextButton.Image = global::IxdaLin.Properties.Resources.btn_next_nor;
            this.label_NextButton.Location = new System.Drawing.Point(525, 388);
            this.label_NextButton.Name = "label_NextButton";
            this.label_NextButton.Size = new System.Drawing.Size(22, 21);
            this.label_NextButton.TabIndex = 31;
            this.label_NextButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_NextButton.Click += new System.EventHandler(this.label_NextButton_Click);
            this.label_NextButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label_NextButton_MouseDown);
            this.label_NextButton.MouseEnter += new System.EventHandler(this.label_NextButton_MouseEnter);
            this.label_NextButton.MouseLeave += new System.EventHandler(this.label_NextButton_MouseLeave);
            this.label_NextButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.label_NextButton_MouseUp);
            // 
            // panel_Notify
            // 
            this.panel_Notify.Location = new System.Drawing.Point(20, 110);
            this.panel_Notify.Name = "panel_Notify";
            this.panel_Notify.Size = new System.Drawing.Size(520, 240);
            this.panel_Notify.TabIndex = 30;
            this.panel_Notify.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_Notify_Paint);
            // 
            // NotifyUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = global::IxdaLin.Properties.Resources.panel_bg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label_RemoveNotifyButton);
            this.Controls.Add(this.pictureBox_Line);
            this.Controls.Add(this.panel_NotifyHeader);
            this.Controls.Add(this.label_PageInfo);
            this.Controls.Add(this.label_PrevButton);
            this.Controls.Add(this.label_NextButton);
            this.Controls.Add(this.panel_Notify);
            this.DoubleBuffered = true;
            this.Name = "NotifyUserControl";
            this.Size = new System.Drawing.Size(560, 420);
            this.Load += new System.EventHandler(this.NotifyUserControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Line)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panel_Notify;
        private System.Windows.Forms.Label label_NextButton;
        private System.Windows.Forms.Label label_PrevButton;
        private System.Windows.Forms.Label label_PageInfo;
        private System.Windows.Forms.PictureBox pictureBox_Line;
        private System.Windows.Forms.Panel panel_NotifyHeader;
        private System.Windows.Forms.Label label_RemoveNotifyButton;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}

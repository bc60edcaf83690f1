namespace IxdaLin.UI.SubView
{
    partial class StateUserControl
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
            this.panel_StateContent = new System.Windows.Forms.Panel();
            this.panel_StateHeader = new System.Windows.Forms.Panel();
            this.pictureBox_Line = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Line)).BeginInit();
            this.SuspendLayout();
            // 
            // panel_StateContent
            // 
            this.panel_StateContent.BackgroundImage = global::IxdaLin.Properties.Resources.panel_bg;
            this.panel_StateContent.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel_StateContent.Location = new System.Drawing.Point(20, 107);
            this.panel_StateContent.Name = "panel_StateContent";
            this.panel_StateContent.Size = new System.Drawing.Size(520, 269);
            this.panel_StateContent.TabIndex = 2;
            this.panel_StateContent.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_StateContent_Paint);
            // 
            // panel_StateHeader
            // 
            this.panel_StateHeader.Font = new System.Drawing.Font("微軟正黑體", 6F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.panel_StateHeader.Location = new System.Drawing.Point(20, 50);
            this.panel_StateHeader.Name = "panel_StateHeader";
            this.panel_StateHeader.Size = new System.Drawing.Size(520, 40);
            this.panel_StateHeader.TabIndex = 3;
            this.panel_StateHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_StateHeader_Paint);
            // 
            // pictureBox_Line
            // 
            this.pictureBox_Line.Image = global::IxdaLin.Properties.Resources.table_line;
            this.pictureBox_Line.Location = new System.Drawing.Point(-5, 95);
            this.pictureBox_Line.Name = "pictureBox_Line";
            this.pictureBox_Line.Size = new System.Drawing.Size(560, 6);
            this.pictureBox_Line.TabIndex = 4;
            this.pictureBox_Line.TabStop = false;
            // 
            // StateUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = global::IxdaLin.Properties.Resources.panel_bg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.pictureBox_Line);
            this.Controls.Add(this.panel_StateHeader);
            this.Controls.Add(this.panel_StateContent);
            this.DoubleBuffered = true;
            this.Name = "StateUserControl";
            this.Size = new System.Drawing.Size(560, 420);
            this.Load += new System.EventHandler(this.StateUserControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Line)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panel_StateContent;
        private System.Windows.Forms.Panel panel_StateHeader;
        private System.Windows.Forms.PictureBox pictureBox_Line;
    }
}

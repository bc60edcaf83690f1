namespace IxdaLin.UI.SubView
{
    partial class SetupWizardUserControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The steps and the drag strip that a step switch detached from panel_Container.
                foreach (System.Windows.Forms.Control step in new System.Windows.Forms.Control[] { panel1, localeSettingUserControl,
                    sysfolderSettingUserControl, accountSettingUserControl, downloadAppUserControl, tutorialUserControl })
                {
                    step?.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel_Container = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel_Container.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_Container
            // 
            this.panel_Container.Controls.Add(this.panel1);
            this.panel_Container.Location = new System.Drawing.Point(0, 0);
            this.panel_Container.Name = "panel_Container";
            this.panel_Container.Size = new System.Drawing.Size(800, 450);
            this.panel_Container.TabIndex = 0;
            this.panel_Container.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_Container_Paint);
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(800, 20);
            this.panel1.TabIndex = 0;
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
            // 
            // SetupWizardUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panel_Container);
            this.ForeColor = System.Drawing.SystemColors.Window;
            this.Name = "SetupWizardUserControl";
            this.Size = new System.Drawing.Size(800, 450);
            this.Load += new System.EventHandler(this.SetupWizardUserControl_Load);
            this.panel_Container.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panel_Container;
        private System.Windows.Forms.Panel panel1;
    }
}

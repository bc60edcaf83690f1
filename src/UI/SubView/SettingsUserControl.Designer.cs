namespace IxdaLin.UI.SubView
{
    partial class SettingsUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsUserControl));
            this.folderBrowserDialog_SysFolder = new System.Windows.Forms.FolderBrowserDialog();
            this.label_SaveCloudpcPortButton = new System.Windows.Forms.Label();
            this.label_ChangeSysfolderButton = new System.Windows.Forms.Label();
            this.label_SaveCloudpcNameButton = new System.Windows.Forms.Label();
            this.label_SelectNotifySetting = new System.Windows.Forms.Label();
            this.label_SelectLocale = new System.Windows.Forms.Label();
            this.panel_CloudpcPort = new System.Windows.Forms.Panel();
            this.textBox_CloudpcPort = new System.Windows.Forms.TextBox();
            this.label_CloudpcPort = new System.Windows.Forms.Label();
            this.label_CheckStartOnBoot = new System.Windows.Forms.Label();
            this.pictureBox_CheckStartOnBoot = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel_CloudpcNameSetting = new System.Windows.Forms.Panel();
            this.textBox_CloudpcNameSetting = new System.Windows.Forms.TextBox();
            this.panel_SysfolderSetting = new System.Windows.Forms.Panel();
            this.label_SysfolderVal = new System.Windows.Forms.Label();
            this.label_CloudpcNameSetting = new System.Windows.Forms.Label();
            this.comboBox_NotifySetting = new System.Windows.Forms.ComboBox();
            this.label_LocaleSetting = new System.Windows.Forms.Label();
            this.label_NotifySetting = new System.Windows.Forms.Label();
            this.label_SysfolderSetting = new System.Windows.Forms.Label();
            this.label_ActivationSetting = new System.Windows.Forms.Label();
            this.comboBox_LocaleSetting = new System.Windows.Forms.ComboBox();
            this.label_Empty = new System.Windows.Forms.Label();
            this.panel_CloudpcPort.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_CheckStartOnBoot)).BeginInit();
            this.panel_CloudpcNameSetting.SuspendLayout();
            this.panel_SysfolderSetting.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_SaveCloudpcPortButton
            // 
            this.label_SaveCloudpcPortButton.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.label_SaveCloudpcPortButton, "label_SaveCloudpcPortButton");
            this.label_SaveCloudpcPortButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_SaveCloudpcPortButton.Image = global::IxdaLin.Properties.Resources.btn_b2_normal;
            this.label_SaveCloudpcPortButton.Name = "label_SaveCloudpcPortButton";
            this.label_SaveCloudpcPortButton.Click += new System.EventHandler(this.label_SaveCloudpcPortButton_Click);
            // 
            // label_ChangeSysfolderButton
            // 
            this.label_ChangeSysfolderButton.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.label_ChangeSysfolderButton, "label_ChangeSysfolderButton");
            this.label_ChangeSysfolderButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_ChangeSysfolderButton.Image = global::IxdaLin.Properties.Resources.btn_b2_normal;
            this.label_ChangeSysfolderButton.Name = "label_ChangeSysfolderButton";
            this.label_ChangeSysfolderButton.Click += new System.EventHandler(this.label_ChangeSysfolderButton_Click);
            // 
            // label_SaveCloudpcNameButton
            // 
            this.label_SaveCloudpcNameButton.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.label_SaveCloudpcNameButton, "label_SaveCloudpcNameButton");
            this.label_SaveCloudpcNameButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_SaveCloudpcNameButton.Image = global::IxdaLin.Properties.Resources.btn_b2_normal;
            this.label_SaveCloudpcNameButton.Name = "label_SaveCloudpcNameButton";
            this.label_SaveCloudpcNameButton.Click += new System.EventHandler(this.label_SaveCloudpcNameButton_Click);
            // 
            // label_SelectNotifySetting
            // 
            this.label_SelectNotifySetting.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.label_SelectNotifySetting, "label_SelectNotifySetting");
            this.label_SelectNotifySetting.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_SelectNotifySetting.Image = global::IxdaLin.Properties.Resources.btn__combobox_b1;
            this.label_SelectNotifySetting.Name = "label_SelectNotifySetting";
            this.label_SelectNotifySetting.Click += new System.EventHandler(this.label_SelectNotifySetting_Click);
            // 
            // label_SelectLocale
            // 
            this.label_SelectLocale.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.label_SelectLocale, "label_SelectLocale");
            this.label_SelectLocale.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_SelectLocale.Image = global::IxdaLin.Properties.Resources.btn__combobox_b1;
            this.label_SelectLocale.Name = "label_SelectLocale";
            this.label_SelectLocale.Click += new System.EventHandler(this.label_SelectLocale_Click);
            // 
            // panel_CloudpcPort
            // 
            this.panel_CloudpcPort.Controls.Add(this.textBox_CloudpcPort);
            resources.ApplyResources(this.panel_CloudpcPort, "panel_CloudpcPort");
            this.panel_CloudpcPort.Name = "panel_CloudpcPort";
            // 
            // textBox_CloudpcPort
            // 
            this.textBox_CloudpcPort.BackColor = System.Drawing.SystemColors.WindowText;
            this.textBox_CloudpcPort.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBox_CloudpcPort, "textBox_CloudpcPort");
            this.textBox_CloudpcPort.ForeColor = System.Drawing.SystemColors.Window;
            this.textBox_CloudpcPort.Name = "textBox_CloudpcPort";
            // 
            // label_CloudpcPort
            // 
            resources.ApplyResources(this.label_CloudpcPort, "label_CloudpcPort");
            this.label_CloudpcPort.Name = "label_CloudpcPort";
            // 
            // label_CheckStartOnBoot
            // 
            resources.ApplyResources(this.label_CheckStartOnBoot, "label_CheckStartOnBoot");
            this.label_CheckStartOnBoot.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_CheckStartOnBoot.Name = "label_CheckStartOnBoot";
            this.label_CheckStartOnBoot.Click += new System.EventHandler(this.label_CheckStartOnBoot_Click);
            // 
            // pictureBox_CheckStartOnBoot
            // 
            this.pictureBox_CheckStartOnBoot.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox_CheckStartOnBoot.Image = global::IxdaLin.Properties.Resources.checkbox_checked;
            resources.ApplyResources(this.pictureBox_CheckStartOnBoot, "pictureBox_CheckStartOnBoot");
            this.pictureBox_CheckStartOnBoot.Name = "pictureBox_CheckStartOnBoot";
            this.pictureBox_CheckStartOnBoot.TabStop = false;
            this.pictureBox_CheckStartOnBoot.Click += new System.EventHandler(this.pictureBox_CheckStartOnBoot_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // panel_CloudpcNameSetting
            // 
            this.panel_CloudpcNameSetting.Controls.Add(this.textBox_CloudpcNameSetting);
            resources.ApplyResources(this.panel_CloudpcNameSetting, "panel_CloudpcNameSetting");
            this.panel_CloudpcNameSetting.Name = "panel_CloudpcNameSetting";
            // 
            // textBox_CloudpcNameSetting
            // 
            this.textBox_CloudpcNameSetting.BackColor = System.Drawing.SystemColors.WindowText;
            this.textBox_CloudpcNameSetting.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBox_CloudpcNameSetting, "textBox_CloudpcNameSetting");
            this.textBox_CloudpcNameSetting.ForeColor = System.Drawing.SystemColors.Window;
            this.textBox_CloudpcNameSetting.Name = "textBox_CloudpcNameSetting";
            this.textBox_CloudpcNameSetting.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_CloudpcNameSetting_KeyDown);
            this.textBox_CloudpcNameSetting.Leave += new System.EventHandler(this.textBox_CloudpcName_Leave);
            // 
            // panel_SysfolderSetting
            // 
            this.panel_SysfolderSetting.Controls.Add(this.label_SysfolderVal);
            resources.ApplyResources(this.panel_SysfolderSetting, "panel_SysfolderSetting");
            this.panel_SysfolderSetting.Name = "panel_SysfolderSetting";
            // 
            // label_SysfolderVal
            // 
            resources.ApplyResources(this.label_SysfolderVal, "label_SysfolderVal");
            this.label_SysfolderVal.Name = "label_SysfolderVal";
            // 
            // label_CloudpcNameSetting
            // 
            resources.ApplyResources(this.label_CloudpcNameSetting, "label_CloudpcNameSetting");
            this.label_CloudpcNameSetting.Name = "label_CloudpcNameSetting";
            // 
            // comboBox_NotifySetting
            // 
            this.comboBox_NotifySetting.BackColor = System.Drawing.SystemColors.WindowText;
            this.comboBox_NotifySetting.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBox_NotifySetting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBox_NotifySetting, "comboBox_NotifySetting");
            this.comboBox_NotifySetting.ForeColor = System.Drawing.SystemColors.Window;
            this.comboBox_NotifySetting.FormattingEnabled = true;
            this.comboBox_NotifySetting.Items.AddRange(new object[] {
            resources.GetString("comboBox_NotifySetting.Items"),
            resources.GetString("comboBox_NotifySetting.Items1")});
            this.comboBox_NotifySetting.Name = "comboBox_NotifySetting";
            this.comboBox_NotifySetting.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox_DrawItem);
            this.comboBox_NotifySetting.SelectedIndexChanged += new System.EventHandler(this.comboBox_NotifySetting_SelectedIndexChanged);
            // 
            // label_LocaleSetting
            // 
            resources.ApplyResources(this.label_LocaleSetting, "label_LocaleSetting");
            this.label_LocaleSetting.Name = "label_LocaleSetting";
            // 
            // label_NotifySetting
            // 
            resources.ApplyResources(this.label_NotifySetting, "label_NotifySetting");
            this.label_NotifySetting.Name = "label_NotifySetting";
            this.label_NotifySetting.Click += new System.EventHandler(this.label_NotifySetting_Click);
            // 
            // label_SysfolderSetting
            // 
            resources.ApplyResources(this.label_SysfolderSetting, "label_SysfolderSetting");
            this.label_SysfolderSetting.Name = "label_SysfolderSetting";
            // 
            // label_ActivationSetting
            // 
            resources.ApplyResources(this.label_ActivationSetting, "label_ActivationSetting");
            this.label_ActivationSetting.Name = "label_ActivationSetting";
            // 
            // comboBox_LocaleSetting
            // 
            this.comboBox_LocaleSetting.BackColor = System.Drawing.SystemColors.WindowText;
            this.comboBox_LocaleSetting.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBox_LocaleSetting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBox_LocaleSetting, "comboBox_LocaleSetting");
            this.comboBox_LocaleSetting.ForeColor = System.Drawing.SystemColors.Window;
            this.comboBox_LocaleSetting.FormattingEnabled = true;
            this.comboBox_LocaleSetting.Items.AddRange(new object[] {
            resources.GetString("comboBox_LocaleSetting.Items"),
            resources.GetString("comboBox_LocaleSetting.Items1")});
            this.comboBox_LocaleSetting.Name = "comboBox_LocaleSetting";
            this.comboBox_LocaleSetting.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox_DrawItem);
            this.comboBox_LocaleSetting.SelectedIndexChanged += new System.EventHandler(this.comboBox_LocaleSetting_SelectedIndexChanged);
            this.comboBox_LocaleSetting.DropDownClosed += new System.EventHandler(this.comboBox_LocaleSetting_DropDownClosed);
            // 
            // label_Empty
            // 
            resources.ApplyResources(this.label_Empty, "label_Empty");
            this.label_Empty.Name = "label_Empty";
            // 
            // SettingsUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = global::IxdaLin.Properties.Resources.panel_bg;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.label_Empty);
            this.Controls.Add(this.label_SaveCloudpcPortButton);
            this.Controls.Add(this.label_ChangeSysfolderButton);
            this.Controls.Add(this.label_SaveCloudpcNameButton);
            this.Controls.Add(this.label_SelectNotifySetting);
            this.Controls.Add(this.label_SelectLocale);
            this.Controls.Add(this.panel_CloudpcPort);
            this.Controls.Add(this.label_CloudpcPort);
            this.Controls.Add(this.label_CheckStartOnBoot);
            this.Controls.Add(this.pictureBox_CheckStartOnBoot);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel_CloudpcNameSetting);
            this.Controls.Add(this.panel_SysfolderSetting);
            this.Controls.Add(this.label_CloudpcNameSetting);
            this.Controls.Add(this.comboBox_NotifySetting);
            this.Controls.Add(this.comboBox_LocaleSetting);
            this.Controls.Add(this.label_ActivationSetting);
            this.Controls.Add(this.label_SysfolderSetting);
            this.Controls.Add(this.label_NotifySetting);
            this.Controls.Add(this.label_LocaleSetting);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.SystemColors.Window;
            this.Name = "SettingsUserControl";
            this.Load += new System.EventHandler(this.SettingsUserControl_Load);
            this.panel_CloudpcPort.ResumeLayout(false);
            this.panel_CloudpcPort.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_CheckStartOnBoot)).EndInit();
            this.panel_CloudpcNameSetting.ResumeLayout(false);
            this.panel_CloudpcNameSetting.PerformLayout();
            this.panel_SysfolderSetting.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label_LocaleSetting;
        private System.Windows.Forms.Label label_NotifySetting;
        private System.Windows.Forms.Label label_SysfolderSetting;
        private System.Windows.Forms.Label label_ActivationSetting;
        private System.Windows.Forms.ComboBox comboBox_LocaleSetting;
        private System.Windows.Forms.ComboBox comboBox_NotifySetting;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog_SysFolder;
        private System.Windows.Forms.Label label_CloudpcNameSetting;
        private System.Windows.Forms.TextBox textBox_CloudpcNameSetting;
        private System.Windows.Forms.Panel panel_SysfolderSetting;
        private System.Windows.Forms.Panel panel_CloudpcNameSetting;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label_SysfolderVal;
        private System.Windows.Forms.PictureBox pictureBox_CheckStartOnBoot;
        private System.Windows.Forms.Label label_CheckStartOnBoot;
        private System.Windows.Forms.Label label_CloudpcPort;
        private System.Windows.Forms.TextBox textBox_CloudpcPort;
        private System.Windows.Forms.Panel panel_CloudpcPort;
        private System.Windows.Forms.Label label_SelectLocale;
        private System.Windows.Forms.Label label_SelectNotifySetting;
        private System.Windows.Forms.Label label_SaveCloudpcNameButton;
        private System.Windows.Forms.Label label_ChangeSysfolderButton;
        private System.Windows.Forms.Label label_SaveCloudpcPortButton;
        private System.Windows.Forms.Label label_Empty;
    }
}

namespace IxdaLin.UI.SubView.SetupWizard
{
    partial class AccountSettingUserControl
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
            this.label_Title = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel_ConfirmPd = new System.Windows.Forms.Panel();
            this.label_PlaceholderConfirmPd = new System.Windows.Forms.Label();
            this.textBox_ConfirmPd = new System.Windows.Forms.TextBox();
            this.panel_Pd = new System.Windows.Forms.Panel();
            this.label_PlaceholderEnterPd = new System.Windows.Forms.Label();
            this.textBox_Pd = new System.Windows.Forms.TextBox();
            this.panel_Username = new System.Windows.Forms.Panel();
            this.textBox_Username = new System.Windows.Forms.TextBox();
            this.panel_Userid = new System.Windows.Forms.Panel();
            this.textBox_Userid = new System.Windows.Forms.TextBox();
            this.label_PdConfirmError = new System.Windows.Forms.Label();
            this.label_PdError = new System.Windows.Forms.Label();
            this.label_UsernameError = new System.Windows.Forms.Label();
            this.label_UseridError = new System.Windows.Forms.Label();
            this.label_Pd = new System.Windows.Forms.Label();
            this.label_Username = new System.Windows.Forms.Label();
            this.label_Userid = new System.Windows.Forms.Label();
            this.label_NextButton = new System.Windows.Forms.Label();
            this.label_PrevButton = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            this.panel_ConfirmPd.SuspendLayout();
            this.panel_Pd.SuspendLayout();
            this.panel_Username.SuspendLayout();
            this.panel_Userid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // label_Title
            // 
            this.label_Title.Font = new System.Drawing.Font("微軟正黑體", 20F);
            this.label_Title.ForeColor = System.Drawing.SystemColors.Window;
            this.label_Title.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_Title.Location = new System.Drawing.Point(194, 41);
            this.label_Title.Name = "label_Title";
            this.label_Title.Size = new System.Drawing.Size(543, 40);
            this.label_Title.TabIndex = 2;
            this.label_Title.Text = "Create your account";
            this.label_Title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label_Title.Click += new System.EventHandler(this.label_Title_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel_ConfirmPd);
            this.panel1.Controls.Add(this.panel_Pd);
            this.panel1.Controls.Add(this.panel_Username);
            this.panel1.Controls.Add(this.panel_Userid);
            this.panel1.Controls.Add(this.label_PdConfirmError);
            this.panel1.Controls.Add(this.label_PdError);
            this.panel1.Controls.Add(this.label_UsernameError);
            this.panel1.Controls.Add(this.label_UseridError);
            this.panel1.Controls.Add(this.label_Pd);
            this.panel1.Controls.Add(this.label_Username);
            this.panel1.Controls.Add(this.label_Userid);
            this.panel1.Location = new System.Drawing.Point(193, 95);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(466, 267);
            this.panel1.TabIndex = 3;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // panel_ConfirmPd
            // 
            this.panel_ConfirmPd.Controls.Add(this.label_PlaceholderConfirmPd);
            this.panel_ConfirmPd.Controls.Add(this.textBox_ConfirmPd);
            this.panel_ConfirmPd.Location = new System.Drawing.Point(10, 215);
            this.panel_ConfirmPd.Name = "panel_ConfirmPd";
            this.panel_ConfirmPd.Size = new System.Drawing.Size(420, 25);
            this.panel_ConfirmPd.TabIndex = 43;
            // 
            // label_PlaceholderConfirmPd
            // 
            this.label_PlaceholderConfirmPd.AutoSize = true;
            this.label_PlaceholderConfirmPd.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.label_PlaceholderConfirmPd.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_PlaceholderConfirmPd.ForeColor = System.Drawing.SystemColors.ScrollBar;
            this.label_PlaceholderConfirmPd.Location = new System.Drawing.Point(8, 5);
            this.label_PlaceholderConfirmPd.Name = "label_PlaceholderConfirmPd";
            this.label_PlaceholderConfirmPd.Size = new System.Drawing.Size(181, 17);
            this.label_PlaceholderConfirmPd.TabIndex = 44;
            this.label_PlaceholderConfirmPd.Text = "Please enter password again";
            this.label_PlaceholderConfirmPd.Click += new System.EventHandler(this.label_PlaceHolderConfirmPd_Click);
            // 
            // textBox_ConfirmPd
            // 
            this.textBox_ConfirmPd.BackColor = System.Drawing.SystemColors.WindowText;
            this.textBox_ConfirmPd.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox_ConfirmPd.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.textBox_ConfirmPd.ForeColor = System.Drawing.SystemColors.Window;
            this.textBox_ConfirmPd.Location = new System.Drawing.Point(10, 4);
            this.textBox_ConfirmPd.Name = "textBox_ConfirmPd";
            this.textBox_ConfirmPd.PasswordChar = '*';
            this.textBox_ConfirmPd.Size = new System.Drawing.Size(410, 18);
            this.textBox_ConfirmPd.TabIndex = 19;
            this.textBox_ConfirmPd.Enter += new System.EventHandler(this.textBox_ConfirmPd_Enter);
            this.textBox_ConfirmPd.Leave += new System.EventHandler(this.textBox_ConfirmPd_Leave);
            // 
            // panel_Pd
            // 
            this.panel_Pd.Controls.Add(this.label_PlaceholderEnterPd);
            this.panel_Pd.Controls.Add(this.textBox_Pd);
            this.panel_Pd.Location = new System.Drawing.Point(10, 184);
            this.panel_Pd.Name = "panel_Pd";
            this.panel_Pd.Size = new System.Drawing.Size(420, 25);
            this.panel_Pd.TabIndex = 42;
            // 
            // label_PlaceholderEnterPd
            // 
            this.label_PlaceholderEnterPd.AutoSize = true;
            this.label_PlaceholderEnterPd.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.label_PlaceholderEnterPd.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_PlaceholderEnterPd.ForeColor = System.Drawing.SystemColors.ScrollBar;
            this.label_PlaceholderEnterPd.Location = new System.Drawing.Point(8, 5);
            this.label_PlaceholderEnterPd.Name = "label_PlaceholderEnterPd";
            this.label_PlaceholderEnterPd.Size = new System.Drawing.Size(144, 17);
            this.label_PlaceholderEnterPd.TabIndex = 45;
            this.label_PlaceholderEnterPd.Text = "Please enter password";
            this.label_PlaceholderEnterPd.Click += new System.EventHandler(this.label_PlaceholderEnterPd_Click);
            // 
            // textBox_Pd
            // 
            this.textBox_Pd.BackColor = System.Drawing.SystemColors.WindowText;
            this.textBox_Pd.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox_Pd.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.textBox_Pd.ForeColor = System.Drawing.SystemColors.Window;
            this.textBox_Pd.Location = new System.Drawing.Point(10, 4);
            this.textBox_Pd.Name = "textBox_Pd";
            this.textBox_Pd.PasswordChar = '*';
            this.textBox_Pd.Size = new System.Drawing.Size(410, 18);
            this.textBox_Pd.TabIndex = 19;
            this.textBox_Pd.Enter += new System.EventHandler(this.textBox_Pd_Enter);
            this.textBox_Pd.Leave += new System.EventHandler(this.textBox_Pd_Leave);
            // 
            // panel_Username
            // 
            this.panel_Username.Controls.Add(this.textBox_Username);
            this.panel_Username.Location = new System.Drawing.Point(10, 109);
            this.panel_Username.Name = "panel_Username";
            this.panel_Username.Size = new System.Drawing.Size(420, 25);
            this.panel_Username.TabIndex = 41;
            // 
            // textBox_Username
            // 
            this.textBox_Username.BackColor = System.Drawing.SystemColors.WindowText;
            this.textBox_Username.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox_Username.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.textBox_Username.ForeColor = System.Drawing.SystemColors.Window;
            this.textBox_Username.Location = new System.Drawing.Point(10, 4);
            this.textBox_Username.Name = "textBox_Username";
            this.textBox_Username.Size = new System.Drawing.Size(410, 18);
            this.textBox_Username.TabIndex = 45;
            // 
            // panel_Userid
            // 
            this.panel_Userid.Controls.Add(this.textBox_Userid);
            this.panel_Userid.Location = new System.Drawing.Point(10, 29);
            this.panel_Userid.Name = "panel_Userid";
            this.panel_Userid.Size = new System.Drawing.Size(420, 25);
            this.panel_Userid.TabIndex = 40;
            // 
            // textBox_Userid
            // 
            this.textBox_Userid.BackColor = System.Drawing.SystemColors.WindowText;
            this.textBox_Userid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox_Userid.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.textBox_Userid.ForeColor = System.Drawing.SystemColors.Window;
            this.textBox_Userid.Location = new System.Drawing.Point(10, 4);
            this.textBox_Userid.Name = "textBox_Userid";
            this.textBox_Userid.Size = new System.Drawing.Size(410, 18);
            this.textBox_Userid.TabIndex = 44;
            // 
            // label_PdConfirmError
            // 
            this.label_PdConfirmError.AutoSize = true;
            this.label_PdConfirmError.Location = new System.Drawing.Point(456, 219);
            this.label_PdConfirmError.Name = "label_PdConfirmError";
            this.label_PdConfirmError.Size = new System.Drawing.Size(0, 12);
            this.label_PdConfirmError.TabIndex = 10;
            // 
            // label_PdError
            // 
            this.label_PdError.AutoSize = true;
            this.label_PdError.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_PdError.Location = new System.Drawing.Point(8, 243);
            this.label_PdError.Name = "label_PdError";
            this.label_PdError.Size = new System.Drawing.Size(66, 17);
            this.label_PdError.TabIndex = 9;
            this.label_PdError.Text = "error hint";
            // 
            // label_UsernameError
            // 
            this.label_UsernameError.AutoSize = true;
            this.label_UsernameError.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_UsernameError.Location = new System.Drawing.Point(8, 137);
            this.label_UsernameError.Name = "label_UsernameError";
            this.label_UsernameError.Size = new System.Drawing.Size(66, 17);
            this.label_UsernameError.TabIndex = 8;
            this.label_UsernameError.Text = "error hint";
            // 
            // label_UseridError
            // 
            this.label_UseridError.AutoSize = true;
            this.label_UseridError.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_UseridError.Location = new System.Drawing.Point(8, 56);
            this.label_UseridError.Name = "label_UseridError";
            this.label_UseridError.Size = new System.Drawing.Size(66, 17);
            this.label_UseridError.TabIndex = 7;
            this.label_UseridError.Text = "error hint";
            // 
            // label_Pd
            // 
            this.label_Pd.AutoSize = true;
            this.label_Pd.Font = new System.Drawing.Font("微軟正黑體", 11F);
            this.label_Pd.Location = new System.Drawing.Point(7, 160);
            this.label_Pd.Name = "label_Pd";
            this.label_Pd.Size = new System.Drawing.Size(77, 19);
            this.label_Pd.TabIndex = 4;
            this.label_Pd.Text = "Password";
            // 
            // label_Username
            // 
            this.label_Username.AutoSize = true;
            this.label_Username.Font = new System.Drawing.Font("微軟正黑體", 11F);
            this.label_Username.Location = new System.Drawing.Point(7, 85);
            this.label_Username.Name = "label_Username";
            this.label_Username.Size = new System.Drawing.Size(80, 19);
            this.label_Username.TabIndex = 2;
            this.label_Username.Text = "Username";
            this.label_Username.Click += new System.EventHandler(this.label_Username_Click);
            // 
            // label_Userid
            // 
            this.label_Userid.AutoSize = true;
            this.label_Userid.Font = new System.Drawing.Font("微軟正黑體", 11F);
            this.label_Userid.Location = new System.Drawing.Point(7, 5);
            this.label_Userid.Name = "label_Userid";
            this.label_Userid.Size = new System.Drawing.Size(65, 19);
            this.label_Userid.TabIndex = 0;
            this.label_Userid.Text = "Account";
            // 
            // label_NextButton
            // 
            this.label_NextButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_NextButton.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_NextButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_NextButton.Image = global::IxdaLin.Properties.Resources.btn_b4_normal;
            this.label_NextButton.Location = new System.Drawing.Point(620, 390);
            this.label_NextButton.Name = "label_NextButton";
            this.label_NextButton.Size = new System.Drawing.Size(120, 30);
            this.label_NextButton.TabIndex = 46;
            this.label_NextButton.Text = "Next";
            this.label_NextButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_NextButton.Click += new System.EventHandler(this.label_NextButton_Click);
            // 
            // label_PrevButton
            // 
            this.label_PrevButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_PrevButton.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_PrevButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_PrevButton.Image = global::IxdaLin.Properties.Resources.btn_b3_normal;
            this.label_PrevButton.Location = new System.Drawing.Point(490, 390);
            this.label_PrevButton.Name = "label_PrevButton";
            this.label_PrevButton.Size = new System.Drawing.Size(120, 30);
            this.label_PrevButton.TabIndex = 47;
            this.label_PrevButton.Text = "Prev";
            this.label_PrevButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_PrevButton.Click += new System.EventHandler(this.label_PrevButton_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::IxdaLin.Properties.Resources.table_line02;
            this.pictureBox1.Location = new System.Drawing.Point(28, 374);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(742, 6);
            this.pictureBox1.TabIndex = 48;
            this.pictureBox1.TabStop = false;
            // 
            // AccountSettingUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label_NextButton);
            this.Controls.Add(this.label_PrevButton);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label_Title);
            this.ForeColor = System.Drawing.SystemColors.Window;
            this.Name = "AccountSettingUserControl";
            this.Size = new System.Drawing.Size(800, 420);
            this.Load += new System.EventHandler(this.AccountSettingUserControl_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel_ConfirmPd.ResumeLayout(false);
            this.panel_ConfirmPd.PerformLayout();
            this.panel_Pd.ResumeLayout(false);
            this.panel_Pd.PerformLayout();
            this.panel_Username.ResumeLayout(false);
            this.panel_Username.PerformLayout();
            this.panel_Userid.ResumeLayout(false);
            this.panel_Userid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion


        private System.Windows.Forms.Label label_Title;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label_Userid;
        private System.Windows.Forms.Label label_Pd;
        private System.Windows.Forms.Label label_Username;
        private System.Windows.Forms.Label label_PdConfirmError;
        private System.Windows.Forms.Label label_PdError;
        private System.Windows.Forms.Label label_UsernameError;
        private System.Windows.Forms.Label label_UseridError;
        private System.Windows.Forms.Panel panel_ConfirmPd;
        private System.Windows.Forms.TextBox textBox_ConfirmPd;
        private System.Windows.Forms.Panel panel_Pd;
        private System.Windows.Forms.TextBox textBox_Pd;
        private System.Windows.Forms.Panel panel_Username;
        private System.Windows.Forms.Panel panel_Userid;
        private System.Windows.Forms.TextBox textBox_Username;
        private System.Windows.Forms.TextBox textBox_Userid;
        private System.Windows.Forms.Label label_PlaceholderConfirmPd;
        private System.Windows.Forms.Label label_PlaceholderEnterPd;
        private System.Windows.Forms.Label label_NextButton;
        private System.Windows.Forms.Label label_PrevButton;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}

namespace IxdaLin.UI.SubView.SetupWizard
{
    partial class SysfolderSettingUserControl
    {
        /// <summary> 
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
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
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器
        /// 修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            label_Title = new System.Windows.Forms.Label();
            openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            label_sysfolderError = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            label_ChangeSysfolderButton = new System.Windows.Forms.Label();
            label_CustomPath = new System.Windows.Forms.Label();
            pictureBox_CustomPathCheckbox = new System.Windows.Forms.PictureBox();
            label_DefaultPath = new System.Windows.Forms.Label();
            pictureBox_DefaultPathCheckbox = new System.Windows.Forms.PictureBox();
            panel_SysfolderPath = new System.Windows.Forms.Panel();
            label_SysfolderPath = new System.Windows.Forms.Label();
            label_PdConfirmError = new System.Windows.Forms.Label();
            label_NextButton = new System.Windows.Forms.Label();
            label_PrevButton = new System.Windows.Forms.Label();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox_CustomPathCheckbox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox_DefaultPathCheckbox).BeginInit();
            panel_SysfolderPath.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // label_Title
            // 
            label_Title.Font = new System.Drawing.Font("微軟正黑體", 20F);
            label_Title.ForeColor = System.Drawing.SystemColors.Window;
            label_Title.Location = new System.Drawing.Point(130, 90);
            label_Title.Name = "label_Title";
            label_Title.Size = new System.Drawing.Size(620, 66);
            label_Title.TabIndex = 1;
            label_Title.Text = "Please select the folder for PELRAVEL Cloud Center";
            label_Title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            label_Title.Click += label_Title_Click;
            // 
            // openFileDialog1
            // 
            openFileDialog1.FileOk += openFileDialog1_FileOk;
            // 
            // folderBrowserDialog1
            // 
            folderBrowserDialog1.HelpRequest += folderBrowserDialog1_HelpRequest;
            // 
            // label_sysfolderError
            // 
            label_sysfolderError.AutoSize = true;
            label_sysfolderError.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 136);
            label_sysfolderError.Location = new System.Drawing.Point(10, 129);
            label_sysfolderError.Name = "label_sysfolderError";
            label_sysfolderError.Size = new System.Drawing.Size(65, 17);
            label_sysfolderError.TabIndex = 23;
            label_sysfolderError.Text = "error hint";
            // 
            // panel1
            // 
            panel1.Controls.Add(label_ChangeSysfolderButton);
            panel1.Controls.Add(label_CustomPath);
            panel1.Controls.Add(pictureBox_CustomPathCheckbox);
            panel1.Controls.Add(label_DefaultPath);
            panel1.Controls.Add(pictureBox_DefaultPathCheckbox);
            panel1.Controls.Add(panel_SysfolderPath);
            panel1.Controls.Add(label_sysfolderError);
            panel1.Controls.Add(label_PdConfirmError);
            panel1.Location = new System.Drawing.Point(130, 159);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(460, 214);
            panel1.TabIndex = 42;
            // 
            // label_ChangeSysfolderButton
            // 
            label_ChangeSysfolderButton.Cursor = System.Windows.Forms.Cursors.Hand;
            label_ChangeSysfolderButton.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 136);
            label_ChangeSysfolderButton.ForeColor = System.Drawing.SystemColors.WindowText;
            label_ChangeSysfolderButton.Image = Properties.Resources.btn_b2_normal;
            label_ChangeSysfolderButton.Location = new System.Drawing.Point(362, 95);
            label_ChangeSysfolderButton.Name = "label_ChangeSysfolderButton";
            label_ChangeSysfolderButton.Size = new System.Drawing.Size(72, 26);
            label_ChangeSysfolderButton.TabIndex = 46;
            label_ChangeSysfolderButton.Text = "Prev";
            label_ChangeSysfolderButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label_ChangeSysfolderButton.Click += label_ChangeSysfolderButton_Click;
            // 
            // label_CustomPath
            // 
            label_CustomPath.AutoSize = true;
            label_CustomPath.Cursor = System.Windows.Forms.Cursors.Hand;
            label_CustomPath.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 136);
            label_CustomPath.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label_CustomPath.Location = new System.Drawing.Point(19, 67);
            label_CustomPath.Name = "label_CustomPath";
            label_CustomPath.Size = new System.Drawing.Size(93, 20);
            label_CustomPath.TabIndex = 44;
            label_CustomPath.Text = "Select Path";
            label_CustomPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            label_CustomPath.Click += label_CustomPath_Click;
            // 
            // pictureBox_CustomPathCheckbox
            // 
            pictureBox_CustomPathCheckbox.Cursor = System.Windows.Forms.Cursors.Hand;
            pictureBox_CustomPathCheckbox.Image = Properties.Resources.checkbox_unchecked;
            pictureBox_CustomPathCheckbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            pictureBox_CustomPathCheckbox.Location = new System.Drawing.Point(6, 73);
            pictureBox_CustomPathCheckbox.Name = "pictureBox_CustomPathCheckbox";
            pictureBox_CustomPathCheckbox.Size = new System.Drawing.Size(12, 12);
            pictureBox_CustomPathCheckbox.TabIndex = 43;
            pictureBox_CustomPathCheckbox.TabStop = false;
            pictureBox_CustomPathCheckbox.Click += pictureBox_CustomPathCheckbox_Click;
            // 
            // label_DefaultPath
            // 
            label_DefaultPath.AutoSize = true;
            label_DefaultPath.Cursor = System.Windows.Forms.Cursors.Hand;
            label_DefaultPath.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 136);
            label_DefaultPath.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label_DefaultPath.Location = new System.Drawing.Point(19, 25);
            label_DefaultPath.Name = "label_DefaultPath";
            label_DefaultPath.Size = new System.Drawing.Size(266, 20);
            label_DefaultPath.TabIndex = 42;
            label_DefaultPath.Text = "Default path: D:\\PELRAVEL Cloud Center";
            label_DefaultPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            label_DefaultPath.Click += label_DefaultPath_Click;
            // 
            // pictureBox_DefaultPathCheckbox
            // 
            pictureBox_DefaultPathCheckbox.Cursor = System.Windows.Forms.Cursors.Hand;
            pictureBox_DefaultPathCheckbox.Image = Properties.Resources.checkbox_checked;
            pictureBox_DefaultPathCheckbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            pictureBox_DefaultPathCheckbox.Location = new System.Drawing.Point(6, 31);
            pictureBox_DefaultPathCheckbox.Name = "pictureBox_DefaultPathCheckbox";
            pictureBox_DefaultPathCheckbox.Size = new System.Drawing.Size(12, 12);
            pictureBox_DefaultPathCheckbox.TabIndex = 41;
            pictureBox_DefaultPathCheckbox.TabStop = false;
            pictureBox_DefaultPathCheckbox.Click += pictureBox_DefaultPathCheckbox_Click;
            // 
            // panel_SysfolderPath
            // 
            panel_SysfolderPath.Controls.Add(label_SysfolderPath);
            panel_SysfolderPath.Location = new System.Drawing.Point(6, 96);
            panel_SysfolderPath.Name = "panel_SysfolderPath";
            panel_SysfolderPath.Size = new System.Drawing.Size(350, 25);
            panel_SysfolderPath.TabIndex = 40;
            // 
            // label_SysfolderPath
            // 
            label_SysfolderPath.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 136);
            label_SysfolderPath.Location = new System.Drawing.Point(10, 4);
            label_SysfolderPath.Name = "label_SysfolderPath";
            label_SysfolderPath.Size = new System.Drawing.Size(340, 18);
            label_SysfolderPath.TabIndex = 45;
            label_SysfolderPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_PdConfirmError
            // 
            label_PdConfirmError.AutoSize = true;
            label_PdConfirmError.Location = new System.Drawing.Point(456, 219);
            label_PdConfirmError.Name = "label_PdConfirmError";
            label_PdConfirmError.Size = new System.Drawing.Size(0, 12);
            label_PdConfirmError.TabIndex = 10;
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
            // label_PrevButton
            // 
            label_PrevButton.Cursor = System.Windows.Forms.Cursors.Hand;
            label_PrevButton.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 136);
            label_PrevButton.ForeColor = System.Drawing.SystemColors.WindowText;
            label_PrevButton.Image = Properties.Resources.btn_b3_normal;
            label_PrevButton.Location = new System.Drawing.Point(489, 394);
            label_PrevButton.Name = "label_PrevButton";
            label_PrevButton.Size = new System.Drawing.Size(120, 30);
            label_PrevButton.TabIndex = 45;
            label_PrevButton.Text = "Prev";
            label_PrevButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label_PrevButton.Click += label_PrevButton_Click;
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
            // SysfolderSettingUserControl
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.Color.Transparent;
            Controls.Add(pictureBox1);
            Controls.Add(label_NextButton);
            Controls.Add(label_PrevButton);
            Controls.Add(panel1);
            Controls.Add(label_Title);
            ForeColor = System.Drawing.SystemColors.Window;
            Name = "SysfolderSettingUserControl";
            Size = new System.Drawing.Size(800, 450);
            Load += SysfolderSettingUserControl_Load;
            Leave += SysfolderSettingUserControl_Leave;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox_CustomPathCheckbox).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox_DefaultPathCheckbox).EndInit();
            panel_SysfolderPath.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }

        #endregion 

        private System.Windows.Forms.Label label_Title;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Label label_sysfolderError;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel_SysfolderPath;
        private System.Windows.Forms.Label label_PdConfirmError;
        private System.Windows.Forms.Label label_CustomPath;
        private System.Windows.Forms.PictureBox pictureBox_CustomPathCheckbox;
        private System.Windows.Forms.Label label_DefaultPath;
        private System.Windows.Forms.PictureBox pictureBox_DefaultPathCheckbox;
        private System.Windows.Forms.Label label_SysfolderPath;
        private System.Windows.Forms.Label label_NextButton;
        private System.Windows.Forms.Label label_PrevButton;
        private System.Windows.Forms.Label label_ChangeSysfolderButton;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}

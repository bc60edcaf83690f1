/*
 * Runs a system folder move as soon as the dialog appears, keeping the UI responsive while the
 * work runs on a pool thread. MoveSysfolder checks the new path, stores it, copies the old
 * folder's content, calls CloudpcBusiness.UpdateSysFolder and removes the old folder last. The
 * close icon stays hidden unless a step fails. On success the dialog closes itself; on failure it
 * swaps the marquee bar for the exception message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Manager;
using IxdaLin.Properties;

namespace IxdaLin.UI.SubView.FormDialog
{
    /// <summary>
    /// Moves the system folder to a new path while it is shown: copies the old folder's content,
    /// saves the new path (which re-indexes it) and then removes the old folder. It closes itself
    /// when done; on an error it keeps the old folder, shows the reason and waits to be closed.
    /// </summary>
    public class FileProcessingDialog : BasicForm
    {
        private string oldSysfolder;
        private string newSysfolder;

        private Label label_Title;
        private Label label_Info;
        private ProgressBar progressBar_Processing;
        private PictureBox pictureBox_Close;

        public FileProcessingDialog(BasicForm parent, string title, string info, string oldSysfolder, string newSysfolder)
        {
            InitializeComponent();
            Owner = parent;
            this.oldSysfolder = oldSysfolder;
            this.newSysfolder = newSysfolder;
            label_Title.Text = title;
            label_Info.Text = info;
            label_Title.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_Info.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
        }

        private async void FileProcessingDialog_Shown(object sender, EventArgs e)
        {
            try
            {
                // Task.Run keeps the file work off the UI thread, and the await resumes on the UI
                // thread, so Close and the control updates in the catch run there. Exceptions
                // thrown inside MoveSysfolder arrive in this catch.
                await Task.Run(() => MoveSysfolder());
                Close();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                progressBar_Processing.Visible = false;
                label_Info.Text = ex.Message;
                pictureBox_Close.Visible = true;
            }
        }

        private void MoveSysfolder()
        {
            // A folder cannot be moved into itself: the copy would include its own target, and
            // removing the old folder would remove the new one with it.
            if ((newSysfolder + Resources.PathSeparatorChar).StartsWith(oldSysfolder + Resources.PathSeparatorChar))
            {
                // Appending the separator to both paths makes equal paths and subfolders match but
                // not siblings. With old D, new D+sep+B becomes D+sep+B+sep, which starts with
                // D+sep and is rejected; new DB becomes DB+sep, which does not, so it passes.
                throw new ArgumentException(string.Format(strings.ErrorMsgInvalidPELRAVELCloudDirectory, newSysfolder));
            }
            SysfolderSettingHelper.Instance.TestSysFolderPath(newSysfolder);

            SysfolderSettingHelper.Instance.SetSysFolderPath(newSysfolder);
            // Checked once so that a missing old folder skips both the copy and the delete, while
            // the new path is still applied.
            bool oldExists = Directory.Exists(oldSysfolder);
            if (oldExists)
            {
                new FileBusiness().CopyFilesRecursively(oldSysfolder, newSysfolder);
            }
            new CloudpcBusiness().UpdateSysFolder(newSysfolder);
            if (oldExists)
            {
                // Reached only after the copy and UpdateSysFolder returned, so a failure in either
                // leaves the old folder in place.
                Directory.Delete(oldSysfolder, true);
            }
        }

        private void pictureBox_Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void label_Title_MouseDown(object sender, MouseEventArgs e)
        {
            PerformDragForm(sender, e);
        }

        private void InitializeComponent()
        {
            this.label_Title = new Label();
            this.label_Info = new Label();
            this.progressBar_Processing = new ProgressBar();
            this.pictureBox_Close = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).BeginInit();
            this.SuspendLayout();
            // 
            // label_Title
            // 
            this.label_Title.BackColor = Color.Transparent;
            this.label_Title.Font = new Font(strings.UIDefaultFont, 12F, FontStyle.Bold);
            this.label_Title.Location = new Point(20, 12);
            this.label_Title.Name = "label_Title";
            this.label_Title.Size = new Size(400, 28);
            this.label_Title.TextAlign = ContentAlignment.MiddleLeft;
            this.label_Title.MouseDown += new MouseEventHandler(this.label_Title_MouseDown);
            // 
            // pictureBox_Close
            // 
            this.pictureBox_Close.BackColor = Color.Transparent;
            this.pictureBox_Close.Cursor = Cursors.Hand;
            this.pictureBox_Close.Image = Resources.window_btn__close_nor;
            this.pictureBox_Close.Location = new Point(436, 4);
            this.pictureBox_Close.Name = "pictureBox_Close";
            this.pictureBox_Close.Size = new Size(12, 12);
            this.pictureBox_Close.TabStop = false;
            this.pictureBox_Close.Visible = false;
            this.pictureBox_Close.Click += new EventHandler(this.pictureBox_Close_Click);
            // 
            // label_Info
            // 
            this.label_Info.BackColor = Color.Transparent;
            this.label_Info.Font = new Font(strings.UIDefaultFont, 9F);
            this.label_Info.Location = new Point(20, 50);
            this.label_Info.Name = "label_Info";
            this.label_Info.Size = new Size(420, 60);
            this.label_Info.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // progressBar_Processing
            // 
            this.progressBar_Processing.Location = new Point(40, 120);
            this.progressBar_Processing.MarqueeAnimationSpeed = 30;
            this.progressBar_Processing.Name = "progressBar_Processing";
            this.progressBar_Processing.Size = new Size(380, 12);
            this.progressBar_Processing.Style = ProgressBarStyle.Marquee;
            // 
            // FileProcessingDialog
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = SystemColors.WindowText;
            this.BackgroundImage = Resources.panel_bg;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(460, 160);
            this.Controls.Add(this.pictureBox_Close);
            this.Controls.Add(this.progressBar_Processing);
            this.Controls.Add(this.label_Info);
            this.Controls.Add(this.label_Title);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "FileProcessingDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Shown += new EventHandler(this.FileProcessingDialog_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).EndInit();
            this.ResumeLayout(false);
        }
    }
}

/*
 * Shows one account's details and lets the user edit its name, note and profile image, change its
 * password, delete the account, show a QR login code and manage the account's authorized devices.
 * SetCurrentUserid is the entry point: it stores the user id and Uservo that every later action
 * reads, then fills the fields, the online state, the usage value, the device table and the image.
 * The device table is rebuilt by ReloadDevicesList, and deviceStatusLabels maps each device id to
 * its row label so that single rows can be updated. Connection and IP-change callbacks registered
 * on Load are marshalled onto the UI thread with BeginInvoke before they refresh the state labels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;
using IxdaLin.UI.SubView.FormDialog;
using IxdaLin.Utils;

namespace IxdaLin.UI.SubView
{
    public class ManageAccountUserControl : MainSubUserControl, WebsocketClientChangedObserver , NetworkChangedObserver
    {
        /// <summary>
        /// Table shown inside panel_DevicesVals; ReloadDevicesList replaces it with a new one on
        /// each rebuild.
        /// </summary>
        private TableLayoutPanel devicesTablePanel;
        /// <summary>
        /// Set by SetCurrentUserid before the user lookup, so it keeps the new id even when that
        /// lookup fails.
        /// </summary>
        private string currentUserid;
        /// <summary>
        /// Record loaded by SetCurrentUserid. It stays null, or keeps the previous account's
        /// record, when the lookup returns null; ReloadOnlineStatus and SaveAccount read it.
        /// </summary>
        private Uservo currentUservo;
        private readonly UserBusiness ubiz;

        /// <summary>
        /// True only after a file was picked and resized in EditProfileimg; SaveAccount stores the
        /// shown image only while this is set.
        /// </summary>
        private bool profileImgSelected = false;

        /// <summary>
        /// Base row height in pixels, used for the table height, the row style and the label
        /// heights.
        /// </summary>
        private static int TableRowHeight = 40;
        private IContainer components;
        private TextBox textBox_Note;
        private TextBox textBox_Name;
        private Label label_Note;
        private Label label_Name;
        private Label label_Pd;
        private Label label_Account;
        private Label label_Title;
        private Label label_AccountVal;
        private OpenFileDialog openFileDialog_Profileimg;
        private Label label_UsageTitle;
        private Label label_UsageValue;
        private PictureBox pictureBox_BackButton;
        private Panel panel_LabelName;
        private Label label_Devices;
        private Label label_State;
        private Panel panel1;
        private PictureBox pictureBox_ProfileImage;
        private Label label_StateValue;
        private Panel panel_Name;
        private Panel panel_Note;
        private Panel panel_DevicesVals;
        private Label label_DevicesVal;
        private Label label_ProfileImgButton;
        private Label label_GenerateQRCodeButton;
        private Label label_EditPdButton;
        private Label label_DeleteAccountButton;
        private Label label_SaveButton;

        /// <summary>
        /// Maps a device id (did) to the label in its row's first column. If two auth records share
        /// a did, the later row's label wins.
        /// </summary>
        private Dictionary<string, Label> deviceStatusLabels = new Dictionary<string, Label>();
        /// <summary>
        /// Holds the client IP tooltips of the device labels; ReloadDevicesList empties it with the old table.
        /// </summary>
        private readonly ToolTip deviceToolTip = new ToolTip();

        /// <summary>
        /// InitializeComponent must run first because localization and theming write to the
        /// controls it creates.
        /// </summary>
        public ManageAccountUserControl(MainUserControl parent) : base(parent)
        {
            InitializeComponent();
            PerformLocalization();
            RenderUITheme();
            ubiz = new UserBusiness();
        }

        /// <summary>
        /// Texts come from the strings resource; field captions get a trailing colon, button texts
        /// do not.
        /// </summary>
        public override void PerformLocalization()
        {
            this.label_Title.Text = strings.Account_ManageAccountTitleLabel;
            this.label_Account.Text = strings.Account + ":";
            this.label_Pd.Text = strings.Account_PdLabel + ":";
            this.label_Name.Text = strings.Account_NameLabel + ":";
            this.label_Note.Text = strings.Account_NoteLabel + ":";
            this.label_UsageTitle.Text = strings.Account_UsageLabel + ":";
            this.label_State.Text = strings.Account_StateLabel + ":";
            this.label_Devices.Text = strings.Account_DevicesLabel + ":";
            this.label_ProfileImgButton.Text = strings.Account_EditProfileimgButton;
            this.label_EditPdButton.Text = strings.Account_EditPdButton;
            this.label_DeleteAccountButton.Text = strings.Account_DeleteAccountButton;
            this.label_GenerateQRCodeButton.Text = strings.Account_QRCodeButton;
            this.label_SaveButton.Text = strings.Account_SaveButton;
        }

        /// <summary>
        /// Applies the theme helpers, a fixed 11 pt caption font, and resource colors: header color
        /// for captions, text color for value labels.
        /// </summary>
        public override void RenderUITheme()
        {
            ThemeManager theme = ThemeManager.Instance;
            theme.SetTextBoxTheme(this.textBox_Name);
            theme.SetTextBoxTheme(this.textBox_Note);
            theme.SetLabelButtonHelper(label_ProfileImgButton, "b3");
            theme.SetLabelButtonHelper(label_EditPdButton, "b3");
            theme.SetLabelButtonHelper(label_DeleteAccountButton, "b3");
            theme.SetLabelButtonHelper(label_GenerateQRCodeButton, "b4");
            theme.SetLabelButtonHelper(label_SaveButton, "b4");

            float defaultFontSize = 11;
            theme.FixLabelFont(this.label_Title, defaultFontSize);
            theme.FixLabelFont(this.label_Account, defaultFontSize);
            theme.FixLabelFont(this.label_Pd, defaultFontSize);
            theme.FixLabelFont(this.label_Name, defaultFontSize);
            theme.FixLabelFont(this.label_Note, defaultFontSize);
            theme.FixLabelFont(this.label_UsageTitle, defaultFontSize);
            theme.FixLabelFont(this.label_State, defaultFontSize);
            theme.FixLabelFont(this.label_Devices, defaultFontSize);

            panel_Name.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
            panel_Note.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
            label_Title.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_Account.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_Pd.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_Name.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_Note.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_UsageTitle.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_State.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_Devices.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label_AccountVal.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_StateValue.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_UsageValue.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
        }

        /// <summary>
        /// Called by the parent view to show an account. If the id has no record, an error dialog
        /// is shown and the fields keep their earlier values.
        /// </summary>
        public void SetCurrentUserid(string userid)
        {
            currentUserid = userid;
            label_AccountVal.Text = userid;
            UserBusiness ubiz = new UserBusiness();
            Uservo uservo = ubiz.GetUservoByUserid(userid);
            if (uservo == null)
            {
                using (AlertFormDialog alert = new AlertFormDialog(GetBasicForm(), strings.Dialog_ErrorTitle, string.Format(strings.ErrorMsgUseridNotExists, userid)))
                {
                    alert.ShowDialog(GetBasicForm());
                }
                return;
            }
            currentUservo = uservo;

            textBox_Name.Text = uservo.username;
            textBox_Note.Text = uservo.note;
            // These steps read currentUservo, so they must come after it is assigned above.
            ReloadOnlineStatus();
            string diskUsedStr = DataUsageUtil.ToReadableSize(uservo.diskused);
            label_UsageValue.Text = diskUsedStr;
            ReloadDevicesList();

            // Cleared before loading the stored image, so a file picked for an earlier account is
            // not saved under this one.
            profileImgSelected = false;
            LoadUservoimg();
        }

        /// <summary>
        /// Shows online only when the WebSocketServer reports the user online and NetUtils.GetMyIP
        /// returns a non-empty address; a null or empty IP always shows offline.
        /// </summary>
        public void ReloadOnlineStatus()
        {
            if (currentUservo != null)
            {
                bool serverAvailable = !string.IsNullOrEmpty(NetUtils.GetMyIP());

                bool isLogin = WebSocketServer.Instance.IsOnline(currentUservo.userid);
                label_StateValue.Text = isLogin && serverAvailable ? strings.Account_OnlineState : strings.Account_OfflineState;
            }
            else
                logger.Error("currentUservo is null");
        }

        /// <summary>
        /// Rebuilds the device table from scratch. The old table is removed from the panel first,
        /// otherwise each reload would stack another docked table, and disposed with its labels.
        /// </summary>
        public void ReloadDevicesList()
        {
            // A new map replaces the old one because the old table and its labels are disposed
            // below.
            deviceStatusLabels = new Dictionary<string, Label>();
            // Drops the tooltips attached to the labels of the table that is about to be removed.
            deviceToolTip.RemoveAll();
            if (devicesTablePanel != null)
            {
                panel_DevicesVals.Controls.Remove(devicesTablePanel);
                devicesTablePanel.Dispose();
            }

            // The new table is capped at 70 pixels high; rows beyond that scroll.
            devicesTablePanel = InitTable(panel_DevicesVals, 70);
            List<Userauth> authList = ubiz.GetUserDevices(currentUservo.userid);
            // Server availability is computed once here and used for every row.
            bool serverAvailable = !string.IsNullOrEmpty(NetUtils.GetMyIP());

            foreach (Userauth auth in authList)
            {
                AddRow(auth, serverAvailable);
            }
        }

        private void titleLabel_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// From here on the WebSocketServer and ServicesManager may call connectionStatusChanged
        /// and NetworkIPAddrChanged; both are registered under this type's name.
        /// </summary>
        private void ManageAccountUserControl_Load(object sender, EventArgs e)
        {
            logger.Debug("ManageAccountUserControl_Load");
            WebSocketServer.Instance.AddWebsocketClientChangedObserver(GetType().Name, this);

            ServicesManager.Instance.AddNetworkChangedObserver(GetType().Name, this);
        }

        private void button_GenerateQRCode_Click(object sender, EventArgs e)
        {
            GenerateQRCode();
        }

        private void GenerateQRCode()
        {
            Cloudpc cloudpc = new CloudpcBusiness().GetCloudpc();
            if (cloudpc != null)
            {
                var qrcodekey = QRCodeLoginManager.Instance.CreateQRCodeKey(currentUserid);
                string url = "";
                if (!string.IsNullOrEmpty(cloudpc.cloudpcid))
                {
                    url = $"https://{cloudpc.host}:{cloudpc.port}/qrcodeLogin.html?cloudpcid={cloudpc.cloudpcid}&qrcodekey={qrcodekey}";
                }
                else
                {
                    url = $"https://{cloudpc.host}:{cloudpc.port}/qrcodeLogin.html?qrcodekey={qrcodekey}";
                }
                // The account is looked up again; if it no longer exists, the error is logged and
                // no dialog is shown.
                Uservo uservoModel = ubiz.GetUservoByUserid(currentUserid);
                if (uservoModel == null)
                {
                    logger.Error("userid not exist:" + currentUserid);
                    return;
                }
                using (QRCodeFormDialog qrcode = new QRCodeFormDialog(GetBasicForm(), uservoModel.userid, url))
                {
                    qrcode.ShowDialog(GetBasicForm());
                }
            }
        }

        private void button_DeleteAccount_Click(object sender, EventArgs e)
        {
            DeleteAccount();
        }

        /// <summary>
        /// The account is deleted and the view goes back to the account list only if the user
        /// confirms; cancelling leaves this view as it is.
        /// </summary>
        private void DeleteAccount()
        {
            using (ConfirmFormDialog form = new ConfirmFormDialog(GetBasicForm(), strings.Dialog_ConfirmTitle, strings.Account_DeleteAccountHint))
            {
                form.ShowDialog();
                if (form.GetConfirmResult())
                {
                    UserBusiness ubiz = new UserBusiness();
                    ubiz.DeleteUserByUserid(currentUserid);

                    mainUserControl.SwitchToAccountView();
                }
            }
        }

        private void textBox_Name_Leave(object sender, EventArgs e)
        {
        }

        private void textBox_Note_Leave(object sender, EventArgs e)
        {
        }

        private void button_ProfileImg_Click(object sender, EventArgs e)
        {
            EditProfileimg();
        }

        /// <summary>
        /// Needs a current user id. The picked file is checked against the size limit in Resources,
        /// resized to 120×120 to match the picture box, and only shown; nothing is stored until
        /// SaveAccount runs. Any failure shows its message in an alert and leaves
        /// profileImgSelected unchanged.
        /// </summary>
        private void EditProfileimg()
        {
            if (string.IsNullOrEmpty(currentUserid))
            {
                logger.Debug("openFileDialog_Profileimg ShowDialog DialogResult failed!");
                return;
            }

            if (openFileDialog_Profileimg.ShowDialog() == DialogResult.OK)
            {
                logger.Debug("openFileDialog_Profileimg, filename:" + openFileDialog_Profileimg.FileName);

                string filepath = openFileDialog_Profileimg.FileName;
                FileInfo fileinfo = new FileInfo(filepath);
                logger.Debug($"{fileinfo.Name}, {fileinfo.Length}, {fileinfo.Extension}");
                try
                {
                    // MaxProfileimgSize is a resource string that is converted to int here; the
                    // file length in bytes must not exceed it.
                    if (fileinfo.Length > Convert.ToInt32(Resources.MaxProfileimgSize))
                    {
                        // Thrown so that the catch below shows the size message in the same alert
                        // used for unreadable images.
                        throw new ArgumentException(strings.ErrorHintProfileimgTooLarge);
                    }

                    Bitmap resized = ImageUtil.GetResizedImageFromFile(filepath, 120, 120);
                    pictureBox_ProfileImage.BackgroundImage = resized;
                    if (resized != null)
                    {
                        DeleteObject(resized.GetHbitmap());
                    }

                    profileImgSelected = true;
                }
                catch (ArgumentException ex)
                {
                    using (AlertFormDialog alert = new AlertFormDialog(GetBasicForm(), strings.Account_InvalidProfileimgHint, ex.Message))
                    {
                        alert.ShowDialog(GetBasicForm());
                    }
                }
                catch (Exception ex)
                {
                    using (AlertFormDialog alert = new AlertFormDialog(GetBasicForm(), strings.Account_InvalidProfileimgHint, ex.Message))
                    {
                        alert.ShowDialog(GetBasicForm());
                    }
                }
            }
            else
            {
                logger.Error("openFileDialog_Profileimg ShowDialog DialogResult failed!");
            }
        }

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// The default picture is set first, so a missing record or a decode error leaves the
        /// default shown. The decoded source is disposed after a resized 120×120 copy is made.
        /// </summary>
        private void LoadUservoimg()
        {
            pictureBox_ProfileImage.BackgroundImage = Resources.pic_defauit_l;
            Uservoimg uservoimg = ubiz.GetUservoimg(currentUserid);
            if (uservoimg != null)
            {
                try
                {
                    using (Bitmap raw = ImageUtil.GetImageFromByteArray(uservoimg.raw))
                    {
                        pictureBox_ProfileImage.BackgroundImage = ImageUtil.ResizeImage(raw, 120, 120);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
            else
            {
                logger.Error("Uservoimg does not exists! userid:" + currentUserid);
            }
        }

        private void button_EditPd_Click(object sender, EventArgs e)
        {
            using (EditPdFormDialog form = new EditPdFormDialog(GetBasicForm(), currentUserid))
            {
                form.ShowDialog(GetBasicForm());
            }
        }

        private void button_Save_Click(object sender, EventArgs e)
        {
            SaveAccount();
        }

        /// <summary>
        /// A name that is blank after trimming falls back to the stored username; the note is saved
        /// as typed. After the database update the cached Uservo is updated too. The image is
        /// reloaded from storage, so the picture box then shows what was stored. Any exception is
        /// logged and its message shown in an error alert.
        /// </summary>
        private void SaveAccount()
        {
            try
            {
                textBox_Name.Text = textBox_Name.Text.Trim();
                if (string.IsNullOrEmpty(textBox_Name.Text))
                {
                    textBox_Name.Text = currentUservo.username;
                }

                UserBusiness ubiz = new UserBusiness();
                ubiz.UpdateUserByUserid(currentUserid, textBox_Name.Text, textBox_Note.Text);
                currentUservo.username = textBox_Name.Text;
                currentUservo.note = textBox_Note.Text;
                DateTime now = DateTime.UtcNow;
                // Whatever is displayed is stored as png, but only when the user picked a new file
                // in this session.
                Image img = pictureBox_ProfileImage.BackgroundImage;
                if (img != null && profileImgSelected)
                {
                    ubiz.InsertOrUpdateUservoimg(currentUserid, "png", now, img, null);
                }

                LoadUservoimg();
                using (AlertFormDialog alert = new AlertFormDialog(GetBasicForm(), strings.Dialog_HintTitle, strings.Account_SaveSuccessHint))
                {
                    alert.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                using (AlertFormDialog alert = new AlertFormDialog(GetBasicForm(), strings.Dialog_ErrorTitle, ex.Message))
                {
                    alert.ShowDialog();
                }
            }
        }

        private void pictureBox_ProfileImage_Click(object sender, EventArgs e)
        {

        }

        private void pictureBox_BackButton_Click(object sender, EventArgs e)
        {
            mainUserControl.SwitchToAccountView();
        }

        private void label_Note_Click(object sender, EventArgs e)
        {

        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void textBox_Name_TextChanged(object sender, EventArgs e)
        {

        }

        private void panel_Note_Paint(object sender, PaintEventArgs e)
        {

        }

        private void label_DevicesVal_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Creates an empty three-column table docked at the top of the parent panel. MaximumSize
        /// (0, height) caps only the height, so its width is not limited.
        /// </summary>
        TableLayoutPanel InitTable(Panel parentPanel, int height)
        {
            TableLayoutPanel tablePanel = new TableLayoutPanel();
            tablePanel.MaximumSize = new Size(0, height);
            // Horizontal scrolling is switched off while AutoScroll is off; AutoScroll is then
            // turned back on so that only vertical scrolling stays.
            tablePanel.AutoScroll = false;
            tablePanel.HorizontalScroll.Enabled = false;
            tablePanel.HorizontalScroll.Visible = false;
            tablePanel.HorizontalScroll.Maximum = 0;
            tablePanel.AutoScroll = true;
            tablePanel.BackColor = Color.Transparent;
            tablePanel.Dock = DockStyle.Top;
            parentPanel.Controls.Add(tablePanel);

            tablePanel.ColumnCount = 3;
            // RowCount is still 0 here, so the table starts at zero height; AddRow grows it.
            tablePanel.Height = TableRowHeight * tablePanel.RowCount;
            // The columns are 175 px for the device label, 65 px for the date and 10 px for the
            // delete mark, 250 px in all, inside the 285 px panel.
            tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 175));
            tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 65));
            tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10));
            return tablePanel;
        }

        /// <summary>
        /// Appends one row per auth record. The height grows by 44 px per row (40 plus 4): one row
        /// gives 44, and two rows give 88, which the 70 px cap from InitTable limits, so the table
        /// scrolls. Errors are logged and that row is skipped.
        /// </summary>
        private void AddRow(Userauth auth, bool isServerAvailable)
        {
            try
            {
                devicesTablePanel.RowCount += 1;
                devicesTablePanel.Height = devicesTablePanel.RowCount * (TableRowHeight + 4);

                devicesTablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, TableRowHeight));


                int RowIndex = devicesTablePanel.RowCount - 1;

                // A device counts as online only if its own connection is live and the server has
                // an IP, as in ReloadOnlineStatus.
                bool online = WebSocketServer.Instance.IsOnline(auth.userid, auth.did);
                string stateStr = (online && isServerAvailable) ? strings.Account_OnlineState : strings.Account_OfflineState;
                var clientIP = WebSocketServer.Instance.GetClientIP(auth.userid, auth.did);
                string deviceText = $"{auth.devicename}({stateStr})";
                // The client IP becomes this label's tooltip; a null IP leaves the label without a
                // tooltip.
                Label deviceLabel = CreateTableLabel(deviceText, 175, ContentAlignment.MiddleLeft, clientIP);
                devicesTablePanel.Controls.Add(deviceLabel, 0, RowIndex);
                // Kept so that UpdateDeviceStatLabel can change this row's text without rebuilding
                // the table.
                deviceStatusLabels[auth.did] = deviceLabel;
                // The creation date is converted to local time and shown as month/day.
                devicesTablePanel.Controls.Add(CreateTableLabel(DateTimeUtil.ToStr(auth.cdate.ToLocalTime(), "MM/dd"), 65, ContentAlignment.MiddleRight), 1, RowIndex);
                devicesTablePanel.Controls.Add(CreateDeleteDeviceItem("X", 10, auth, ContentAlignment.MiddleRight), 2, RowIndex);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// 动态生成一个Label
        private Label CreateTableLabel(string labelText, int width, ContentAlignment align = ContentAlignment.MiddleCenter,string tooltipTxt=null)
        {
            // With AutoSize on, the label sizes itself to its text, so the Width and Height given
            // here act only as starting values. A tooltip is attached only when text is passed,
            // which in this class is the device column.
            Label label = new Label()
            {
                Text = labelText,
                ForeColor = System.Drawing.Color.Black,
                Width = width,
                Height = TableRowHeight-20,
                TextAlign = align,
                AutoSize = true,
                Font = new Font(strings.UIDefaultFont, 10)
            };
            if (tooltipTxt!=null )
            {
                deviceToolTip.SetToolTip(label, tooltipTxt);
            }
            return label;
        }
        /// 动态生成一个Label
        private Label CreateDeleteDeviceItem(string labelText, int width, Userauth userauth, ContentAlignment align = ContentAlignment.MiddleCenter)
        {
            // Same label style as CreateTableLabel, plus a hand cursor. The Userauth is kept in
            // Tag so the click handler knows which device to delete.
            Label label = new Label()
            {
                Text = labelText,
                ForeColor = System.Drawing.Color.Black,
                Width = width,
                Height = TableRowHeight-20,
                TextAlign = align,
                AutoSize = true,
                Font = new Font(strings.UIDefaultFont, 10),
                Cursor = System.Windows.Forms.Cursors.Hand
            };
            label.Click += ClickDeleteDeviceButton;
            label.Tag = userauth;
            return label;
        }

        /// <summary>
        /// Reads the Userauth back from the clicked label's Tag and requires a userid and a did.
        /// After confirmation it deletes the stored authorization, disconnects that device's live
        /// client and rebuilds the table, which also disposes the label that was clicked.
        /// </summary>
        private void ClickDeleteDeviceButton(object sender, EventArgs e)
        {
            try
            {
                Userauth userauth = (Userauth)((Control)sender).Tag;
                if (userauth != null && !string.IsNullOrEmpty(userauth.userid) && !string.IsNullOrEmpty(userauth.did))
                {
                    using (ConfirmFormDialog form = new ConfirmFormDialog(GetBasicForm(), strings.Dialog_ConfirmTitle, strings.Account_DeleteUserauthHint))
                    {
                        form.ShowDialog();
                        if (form.GetConfirmResult())
                        {
                            ubiz.DeleteUserUserauth(userauth.userid, userauth.did);
                            WebSocketServer.Instance.KickClientByUseridAndDid(userauth.userid, userauth.did);

                            ReloadDevicesList();
                        }
                    }
                }
                else
                {
                    logger.Error("userauth userid or did is empty!");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// May be called off the UI thread; BeginInvoke queues the refresh on the control's thread
        /// and returns without waiting.
        /// </summary>
        public void connectionStatusChanged(string userid, string did, bool online)
        {
            logger.Debug("connectionStatusChanged");

            this.BeginInvoke(new MethodInvoker(() =>
            {
                // Runs before the refresh steps below, which read localized strings.
                LoadCurrentCultureInfo();

                ReloadOnlineStatus();
                UpdateDeviceStatLabel(userid, did);
            }));
        }

        public void NetworkAvailabilityChanged(NetworkAvailabilityEventArgs e)
        {

        }

        /// <summary>
        /// An IP change affects server availability for every row, so the whole device table is
        /// rebuilt rather than single labels being updated.
        /// </summary>
        public void NetworkIPAddrChanged(string newip)
        {
            this.BeginInvoke(new MethodInvoker(() =>
            {
                LoadCurrentCultureInfo();
                ReloadOnlineStatus();
                ReloadDevicesList();
            }));
        }

        /// <summary>
        /// After the action and its dialogs return, waits 100 ms on the UI thread and then sets the
        /// button back to its normal image. The other label-button handlers below follow the same
        /// pattern.
        /// </summary>
        private async void label_ProfileImgButton_Click(object sender, EventArgs e)
        {
            EditProfileimg();
            await Task.Delay(100);
            label_ProfileImgButton.Image = Resources.btn_b3_normal;
        }

        private async void label_EditPdButton_Click(object sender, EventArgs e)
        {
            using (EditPdFormDialog form = new EditPdFormDialog(GetBasicForm(), currentUserid))
            {
                form.ShowDialog(GetBasicForm());
            }
            await Task.Delay(100);
            label_EditPdButton.Image = Resources.btn_b3_normal;
        }

        private async void label_GenerateQRCodeButton_Click(object sender, EventArgs e)
        {
            GenerateQRCode();
            await Task.Delay(100);
            label_GenerateQRCodeButton.Image = Resources.btn_b4_normal;
        }

        private async void label_DeleteAccountButton_Click(object sender, EventArgs e)
        {
            DeleteAccount();
            await Task.Delay(100);
            label_DeleteAccountButton.Image = Resources.btn_b3_normal;
        }

        private async void label_SaveButton_Click(object sender, EventArgs e)
        {
            SaveAccount();
            await Task.Delay(100);
            label_SaveButton.Image = Resources.btn_b4_normal;
        }

        /// <summary>
        /// The back button swaps images: mouse enter and mouse up show the over image, mouse down
        /// shows the pre image, and mouse leave shows the normal one.
        /// </summary>
        private void pictureBox_BackButton_MouseEnter(object sender, EventArgs e)
        {
            pictureBox_BackButton.Image = Resources.btn_back_over;
        }

        private void pictureBox_BackButton_MouseDown(object sender, MouseEventArgs e)
        {
            pictureBox_BackButton.Image = Resources.btn_back_pre;
        }

        private void pictureBox_BackButton_MouseUp(object sender, MouseEventArgs e)
        {
            pictureBox_BackButton.Image = Resources.btn_back_over;
        }

        private void pictureBox_BackButton_MouseLeave(object sender, EventArgs e)
        {
            pictureBox_BackButton.Image = Resources.btn_back_nor;
        }

        /// <summary>
        /// A null did and another account's device are ignored. An unknown did (a new device) or a
        /// missing record (a removed device) triggers a full rebuild. Otherwise only the row's text
        /// and tooltip change.
        /// </summary>
        public void UpdateDeviceStatLabel(string userid, string did)
        {
            try
            {
                if (did == null || userid != currentUserid)
                    return;

                // A did with no row means a device not yet in the table, so the table is rebuilt
                // instead of a single label being patched.
                if (!deviceStatusLabels.ContainsKey(did))
                {
                    ReloadDevicesList();
                    return;
                }
                // The record is read again because the device may have been removed since the
                // table was built.
                Userauth userauth = ubiz.GetUserauthByUserIDAndDid(userid, did);
                if (userauth == null)
                {
                    ReloadDevicesList();
                    return;
                }

                Label deviceLabel = deviceStatusLabels[did];
                bool serverAvailable = !string.IsNullOrEmpty(NetUtils.GetMyIP());
                bool online = WebSocketServer.Instance.IsOnline(userid, did);
                // Uses the same online rule as AddRow, so an updated row and a rebuilt row show
                // the same state.
                string stateStr = (online && serverAvailable) ? strings.Account_OnlineState : strings.Account_OfflineState;
                var clientIP = WebSocketServer.Instance.GetClientIP(userauth.userid, userauth.did);
                string deviceText = $"{userauth.devicename}({stateStr})";
                deviceLabel.Text = deviceText;

                // The tooltip is replaced with the current client IP at each status change.
                deviceToolTip.SetToolTip(deviceLabel, clientIP);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// The device tooltip is not part of components, so it is disposed on its own when
        /// disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            if (disposing)
            {
                deviceToolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the fixed child controls, sets their fonts, images, positions and sizes, and
        /// wires their event handlers. Layout is suspended on the panels and on this control while
        /// they are built, then resumed at the end. The device table is not created here;
        /// ReloadDevicesList adds it at run time.
        /// </summary>
        private void InitializeComponent()
        {
            this.openFileDialog_Profileimg = new System.Windows.Forms.OpenFileDialog();
            this.label_ProfileImgButton = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label_GenerateQRCodeButton = new System.Windows.Forms.Label();
            this.label_EditPdButton = new System.Windows.Forms.Label();
            this.label_DeleteAccountButton = new System.Windows.Forms.Label();
            this.label_SaveButton = new System.Windows.Forms.Label();
            this.panel_DevicesVals = new System.Windows.Forms.Panel();
            this.label_DevicesVal = new System.Windows.Forms.Label();
            this.panel_Name = new System.Windows.Forms.Panel();
            this.textBox_Name = new System.Windows.Forms.TextBox();
            this.panel_Note = new System.Windows.Forms.Panel();
            this.textBox_Note = new System.Windows.Forms.TextBox();
            this.label_StateValue = new System.Windows.Forms.Label();
            this.label_AccountVal = new System.Windows.Forms.Label();
            this.label_UsageValue = new System.Windows.Forms.Label();
            this.panel_LabelName = new System.Windows.Forms.Panel();
            this.label_Devices = new System.Windows.Forms.Label();
            this.label_State = new System.Windows.Forms.Label();
            this.label_Account = new System.Windows.Forms.Label();
            this.label_Pd = new System.Windows.Forms.Label();
            this.label_Name = new System.Windows.Forms.Label();
            this.label_UsageTitle = new System.Windows.Forms.Label();
            this.label_Note = new System.Windows.Forms.Label();
            this.pictureBox_BackButton = new System.Windows.Forms.PictureBox();
            this.pictureBox_ProfileImage = new System.Windows.Forms.PictureBox();
            this.label_Title = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel_DevicesVals.SuspendLayout();
            this.panel_Name.SuspendLayout();
            this.panel_Note.SuspendLayout();
            this.panel_LabelName.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_BackButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_ProfileImage)).BeginInit();
            this.SuspendLayout();
            // 
            // label_ProfileImgButton
            // 
            this.label_ProfileImgButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_ProfileImgButton.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_ProfileImgButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_ProfileImgButton.Image = global::IxdaLin.Properties.Resources.btn_b3_normal;
            this.label_ProfileImgButton.Location = new System.Drawing.Point(31, 192);
            this.label_ProfileImgButton.Name = "label_ProfileImgButton";
            this.label_ProfileImgButton.Size = new System.Drawing.Size(120, 30);
            this.label_ProfileImgButton.TabIndex = 41;
            this.label_ProfileImgButton.Text = "Profileimg";
            this.label_ProfileImgButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_ProfileImgButton.Click += new System.EventHandler(this.label_ProfileImgButton_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label_GenerateQRCodeButton);
            this.panel1.Controls.Add(this.label_EditPdButton);
            this.panel1.Controls.Add(this.label_DeleteAccountButton);
            this.panel1.Controls.Add(this.label_SaveButton);
            this.panel1.Controls.Add(this.panel_DevicesVals);
            this.panel1.Controls.Add(this.panel_Name);
            this.panel1.Controls.Add(this.panel_Note);
            this.panel1.Controls.Add(this.label_StateValue);
            this.panel1.Controls.Add(this.label_AccountVal);
            this.panel1.Controls.Add(this.label_UsageValue);
            this.panel1.Location = new System.Drawing.Point(259, 63);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(288, 352);
            this.panel1.TabIndex = 33;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // label_GenerateQRCodeButton
            // 
            this.label_GenerateQRCodeButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_GenerateQRCodeButton.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_GenerateQRCodeButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_GenerateQRCodeButton.Image = global::IxdaLin.Properties.Resources.btn_b4_normal;
            this.label_GenerateQRCodeButton.Location = new System.Drawing.Point(126, 29);
            this.label_GenerateQRCodeButton.Name = "label_GenerateQRCodeButton";
            this.label_GenerateQRCodeButton.Size = new System.Drawing.Size(120, 30);
            this.label_GenerateQRCodeButton.TabIndex = 44;
            this.label_GenerateQRCodeButton.Text = "QRCode";
            this.label_GenerateQRCodeButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_GenerateQRCodeButton.Click += new System.EventHandler(this.label_GenerateQRCodeButton_Click);
            // 
            // label_EditPdButton
            // 
            this.label_EditPdButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_EditPdButton.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_EditPdButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_EditPdButton.Image = global::IxdaLin.Properties.Resources.btn_b3_normal;
            this.label_EditPdButton.Location = new System.Drawing.Point(0, 29);
            this.label_EditPdButton.Name = "label_EditPdButton";
            this.label_EditPdButton.Size = new System.Drawing.Size(120, 30);
            this.label_EditPdButton.TabIndex = 43;
            this.label_EditPdButton.Text = "Edit Password";
            this.label_EditPdButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_EditPdButton.Click += new System.EventHandler(this.label_EditPdButton_Click);
            // 
            // label_DeleteAccountButton
            // 
            this.label_DeleteAccountButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_DeleteAccountButton.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_DeleteAccountButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_DeleteAccountButton.Image = global::IxdaLin.Properties.Resources.btn_b3_normal;
            this.label_DeleteAccountButton.Location = new System.Drawing.Point(0, 300);
            this.label_DeleteAccountButton.Name = "label_DeleteAccountButton";
            this.label_DeleteAccountButton.Size = new System.Drawing.Size(120, 30);
            this.label_DeleteAccountButton.TabIndex = 42;
            this.label_DeleteAccountButton.Text = "Delete Account";
            this.label_DeleteAccountButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_DeleteAccountButton.Click += new System.EventHandler(this.label_DeleteAccountButton_Click);
            // 
            // label_SaveButton
            // 
            this.label_SaveButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_SaveButton.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_SaveButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_SaveButton.Image = global::IxdaLin.Properties.Resources.btn_b4_normal;
            this.label_SaveButton.Location = new System.Drawing.Point(126, 300);
            this.label_SaveButton.Name = "label_SaveButton";
            this.label_SaveButton.Size = new System.Drawing.Size(120, 30);
            this.label_SaveButton.TabIndex = 42;
            this.label_SaveButton.Text = "Save";
            this.label_SaveButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_SaveButton.Click += new System.EventHandler(this.label_SaveButton_Click);
            // 
            // panel_DevicesVals
            // 
            this.panel_DevicesVals.AutoScroll = true;
            this.panel_DevicesVals.Controls.Add(this.label_DevicesVal);
            this.panel_DevicesVals.Location = new System.Drawing.Point(0, 208);
            this.panel_DevicesVals.Name = "panel_DevicesVals";
            this.panel_DevicesVals.Size = new System.Drawing.Size(285, 84);
            this.panel_DevicesVals.TabIndex = 35;
            // 
            // label_DevicesVal
            // 
            this.label_DevicesVal.AutoSize = true;
            this.label_DevicesVal.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_DevicesVal.Location = new System.Drawing.Point(0, 0);
            this.label_DevicesVal.MaximumSize = new System.Drawing.Size(225, 0);
            this.label_DevicesVal.Name = "label_DevicesVal";
            this.label_DevicesVal.Size = new System.Drawing.Size(0, 17);
            this.label_DevicesVal.TabIndex = 0;
            this.label_DevicesVal.Visible = false;
            this.label_DevicesVal.Click += new System.EventHandler(this.label_DevicesVal_Click);
            // 
            // panel_Name
            // 
            this.panel_Name.Controls.Add(this.textBox_Name);
            this.panel_Name.Location = new System.Drawing.Point(0, 70);
            this.panel_Name.Name = "panel_Name";
            this.panel_Name.Size = new System.Drawing.Size(246, 25);
            this.panel_Name.TabIndex = 34;
            // 
            // textBox_Name
            // 
            this.textBox_Name.BackColor = System.Drawing.SystemColors.WindowText;
            this.textBox_Name.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox_Name.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.textBox_Name.ForeColor = System.Drawing.SystemColors.Window;
            this.textBox_Name.Location = new System.Drawing.Point(10, 3);
            this.textBox_Name.Name = "textBox_Name";
            this.textBox_Name.Size = new System.Drawing.Size(233, 18);
            this.textBox_Name.TabIndex = 21;
            this.textBox_Name.TextChanged += new System.EventHandler(this.textBox_Name_TextChanged);
            this.textBox_Name.Leave += new System.EventHandler(this.textBox_Name_Leave);
            // 
            // panel_Note
            // 
            this.panel_Note.Controls.Add(this.textBox_Note);
            this.panel_Note.Location = new System.Drawing.Point(0, 106);
            this.panel_Note.Name = "panel_Note";
            this.panel_Note.Size = new System.Drawing.Size(246, 25);
            this.panel_Note.TabIndex = 34;
            this.panel_Note.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_Note_Paint);
            // 
            // textBox_Note
            // 
            this.textBox_Note.BackColor = System.Drawing.SystemColors.WindowText;
            this.textBox_Note.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox_Note.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.textBox_Note.ForeColor = System.Drawing.SystemColors.Window;
            this.textBox_Note.Location = new System.Drawing.Point(10, 3);
            this.textBox_Note.Name = "textBox_Note";
            this.textBox_Note.Size = new System.Drawing.Size(233, 18);
            this.textBox_Note.TabIndex = 22;
            this.textBox_Note.Leave += new System.EventHandler(this.textBox_Note_Leave);
            // 
            // label_StateValue
            // 
            this.label_StateValue.AutoSize = true;
            this.label_StateValue.BackColor = System.Drawing.Color.Transparent;
            this.label_StateValue.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_StateValue.ForeColor = System.Drawing.SystemColors.Window;
            this.label_StateValue.Location = new System.Drawing.Point(2, 178);
            this.label_StateValue.Name = "label_StateValue";
            this.label_StateValue.Size = new System.Drawing.Size(55, 19);
            this.label_StateValue.TabIndex = 31;
            this.label_StateValue.Text = "Online";
            // 
            // label_AccountVal
            // 
            this.label_AccountVal.AutoSize = true;
            this.label_AccountVal.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_AccountVal.ForeColor = System.Drawing.SystemColors.Window;
            this.label_AccountVal.Location = new System.Drawing.Point(7, 3);
            this.label_AccountVal.Name = "label_AccountVal";
            this.label_AccountVal.Size = new System.Drawing.Size(51, 19);
            this.label_AccountVal.TabIndex = 25;
            this.label_AccountVal.Text = "label1";
            // 
            // label_UsageValue
            // 
            this.label_UsageValue.AutoSize = true;
            this.label_UsageValue.BackColor = System.Drawing.Color.Transparent;
            this.label_UsageValue.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_UsageValue.ForeColor = System.Drawing.SystemColors.Window;
            this.label_UsageValue.Location = new System.Drawing.Point(2, 146);
            this.label_UsageValue.Name = "label_UsageValue";
            this.label_UsageValue.Size = new System.Drawing.Size(42, 19);
            this.label_UsageValue.TabIndex = 30;
            this.label_UsageValue.Text = "0 GB";
            // 
            // panel_LabelName
            // 
            this.panel_LabelName.Controls.Add(this.label_Devices);
            this.panel_LabelName.Controls.Add(this.label_State);
            this.panel_LabelName.Controls.Add(this.label_Account);
            this.panel_LabelName.Controls.Add(this.label_Pd);
            this.panel_LabelName.Controls.Add(this.label_Name);
            this.panel_LabelName.Controls.Add(this.label_UsageTitle);
            this.panel_LabelName.Controls.Add(this.label_Note);
            this.panel_LabelName.Location = new System.Drawing.Point(157, 63);
            this.panel_LabelName.Name = "panel_LabelName";
            this.panel_LabelName.Size = new System.Drawing.Size(94, 352);
            this.panel_LabelName.TabIndex = 32;
            // 
            // label_Devices
            // 
            this.label_Devices.BackColor = System.Drawing.Color.Transparent;
            this.label_Devices.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_Devices.ForeColor = System.Drawing.SystemColors.Window;
            this.label_Devices.Location = new System.Drawing.Point(0, 208);
            this.label_Devices.Name = "label_Devices";
            this.label_Devices.Size = new System.Drawing.Size(93, 20);
            this.label_Devices.TabIndex = 31;
            this.label_Devices.Text = "Devices :";
            this.label_Devices.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_State
            // 
            this.label_State.BackColor = System.Drawing.Color.Transparent;
            this.label_State.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_State.ForeColor = System.Drawing.SystemColors.Window;
            this.label_State.Location = new System.Drawing.Point(0, 176);
            this.label_State.Name = "label_State";
            this.label_State.Size = new System.Drawing.Size(93, 20);
            this.label_State.TabIndex = 30;
            this.label_State.Text = "State :";
            this.label_State.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_Account
            // 
            this.label_Account.BackColor = System.Drawing.Color.Transparent;
            this.label_Account.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_Account.ForeColor = System.Drawing.SystemColors.Window;
            this.label_Account.Location = new System.Drawing.Point(0, 2);
            this.label_Account.Name = "label_Account";
            this.label_Account.Size = new System.Drawing.Size(93, 20);
            this.label_Account.TabIndex = 17;
            this.label_Account.Text = "Account :";
            this.label_Account.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_Pd
            // 
            this.label_Pd.BackColor = System.Drawing.Color.Transparent;
            this.label_Pd.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_Pd.ForeColor = System.Drawing.SystemColors.Window;
            this.label_Pd.Location = new System.Drawing.Point(0, 36);
            this.label_Pd.Name = "label_Pd";
            this.label_Pd.Size = new System.Drawing.Size(93, 20);
            this.label_Pd.TabIndex = 18;
            this.label_Pd.Text = "Password :";
            this.label_Pd.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_Name
            // 
            this.label_Name.BackColor = System.Drawing.Color.Transparent;
            this.label_Name.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_Name.ForeColor = System.Drawing.SystemColors.Window;
            this.label_Name.Location = new System.Drawing.Point(0, 72);
            this.label_Name.Name = "label_Name";
            this.label_Name.Size = new System.Drawing.Size(93, 36);
            this.label_Name.TabIndex = 19;
            this.label_Name.Text = "Name :";
            this.label_Name.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label_UsageTitle
            // 
            this.label_UsageTitle.BackColor = System.Drawing.Color.Transparent;
            this.label_UsageTitle.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_UsageTitle.ForeColor = System.Drawing.SystemColors.Window;
            this.label_UsageTitle.Location = new System.Drawing.Point(0, 144);
            this.label_UsageTitle.Name = "label_UsageTitle";
            this.label_UsageTitle.Size = new System.Drawing.Size(93, 20);
            this.label_UsageTitle.TabIndex = 29;
            this.label_UsageTitle.Text = "Usage :";
            this.label_UsageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_Note
            // 
            this.label_Note.BackColor = System.Drawing.Color.Transparent;
            this.label_Note.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_Note.ForeColor = System.Drawing.SystemColors.Window;
            this.label_Note.Location = new System.Drawing.Point(0, 108);
            this.label_Note.Name = "label_Note";
            this.label_Note.Size = new System.Drawing.Size(93, 20);
            this.label_Note.TabIndex = 20;
            this.label_Note.Text = "Note :";
            this.label_Note.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label_Note.Click += new System.EventHandler(this.label_Note_Click);
            // 
            // pictureBox_BackButton
            // 
            this.pictureBox_BackButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox_BackButton.Image = global::IxdaLin.Properties.Resources.btn_back_nor;
            this.pictureBox_BackButton.Location = new System.Drawing.Point(20, 20);
            this.pictureBox_BackButton.Name = "pictureBox_BackButton";
            this.pictureBox_BackButton.Size = new System.Drawing.Size(14, 12);
            this.pictureBox_BackButton.TabIndex = 31;
            this.pictureBox_BackButton.TabStop = false;
            this.pictureBox_BackButton.Click += new System.EventHandler(this.pictureBox_BackButton_Click);
            this.pictureBox_BackButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_BackButton_MouseDown);
            this.pictureBox_BackButton.MouseEnter += new System.EventHandler(this.pictureBox_BackButton_MouseEnter);
            this.pictureBox_BackButton.MouseLeave += new System.EventHandler(this.pictureBox_BackButton_MouseLeave);
            this.pictureBox_BackButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox_BackButton_MouseUp);
            // 
            // pictureBox_ProfileImage
            // 
            this.pictureBox_ProfileImage.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox_ProfileImage.BackgroundImage = global::IxdaLin.Properties.Resources.pic_defauit_l;
            this.pictureBox_ProfileImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pictureBox_ProfileImage.Image = global::IxdaLin.Properties.Resources.sticker_mask_l;
            this.pictureBox_ProfileImage.Location = new System.Drawing.Point(31, 63);
            this.pictureBox_ProfileImage.Name = "pictureBox_ProfileImage";
            this.pictureBox_ProfileImage.Size = new System.Drawing.Size(120, 120);
            this.pictureBox_ProfileImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox_ProfileImage.TabIndex = 24;
            this.pictureBox_ProfileImage.TabStop = false;
            this.pictureBox_ProfileImage.Click += new System.EventHandler(this.pictureBox_ProfileImage_Click);
            // 
            // label_Title
            // 
            this.label_Title.AutoSize = true;
            this.label_Title.BackColor = System.Drawing.Color.Transparent;
            this.label_Title.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_Title.ForeColor = System.Drawing.SystemColors.Window;
            this.label_Title.Location = new System.Drawing.Point(47, 16);
            this.label_Title.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.label_Title.Name = "label_Title";
            this.label_Title.Size = new System.Drawing.Size(141, 21);
            this.label_Title.TabIndex = 16;
            this.label_Title.Text = "Manage Account";
            this.label_Title.Click += new System.EventHandler(this.titleLabel_Click);
            // 
            // ManageAccountUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.label_ProfileImgButton);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel_LabelName);
            this.Controls.Add(this.pictureBox_BackButton);
            this.Controls.Add(this.pictureBox_ProfileImage);
            this.Controls.Add(this.label_Title);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.SystemColors.Window;
            this.Name = "ManageAccountUserControl";
            this.Size = new System.Drawing.Size(560, 420);
            this.Load += new System.EventHandler(this.ManageAccountUserControl_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel_DevicesVals.ResumeLayout(false);
            this.panel_DevicesVals.PerformLayout();
            this.panel_Name.ResumeLayout(false);
            this.panel_Name.PerformLayout();
            this.panel_Note.ResumeLayout(false);
            this.panel_Note.PerformLayout();
            this.panel_LabelName.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_BackButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_ProfileImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}

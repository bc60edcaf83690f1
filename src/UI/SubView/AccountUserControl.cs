/*
 * Shows a table of user accounts: one header row, then one row per visible user, with the "all"
 * entry first. Each row shows a picture, name, note, online and transfer status, device count and
 * disk usage. On load the control registers as an observer with four shared managers. Their
 * callbacks marshal to the UI thread with Invoke and either rewrite single labels or, after an IP
 * change, rebuild the whole table after a one-second delay. reloadAllUser records each row's
 * status and usage labels per userid, and later updates find their label there, so a user without
 * a row is ignored. Clicking any cell of a user row other than "all" asks the parent view to open
 * that user's manage view.
 */
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;
using IxdaLin.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace IxdaLin.UI.SubView
{
    public partial class AccountUserControl : MainSubUserControl, FileChangedObserver, WebsocketClientChangedObserver, NetworkChangedObserver, ClientStatusObserver
    {
        /// <summary>
        /// Row height in pixels. It is used for row styles and label heights, and each table row
        /// takes 50 + 4 = 54 px of table height.
        /// </summary>
        private static int TableRowHeight = 50;
        private TableLayoutPanel headerTablePanel;
        private TableLayoutPanel accountTablePanel;
        private MainUserControl parentView;
        private UserBusiness ubiz;
        /// <summary>
        /// Status-cell labels keyed by userid. AddRow fills this and UpdateUserStatLabel reads it.
        /// A rebuild overwrites the entries, but no code here removes any.
        /// </summary>
        private Dictionary<string, Label> userStatusLabels = new Dictionary<string, Label>();
        /// <summary>
        /// Usage-cell labels keyed by userid, filled by AddRow and rewritten by UpdateUserUsage.
        /// </summary>
        private Dictionary<string, Label> userUsageLabels = new Dictionary<string, Label>();

        /// <summary>
        /// Stamp of the latest reloadAllUserDelayed call. After its delay, only the call whose
        /// stamp still matches goes on to reload.
        /// </summary>
        private DateTime? recentUIUpdateDate = null;
        /// <summary>
        /// Per-user stamp of the latest upload or download event. These events may arrive on
        /// different threads, which is why the dictionary is concurrent.
        /// </summary>
        private ConcurrentDictionary<string, DateTime> recentUIFileTransferUpdateDates = new ConcurrentDictionary<string, DateTime>();
        /// <summary>
        /// parentView and ubiz stay null here, so reloads, clicks and dragging work only with the
        /// constructor below.
        /// </summary>
        public AccountUserControl()
        {
            InitializeComponent();
        }

        public AccountUserControl(MainUserControl parent) : base(parent)
        {
            InitializeComponent();
            parentView = parent;
            // One UserBusiness instance serves every user, image and device lookup in this
            // control.
            ubiz = new UserBusiness();  // accessing indexdb
        }

        ~AccountUserControl()
        {
            parentView = null;
        }

        /// <summary>
        /// Each observer registration uses the class name as its key, and registration happens on
        /// load rather than at construction.
        /// </summary>
        private void AccountUserControl_Load(object sender, EventArgs e)
        {
            logger.Debug("AccountUserControl_Load");

            PerformLocalization();
            RenderUITheme();
            FileIndexHelper.Instance.AddFileChangedObserver(GetType().Name, this);
            WebSocketServer.Instance.AddWebsocketClientChangedObserver(GetType().Name, this);
            ServicesManager.Instance.AddNetworkChangedObserver(GetType().Name, this);
            ClientStatusManager.Instance.AddObserver(GetType().Name, this);
        }

        public override void PerformLocalization()
        {
            label_AddAccountButton.Text = strings.Account_AddAccountButton;
        }

        public override void RenderUITheme()
        {
            ThemeManager.Instance.SetLabelButtonHelper(label_AddAccountButton, "b5");
        }

        /// <summary>
        /// Debounces reloads. Each call stamps recentUIUpdateDate and waits one second, then gives
        /// up if a newer call has stamped it meanwhile. Example: with calls at 0 s and 0.4 s, the
        /// first wakes at 1.0 s, finds the 0.4 s stamp and skips, and the second reloads at 1.4 s.
        /// </summary>
        public async void reloadAllUserDelayed()
        {
            DateTime unow = DateTime.UtcNow;
            recentUIUpdateDate = unow;
            await Task.Delay(1000);

            if (recentUIUpdateDate != unow)
            {
                logger.Debug("recentUIUpdateDate Changed! Skip!!!");
                return;
            }

            try
            {
                // Invoke runs the rebuild on the UI thread. If the control has been disposed
                // during the delay, Invoke throws and the catch below logs the error.
                Invoke((MethodInvoker)(() =>
                {
                    LoadCurrentCultureInfo();

                    // reloadAllUser swaps in a new accountTablePanel, so the ResumeLayout below
                    // acts on the new table and not on the one suspended here.
                    if (accountTablePanel != null)
                    {
                        accountTablePanel.SuspendLayout();
                    }
                    reloadAllUser();
                    if (accountTablePanel != null)
                    {
                        accountTablePanel.ResumeLayout();
                    }
                }));
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

        }
        /// <summary>
        /// Throws away (disposes) both tables and builds new ones. Labels in userStatusLabels and
        /// userUsageLabels are overwritten per userid, so they point at the newest row.
        /// </summary>
        public void reloadAllUser()
        {
            // The old header table is removed from its panel and disposed before a new one is
            // added; otherwise each rebuild would stack another top-docked table.
            if (headerTablePanel != null)
            {
                panel_Header.Controls.Remove(headerTablePanel);
                headerTablePanel.Dispose();
            }
            // The 55 passed here becomes the header table's maximum height.
            headerTablePanel = InitHeaderTable(panel_Header, 55);
            // init header
            AddHeaderRow();


            // The same remove-and-dispose step applies to the body table. Its labels go with it,
            // while the label dictionaries are refilled by AddRow.
            if (accountTablePanel != null)
            {
                panel1.Controls.Remove(accountTablePanel);
                accountTablePanel.Dispose();
            }
            accountTablePanel = InitTable(panel1, 280);
            ThemeManager.Instance.SetTablePanelStyle(accountTablePanel, 35);

            // The server counts as available when NetUtils.GetMyIP returns a non-empty string.
            // This is checked once and shared by every row of this rebuild.
            bool isServerAvailable = !string.IsNullOrEmpty(NetUtils.GetMyIP());

            accountTablePanel.SuspendLayout();
            // The "all" entry is fetched on its own so it always comes first. If the lookup
            // returns null, no row is added for it.
            Uservo thisCompVO = ubiz.GetUservoByUserid("all");
            if (thisCompVO != null)
            {
                AddRow(thisCompVO, isServerAvailable);
            }

            foreach (Uservo uservo in ubiz.GetAllVisibleUservo())
            {
                // The loop skips "all", so that entry appears at most once, at the top.
                if (!String.Equals("all", uservo.userid))
                    AddRow(uservo, isServerAvailable);
            }

            accountTablePanel.ResumeLayout();
        }

        /// <summary>
        /// Runs once on each new header table, so RowCount goes from 0 to 1 and the height becomes
        /// 54 px, within the 55 px maximum. The empty title in column 1 lines up with the header's
        /// 0-width column: the name title sits in a 120 px column that spans the body's 40 px
        /// picture column and 80 px name column.
        /// </summary>
        private void AddHeaderRow()
        {
            try
            {
                this.headerTablePanel.RowCount++;
                headerTablePanel.Height = headerTablePanel.RowCount * (TableRowHeight + 4);

                headerTablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, TableRowHeight));

                int rowIndex = headerTablePanel.RowCount - 1;
                headerTablePanel.Controls.Add(CreateHeaderTableLabel(strings.Account_NameLabel, ContentAlignment.MiddleLeft), 0, rowIndex);
                headerTablePanel.Controls.Add(CreateHeaderTableLabel("", ContentAlignment.MiddleCenter), 1, rowIndex);
                headerTablePanel.Controls.Add(CreateHeaderTableLabel(strings.Account_NoteLabel, ContentAlignment.MiddleCenter), 2, rowIndex);
                headerTablePanel.Controls.Add(CreateHeaderTableLabel(strings.Account_StateLabel, ContentAlignment.MiddleCenter), 3, rowIndex);
                headerTablePanel.Controls.Add(CreateHeaderTableLabel(strings.Account_DeviceCountLabel, ContentAlignment.MiddleCenter), 4, rowIndex);
                headerTablePanel.Controls.Add(CreateHeaderTableLabel(strings.Account_UsageLabel, ContentAlignment.MiddleCenter), 5, rowIndex);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Appends one row with six cells: picture, name, note, status, device count and usage.
        /// With n rows the height is set to n × 54, and MaximumSize caps it at 280. Five rows fit
        /// (270 px), while six would need 324, so from the sixth row on AutoScroll lets the rest
        /// scroll.
        /// </summary>
        private void AddRow(Uservo uservo, bool isServerAvailable)
        {
            try
            {
                this.accountTablePanel.RowCount++;
                accountTablePanel.Height = accountTablePanel.RowCount * (TableRowHeight + 4);

                accountTablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, TableRowHeight-5));
                int rowIndex = accountTablePanel.RowCount - 1;

                // display thumb or default image; if thumb is null or thumbpath is not exist;

                try
                {
                    // tag is also used to record userVo; fix postion to 0;
                    PictureBox imgBox = new PictureBox();
                    imgBox.Width = 30;
                    imgBox.Height = 30;
                    imgBox.SizeMode = PictureBoxSizeMode.Zoom; // BackgroundImage enable that centered
                    // Image holds the sticker mask, which the PictureBox draws over the
                    // BackgroundImage. The thumbnail, or the default picture, goes in the
                    // background.
                    var uservoimg = ubiz.GetUservoimg(uservo.userid);
                    imgBox.Image = Resources.sticker_mask_s;
                    if (uservoimg != null)
                    {
                        // The decoded bitmap is disposed once ResizeImage has run, and the box
                        // keeps ResizeImage's 30×30 result.
                        using (Bitmap thumb = ImageUtil.GetImageFromByteArray(uservoimg.thumb))
                        {
                            imgBox.BackgroundImage = ImageUtil.ResizeImage(thumb,30,30);
                        }
                    }
                    else
                    {
                        imgBox.BackgroundImage = Resources.pic_defauit_s;
                    }
                    if (uservo != null && !String.Equals("all", uservo.userid))
                    {
                        imgBox.Tag = uservo;
                        imgBox.Click += ClickUserRow;
                        imgBox.Cursor = Cursors.Hand;
                    }
                    accountTablePanel.Controls.Add(imgBox, 0, rowIndex);
                }
                catch (System.IO.FileNotFoundException)
                {
                    // Only a FileNotFoundException swaps the picture for a "No image" label. Any
                    // other exception reaches the outer catch, which leaves the rest of the row's
                    // cells unfilled.
                    accountTablePanel.Controls.Add(CreateTableLabel("No image", ContentAlignment.MiddleLeft, uservo), 0, rowIndex);
                }

                accountTablePanel.Controls.Add(CreateTableLabel(uservo.username, ContentAlignment.MiddleCenter, uservo), 1, rowIndex);

                accountTablePanel.Controls.Add(CreateTableLabel(uservo.note, ContentAlignment.MiddleCenter, uservo), 2, rowIndex);

                // Status is built exactly as in UpdateUserStatLabel. The first line shows online
                // only when both the websocket link and the local IP are present. The second line
                // marks a transfer if any one of the user's devices is transferring.
                bool isOnline = WebSocketServer.Instance.IsOnline(uservo.userid);
                var userDevices = ubiz.GetUserDevices(uservo.userid);

                bool isFileTransfering = false;
                foreach (var userDevice in userDevices)
                {
                    if (ClientStatusManager.Instance.isFileTransfering(userDevice.userid, userDevice.did))
                    {
                        isFileTransfering = true;
                        break;
                    }
                }

                string firstline = (isOnline & isServerAvailable) ? strings.Account_OnlineState : "        -       ";
                string secondline = isFileTransfering ? "\r\nFile Transfering" : "\r\n        -       ";
                var label = CreateTableLabel(firstline + secondline, ContentAlignment.MiddleCenter, uservo);
                // The indexer overwrites an earlier label for the same userid, so after a rebuild
                // updates go to the new row's label.
                userStatusLabels[uservo.userid] = label;
                accountTablePanel.Controls.Add(label, 3, rowIndex);

                // The device count is the number of devices ubiz returns for the user.
                accountTablePanel.Controls.Add(CreateTableLabel(String.Format("{0}", userDevices.Count), ContentAlignment.MiddleCenter, uservo), 4, rowIndex);

                string diskUsed = DataUsageUtil.ToReadableSize(uservo.diskused);
                // A null result from ToReadableSize shows as an empty cell.
                var userUsageLabel = CreateTableLabel( diskUsed ?? "", ContentAlignment.MiddleCenter, uservo);
                userUsageLabels[uservo.userid] = userUsageLabel;
                accountTablePanel.Controls.Add(userUsageLabel, 5, rowIndex);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
        /// <summary>
        /// Header cells use bold 10 pt text, a height of 45 px and a transparent background. They
        /// carry no Tag and no click handler.
        /// </summary>
        private Label CreateHeaderTableLabel(string labelText, ContentAlignment align = ContentAlignment.MiddleCenter)
        {
            return new Label()
            {
                Text = labelText,
                ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor),
                Height = TableRowHeight - 5,
                TextAlign = align,
                BackColor = Color.Transparent,
                Font = new Font(strings.UIDefaultFont, 10, FontStyle.Bold)
            };
        }
        /// <summary>
        /// Body cells use 9 pt text at 35 px height on the cell background colour. For any user
        /// other than "all", the label stores the Uservo in Tag and opens the account on click, so
        /// every cell of such a row can be clicked.
        /// </summary>
        private Label CreateTableLabel(string labelText, ContentAlignment align = ContentAlignment.MiddleCenter, Uservo uservo = null)
        {
            var label = new Label();
            label.Text = labelText;
            label.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label.Height = TableRowHeight - 15;
            label.TextAlign = align;
            label.BackColor = ColorTranslator.FromHtml(Resources.TabelCellBgColor);
            label.Font = new Font(strings.UIDefaultFont, 9, FontStyle.Regular);
            if (uservo != null && !String.Equals("all", uservo.userid))
            {
                label.Tag = uservo;
                label.Click += ClickUserRow;
                label.Cursor = Cursors.Hand;
            }
            return label;
        }

        /// <summary>
        /// The sender may be any cell label or picture box of a user row. The "all" row never gets
        /// this handler, so the "all" check repeats that guard, and a Tag that is not a Uservo
        /// fails the cast and is logged.
        /// </summary>
        private void ClickUserRow(object sender, EventArgs e)
        {
            try
            {
                Control control = (Control)sender;
                Uservo uservo = (Uservo)control.Tag;
                if (uservo != null)
                {
                    if (!String.Equals(uservo.userid, @"all"))
                        parentView.SwitchToManageAccountView(uservo.userid);
                }
                else
                {
                    logger.Error(@"LabelClicked, but uservo is null");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }


        /// <summary>
        /// A MaximumSize width of 0 leaves the width unbounded. The starting height is 0 because a
        /// new table has no rows, and AddHeaderRow sets the real height.
        /// </summary>
        private TableLayoutPanel InitHeaderTable(Panel parentPanel, int height)
        {
            var tableLayoutPanel = new TableLayoutPanel
            {
                MaximumSize = new System.Drawing.Size(0, height),

                AutoScroll = true,
                BackgroundImage = Resources.panel_bg,
                BackgroundImageLayout = ImageLayout.Stretch,
                Dock = DockStyle.Top,
            };
            parentPanel.Controls.Add(tableLayoutPanel);

            //结果显示面板列表
            tableLayoutPanel.ColumnCount = 6;
            tableLayoutPanel.Height = TableRowHeight * tableLayoutPanel.RowCount;
            // Header widths are 120, 0, 80, 65, 105 and 80, which add up to the same 450 px as the
            // body columns.
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F + 80));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F - 80));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 65));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 85 + 20));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));

            return tableLayoutPanel;
        }

        private TableLayoutPanel InitTable(Panel parentPanel, int height)
        {
            var tableLayoutPanel = new TableLayoutPanel
            {
                MaximumSize = new System.Drawing.Size(0, height),
                
                AutoScroll = true,
                BackgroundImage = Resources.panel_bg,
                BackgroundImageLayout = ImageLayout.Stretch,
                Dock = DockStyle.Top, // dock in parent div
            };
            parentPanel.Controls.Add(tableLayoutPanel);

            //结果显示面板列表
            tableLayoutPanel.ColumnCount = 6;
            // RowCount is 0 here, so the table starts at zero height and each AddRow grows it.
            tableLayoutPanel.Height = TableRowHeight * tableLayoutPanel.RowCount;
            // Widths: 40, 80, 80, 65, 105, 80, matching the header's columns and the column order
            // used by AddRow.
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 65));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 85 + 20));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 65+15));

            return tableLayoutPanel;
        }

        /// <summary>
        /// Pressing the mouse on the body panel drags the main form. This relies on parentView, so
        /// it needs the parameterised constructor.
        /// </summary>
        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            parentView.GetMainform().PerformDragForm(sender, e);
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {
        }

        public void fileChanged()
        {
            // do nothing
        }

        /// <summary>
        /// A file-index update rewrites only the usage texts and does not rebuild rows, so users
        /// added since the last rebuild stay absent. This Invoke has no try/catch around it, so an
        /// exception it raises reaches the notifying caller.
        /// </summary>
        public void fileIndexUpdated()
        {
            Invoke((MethodInvoker)(() =>
            {
                if (accountTablePanel != null)
                {
                    accountTablePanel.SuspendLayout();
                }
                UpdateUserUsage();
                if (accountTablePanel != null)
                {
                    accountTablePanel.ResumeLayout();
                }
            }));

        }
        public void otherFileUpdated()
        {
        }
        public void fileIndexStartUpdating()
        {
            // do nothing
        }

        /// <summary>
        /// The did and online arguments are not used. The label is recomputed from the current
        /// server, device and transfer state for that userid.
        /// </summary>
        public void connectionStatusChanged(string userid, string did, bool online)
        {
            Invoke((MethodInvoker)(() =>
            {
                if (accountTablePanel != null)
                {
                    accountTablePanel.SuspendLayout();
                }
                UpdateUserStatLabel(userid);
                if (accountTablePanel != null)
                {
                    accountTablePanel.ResumeLayout();
                }
            }));
        }

        private void AccountUserControl_Leave(object sender, EventArgs e)
        {
            logger.Debug("AccountUserControl_Leave");
        }

        /// <summary>
        /// The "Create" label works as a button that switches the parent view to adding an account.
        /// </summary>
        private void label_AddAccountButton_Click(object sender, EventArgs e)
        {
            parentView.SwitchToAddAccountView();
        }

        public void NetworkAvailabilityChanged(NetworkAvailabilityEventArgs e)
        {
        }

        /// <summary>
        /// Each row's online text depends on NetUtils.GetMyIP, so an IP change rebuilds the whole
        /// table through the one-second debounce.
        /// </summary>
        public void NetworkIPAddrChanged(string newip)
        {
            reloadAllUserDelayed();
        }

        /// <summary>
        /// An end event (status false) waits one second and is dropped if a later transfer event
        /// of the same user arrives meanwhile. This keeps the label from flickering between files.
        /// A start event always goes through after 100 ms.
        /// </summary>
        public async void UploadingFile(string userid, string did, bool status)
        {
            DateTime unow = DateTime.UtcNow;
            // This stamp is kept per user and shared by the user's devices and both directions, so
            // a later transfer event of that user cancels a pending end-update here.
            recentUIFileTransferUpdateDates[userid] = unow;
            // Example: an end event at 0 s and a start event at 0.3 s for the same user. The start
            // updates the label at about 0.4 s. The end wakes at 1.0 s, finds the 0.3 s stamp and
            // skips. A start event is never cancelled.
            if (!status)
            {
                await Task.Delay(1000);

                // The key is sure to exist because it was written above, and nothing in this
                // control removes keys.
                if (recentUIFileTransferUpdateDates[userid] != unow)
                {
                    logger.Debug("recentUIFileTransferUpdateDate Changed! Skip!!!");
                    return;
                }
            }
            else
            {
                await Task.Delay(100);
            }


            try
            {
                // Invoke throws once the control is disposed during the delay above.
                Invoke((MethodInvoker)(() =>
                {
                    if (accountTablePanel != null)
                    {
                        accountTablePanel.SuspendLayout();
                    }
                    UpdateUserStatLabel(userid);
                    if (accountTablePanel != null)
                    {
                        accountTablePanel.ResumeLayout();
                    }
                }));
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Mirrors UploadingFile, with the same delays, shared stamp and single-label refresh.
        /// </summary>
        public async void DownloadingFile(string userid, string did, bool status)
        {
            DateTime unow = DateTime.UtcNow;
            // Shares the user's stamp with UploadingFile, so an upload event can cancel a pending
            // download end-update of the same user and the reverse.
            recentUIFileTransferUpdateDates[userid] = unow;
            if (!status)
            {
                await Task.Delay(1000);

                if (recentUIFileTransferUpdateDates[userid] != unow)
                {
                    logger.Debug("recentUIFileTransferUpdateDate Changed! Skip!!!");
                    return;
                }
            }
            else
            {
                await Task.Delay(100);
            }


            try
            {
                // Invoke throws once the control is disposed during the delay above.
                Invoke((MethodInvoker)(() =>
                {
                    if (accountTablePanel != null)
                    {
                        accountTablePanel.SuspendLayout();
                    }
                    UpdateUserStatLabel(userid);
                    if (accountTablePanel != null)
                    {
                        accountTablePanel.ResumeLayout();
                    }
                }));
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Re-reads every visible user from ubiz on each call, so the shown sizes follow the stored
        /// diskused values. "all" is skipped, so its usage cell keeps the text from the last
        /// rebuild.
        /// </summary>
        public void UpdateUserUsage()
        {
            foreach (Uservo uservo in ubiz.GetAllVisibleUservo())
            {
                if (String.Equals("all", uservo.userid))
                {
                    continue;
                }
                if (userUsageLabels.ContainsKey(uservo.userid))
                {
                    string localizedSize = DataUsageUtil.ToReadableSize(uservo.diskused);
                    userUsageLabels[uservo.userid].Text = localizedSize;
                }
            }
        }
        /// <summary>
        /// Returns without change for a null userid or one that has no row. Otherwise it recomputes
        /// both status lines and replaces the label text.
        /// </summary>
        public void UpdateUserStatLabel(String userid)
        {
            try
            {
                if (userid == null || !userStatusLabels.ContainsKey(userid))
                {
                    return;
                }
                Label statLabel = userStatusLabels[userid];

                bool isServerAvailable = !string.IsNullOrEmpty(NetUtils.GetMyIP());
                bool isOnline = WebSocketServer.Instance.IsOnline(userid);

                var userDevices = ubiz.GetUserDevices(userid);

                bool isFileTransfering = false;
                foreach (var userDevice in userDevices)
                {
                    if (ClientStatusManager.Instance.isFileTransfering(userDevice.userid, userDevice.did))
                    {
                        isFileTransfering = true;
                        break;
                    }
                }
                string firstline = (isOnline & isServerAvailable) ? strings.Account_OnlineState : "        -       ";
                string secondline = isFileTransfering ? "\r\nFile Transfering" : "\r\n        -       ";
                statLabel.Text = firstline + secondline;
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
    }

    partial class AccountUserControl
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Hosts the account table built by InitTable; its 280 px designer height equals the
        /// table's maximum height.
        /// </summary>
        private Panel panel1;
        /// <summary>
        /// Hosts the header table, which InitHeaderTable allows up to 55 px even though this panel
        /// is 40 px tall in the designer.
        /// </summary>
        private Panel panel_Header;
        private PictureBox pictureBox_Line;
        /// <summary>
        /// A label used as a button. PerformLocalization replaces its text and RenderUITheme
        /// applies its button style.
        /// </summary>
        private Label label_AddAccountButton;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container when managed resources are being released,
            // then lets the base class dispose the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel_Header = new System.Windows.Forms.Panel();
            this.pictureBox_Line = new System.Windows.Forms.PictureBox();
            this.label_AddAccountButton = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Line)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.BackgroundImage = global::IxdaLin.Properties.Resources.panel_bg;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel1.Location = new System.Drawing.Point(20, 111);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(520, 280);
            this.panel1.TabIndex = 1;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
            // 
            // panel_Header
            // 
            this.panel_Header.Location = new System.Drawing.Point(20, 55);
            this.panel_Header.Name = "panel_Header";
            this.panel_Header.Size = new System.Drawing.Size(520, 40);
            this.panel_Header.TabIndex = 2;
            // 
            // pictureBox_Line
            // 
            this.pictureBox_Line.Image = global::IxdaLin.Properties.Resources.table_line;
            this.pictureBox_Line.Location = new System.Drawing.Point(-5, 100);
            this.pictureBox_Line.Name = "pictureBox_Line";
            this.pictureBox_Line.Size = new System.Drawing.Size(560, 6);
            this.pictureBox_Line.TabIndex = 5;
            this.pictureBox_Line.TabStop = false;
            // 
            // label_AddAccountButton
            // 
            this.label_AddAccountButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_AddAccountButton.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_AddAccountButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label_AddAccountButton.Image = global::IxdaLin.Properties.Resources.btn_b5_normal;
            this.label_AddAccountButton.Location = new System.Drawing.Point(450, 16);
            this.label_AddAccountButton.Name = "label_AddAccountButton";
            this.label_AddAccountButton.Size = new System.Drawing.Size(94, 30);
            this.label_AddAccountButton.TabIndex = 7;
            this.label_AddAccountButton.Text = "Create";
            this.label_AddAccountButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_AddAccountButton.Click += new System.EventHandler(this.label_AddAccountButton_Click);
            // 
            // AccountUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = global::IxdaLin.Properties.Resources.panel_bg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.label_AddAccountButton);
            this.Controls.Add(this.pictureBox_Line);
            this.Controls.Add(this.panel_Header);
            this.Controls.Add(this.panel1);
            this.DoubleBuffered = true;
            this.Name = "AccountUserControl";
            this.Size = new System.Drawing.Size(560, 420);
            this.Load += new System.EventHandler(this.AccountUserControl_Load);
            this.Leave += new System.EventHandler(this.AccountUserControl_Leave);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Line)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}

/*
 * Shows a table of the visible users with each one's connection state, above which sits a separate
 * header table with the column titles. reloadAllUser builds both tables anew, and AddRow records
 * each user's state label in userStatusLabels by user id. The constructor registers this control
 * with the websocket server and the services manager, so connection and IP changes arrive through
 * connectionStatusChanged and NetworkIPAddrChanged. These may run on another thread and hand their
 * work to the UI thread with BeginInvoke. A state change updates one label in place; an IP change
 * rebuilds the whole table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;
using IxdaLin.Utils;

namespace IxdaLin.UI.SubView
{
    public partial class StateUserControl : MainSubUserControl, WebsocketClientChangedObserver, NetworkChangedObserver
    {
       

        private TableLayoutPanel stateHeaderTablePanel, stateContentTablePanel;
        private UserBusiness ubiz;
        /// <summary>
        /// Base size in pixels: header and content row styles are 50 and 45, labels 45 and 35, and
        /// each added row grows a table by 54.
        /// </summary>
        private static int ROW_HEIGHT = 50;

        /// <summary>
        /// Maps a user id to the state label of its row; entries are written on each reload and
        /// read by UpdateUserStatLabel.
        /// </summary>
        private Dictionary<string, Label> userStatusLabels = new Dictionary<string, Label>();
        public StateUserControl()
        {
            InitializeComponent();
        }

        public StateUserControl(MainUserControl parent) : base(parent)
        {
            InitializeComponent();
            ubiz = new UserBusiness();
            logger.Debug("classname:"+this.GetType().Name);
            WebSocketServer.Instance.AddWebsocketClientChangedObserver(this.GetType().Name,this);
            ServicesManager.Instance.AddNetworkChangedObserver(this.GetType().Name, this);
        }

        private void StateUserControl_Load(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Rebuilds both tables from scratch. The old tables are detached and disposed.
        /// </summary>
        public void reloadAllUser()
        {
            if (stateHeaderTablePanel != null)
            {
                panel_StateHeader.Controls.Remove(stateHeaderTablePanel);
                stateHeaderTablePanel.Dispose();
            }
                
            // The header table is capped at 55 pixels, room for its single row of 54.
            stateHeaderTablePanel = InitHeaderTable(panel_StateHeader, 55);
            AddHeaderRow();

            if (stateContentTablePanel != null)
            {
                panel_StateContent.Controls.Remove(stateContentTablePanel);
                stateContentTablePanel.Dispose();
            }
                
            stateContentTablePanel = InitTable(panel_StateContent,269);
            ThemeManager.Instance.SetTablePanelStyle(stateContentTablePanel, 35);
            List<Uservo> allUsers = ubiz.GetAllVisibleUservo();


            // The local IP is read once per reload, so every row is judged against the same server
            // state; a null or empty IP shows every user as "-".
            bool isServerAvailable = !String.IsNullOrEmpty(NetUtils.GetMyIP());
            foreach (Uservo uservo in allUsers)
            {
                // The "all" entry is left out of the table and never gets a state label.
                if ("all".Equals(uservo.userid))
                {
                    continue;
                }
                AddRow(uservo, isServerAvailable);
            }
        }

        /// <summary>
        /// Widths 290, 0, 110 and 100 match the content table's 40 + 250, 110 and 100, so the
        /// header's first column spans the picture and name columns and the titles line up.
        /// </summary>
        private TableLayoutPanel InitHeaderTable(Panel parentPanel, int height)
        {
            TableLayoutPanel table = new TableLayoutPanel();
            // A maximum width of 0 leaves the width unlimited; only the height is capped, and
            // AutoScroll lets rows past the cap scroll.
            table.MaximumSize = new Size(0, height);
            table.AutoScroll = true;
            table.BackColor = Color.Transparent;
            table.Dock = DockStyle.Top;
            parentPanel.Controls.Add(table);
            table.ColumnCount = 4;

            // A new table has RowCount 0, so it starts at height 0 and grows as rows are added.
            table.Height = ROW_HEIGHT * table.RowCount;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 290));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 0));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100));

            return table;
        }

        private TableLayoutPanel InitTable(Panel parentPanel, int height)
        {
            TableLayoutPanel table = new TableLayoutPanel();
            // With a cap of 269, five rows would need 5 × 54 = 270 pixels, so from the fifth row
            // on the table stays at 269 and scrolls.
            table.MaximumSize = new Size(0, height);
            table.AutoScroll = true;
            table.BackColor = Color.Transparent;
            table.Dock = DockStyle.Top;
            parentPanel.Controls.Add(table);
            table.ColumnCount = 4;

            table.Height = ROW_HEIGHT * table.RowCount;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 250));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100));

            return table;
        }

        private void AddHeaderRow()
        {

            try
            {
                stateHeaderTablePanel.RowCount = stateHeaderTablePanel.RowCount + 1;
                // With one row the header becomes 1 × 54 = 54 pixels high.
                stateHeaderTablePanel.Height = stateHeaderTablePanel.RowCount * (ROW_HEIGHT + 4);
                stateHeaderTablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, ROW_HEIGHT));
                int currentRow = stateHeaderTablePanel.RowCount - 1;//add以0開始
                stateHeaderTablePanel.Controls.Add(this.CreateHeaderTableLabel(strings.Account_NameLabel, ContentAlignment.MiddleLeft), 0, currentRow);
                stateHeaderTablePanel.Controls.Add(this.CreateHeaderTableLabel("", ContentAlignment.MiddleCenter), 1, currentRow);
                stateHeaderTablePanel.Controls.Add(this.CreateHeaderTableLabel(strings.Account_NoteLabel,ContentAlignment.MiddleCenter), 2, currentRow);
                stateHeaderTablePanel.Controls.Add(this.CreateHeaderTableLabel(strings.Account_StateLabel,ContentAlignment.MiddleCenter), 3, currentRow);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }

        }

        /// <summary>
        /// Adds one user row: picture in column 0, name in 1, note in 2 and state in 3. A
        /// FileNotFoundException while building the picture puts a "No image" label in column 0;
        /// any other exception is logged and leaves the row with only the cells added so far.
        /// </summary>
        private void AddRow(Uservo uservo, bool isServerAvailable)
        {
            try
            {
                stateContentTablePanel.RowCount = stateContentTablePanel.RowCount + 1;
                stateContentTablePanel.Height = stateContentTablePanel.RowCount * (ROW_HEIGHT + 4);
                stateContentTablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, ROW_HEIGHT-5));
                int currentRow = stateContentTablePanel.RowCount - 1;//add以0開始
                Label statusLabel;

                try
                {
                    //lv small Profile
                    PictureBox smallBox = new PictureBox();
                    smallBox.Width = 30;
                    smallBox.Height = 30;
                    smallBox.SizeMode = PictureBoxSizeMode.Zoom;
                    Uservoimg uservoimg = ubiz.GetUservoimg(uservo.userid);
                    // The mask resource is the foreground Image, drawn over the thumbnail or
                    // default picture set as BackgroundImage.
                    smallBox.Image = Resources.sticker_mask_s;
                    if (uservoimg != null)
                    {
                        // The decoded bitmap is disposed when the using block ends; only what
                        // ResizeImage returns stays on the PictureBox.
                        using (Bitmap thumb = ImageUtil.GetImageFromByteArray(uservoimg.thumb))
                        {
                            smallBox.BackgroundImage = ImageUtil.ResizeImage(thumb, 30, 30);
                        }
                    }
                    else
                    {
                        smallBox.BackgroundImage = Resources.pic_defauit_s;
                    }
                    smallBox.BackColor = Color.Transparent;
                    stateContentTablePanel.Controls.Add(smallBox, 0, currentRow);
                }
                catch (System.IO.FileNotFoundException e)
                {
                    stateContentTablePanel.Controls.Add(this.CreateTableLabel("No image", ContentAlignment.MiddleLeft), 0, currentRow);
                }
                stateContentTablePanel.Controls.Add(this.CreateTableLabel(uservo.username, ContentAlignment.MiddleCenter), 1, currentRow);
                stateContentTablePanel.Controls.Add(this.CreateTableLabel(uservo.note, ContentAlignment.MiddleCenter), 2, currentRow);

                bool isOnline = WebSocketServer.Instance.IsOnline(uservo.userid);
                // "On" needs both an online websocket client and a local IP; either one missing
                // gives "-".
                statusLabel = this.CreateTableLabel(isOnline && isServerAvailable ? "On" : "-", ContentAlignment.MiddleCenter);
                // The indexer overwrites an id's earlier label, so a repeated id leaves only its
                // last row updatable.
                userStatusLabels[uservo.userid] = statusLabel;
                stateContentTablePanel.Controls.Add(statusLabel, 3, currentRow);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        private Label CreateHeaderTableLabel(string labelText, ContentAlignment align = ContentAlignment.MiddleCenter)
        {
            return new Label()
            {         
                Text = labelText,
                ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor),
                Height = ROW_HEIGHT - 5,
                TextAlign = align,
                BackColor = Color.Transparent,
                Font = new Font(strings.UIDefaultFont, 10, FontStyle.Bold)
            };
        }

        private Label CreateTableLabel(string labelText,ContentAlignment align=ContentAlignment.MiddleCenter)
        {

            return new Label()
            {
                
                Text = labelText,
                ForeColor = ColorTranslator.FromHtml(Resources.TextColor),
                Height = ROW_HEIGHT-15,
                TextAlign = align,
                BackColor = Color.Transparent,
                Font = new Font(strings.UIDefaultFont, 9, FontStyle.Regular)
            };
        }

        private void panel_StateContent_Paint(object sender, PaintEventArgs e)
        {

        }

      

        private void panel_StateHeader_Paint(object sender, PaintEventArgs e)
        {

        }

       

        /// <summary>
        /// Runs on whatever thread raises the event. BeginInvoke moves the work to the UI thread;
        /// an event before the handle exists is dropped, as showing the page (reloadAllUser) reads
        /// every state again. The did and online arguments are ignored because the state is read again.
        /// </summary>
        public void connectionStatusChanged(string userid, string did, bool online)
        {
            if (!IsHandleCreated)
            {
                return;
            }
            BeginInvoke((MethodInvoker)delegate
            {
                LoadCurrentCultureInfo();
                UpdateUserStatLabel(userid);
            });
        }

       

        public void NetworkAvailabilityChanged(NetworkAvailabilityEventArgs e)
        {
        }

        public void NetworkIPAddrChanged(string newip)
        {
            // As in connectionStatusChanged, an event that comes before the handle exists is
            // dropped.
            if (!IsHandleCreated)
            {
                return;
            }
            BeginInvoke((MethodInvoker)delegate
            {
                LoadCurrentCultureInfo();
                // An IP change can alter the server state for every row, so both tables are
                // rebuilt rather than single labels; the control is hidden while they are torn
                // down and shown again afterwards.
                this.Hide();
                reloadAllUser();
                this.Show();
            });
        }

        public void UpdateUserStatLabel(string userid)
        {
            try
            {

                // A null or unknown id, such as "all" or a user missing from the last reload,
                // returns without change.
                if (userid == null)
                {
                    return;
                }
                if (!userStatusLabels.ContainsKey(userid))
                {
                    return;
                }
                Label targetLabel = this.userStatusLabels[userid];
                // Both conditions are read again here rather than taken from the event, giving the
                // same "On" or "-" rule as AddRow.
                bool isOnline = WebSocketServer.Instance.IsOnline(userid);
                bool isServerAvailable = !String.IsNullOrEmpty(NetUtils.GetMyIP());
                targetLabel.Text = isOnline && isServerAvailable ? "On" : "-";
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
    }
}

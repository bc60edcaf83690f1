/*
 * Shows a paged list of notifications in two table layouts: a one-row header table and a body
 * table that is rebuilt for each page. ReloadNotifyList rebuilds the header, resets the offset to
 * zero, gets the total count from NotifyBusiness and loads the first page. LoadPartNotifyList
 * fetches one page of at most PAGE_SIZE items and updates the page label. The previous and next
 * handlers move notifyOffset by PAGE_SIZE within [0, totalNotifyCount) and reload. The remove
 * button asks for confirmation, deletes every notification and reloads.
 */
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;
using IxdaLin.UI.SubView.FormDialog;
using IxdaLin.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace IxdaLin.UI.SubView
{
    /// <summary>
    /// 使用者通知頁面
    /// </summary>
    public partial class NotifyUserControl : MainSubUserControl
    {

        /// <summary>
        /// Header row height in pixels. Header labels are HEADER_ROW_HEIGHT - 5 = 45 tall, and the
        /// header table's MaximumSize height is 50.
        /// </summary>
        private static int HEADER_ROW_HEIGHT = 50;
        private static int ROW_HEIGHT = 40;
        /// <summary>
        /// Six rows of ROW_HEIGHT 40 give the body table a maximum height of 240, which matches the
        /// designer height of panel_Notify.
        /// </summary>
        private static int PAGE_SIZE = 6; //一頁資料數量
        /// <summary>
        /// Offset of the first notification on the current page, always a multiple of PAGE_SIZE.
        /// LoadPartNotifyList reads it to compute the page number.
        /// </summary>
        private int notifyOffset = 0;

        private TableLayoutPanel notifyHeaderTablePanel;
        private TableLayoutPanel notifyTablePanel;
        private UserBusiness ubiz;
        private NotifyBusiness nbiz;
        /// <summary>
        /// Total notification count from the last ReloadNotifyList. The next button's bound and the
        /// page count both use it, so it can be stale until the next reload.
        /// </summary>
        private int totalNotifyCount = -1;

        /// <summary>
        /// 無參數建構子(setting page need)
        /// </summary>
        public NotifyUserControl()
        {
            // This constructor leaves nbiz unset, so the list-loading methods work only on
            // instances built with the other constructor.
            InitializeComponent();
        }

        /// <summary>
        /// 標準頁面建構 （ main entry ) 
        /// </summary>
        /// <param name="mainUserControl"></param>
        public NotifyUserControl(MainUserControl mainUserControl) : base(mainUserControl)
        {
            
            InitializeComponent();
            
            PerformLocalization();

            RenderUITheme();

            this.ubiz = new UserBusiness();
            this.nbiz = new NotifyBusiness();
        }

        /// <summary>
        /// 控件加載完成
        /// </summary>
        private void NotifyUserControl_Load(object sender, EventArgs e)
        {

        }
     
        /// <summary>
        /// 在地化與文字設定
        /// </summary>
        public override void PerformLocalization()
        {
            // The header labels take their text in AddHeaderRow, so only this button's text is
            // refreshed here.
            this.label_RemoveNotifyButton.Text = strings.Notify_ClearAllButton;     
        }

        /// <summary>
        /// 渲染控件皮膚主題
        /// </summary>
        public override void RenderUITheme()
        {
            ThemeManager.Instance.SetLabelButtonHelper(label_RemoveNotifyButton, "b6");

            label_PageInfo.ForeColor = System.Drawing.ColorTranslator.FromHtml(Resources.TextColor);           
    
        }

        /// <summary>
        /// 返回主頁面後執行函數 ( override ) 
        /// </summary>
        public override void OnViewSwitched()
        {
            // The control is hidden while both tables are removed and rebuilt, so the half-built
            // layout is not drawn.
            this.Hide();
            ReloadNotifyList();
            PerformLocalization();
            this.Show();
        }
 
        /// <summary>
        /// 重新加載最新通知列表資料  
        /// </summary>
        public void ReloadNotifyList()
        {            
            
            // Each InitTable call docks a new table at the top of the parent, so the old one is
            // removed (and disposed) first to keep a single header.
            if (notifyHeaderTablePanel != null) {
                this.panel_NotifyHeader.Controls.Remove(notifyHeaderTablePanel); 
                notifyHeaderTablePanel.Dispose();
            }

            // Each reload needs a fresh header, because InitTable adds a new docked table every
            // time it is called.
            this.notifyHeaderTablePanel = InitTable(panel_NotifyHeader, HEADER_ROW_HEIGHT);
            AddHeaderRow(notifyHeaderTablePanel);

            this.notifyOffset = 0;
            // The count is read once per reload and then used for paging until the next reload.
            this.totalNotifyCount = (int)this.nbiz.GetNotifyCount();

            logger.Debug($"totalNotifyCount:{totalNotifyCount}");

            LoadPartNotifyList(this.notifyOffset);
        }
 
        /// <summary>
        /// 載入翻頁區塊資料
        /// </summary>
        /// <param name="offset"></param>
        public void LoadPartNotifyList(int offset)
        {
            // The body panel stays hidden while the old table is swapped out and the new rows are
            // added.
            this.panel_Notify.Visible = false;

            if (notifyTablePanel != null)
            {
                this.panel_Notify.Controls.Remove(notifyTablePanel);
                notifyTablePanel.Dispose();
            }

            // The old table was removed and disposed above, so the panel holds just one docked
            // table.
            this.notifyTablePanel = InitTable(panel_Notify, ROW_HEIGHT * PAGE_SIZE);
            
            ThemeManager.Instance.SetTablePanelStyle(this.notifyTablePanel, ROW_HEIGHT - 5);

            // The business layer's GetNotifyList takes an offset and a page size of up to
            // PAGE_SIZE.
            IEnumerable<Notify> list = this.nbiz.GetNotifyList(offset, PAGE_SIZE);

            foreach (var notify in list)
            {
                AddRow(notify);
            }

            this.panel_Notify.Visible = true;

            // Ceiling division. Example: 15 notifications give 15 / 6 = 2, and the remainder 3
            // adds one page, so 3 pages.
            long totalPage = this.totalNotifyCount / PAGE_SIZE;
            if (((this.totalNotifyCount % PAGE_SIZE) > 0)) totalPage++;

            // The page number comes from the notifyOffset field, not the offset argument, so
            // callers set the field first. Example: offset 12 is page 12 / 6 + 1 = 3, shown as " 3
            // / 3".
            long currPage = (this.notifyOffset / PAGE_SIZE) + 1;
            // With no notifications the label reads " 0 / 0" rather than " 1 / 0".
            if (totalNotifyCount == 0) currPage = 0;

            label_PageInfo.Text = $" {currPage} / {totalPage}";
        }

        /// <summary>
        /// 初始化表格panel
        /// </summary>
        /// <param name="parentPanel"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private TableLayoutPanel InitTable(Panel parentPanel, int height)
        {
            TableLayoutPanel panel = new TableLayoutPanel();
            // A width of 0 leaves the width unconstrained while capping the height. AutoScroll
            // lets rows beyond the cap scroll.
            panel.MaximumSize = new Size(0, height);
            panel.AutoScroll = true;
            panel.BackColor = Color.Transparent;
            panel.Dock = DockStyle.Top;

            parentPanel.Controls.Add(panel);

            panel.ColumnCount = 3;
            // The height starts from the current row count and is recalculated as AddRow or
            // AddHeaderRow add each row.
            panel.Height = ROW_HEIGHT * panel.RowCount;

            // The three absolute widths sum to 495 pixels, inside the 520-pixel parent panels.
            // They match the widths passed to the label factories.
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 300)); // msg content
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 75)); // target
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120)); // notify date
            return panel;

        }

        /// <summary>
        /// 新增一個顯示Table row
        /// </summary>
        /// <param name="notify"></param>
        private void AddRow(Notify notify)
        {
            try
            {
                notifyTablePanel.RowCount++;
                // Each row asks for 44 pixels, but MaximumSize caps the table. A full page of 6
                // rows asks for 264 and is held to 240.
                notifyTablePanel.Height = notifyTablePanel.RowCount * (ROW_HEIGHT + 4);
                notifyTablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, ROW_HEIGHT));

                // New rows go at the bottom, so the last index is RowCount - 1.
                int rowIndex = notifyTablePanel.RowCount - 1;
                string msg = nbiz.ConvertNotifyMsg(notify);
                notifyTablePanel.Controls.Add(CreateTableLabel(msg, 300, ContentAlignment.MiddleLeft), 0, rowIndex); //msg content (Column Index = 0)
                notifyTablePanel.Controls.Add(CreateTableLabel(notify.touserid, 75, ContentAlignment.MiddleLeft), 1, rowIndex); //target (Column Index = 1)
                // The creation date is converted to local time before it is formatted for display.
                notifyTablePanel.Controls.Add(CreateTableLabel(IxdaLin.Utils.DateTimeUtil.ToStr(notify.cdate.ToLocalTime(), "yyyy/MM/dd HH:mm"), 120, ContentAlignment.MiddleCenter), 2, rowIndex); //notify date (Column Index = 2)
            }
            catch (Exception e) 
            {
                // A failure is logged and the page keeps loading the remaining rows. The row count
                // may already have been incremented for the failed row.
                logger.Error(e);
            }
        }

        /// <summary>
        /// 建立header label
        /// </summary>
        /// <param name="labelText"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        private Label CreateHeaderTableLabel(string labelText, int width, ContentAlignment align = ContentAlignment.MiddleCenter)
        {
            return new Label()
            {
                Text = labelText,
                ForeColor = System.Drawing.ColorTranslator.FromHtml(Resources.HeaderTextColor),
                Width = width, 
                Height = HEADER_ROW_HEIGHT - 5,               
                TextAlign = align,
                Font = new System.Drawing.Font(IxdaLin.Properties.strings.UIDefaultFont, 10F, System.Drawing.FontStyle.Bold),
            };
        }

        /// <summary>
        /// 建立表格內label
        /// </summary>
        /// <param name="labelText"></param>
        /// <param name="width"></param>
        /// <param name="align"></param>
        /// <returns></returns>
        private Label CreateTableLabel(string labelText, int width, ContentAlignment align = ContentAlignment.MiddleCenter)
        {
            return new Label()
            {
                Text = labelText,
                ForeColor = System.Drawing.ColorTranslator.FromHtml(Resources.TextColor),
                Width = width,
                Height = ROW_HEIGHT - 5,
                TextAlign = align,
        
                AutoSize = false,
                Font = new System.Drawing.Font(IxdaLin.Properties.strings.UIDefaultFont, 9F, System.Drawing.FontStyle.Regular),
            };
        }

        private void panel_Notify_Paint(object sender, PaintEventArgs e)
        {

        }

        private void label_NextButton_Click(object sender, EventArgs e)
        {
            int newOffset = notifyOffset + PAGE_SIZE;
            // Stops when the next page would start past the last item. Example: with 15 items and
            // offset 12, 18 >= 15 stops. With 12 items and offset 6, 12 >= 12 also stops. With 0
            // items, any move is refused.
            if (newOffset >= this.totalNotifyCount)
            {                
                logger.Debug($"newOffset: {newOffset} >= totalNotifyCount: {totalNotifyCount}");
                return;
            }

            this.notifyOffset = newOffset;

            LoadPartNotifyList(this.notifyOffset);
        }

        private void label_PrevButton_Click(object sender, EventArgs e)
        {
            int newOffset = notifyOffset - PAGE_SIZE;
            // From offset 0 the new offset would be -6, so the first page does not move.
            if (newOffset < 0)
            {                
                logger.Debug($"newOffset: {newOffset} < 0");
                return;
            }

            this.notifyOffset = newOffset;

            LoadPartNotifyList(this.notifyOffset);
        }

        private void AddHeaderRow(TableLayoutPanel table)
        {
            try
            {
                table.RowCount++;
                // The header table has one row, so it asks for 44 pixels, within its cap of 50.
                table.Height = table.RowCount * (ROW_HEIGHT + 4);
                table.RowStyles.Add(new RowStyle(SizeType.Absolute, ROW_HEIGHT));

                int rowIndex = table.RowCount - 1;
                table.Controls.Add(CreateHeaderTableLabel(strings.Notify_HeaderContent, 300, ContentAlignment.MiddleLeft), 0, rowIndex); //msg content (Column Index = 0)
                table.Controls.Add(CreateHeaderTableLabel(strings.Notify_HeaderTarget, 75, ContentAlignment.MiddleLeft), 1, rowIndex); //target (Column Index = 1)
                table.Controls.Add(CreateHeaderTableLabel(strings.Notify_HeaderDate, 120, ContentAlignment.MiddleCenter), 2, rowIndex); //notify date (Column Index = 2)
            }
            catch (Exception e)
            {
                logger.Error(e.Message);
            }
        }

        /// <summary>
        /// 刪除所有Notify事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void label_RemoveNotifyButton_Click(object sender, EventArgs e)
        {

            bool result;
            // The dialog is modal. Its confirm result is read inside the using block, before the
            // dialog is disposed.
            using (ConfirmFormDialog cfd = new ConfirmFormDialog(GetBasicForm(), strings.Dialog_ConfirmTitle, strings.Notify_ClearAllHint))
            {
                cfd.ShowDialog();

                result = cfd.GetConfirmResult();
            }

            if (result == true)
            {
                // After deletion, the reload re-reads the count and returns to the first page.
                this.nbiz.DeleteAllNotify();
                ReloadNotifyList();
            }

            // The button image is reset after a short delay whether or not the user confirmed.
            await Task.Delay(100);
            label_RemoveNotifyButton.Image = Resources.btn_b6_normal;
        }

        // PREV Button Clicked
        private void label_PrevButton_MouseDown(object sender, MouseEventArgs e)
        {
            // Pressed image. MouseUp switches back to the hover image, since the cursor is still
            // over the label.
            label_PrevButton.Image = Resources.btn_previous_pre;
        }
        private void label_PrevButton_MouseEnter(object sender, EventArgs e)
        {
            label_PrevButton.Image = Resources.btn_previous_over;
        }
        private void label_PrevButton_MouseLeave(object sender, EventArgs e)
        {
            label_PrevButton.Image = Resources.btn_previous_nor;
        }
        private void label_PrevButton_MouseUp(object sender, MouseEventArgs e)
        {
            label_PrevButton.Image = Resources.btn_previous_over;
        }


        // NEXT Button Clicked
        private void label_NextButton_MouseDown(object sender, MouseEventArgs e)
        {
            // The next button uses the same pressed, hover and normal image cycle as the previous
            // button.
            label_NextButton.Image = Resources.btn_next_pre;
        }

        private void label_NextButton_MouseEnter(object sender, EventArgs e)
        {
            label_NextButton.Image = Resources.btn_next_over;
        }

        private void label_NextButton_MouseLeave(object sender, EventArgs e)
        {
            label_NextButton.Image = Resources.btn_next_nor;
        }

        private void label_NextButton_MouseUp(object sender, MouseEventArgs e)
        {
            label_NextButton.Image = Resources.btn_next_over;
        }
    }
}

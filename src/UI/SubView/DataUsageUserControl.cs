/*
 * Shows a pie chart and three number-plus-unit labels that split the disk behind the cloudpc
 * system folder into used, available and other space, and offers a button that deletes all files
 * after confirmation. UpdateChartUI rebuilds the chart when the view is switched to. After Load
 * registers the control with FileIndexHelper, it also rebuilds whenever the file index or other
 * files report an update, and those callbacks first move onto the UI thread. UpdateChartUI also
 * writes the live free space back to the cloudpc record when it differs from the stored value.
 */
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;
using IxdaLin.UI.SubView.FormDialog;
using IxdaLin.Utils;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace IxdaLin.UI.SubView
{
    public partial class DataUsageUserControl : MainSubUserControl, FileChangedObserver
    {
        public DataUsageUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The main view uses this constructor; unlike the parameterless one, it also applies
        /// localized text and theme colors right after the designer layout is built.
        /// </summary>
        public DataUsageUserControl(MainUserControl mainUserControl) : base(mainUserControl)
        {
            //init UI
            InitializeComponent();
            PerformLocalization();
            RenderUITheme();
        }

        public override void PerformLocalization()
        {
            label_ClearAllDataButton.Text = strings.DataUsage_ClearAllButton;
        }

        public override void RenderUITheme()
        {
            //use btn_b6 because label_ClearAllDataButton is small
            ThemeManager.Instance.SetLabelButtonHelper(label_ClearAllDataButton, "b6");

            // The value labels use the same color resources as the matching pie slices in
            // UpdateChartUI, so each number matches its slice.
            label_UsedData.ForeColor = ColorTranslator.FromHtml(Resources.ChartUsedDataColor);
            label_AvailableData.ForeColor = ColorTranslator.FromHtml(Resources.ChartAvailableDataColor);
            label_OtherData.ForeColor = ColorTranslator.FromHtml(Resources.ChartOtherDataColor);

            label_UsedDataUnit.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_AvailableDataUnit.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_OtherDataUnit.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            label_ClearAllDataButton.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);

        }

        public override void OnViewSwitched()
        {
            UpdateChartUI();
            PerformLocalization();
            RenderUITheme();
        }

        private void UpdateChartUI()
        {
            CloudpcBusiness cloudpcBusiness = new CloudpcBusiness();
            Cloudpc pcInfo = cloudpcBusiness.GetCloudpc();
            // With no cloudpc record there is no folder to measure, so the chart keeps what it shows.
            if (pcInfo == null)
            {
                return;
            }

            //Get free space from DriveInfo
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(pcInfo.sysfolder));
            // Free space is read live from the root of the drive that holds sysfolder, not from
            // the stored record.
            long freeSpace = drive.AvailableFreeSpace;

            //Calculate each data size
            long totalDataUsed = pcInfo.diskused;
            long totalDataAvailable = pcInfo.diskremain;
            long totalData = pcInfo.disksize;

            // The live value wins: when the stored diskremain differs, it replaces the local value
            // and is saved along with the unchanged used and total sizes, so the record follows
            // the drive.
            if (totalDataAvailable != freeSpace)
            {
                logger.Debug($"diskremain changed! freeSpace:{freeSpace}, diskremain:{totalDataAvailable}");
                totalDataAvailable = freeSpace;
                cloudpcBusiness.UpdateDataUsage(totalDataUsed, totalDataAvailable, totalData);
            }
            else
            {
                logger.Debug($"diskremain:{freeSpace} not changed");
            }

            // Other space is whatever is left of the total: disksize 500, diskused 120 and
            // available 300 give 80.
            long totalDataOthers = totalData - totalDataUsed - totalDataAvailable;


            //Update Chart Texts
            var resultUsed = DataUsageUtil.ToReadableSizeTuple(totalDataUsed);
            var resultAvailable = DataUsageUtil.ToReadableSizeTuple(totalDataAvailable);
            var resultOthers = DataUsageUtil.ToReadableSizeTuple(totalDataOthers);

            // Item1 is the scaled number, shown with one decimal (n1 also adds group separators);
            // Item2 is its unit, and a null unit becomes an empty label.
            label_UsedData.Text = $"{resultUsed.Item1:n1}";
            label_AvailableData.Text = $"{resultAvailable.Item1:n1}";
            label_OtherData.Text = $"{resultOthers.Item1:n1}";

            label_UsedDataUnit.Text = resultUsed.Item2 ?? "";
            label_AvailableDataUnit.Text = resultAvailable.Item2 ?? "";
            label_OtherDataUnit.Text = resultOthers.Item2 ?? "";


            //Bind Chart data
            string[] xaxis = { strings.DataUsage_Used + ":", strings.DataUsage_Available + ":", strings.DataUsage_Others + ":" };
            // The array order fixes the point order: index 0 is used, 1 is available and 2 is
            // others, and the color assignments below depend on it.
            long[] yaxis = { totalDataUsed, totalDataAvailable, totalDataOthers };

            // The designer creates exactly one pie series, so First() is that series. Clearing
            // before binding stops repeated refreshes from stacking points, and slice labels are
            // turned off so the names appear only in the legend.
            chart_Usage.Series.First().Points.Clear();
            chart_Usage.Series.First().Points.DataBindXY(xaxis, yaxis);
            chart_Usage.Series.First()["PieLabelStyle"] = "Disabled";

            //Make Pie colorful

            chart_Usage.Series.First().Points[0].Color = ColorTranslator.FromHtml(Resources.ChartUsedDataColor);
            chart_Usage.Series.First().Points[1].Color = ColorTranslator.FromHtml(Resources.ChartAvailableDataColor);
            chart_Usage.Series.First().Points[2].Color = ColorTranslator.FromHtml(Resources.ChartOtherDataColor);
        }


        /// <summary>
        /// Registration happens on Load, so file updates reach this view only once it has loaded;
        /// the string is the key it is registered under.
        /// </summary>
        private void DataUsageUserControl_Load(object sender, EventArgs e)
        {
            //sign file observer
            FileIndexHelper.Instance.AddFileChangedObserver("DataUsageUserControl", this);
        }

        private void chart_Usage_Click(object sender, EventArgs e)
        {

        }

        private void button_ClearAllData_Click(object sender, EventArgs e)
        {
            ClearAllData();
        }

        /// <summary>
        /// It is async void so the short delay below can run on the UI thread after a click. Files
        /// are deleted only when the dialog reports a confirmed result, but the button image is
        /// restored either way.
        /// </summary>
        private async void ClearAllData()
        {
            //get data path
            CloudpcBusiness cloudpcBusiness = new CloudpcBusiness();
            Cloudpc pcInfo = cloudpcBusiness.GetCloudpc();
            // The hint falls back to an empty folder name when there is no record or no sysfolder.
            string sysFolder = "";
            if (pcInfo != null && !string.IsNullOrEmpty(pcInfo.sysfolder))
            {
                sysFolder = pcInfo.sysfolder;
            }

            using (ConfirmFormDialog confirmFormDialog = new ConfirmFormDialog(GetBasicForm(), strings.Dialog_ConfirmTitle,
                string.Format(strings.DataUsage_ClearAllHint, sysFolder)))
            {
                confirmFormDialog.ShowDialog();

                if (confirmFormDialog.GetConfirmResult() == true)
                {
                    FileBusiness fileBusiness = new FileBusiness();
                    fileBusiness.DeleteAllFiles();
                }
            }

            //await button effect
            await System.Threading.Tasks.Task.Delay(100);////"click" in 0.1 sec

            //restore button image
            label_ClearAllDataButton.Image = Resources.btn_b6_normal;

        }

        /// <summary>
        /// FileChangedObserver requires this member; this view takes no action for this
        /// notification.
        /// </summary>
        public void fileChanged()
        {
        }

        public void fileIndexUpdated()
        {
            //UI updates from non-UI thread have to be wrapped in the message queue using Control.Invoke
            Invoke((MethodInvoker)delegate
            {
                // Invoke runs this delegate on the UI thread and waits for it, so the notifying
                // thread is held until the chart is rebuilt.
                LoadCurrentCultureInfo();
                //update chart UI
                UpdateChartUI();
            });
        }

        public void otherFileUpdated()
        {
            //UI updates from non-UI thread have to be wrapped in the message queue using Control.Invoke
            Invoke((MethodInvoker)delegate
            {
                LoadCurrentCultureInfo();
                //update chart UI
                UpdateChartUI();
            });
        }

        public void fileIndexStartUpdating()
        {

        }

        private void label_AvailableData_Click(object sender, EventArgs e)
        {

        }

        private void label_OtherData_Click(object sender, EventArgs e)
        {

        }

        private void label_UsedDataUnit_Click(object sender, EventArgs e)
        {

        }

        private void label_AvailableDataUnit_Click(object sender, EventArgs e)
        {

        }

        private void label_OtherDataUnit_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The designer wires this handler to the clear button label.
        /// </summary>
        private void label_ClearAllDataButton_Click(object sender, EventArgs e)
        {
            ClearAllData();
        }
    }
}

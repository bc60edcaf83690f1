namespace IxdaLin.UI.SubView
{
    partial class DataUsageUserControl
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
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            this.chart_Usage = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.label_UsedData = new System.Windows.Forms.Label();
            this.label_AvailableData = new System.Windows.Forms.Label();
            this.label_OtherData = new System.Windows.Forms.Label();
            this.label_OtherDataUnit = new System.Windows.Forms.Label();
            this.label_AvailableDataUnit = new System.Windows.Forms.Label();
            this.label_UsedDataUnit = new System.Windows.Forms.Label();
            this.label_ClearAllDataButton = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.chart_Usage)).BeginInit();
            this.SuspendLayout();
            // 
            // chart_Usage
            //
            this.chart_Usage.BackColor = System.Drawing.Color.Transparent;
            this.chart_Usage.BackSecondaryColor = System.Drawing.Color.Transparent;
            this.chart_Usage.BorderlineColor = System.Drawing.Color.Transparent;
            chartArea1.BackColor = System.Drawing.Color.Transparent;
            chartArea1.Name = "ChartArea1";
            this.chart_Usage.ChartAreas.Add(chartArea1);
            this.chart_Usage.Enabled = false;
            legend1.BackColor = System.Drawing.Color.Transparent;
            legend1.Font = new System.Drawing.Font("微軟正黑體", 12F);
            legend1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(19)))), ((int)(((byte)(19)))), ((int)(((byte)(19)))));
            legend1.IsTextAutoFit = false;
            legend1.Name = "Legend1";
            this.chart_Usage.Legends.Add(legend1);
            this.chart_Usage.Location = new System.Drawing.Point(35, 51);
            this.chart_Usage.Name = "chart_Usage";
            this.chart_Usage.Palette = System.Windows.Forms.DataVisualization.Charting.ChartColorPalette.None;
            series1.ChartArea = "ChartArea1";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie;
            series1.Legend = "Legend1";
            series1.Name = "Series1";
            this.chart_Usage.Series.Add(series1);
            this.chart_Usage.Size = new System.Drawing.Size(391, 268);
            this.chart_Usage.TabIndex = 0;
            this.chart_Usage.Text = "Usage Chart";
            this.chart_Usage.Click += new System.EventHandler(this.chart_Usage_Click);
            // 
            // label_UsedData
            // 
            this.label_UsedData.AutoSize = true;
            this.label_UsedData.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_UsedData.ForeColor = System.Drawing.SystemColors.Window;
            this.label_UsedData.Location = new System.Drawing.Point(397, 67);
            this.label_UsedData.Name = "label_UsedData";
            this.label_UsedData.Size = new System.Drawing.Size(40, 21);
            this.label_UsedData.TabIndex = 31;
            this.label_UsedData.Text = "111";
            // 
            // label_AvailableData
            // 
            this.label_AvailableData.AutoSize = true;
            this.label_AvailableData.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_AvailableData.ForeColor = System.Drawing.SystemColors.Window;
            this.label_AvailableData.Location = new System.Drawing.Point(397, 90);
            this.label_AvailableData.Name = "label_AvailableData";
            this.label_AvailableData.Size = new System.Drawing.Size(40, 21);
            this.label_AvailableData.TabIndex = 32;
            this.label_AvailableData.Text = "222";
            this.label_AvailableData.Click += new System.EventHandler(this.label_AvailableData_Click);
            // 
            // label_OtherData
            // 
            this.label_OtherData.AutoSize = true;
            this.label_OtherData.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_OtherData.ForeColor = System.Drawing.SystemColors.Window;
            this.label_OtherData.Location = new System.Drawing.Point(397, 116);
            this.label_OtherData.Name = "label_OtherData";
            this.label_OtherData.Size = new System.Drawing.Size(40, 21);
            this.label_OtherData.TabIndex = 33;
            this.label_OtherData.Text = "333";
            this.label_OtherData.Click += new System.EventHandler(this.label_OtherData_Click);
            // 
            // label_OtherDataUnit
            // 
            this.label_OtherDataUnit.AutoSize = true;
            this.label_OtherDataUnit.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_OtherDataUnit.ForeColor = System.Drawing.SystemColors.Window;
            this.label_OtherDataUnit.Location = new System.Drawing.Point(453, 116);
            this.label_OtherDataUnit.Name = "label_OtherDataUnit";
            this.label_OtherDataUnit.Size = new System.Drawing.Size(36, 21);
            this.label_OtherDataUnit.TabIndex = 36;
            this.label_OtherDataUnit.Text = "MB";
            this.label_OtherDataUnit.Click += new System.EventHandler(this.label_OtherDataUnit_Click);
            // 
            // label_AvailableDataUnit
            // 
            this.label_AvailableDataUnit.AutoSize = true;
            this.label_AvailableDataUnit.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_AvailableDataUnit.ForeColor = System.Drawing.SystemColors.Window;
            this.label_AvailableDataUnit.Location = new System.Drawing.Point(453, 90);
            this.label_AvailableDataUnit.Name = "label_AvailableDataUnit";
            this.label_AvailableDataUnit.Size = new System.Drawing.Size(36, 21);
            this.label_AvailableDataUnit.TabIndex = 35;
            this.label_AvailableDataUnit.Text = "MB";
            this.label_AvailableDataUnit.Click += new System.EventHandler(this.label_AvailableDataUnit_Click);
            // 
            // label_UsedDataUnit
            // 
            this.label_UsedDataUnit.AutoSize = true;
            this.label_UsedDataUnit.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_UsedDataUnit.ForeColor = System.Drawing.SystemColors.Window;
            this.label_UsedDataUnit.Location = new System.Drawing.Point(453, 67);
            this.label_UsedDataUnit.Name = "label_UsedDataUnit";
            this.label_UsedDataUnit.Size = new System.Drawing.Size(36, 21);
            this.label_UsedDataUnit.TabIndex = 34;
            this.label_UsedDataUnit.Text = "MB";
            this.label_UsedDataUnit.Click += new System.EventHandler(this.label_UsedDataUnit_Click);
            // 
            // label_ClearAllDataButton
            // 
            this.label_ClearAllDataButton.Font = new System.Drawing.Font("微軟正黑體", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_ClearAllDataButton.Image = global::IxdaLin.Properties.Resources.btn_b6_normal;
            this.label_ClearAllDataButton.Location = new System.Drawing.Point(395, 348);
            this.label_ClearAllDataButton.Name = "label_ClearAllDataButton";
            this.label_ClearAllDataButton.Size = new System.Drawing.Size(124, 30);
            this.label_ClearAllDataButton.TabIndex = 37;
            this.label_ClearAllDataButton.Text = "Clear Data";
            this.label_ClearAllDataButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_ClearAllDataButton.Click += new System.EventHandler(this.label_ClearAllDataButton_Click);
            // 
            // DataUsageUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.label_ClearAllDataButton);
            this.Controls.Add(this.label_OtherDataUnit);
            this.Controls.Add(this.label_AvailableDataUnit);
            this.Controls.Add(this.label_UsedDataUnit);
            this.Controls.Add(this.label_OtherData);
            this.Controls.Add(this.label_AvailableData);
            this.Controls.Add(this.label_UsedData);
            this.Controls.Add(this.chart_Usage);
            this.Name = "DataUsageUserControl";
            this.Size = new System.Drawing.Size(560, 420);
            this.Load += new System.EventHandler(this.DataUsageUserControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.chart_Usage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.DataVisualization.Charting.Chart chart_Usage;
        private System.Windows.Forms.Label label_UsedData;
        private System.Windows.Forms.Label label_AvailableData;
        private System.Windows.Forms.Label label_OtherData;
        private System.Windows.Forms.Label label_OtherDataUnit;
        private System.Windows.Forms.Label label_AvailableDataUnit;
        private System.Windows.Forms.Label label_UsedDataUnit;
        private System.Windows.Forms.Label label_ClearAllDataButton;
    }
}

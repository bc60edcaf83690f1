/*
 * Base class for the app's user controls. It keeps a link to the hosting BasicForm and an optional
 * parent control, and nested controls take the form from their parent. This lets a drag header
 * added at any depth forward its mouse-down to the same form. Subclasses override the localization
 * and theme hooks.
 */
using IxdaLin.Business;
using IxdaLin.Data.Database;
using NLog;
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace IxdaLin.UI
{
    public class BasicUserControl : UserControl
    {
        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null when the parameterless constructor is used, and then header drags do nothing.
        /// </summary>
        private BasicForm basicForm = null;
        private BasicUserControl parentUserControl = null;

        public BasicUserControl()
        {

        }

        public BasicUserControl(BasicForm basicForm)
        {
            this.basicForm = basicForm;
            this.parentUserControl = null;
            AutoScaleMode = AutoScaleMode.None;
        }

        /// <summary>
        /// The parent must not be null, or the GetBasicForm call throws; its form must already be
        /// set for this control to get one.
        /// </summary>
        public BasicUserControl(BasicUserControl parentUserControl)
        {
            this.parentUserControl = parentUserControl;
            this.basicForm = parentUserControl.GetBasicForm();
            AutoScaleMode = AutoScaleMode.None;
        }

        public BasicForm GetBasicForm()
        {
            return this.basicForm;
        }

        public BasicUserControl GetParentUserControl()
        {
            return this.parentUserControl;
        }

        public virtual void PerformLocalization()
        {
        }

        public virtual void RenderUITheme()
        {

        }

        /// <summary>
        /// The width is copied from Size at call time and is not updated later, so call this after
        /// the control is sized.
        /// </summary>
        public void AddDraggableHeader()
        {
            var headerPanel = new Panel();

            headerPanel.BackColor = Color.Transparent;
            // Placed at the top-left corner of this control, in this control's own coordinates.
            headerPanel.Location = new Point(0, 0);

            var panelSize = this.Size;
            panelSize.Height = 30;
            headerPanel.Size = panelSize;

            Controls.Add(headerPanel);

            headerPanel.MouseDown += new MouseEventHandler(this.PerformDragForHeader_MouseDown);

            // Moved to the bottom of the z-order so controls that overlap the header still get
            // their clicks.
            headerPanel.SendToBack();
        }

        public void PerformDragForHeader_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.basicForm != null)
            {
                this.basicForm.PerformDragForm(sender, e);
            }
        }

        /// <summary>
        /// Sets the UI culture for the calling thread only. With no stored record or an empty
        /// locale, the culture is left unchanged.
        /// </summary>
        public void LoadCurrentCultureInfo()
        {
            var cloudpcBusiness = new CloudpcBusiness();
            var cloudpc = cloudpcBusiness.GetCloudpc();
            if (cloudpc != null && !string.IsNullOrEmpty(cloudpc.locale))
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(cloudpc.locale);
            }
        }

        private void BasicUserControl_Load(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Stretches the panel_bg resource over the control and turns on double buffering to cut
        /// flicker on repaint.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            // for the different screen resolution.
            AutoScaleMode = AutoScaleMode.None;

            this.BackgroundImage = global::IxdaLin.Properties.Resources.panel_bg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.DoubleBuffered = true;
            this.Name = "BasicUserControl";
            this.Load += new System.EventHandler(this.BasicUserControl_Load);
            this.ResumeLayout(false);
        }
    }
}

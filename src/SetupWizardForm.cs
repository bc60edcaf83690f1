/*
 * Shows SetupWizardUserControl in a borderless modal window that MainForm opens while the cloud PC
 * is not yet initiated. The setupFinished flag starts false and is set through SetSetupFinished.
 * While it is still false, the close button also calls MainForm.CloseFromSetupWizard, so once the
 * dialog returns MainForm_Load closes the application instead of continuing startup.
 */
using Microsoft.Win32;
using IxdaLin.UI;
using IxdaLin.UI.SubView;
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.UI.SubView.FormDialog;
using Label = System.Windows.Forms.Label;

namespace IxdaLin
{
    public partial class SetupWizardForm : BasicForm
    {
        /// <summary>
        /// Set only by the constructor that takes a MainForm.
        /// </summary>
        MainForm mainForm;
        private bool setupFinished = false;
        SetupWizardUserControl setupWizardUserControl;

        public SetupWizardForm()
        {
            InitializeComponent();
        }


        public SetupWizardForm(MainForm mainForm)
        {
            InitializeComponent();
            this.AutoScaleMode = AutoScaleMode.None;

            this.mainForm = mainForm;
        }

        /// <summary>
        /// After this call, the close button ends only the wizard and leaves the main form's
        /// startup to continue.
        /// </summary>
        public void SetSetupFinished()
        {
            this.setupFinished = true;
        }


        private void SetupWizardForm_Load(object sender, EventArgs e)
        {
            // The control receives this form as its owner.
            setupWizardUserControl = new SetupWizardUserControl(this);
            panel1.Controls.Clear();
            panel1.Controls.Add(setupWizardUserControl);
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void pictureBox_Minimize_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        private void pictureBox_Close_Click(object sender, EventArgs e)
        {
            // Telling the main form must happen before this.Close, because MainForm_Load reads its
            // flag right after ShowDialog returns.
            if (!setupFinished)
            {
                //it is first setup, then close the ap
                mainForm.CloseFromSetupWizard();
            }
            this.Close();
        }

        private void label_Header_MouseDown(object sender, MouseEventArgs e)
        {
            PerformDragForm(sender, e);
        }

        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            PerformDragForm(sender, e);
        }
    }
}

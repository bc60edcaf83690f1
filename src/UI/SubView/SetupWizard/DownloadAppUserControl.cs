using System;
using IxdaLin.Data.Database;

namespace IxdaLin.UI.SubView.SetupWizard
{
    public class DownloadAppUserControl : BasicUserControl
    {
        private SetupWizardUserControl parentView;

        public DownloadAppUserControl(SetupWizardUserControl parent) : base(parent)
        {
            parentView = parent;
        }

        public void SetUser(Uservo uservo)
        {
        }
    }
}

using System;
using IxdaLin.Data.Database;

namespace IxdaLin.UI.SubView.SetupWizard
{
    public class TutorialUserControl : BasicUserControl
    {
        private SetupWizardUserControl parentView;

        public TutorialUserControl(SetupWizardUserControl parent) : base(parent)
        {
            parentView = parent;
        }

        public void SetUser(Uservo uservo)
        {
        }
    }
}

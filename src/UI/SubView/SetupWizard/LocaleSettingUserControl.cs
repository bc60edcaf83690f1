using System;
using IxdaLin.Data.Database;

namespace IxdaLin.UI.SubView.SetupWizard
{
    public class LocaleSettingUserControl : BasicUserControl
    {
        private SetupWizardUserControl parentView;

        public LocaleSettingUserControl(SetupWizardUserControl parent) : base(parent)
        {
            parentView = parent;
        }
    }
}

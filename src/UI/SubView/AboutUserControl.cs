using System;

namespace IxdaLin.UI.SubView
{
    public class AboutUserControl : MainSubUserControl
    {
        public AboutUserControl(MainUserControl parent) : base(parent)
        {
        }
    }
}

using System;
using System.Windows.Forms;

namespace IxdaLin.UI.SubView.FormDialog
{
    public class ConfirmFormDialog : BasicForm
    {
        public ConfirmFormDialog(BasicForm parent, string title, string message)
        {
        }

        public bool GetConfirmResult()
        {
            return false;
        }
    }
}

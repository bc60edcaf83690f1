using System;
using System.Windows.Forms;

namespace IxdaLin.UI.SubView.FormDialog
{
    public class AlertFormDialog : BasicForm
    {
        public AlertFormDialog(BasicForm parent, string title, string message)
        {
        }
    }
}

using System;
using System.Windows.Forms;

namespace IxdaLin.UI.SubView.FormDialog
{
    public class EditPdFormDialog : BasicForm
    {
        public EditPdFormDialog(BasicForm parent, string userid)
        {
        }
    }
}

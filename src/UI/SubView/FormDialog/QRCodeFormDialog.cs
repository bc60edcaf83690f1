using System;
using System.Windows.Forms;

namespace IxdaLin.UI.SubView.FormDialog
{
    public class QRCodeFormDialog : BasicForm
    {
        public QRCodeFormDialog(BasicForm parent, string userid, string url)
        {
        }
    }
}

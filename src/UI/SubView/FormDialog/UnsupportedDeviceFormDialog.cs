using System;
using System.Windows.Forms;

namespace IxdaLin.UI.SubView.FormDialog
{
    public class UnsupportedDeviceFormDialog : BasicForm
    {
        public UnsupportedDeviceFormDialog(BasicForm parent)
        {
        }
    }
}

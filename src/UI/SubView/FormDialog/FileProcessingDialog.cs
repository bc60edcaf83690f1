using System;
using System.Windows.Forms;

namespace IxdaLin.UI.SubView.FormDialog
{
    public class FileProcessingDialog : BasicForm
    {
        public FileProcessingDialog(BasicForm parent, string title, string info, string oldSysfolder, string newSysfolder)
        {
        }
    }
}

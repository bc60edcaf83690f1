using System;
using IxdaLin.Properties;

namespace IxdaLin.UI.SubView.FormDialog
{
    /// <summary>
    /// Shown by MainForm when the device check fails; the program ends when it is closed.
    /// </summary>
    public class UnsupportedDeviceFormDialog : AlertFormDialog
    {
        public UnsupportedDeviceFormDialog(BasicForm parent)
            : base(parent, strings.Dialog_ErrorTitle,
                  String.Format(strings.ErrorMsgUnsupportedDevice, Resources.AppName))
        {
        }
    }
}

using System;
using System.Windows.Forms;

namespace IxdaLin.UI
{
    public class BasicForm : Form
    {
        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public void PerformDragForm(object sender, MouseEventArgs e)
        {
        }
    }
}

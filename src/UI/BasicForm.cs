using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxdaLin.UI
{
    /// <summary>
    /// Base of the borderless forms. Having no title bar, they are dragged by the controls whose
    /// MouseDown calls PerformDragForm.
    /// </summary>
    public class BasicForm : Form
    {
        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public BasicForm()
        {
        }

        /// <summary>
        /// Called from a MouseDown handler: while the left button stays down, the form follows the
        /// mouse. The pressed control keeps the mouse capture, so its MouseMove events carry the drag.
        /// </summary>
        public void PerformDragForm(object sender, MouseEventArgs e)
        {
            Control control = sender as Control;
            if (control == null || e.Button != MouseButtons.Left)
            {
                return;
            }
            Point startCursor = Cursor.Position;
            Point startLocation = Location;
            MouseEventHandler move = null;
            MouseEventHandler up = null;
            move = (s, ev) =>
            {
                Point cursor = Cursor.Position;
                Location = new Point(startLocation.X + cursor.X - startCursor.X, startLocation.Y + cursor.Y - startCursor.Y);
            };
            up = (s, ev) =>
            {
                control.MouseMove -= move;
                control.MouseUp -= up;
            };
            control.MouseMove += move;
            control.MouseUp += up;
        }
    }
}

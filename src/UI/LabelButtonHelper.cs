/*
 * Makes a label act like a button by swapping its image between normal, hover and pressed states.
 * The image resource is chosen by name from the button type given at construction. One instance's
 * four handlers are attached to one label's mouse events.
 */
using NLog;
using System;
using System.Windows.Forms;

namespace IxdaLin.UI
{
    public class LabelButtonHelper
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private string buttonType;
        /// <summary>
        /// The type forms resource names as "btn_&lt;type&gt;_&lt;state&gt;", for example "ok" on
        /// hover gives "btn_ok_over".
        /// </summary>
        public LabelButtonHelper(string btnType)
        {
            this.buttonType = btnType;
        }

        public void labelButton_MouseEnter(object sender, EventArgs e)
        {
            // A sender that is not a Label throws here, and the error is only logged at debug
            // level. A missing resource yields null and clears the image.
            try
            {
                ((Label)sender).Image = (System.Drawing.Image)Properties.Resources.ResourceManager.GetObject("btn_" + this.buttonType + "_over");
            }
            catch (Exception ex)
            {
                logger.Debug(ex);
            }
        }

        public void labelButton_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                ((Label)sender).Image = (System.Drawing.Image)Properties.Resources.ResourceManager.GetObject("btn_" + this.buttonType + "_normal");
            }
            catch (Exception ex)
            {
                logger.Debug(ex);
            }
        }

        public void labelButton_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                ((Label)sender).Image = (System.Drawing.Image)Properties.Resources.ResourceManager.GetObject("btn_" + this.buttonType + "_pressed");
            }
            catch (Exception ex)
            {
                logger.Debug(ex);
            }
        }

        /// <summary>
        /// Returns to the hover image, not the normal one, because the pointer is still over the
        /// label after release.
        /// </summary>
        public void labelButton_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                ((Label)sender).Image = (System.Drawing.Image)Properties.Resources.ResourceManager.GetObject("btn_" + this.buttonType + "_over");
            }
            catch (Exception ex)
            {
                logger.Debug(ex);
            }
        }
    }
}

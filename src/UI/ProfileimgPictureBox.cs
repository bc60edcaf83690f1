/*
 * Picture box that clips itself to an ellipse filling its bounds, so profile images show as
 * circles. The clip is rebuilt on every resize.
 */
using System.Drawing;
using System.Windows.Forms;

namespace IxdaLin.UI
{
    class ProfileimgPictureBox : PictureBox
    {

        public ProfileimgPictureBox()
        {
            BackColor = Color.Transparent;
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);

            using (var pth = new System.Drawing.Drawing2D.GraphicsPath())
            {
                // Subtracting one keeps the right and bottom edges inside the region.
                pth.AddEllipse(new Rectangle(0, 0, this.Width - 1, this.Height - 1));
                this.Region = new System.Drawing.Region(pth);
            }
        }
    }
}

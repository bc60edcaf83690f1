/*
 * Cell-paint handler for table layout panels that fills each cell with an opaque colour read from
 * resources, using a fixed height.
 */
using IxdaLin.Properties;
using System.Drawing;
using System.Windows.Forms;

namespace IxdaLin.UI
{
    public class TablePanelStyleHelper
    {
        private int cellHeight;
        public TablePanelStyleHelper(int height)
        {
            this.cellHeight = height;
        }

        public void TablePanel_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            var recObject = e.CellBounds;
            // The real row height is ignored. A 40-pixel-high cell with cellHeight 30 gets only
            // its top 30 pixels filled.
            recObject.Height = this.cellHeight;
            // A new brush is created for every cell paint and disposed once the cell is filled.
            using (var cellPaintBrush = this.GetCellBgColorBrush())
            {
                e.Graphics.FillRectangle(cellPaintBrush, recObject);
            }
        }

        public Brush GetCellBgColorBrush()
        {
            var cellBgColor = ColorTranslator.FromHtml(Resources.TabelCellBgColor);
            // Alpha is forced to 255 so the colour is opaque. The caller must dispose the returned
            // brush.
            return new SolidBrush(Color.FromArgb(255, cellBgColor));
        }
    }
}

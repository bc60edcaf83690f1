using System;
using System.Windows.Forms;

namespace IxdaLin.Manager
{
    public class ThemeManager
    {
        public static ThemeManager Instance { get; } = new ThemeManager();

        public void SetLabelButtonHelper(Label label, string btnType) { }
        public void FixLabelFont(Label label, float size) { }
        public void SetTextBoxTheme(TextBox textBox) { }
        public void SetLabelFontBold(Label label, bool bold) { }
        public void SetHeaderText(Label label) { }
        public void SetTablePanelStyle(TableLayoutPanel panel, int rowHeight) { }
    }
}

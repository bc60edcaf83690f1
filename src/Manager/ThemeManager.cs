using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IxdaLin.Properties;
using IxdaLin.UI;

namespace IxdaLin.Manager
{
    /// <summary>
    /// Applies the program's colours (Resources) and font (strings.UIDefaultFont, per language) to
    /// the controls of the pages. The pages call it from RenderUITheme, which may run more than once,
    /// so the event handlers are attached only once per control.
    /// </summary>
    public class ThemeManager
    {
        public static ThemeManager Instance { get; } = new ThemeManager();

        private Dictionary<string, LabelButtonHelper> labelButtonHelpers = new Dictionary<string, LabelButtonHelper>();
        private Dictionary<int, TablePanelStyleHelper> tablePanelStyleHelpers = new Dictionary<int, TablePanelStyleHelper>();

        /// <summary>
        /// The label works as a button: its image follows the mouse (btn_{btnType}_normal/_over/_pressed).
        /// </summary>
        public void SetLabelButtonHelper(Label label, string btnType)
        {
            LabelButtonHelper helper;
            if (!labelButtonHelpers.TryGetValue(btnType, out helper))
            {
                helper = new LabelButtonHelper(btnType);
                labelButtonHelpers[btnType] = helper;
            }
            label.MouseEnter -= helper.labelButton_MouseEnter;
            label.MouseLeave -= helper.labelButton_MouseLeave;
            label.MouseDown -= helper.labelButton_MouseDown;
            label.MouseUp -= helper.labelButton_MouseUp;
            label.MouseEnter += helper.labelButton_MouseEnter;
            label.MouseLeave += helper.labelButton_MouseLeave;
            label.MouseDown += helper.labelButton_MouseDown;
            label.MouseUp += helper.labelButton_MouseUp;
            label.Font = new Font(strings.UIDefaultFont, label.Font.Size, label.Font.Style);
        }

        public void FixLabelFont(Label label, float size)
        {
            label.Font = new Font(strings.UIDefaultFont, size, label.Font.Style);
        }

        public void SetTextBoxTheme(TextBox textBox)
        {
            textBox.BackColor = ColorTranslator.FromHtml(Resources.TextBoxBackColor);
            textBox.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            textBox.Font = new Font(strings.UIDefaultFont, textBox.Font.Size, textBox.Font.Style);
        }

        public void SetLabelFontBold(Label label, bool bold)
        {
            label.Font = new Font(strings.UIDefaultFont, label.Font.Size, bold ? FontStyle.Bold : FontStyle.Regular);
        }

        public void SetHeaderText(Label label)
        {
            label.ForeColor = ColorTranslator.FromHtml(Resources.HeaderTextColor);
            label.Font = new Font(strings.UIDefaultFont, label.Font.Size, FontStyle.Bold);
        }

        /// <summary>
        /// Paints the top rowHeight pixels of every cell with the table cell colour.
        /// </summary>
        public void SetTablePanelStyle(TableLayoutPanel panel, int rowHeight)
        {
            TablePanelStyleHelper helper;
            if (!tablePanelStyleHelpers.TryGetValue(rowHeight, out helper))
            {
                helper = new TablePanelStyleHelper(rowHeight);
                tablePanelStyleHelpers[rowHeight] = helper;
            }
            panel.CellPaint -= helper.TablePanel_CellPaint;
            panel.CellPaint += helper.TablePanel_CellPaint;
        }
    }
}

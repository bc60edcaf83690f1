/*
 * Builds the first wizard step's language list at run time and keeps the UI culture in step with
 * the checked row. LoadLangs creates one picture-box "checkbox" and one label per entry of
 * LocaleHelper's list, and wires both to SelectLang with that row's index. SelectLang records the
 * index in selectedIndex, repaints the check images, switches the current thread's UI culture,
 * then runs PerformLocalization and RenderUITheme again so the step's texts and fonts are
 * reapplied. The Next button applies the selection once more, hands the chosen culture name to the
 * parent wizard and moves to the system-folder step.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using IxdaLin.Manager;
using IxdaLin.Properties;

namespace IxdaLin.UI.SubView.SetupWizard
{
    /// <summary>
    /// Wizard step 1: one checkbox row per supported language. Choosing a row switches the UI
    /// culture at once, so this step and every later one is shown in that language.
    /// </summary>
    public partial class LocaleSettingUserControl : BasicUserControl
    {
        private SetupWizardUserControl parentView;
        private string[] supportedLangs;
        private PictureBox[] langCheckboxes;
        private Label[] langLabels;
        /// <summary>
        /// Index into supportedLangs, langCheckboxes and langLabels alike; all three arrays have
        /// the same length and order.
        /// </summary>
        private int selectedIndex = 0;

        public LocaleSettingUserControl(SetupWizardUserControl parent) : base(parent)
        {
            InitializeComponent();
            // Must run before RenderUITheme, which loops over langLabels; before LoadLangs that
            // array is still null.
            LoadLangs();
            PerformLocalization();
            RenderUITheme();
            AddDraggableHeader();
            this.parentView = parent;
        }

        public override void PerformLocalization()
        {
            label_Title.Text = strings.Setting_LocaleLabel;
            label_NextButton.Text = strings.NextButton;
        }

        public override void RenderUITheme()
        {
            label_Title.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
            ThemeManager.Instance.FixLabelFont(label_Title, 20F);
            // The language labels are created in code rather than by the designer, so they get
            // their colour and font here, and again after every selection.
            foreach (Label label in langLabels)
            {
                label.ForeColor = ColorTranslator.FromHtml(Resources.TextColor);
                ThemeManager.Instance.FixLabelFont(label, 12F);
            }
            ThemeManager.Instance.SetLabelButtonHelper(label_NextButton, "b4");
        }

        /// <summary>
        /// The row of the current UI culture starts checked; if it is not supported, the first one.
        /// </summary>
        private void LoadLangs()
        {
            // Each entry is a culture name, compared with CurrentUICulture.Name below and passed
            // to CultureInfo.GetCultureInfo.
            supportedLangs = LocaleHelper.Instance.GetSupportedLangs();
            langCheckboxes = new PictureBox[supportedLangs.Length];
            langLabels = new Label[supportedLangs.Length];
            for (int i = 0; i < supportedLangs.Length; i++)
            {
                // String.Equals with two strings is an ordinal, case-sensitive match, so an entry
                // "en-us" would not match a current culture named "en-US".
                if (String.Equals(Thread.CurrentThread.CurrentUICulture.Name, supportedLangs[i]))
                {
                    selectedIndex = i;
                }
                // If the culture cannot be created, the row shows the raw entry instead of a
                // native name.
                string langText = supportedLangs[i];
                try
                {
                    langText = CultureInfo.GetCultureInfo(supportedLangs[i]).NativeName;
                }
                catch (CultureNotFoundException ex)
                {
                    logger.Error(ex.Message);
                }
                // A for-loop variable is one variable shared by all iterations, so the lambdas
                // capture this copy; capturing i would give every handler supportedLangs.Length.
                int index = i;
                // Rows are 42 px apart and the 12 px box sits 6 px below its label's top, e.g. row
                // 2: box at y 115, label at y 109.
                langCheckboxes[i] = new PictureBox
                {
                    Cursor = Cursors.Hand,
                    Location = new Point(6, 31 + i * 42),
                    Size = new Size(12, 12),
                    Name = "pictureBox_LangCheckbox" + i,
                };
                // Clicking either the box or the label selects the row.
                langCheckboxes[i].Click += (s, e) => SelectLang(index);
                langLabels[i] = new Label
                {
                    AutoSize = true,
                    Cursor = Cursors.Hand,
                    Location = new Point(19, 25 + i * 42),
                    Name = "label_Lang" + i,
                    Text = langText,
                };
                langLabels[i].Click += (s, e) => SelectLang(index);
                panel1.Controls.Add(langCheckboxes[i]);
                panel1.Controls.Add(langLabels[i]);
            }
            // Sets the initial check images, since the boxes are created without one.
            ShowSelectedLang();
        }

        private void ShowSelectedLang()
        {
            for (int i = 0; i < langCheckboxes.Length; i++)
            {
                // Exactly one row shows the checked image.
                langCheckboxes[i].Image = (i == selectedIndex) ? Resources.checkbox_checked : Resources.checkbox_unchecked;
            }
        }

        private void SelectLang(int index)
        {
            selectedIndex = index;
            ShowSelectedLang();
            try
            {
                // Only the calling thread's UI culture changes.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(supportedLangs[index]);
            }
            catch (CultureNotFoundException ex)
            {
                // On failure the row is still checked and selectedIndex updated, while the UI
                // culture stays what it was.
                logger.Error(ex.Message);
            }
            PerformLocalization();
            RenderUITheme();
        }

        private void label_NextButton_Click(object sender, EventArgs e)
        {
            // Applies the checked row even if it was never clicked, e.g. when the starting culture
            // was unsupported and row 0 was checked by default, so later steps see that culture.
            SelectLang(selectedIndex);
            parentView.SetCloudpcLocale(supportedLangs[selectedIndex]);
            parentView.switchToSysfolderSetting();
        }
    }
}

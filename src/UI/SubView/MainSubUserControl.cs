/*
 * Base class for views hosted in a MainUserControl: it keeps the owning control passed to the
 * constructor, returns it from GetMainUserControl, and offers OnViewSwitched as an empty hook that
 * subclasses override to refresh.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace IxdaLin.UI.SubView
{
    public class MainSubUserControl:BasicUserControl
    {
        protected MainUserControl mainUserControl;


        public MainSubUserControl()
        {

        }

        public MainSubUserControl(MainUserControl mainUserControl) : base(mainUserControl)
        {
            this.mainUserControl = mainUserControl;
        }

        public MainUserControl GetMainUserControl()
        {
            return mainUserControl;
        }

        public virtual void OnViewSwitched()
        {

        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "MainSubUserControl";
            this.ResumeLayout(false);
        }
    }
}

/*
 * Pairs a control with a length along its band. Every other member reads straight through to the
 * control, so Length is the only state stored here and it can differ from the control's current
 * size.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    // One control inside a band; Length is its extent along the band, the rest is the control's.
    internal class DockPanelItem
    {
        private readonly Control control;

        public DockPanelItem(Control control, int length)
        {
            this.control = control;
            Length = length;
        }

        public Control Control
        {
            get { return control; }
        }

        /// <summary>
        /// A plain writable field. Changing it does not resize the control.
        /// </summary>
        public int Length;

        public Rectangle Bounds
        {
            get { return control.Bounds; }
        }

        public int Top
        {
            get { return control.Top; }
        }

        public Size MinimumSize
        {
            get { return control.MinimumSize; }
        }

        public Size GetPreferredSize(Size proposedSize)
        {
            return control.GetPreferredSize(proposedSize);
        }
    }
}

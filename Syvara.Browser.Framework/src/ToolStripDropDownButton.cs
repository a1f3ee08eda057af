/*
 * Sizes, paints and handles presses for a button whose whole face opens its drop-down. Measuring
 * adds the 12-pixel arrow to the base size along the item's Orientation, and TextRectangle takes
 * the same 12 pixels back, so the text stays clear of the arrow. A left press toggles the
 * drop-down.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    // A tool bar button that only opens its drop-down; the arrow takes 12 pixels at its end.
    public class ToolStripDropDownButton : ToolStripDropDownItem
    {
        private const int ArrowSize = 12;

        protected override Size MeasureOverride(Size proposedSize)
        {
            Size size = base.MeasureOverride(proposedSize);
            if (Orientation == Orientation.Horizontal)
                size.Width += ArrowSize;
            else
                size.Height += ArrowSize;
            return size;
        }

        internal override Rectangle TextRectangle
        {
            get
            {
                Rectangle rc = base.TextRectangle;
                if (Orientation == Orientation.Horizontal)
                    rc.Width -= ArrowSize;
                else
                    rc.Height -= ArrowSize;
                return rc;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Renderer.DrawDropDownButtonBackground(e.Graphics, this);
            Renderer.DrawItemContent(e.Graphics, this);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            // A press while the drop-down is open closes every open drop-down, not only this one.
            if (Pressed)
                ToolStripManager.DismissAllDropDowns();
            else
                ShowDropDown();
        }
    }
}

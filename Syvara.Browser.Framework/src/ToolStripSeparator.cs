/*
 * Draws a thin divider between items and sizes it to fit the strip it sits in. In a drop-down menu
 * it is a one-pixel line across the full width. In a horizontal strip it is a 6-pixel column, and
 * in a vertical strip a 6-pixel row, each 3 pixels shorter than the space offered. It can never be
 * selected, and a left-button drag over it starts a drag of the parent strip.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Syvara.Browser.Framework
{
    /// <summary>
    /// Represents a vertical or horizontal separator in a ToolStripDropDownMenu or ToolStrip.
    /// </summary>
    public class ToolStripSeparator : ToolStripItem
    {
        /// <summary>
        /// Size measurement
        /// </summary>
        /// <param name="constrainingSize">Size which may be a constraint</param>
        /// <returns>Desired measurement which might be constrained by the parent</returns>
        protected override Size MeasureOverride(Size constrainingSize)
        {
            // What are we constrained toward?
            ToolStrip ts = Parent;
            
            // Falls back to the owning strip when the item has no layout parent yet, so an item
            // that is only owned is still measured.
            if (ts == null)
                ts = Owner;

            if (ts == null) // Not parented, recommend ourselves
                return new Size(6,6);

            if (ts is ToolStripDropDownMenu)
                return new Size(constrainingSize.Width, 1);

            // Example: a horizontal strip that offers height 25 gives 6 by 22; a vertical strip
            // that offers width 100 gives 97 by 6.
            if (ts.LayoutStyle == ToolStripLayoutStyle.HorizontalStackWithOverflow)
                return new Size(6, constrainingSize.Height-3);
            else // VerticalStack.. WithOverflow
                if (ts.LayoutStyle == ToolStripLayoutStyle.VerticalStackWithOverflow)
                return new Size(constrainingSize.Width-3, 6);
            // Just in case another layout appears
            return new Size(6,6);
        }

        /// <summary>
        /// Painting
        /// </summary>
        /// <param name="e">Paint event args</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            Renderer.DrawSeparator(e.Graphics, this);
        }

        // Override ToolStripItem.Selectable
        public override bool Selectable
        {
            get
            {
                // Returning false keeps keyboard and mouse selection from stopping on the divider.
                return false;
            }
        }

        /// <summary>
        /// Event handler for MouseMove
        /// </summary>
        /// <param name="e">Mouse event args</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            // Inside a drop-down menu the mouse movement is ignored, so only toolbar strips can be
            // dragged by their separators.
            if (!(Parent is ToolStripDropDownMenu))  // Don't drag menus
                Parent.BeginMouseDrag(new Point(e.X, e.Y));
        }
    }
}

/*
 * Draws a strip's drag handle and starts a mouse drag of its parent strip. The handle is never
 * selectable, is 7 pixels long in the strip's direction and fills the proposed size across it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    // The handle a strip is dragged by: dots when docked, the title bar when floating.
    internal class ToolStripGrip : ToolStripItem
    {
        public override bool Selectable
        {
            get { return false; }
        }

        protected override Size MeasureOverride(Size proposedSize)
        {
            if (Orientation == Orientation.Horizontal)
                return new Size(7, proposedSize.Height);
            return new Size(proposedSize.Width, 7);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Renderer.DrawGrip(e.Graphics, Parent, Bounds);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The drag begins on any move with the left button held, passing the point as the
            // event gives it.
            if (e.Button == MouseButtons.Left)
                Parent.BeginMouseDrag(new Point(e.X, e.Y));
        }
    }
}

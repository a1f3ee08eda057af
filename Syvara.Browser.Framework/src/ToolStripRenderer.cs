/*
 * Declares the painting hooks that strips and items such as menu items, drop-down buttons and the
 * grip call on their Renderer. It also gives subclasses two static helpers: a filled arrow
 * triangle and a greyed image.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    // Paints the framework's strips and items; each Draw method does nothing until overridden.
    public abstract class ToolStripRenderer
    {
        protected ToolStripRenderer()
        {
        }

        public virtual void DrawGrip(Graphics g, ToolStrip strip, Rectangle rc) { }

        public virtual void DrawSeparator(Graphics g, ToolStripSeparator sep) { }

        public virtual void DrawButtonBackground(Graphics g, ToolStripButton item) { }

        public virtual void DrawSplitButtonBackground(Graphics g, ToolStripSplitButton item) { }

        public virtual void DrawDropDownBackground(Graphics g, ToolStripDropDown strip) { }

        public virtual void DrawToolStripBackground(Graphics g, ToolStrip strip) { }

        public virtual void DrawItemContent(Graphics g, ToolStripItem item) { }

        public virtual void DrawMenuItemBackground(Graphics g, ToolStripItem item) { }

        public virtual void DrawDropDownButtonBackground(Graphics g, ToolStripDropDownButton item) { }

        public virtual void DrawDropDownArrow(Graphics g, ToolStripItem item, ArrowDirection direction) { }

        public virtual void DrawMenuItemCheck(Graphics g, ToolStripMenuItem item) { }

        public virtual void DrawOverflowButton(Graphics g, ToolStripDropDownButton item) { }

        public virtual void DrawCloseButton(Graphics g, ToolStripButton item) { }

        public virtual void DrawTabItem(Graphics g, TabStripItem item) { }

        // A filled triangle in the box, pointing down or right.
        protected static void DrawArrow(Graphics g, Rectangle rc, ArrowDirection direction, Color color)
        {
            Point[] pts = new Point[3];
            // The first point is always the box's top-left corner.
            pts[0] = rc.Location;

            // Down gives top-left, top-right and bottom middle. Any other direction is drawn as
            // right: top-left, bottom-left and right middle, so box (0,0,8,8) gives (0,0), (0,8),
            // (8,4).
            if (direction == ArrowDirection.Down)
            {
                pts[1] = new Point(rc.Right, rc.Y);
                pts[2] = new Point(rc.X + rc.Width / 2, rc.Bottom);
            }
            else
            {
                pts[1] = new Point(rc.X, rc.Bottom);
                pts[2] = new Point(rc.Right, rc.Y + rc.Height / 2);
            }

            using (Brush brush = new SolidBrush(color))
            {
                g.FillPolygon(brush, pts, FillMode.Alternate);
            }
        }

        protected static void DrawDisabledImage(Graphics g, Rectangle rc, Image image)
        {
            // The image is drawn greyed at its own size from the box's top-left corner; the box's
            // size is not used.
            ControlPaint.DrawImageDisabled(g, image, rc.X, rc.Y, Color.Transparent);
        }
    }
}

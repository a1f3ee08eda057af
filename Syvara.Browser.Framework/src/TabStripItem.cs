/*
 * A tab item of a TabStrip that carries the control to show for it. It draws itself through the
 * renderer and, on a left click, makes itself the strip's SelectedTab. It reports itself selected
 * only while it sits on a TabStrip whose SelectedTab it is.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    // One tab of a TabStrip: a caption and the control the strip shows while the tab is selected.
    public class TabStripItem : ToolStripItem
    {
        private readonly Control control;

        public TabStripItem(string text, Control control)
        {
            this.control = control;
            Text = text;
        }

        public Control Control
        {
            get { return control; }
        }

        public bool IsSelected
        {
            get
            {
                TabStrip strip = Parent as TabStrip;
                return strip != null && strip.SelectedTab == this;
            }
        }

        /// <summary>
        /// The base measure gets 16 extra pixels of width.
        /// </summary>
        protected override Size MeasureOverride(Size proposedSize)
        {
            Size size = base.MeasureOverride(proposedSize);
            size.Width += 16;
            return size;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Renderer.DrawTabItem(e.Graphics, this);
        }

        /// <summary>
        /// Only the left button selects, and nothing happens when the item is not on a TabStrip.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            TabStrip strip = Parent as TabStrip;
            if (e.Button == MouseButtons.Left && strip != null)
                strip.SelectedTab = this;
        }
    }
}

/*
 * The chevron at the end of a strip whose items do not all fit, and the drop-down it opens. The
 * drop-down shows the owner strip's OverflowItems (the layout gives them to it as their Parent)
 * in a column.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    internal class ToolStripOverflowButton : ToolStripDropDownButton
    {
        protected override ToolStripDropDown CreateDefaultDropDown()
        {
            return new ToolStripOverflow(this);
        }

        /// <summary>
        /// Counts the owner strip's overflow items rather than the drop-down's own list, so the
        /// chevron has something to open only when the layout pushed items out.
        /// </summary>
        public override bool HasDropDownItems
        {
            get { return Owner != null && Owner.OverflowItems.Count > 0; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Renderer.DrawOverflowButton(e.Graphics, this);
        }
    }

    internal class ToolStripOverflow : ToolStripDropDown
    {
        public ToolStripOverflow(ToolStripDropDownItem ownerItem)
            : base(ownerItem)
        {
        }

        protected internal override ToolStripItemCollection DisplayedItems
        {
            get
            {
                // Without an owner strip, the drop-down falls back to its own items.
                if (OwnerItem == null || OwnerItem.Owner == null)
                    return base.DisplayedItems;
                return OwnerItem.Owner.OverflowItems;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // Items stack in one column inside a 2-pixel margin. Each is as wide as the preferred
            // width minus the 4 pixels of margin, which is the widest item.
            Point p = new Point(2, 2);
            int width = GetPreferredSize(Size.Empty).Width - 4;

            foreach (ToolStripItem item in DisplayedItems)
            {
                Size size = item.Measure(Size.Empty);
                item.SetBounds(new Rectangle(p, new Size(width, size.Height)));
                p.Y += size.Height;
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            // Width starts at 23, so an empty overflow is 27x4. Otherwise it is the widest item
            // plus 4, by the summed heights plus 4. Items of 80x22 and 60x22 give 84x48.
            Size size = new Size(23, 0);

            foreach (ToolStripItem item in DisplayedItems)
            {
                Size itemSize = item.Measure(Size.Empty);
                size.Width = System.Math.Max(size.Width, itemSize.Width);
                size.Height += itemSize.Height;
            }

            return size + new Size(4, 4);
        }
    }
}

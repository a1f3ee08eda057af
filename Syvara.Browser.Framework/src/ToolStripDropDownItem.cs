/*
 * An item that owns a drop-down. The drop-down is made on first use, opens below the item on a
 * horizontal strip and to its right on a drop-down or vertical strip, and the item counts as
 * pressed exactly while its drop-down is open.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    public abstract class ToolStripDropDownItem : ToolStripItem
    {
        private ToolStripDropDown dropDown;

        protected virtual ToolStripDropDown CreateDefaultDropDown()
        {
            return new ToolStripDropDownMenu(this);
        }

        public ToolStripDropDown DropDown
        {
            get
            {
                if (dropDown == null)
                    dropDown = CreateDefaultDropDown();
                return dropDown;
            }
        }

        public ToolStripItemCollection DropDownItems
        {
            get { return DropDown.Items; }
        }

        public virtual bool HasDropDownItems
        {
            get { return dropDown != null && dropDown.Items.Count > 0; }
        }

        public override bool Pressed
        {
            get { return dropDown != null && dropDown.Visible; }
        }

        internal bool IsOnDropDown
        {
            get { return Parent is ToolStripDropDown; }
        }

        public void ShowDropDown()
        {
            if (Pressed)
            {
                ToolStripManager.DismissDropDowns(DropDown);
                return;
            }

            ToolStripManager.DismissDropDowns(Parent);
            if (Parent == null || !HasDropDownItems)
                return;

            Rectangle rc = Bounds;
            Point location = new Point(rc.Left, rc.Bottom);
            if (IsOnDropDown || Parent.Orientation == Orientation.Vertical)
                location = new Point(rc.Right, rc.Top);

            DropDown.Show(Parent.PointToScreen(location));
            Owner.DropDownAutoExpand = true;
            Invalidate();
        }
    }
}

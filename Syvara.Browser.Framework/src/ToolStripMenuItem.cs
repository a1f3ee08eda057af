/*
 * A menu item, on a MenuStrip or on a drop-down. On a drop-down it has a 22+8 pixel image and
 * check column, its text, the shortcut right-aligned and an arrow when it has a sub-menu, which
 * opens on hover after the ToolStripTimer delay. A top-level item opens its menu when pressed, and
 * on hover once the menu bar is active.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    public class ToolStripMenuItem : ToolStripDropDownItem
    {
        /// <summary>
        /// Static, so a single hover timer serves every menu item; Start and Cancel name the item
        /// concerned.
        /// </summary>
        private static readonly ToolStripTimer timer = new ToolStripTimer();
        private CheckState checkState;
        private bool checkOnClick;

        public ToolStripMenuItem()
        {
        }

        public ToolStripMenuItem(string text)
        {
            Text = text;
        }

        public bool CheckOnClick
        {
            get { return checkOnClick; }
            set { checkOnClick = value; }
        }

        public bool Checked
        {
            get { return checkState == CheckState.Checked; }
            set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }

        public CheckState CheckState
        {
            get { return checkState; }
            set
            {
                checkState = value;
                Invalidate();
            }
        }

        internal override Rectangle ImageRectangle
        {
            get
            {
                // On a drop-down the 16x16 image sits 3 pixels in and is centred vertically; a
                // 22-pixel-high item puts it at Y + 3.
                if (!IsOnDropDown)
                    return base.ImageRectangle;
                return new Rectangle(Bounds.X + 3, Bounds.Y + (Bounds.Height - 16) / 2, 16, 16);
            }
        }

        internal override Rectangle TextRectangle
        {
            get
            {
                if (!IsOnDropDown)
                    return base.TextRectangle;
                // Text starts after the 32-pixel image and check column and ends 16 pixels short
                // of the right edge, which leaves room for the sub-menu arrow.
                Rectangle rc = Bounds;
                rc.X += 32;
                rc.Width -= 32 + 16;
                return rc;
            }
        }

        protected override Size MeasureOverride(Size proposedSize)
        {
            if (!IsOnDropDown)
                return base.MeasureOverride(proposedSize);

            // Width is the text, plus a 24-pixel gap and the shortcut, plus 48 for the side
            // columns; height is at least 22. Text of 60x15 with no shortcut gives 108x22.
            Size size = TextRenderer.MeasureText(Text, Font);
            if (ShortcutText != null)
                size.Width += 24 + TextRenderer.MeasureText(ShortcutText, Font).Width;
            return new Size(size.Width + 32 + 16, Math.Max(22, size.Height + 6));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Renderer.DrawMenuItemBackground(e.Graphics, this);
            // The check is drawn for Indeterminate as well as Checked, and only on a drop-down.
            if (IsOnDropDown && checkState != CheckState.Unchecked)
                Renderer.DrawMenuItemCheck(e.Graphics, this);
            Renderer.DrawItemContent(e.Graphics, this);
            if (IsOnDropDown && HasDropDownItems)
                Renderer.DrawDropDownArrow(e.Graphics, this, ArrowDirection.Right);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // A top-level item starts the timer only after ShowDropDown has set DropDownAutoExpand
            // on the bar.
            if (IsOnDropDown || Owner.DropDownAutoExpand)
                timer.Start(this);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            timer.Cancel(this);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            // An item on a drop-down always goes through ShowDropDown, which for an open item
            // closes only the drop-downs opened beyond it.
            if (!IsOnDropDown && Pressed)
                ToolStripManager.DismissAllDropDowns();
            else
                ShowDropDown();
        }

        protected override void OnClick(EventArgs e)
        {
            // The check toggles before base.OnClick, so whatever that runs sees the new state.
            if (CheckOnClick)
                Checked = !Checked;
            base.OnClick(e);
        }

        protected internal override bool ProcessMnemonic(char charCode)
        {
            // An item with a sub-menu consumes the mnemonic by opening it.
            if (!HasDropDownItems)
                return base.ProcessMnemonic(charCode);
            ShowDropDown();
            return true;
        }
    }
}

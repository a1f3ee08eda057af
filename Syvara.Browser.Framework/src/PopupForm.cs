/*
 * Shows a drop-down at a screen point without taking the focus. The drop-down moves in once the
 * window is visible, and the window closes when the drop-down leaves it (ToolStripDropDown.Close).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    internal class PopupForm : FloatingForm
    {
        private readonly ToolStripDropDown dropDown;

        public PopupForm(ToolStripDropDown dropDown, Point location)
            : base(location)
        {
            this.dropDown = dropDown;
            TopMost = true;
            ToolStripManager.AddPopup(this);
        }

        public ToolStripDropDown DropDown
        {
            get { return dropDown; }
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // The drop-down drops its parent whenever it turns invisible, so it is moved in only
            // when this window is already visible.
            if (Visible && dropDown.Parent != this)
            {
                dropDown.Visible = true;
                dropDown.Parent = this;
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            e.Control.Visible = false;
            base.OnControlRemoved(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            ToolStripManager.RemovePopup(this);
            base.OnFormClosed(e);
        }
    }
}

/*
 * Tracks whether the mouse is over the check box and repaints only when that changes. Painting
 * itself is left to the base control.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    public class CheckBoxEx : CheckBox
    {
        private bool mouseOver;

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            if (!this.mouseOver)
            {
                this.mouseOver = true;
                this.Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (this.mouseOver)
            {
                this.mouseOver = false;
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }
    }
}

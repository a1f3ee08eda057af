/*
 * Draws a push button in a dark theme when theming is on, otherwise leaving the standard look. It
 * keeps two flags, hover and left-button press, and repaints only when one of them changes.
 * Painting fills the client area, then draws a frame with 2-pixel clipped corners whose colors
 * depend on pressed, hover or normal state. It then draws centred single-line text, and a focus
 * rectangle when focus cues are shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    public class ButtonEx : Button
    {
        private bool mouseOver;
        private bool pressed;

        public ButtonEx()
        {
            // UserPaint makes OnPaint below responsible for the button's look instead of the
            // system's visual style.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.MinimumSize = new Size(75, 23);
            this.AutoSize = true;
            // GrowOnly means the button widens for longer text but never shrinks below the size it
            // has reached, or below 75 by 23.
            this.AutoSizeMode = AutoSizeMode.GrowOnly;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The base painting above stays visible only when theming is off; otherwise everything
            // below paints over it.
            if (!Theming.IsEnabled)
                return;

            Graphics g = e.Graphics;

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // Fill background
            g.FillRectangle(ExpressionColorTable.Instance.AppBackground, this.ClientRectangle);

            // Draw frame
            Rectangle rc = this.ClientRectangle;
            // Shrinking by one keeps the right and bottom edges of the one-pixel outline inside
            // the client area.
            rc.Width -= 1;
            rc.Height -= 1;

            Color frameColor = Color.FromArgb(89, 89, 89);
            Color backColor = Color.FromArgb(51, 51, 51);
            Color foreColor = Color.White;
            // Pressed wins over hover, so a button held down under the mouse shows the pressed
            // colors.
            if (pressed)
            {
                frameColor = Color.FromArgb(66, 66, 66);
                backColor = Color.FromArgb(26, 26, 26);
                foreColor = Color.White;
            }
            else if (mouseOver)
            {
                frameColor = Color.FromArgb(170, 170, 170);
                backColor = Color.FromArgb(66, 66, 66);
                foreColor = Color.Black;
            }

            // Example for 75 by 23 (rc 74 by 22): (2,0), (72,0), (74,2), (74,20), (72,22), (2,22),
            // (0,20), (0,2), which cuts each corner by 2 pixels.
            Point[] pts = new Point[]
            {
                new Point(rc.Left + 2, rc.Top),
                new Point(rc.Right - 2, rc.Top),
                new Point(rc.Right, rc.Top + 2),
                new Point(rc.Right, rc.Bottom - 2),
                new Point(rc.Right - 2, rc.Bottom),
                new Point(rc.Left + 2, rc.Bottom),
                new Point(rc.Left, rc.Bottom - 2),
                new Point(rc.Left, rc.Top + 2)
            };

            using (Brush brush = new SolidBrush(frameColor))
            {
                g.FillPolygon(brush, pts);
            }

            using (Pen pen = new Pen(backColor, 1.0f))
            {
                g.DrawPolygon(pen, pts);
            }

            // Draw Text
            rc = this.ClientRectangle;
            // Text and focus rectangle sit 3 pixels inside the edge so they clear the frame.
            rc.Inflate(-3, -3);

            TextFormatFlags flags = TextFormatFlags.HorizontalCenter
                | TextFormatFlags.SingleLine
                | TextFormatFlags.VerticalCenter;

            if (!this.ShowKeyboardCues)
                flags |= TextFormatFlags.HidePrefix;

            TextRenderer.DrawText(g, this.Text, this.Font, rc, foreColor, flags);

            if (this.ShowFocusCues && this.Focused)
            {
                ControlPaint.DrawFocusRectangle(g, rc);
            }
        }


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

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left)
            {
                // Only the left button gives the pressed look, while any button release clears it.
                this.pressed = true;
                this.Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);

            if (this.pressed)
            {
                this.pressed = false;
                this.Invalidate();
            }
        }
    }
}

/*
 * Shows a tree view that, when theming is on, draws its own dark rows: selected rows are painted
 * light gray with black text, and expanded or collapsible nodes get a small filled triangle in a
 * 16-pixel column left of the text. Mouse presses in that column leave the selection alone, and
 * presses elsewhere on a node select it. Once the native window exists, it turns on the control's
 * built-in double buffering.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Syvara.Browser.Framework
{
    public class TreeViewEx : TreeView
    {
        const int TVS_EX_DOUBLEBUFFER = 0x0004;
        /// <summary>
        /// TV_FIRST (0x1100) plus 44 gives the tree view's set-extended-style message.
        /// </summary>
        const int TVM_SETEXTENDEDSTYLE = 0x1100+44;

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public TreeViewEx()
        {
            this.ShowLines = false;
            this.FullRowSelect = true;

            // Without theming the standard look is kept, apart from hidden lines and full-row
            // selection set above.
            if (Theming.IsEnabled)
            {
                this.BorderStyle = BorderStyle.None;
                this.BackColor = Color.FromArgb(51, 51, 51);
                this.ForeColor = Color.White;
                this.DrawMode = TreeViewDrawMode.OwnerDrawAll;
                // 21 pixels fits the text row plus the 16-pixel arrow square with some space above
                // and below.
                this.ItemHeight = 21;
            }
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            base.OnDrawNode(e);

            TreeNode node = e.Node;
            // Owner drawing can be asked for nodes that are not on screen; those are skipped.
            if (!node.IsVisible)
                return;

            Graphics g = e.Graphics;

            Rectangle rc = e.Bounds;

            Color foreColor;
            Color backColor;
            // Every row gets its background fill: Mono leaves a white box under the node text.
            if (node == this.SelectedNode)
            {
                foreColor = Color.Black;
                backColor = Color.FromArgb(191, 191, 191);
            }
            else
            {
                foreColor = this.ForeColor;
                backColor = this.BackColor;
            }

            using (Brush b = new SolidBrush(backColor))
            {
                g.FillRectangle(b, rc.X, rc.Y, rc.Width, rc.Height);
            }

            // Text goes into the node's own bounds, which start after the indent, not into the
            // full-row rectangle filled above.
            rc = node.Bounds;

            TextRenderer.DrawText(g, node.Text, this.Font, rc, foreColor, backColor, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);

            // Draw arrows.
            rc.X -= 16;
            // Centres a 16-pixel square on the row, for example a row at Y=42 with height 21 gives
            // Y=42+(21-16)/2=44.
            rc.Y = e.Bounds.Y + (e.Bounds.Height - 16) / 2;

            rc.Width = 16;
            rc.Height = 16;
            // Shrinking 5 pixels per side leaves a 6 by 6 box at the middle of the 16-pixel
            // square.
            rc.Inflate(-5, -5);

            // Expanded nodes show a down arrow, and collapsed nodes with children show a right
            // arrow. Leaves get no arrow.
            if (node.IsExpanded)
                DrawArrow(g, rc, ArrowDirection.Down, node.IsSelected ? Color.Gray : Color.Gainsboro);
            else if (node.FirstNode != null)
                DrawArrow(g, rc, ArrowDirection.Right, Color.Gray);
        }

        private static void DrawArrow(Graphics g, Rectangle rc, ArrowDirection dir,
                                      Color color)
        {
            // Builds a triangle from the box: for a 6 by 6 box at (5,49), Down gives (5,49),
            // (11,49), (8,54) and Right gives (5,49), (5,55), (10,52).
            Point[] pts = new Point[3];
            pts [0] = rc.Location;

            switch (dir)
            {
                case ArrowDirection.Down:
                    pts [1].X = rc.Right;
                    pts [1].Y = rc.Y;
                    pts [2].X = rc.X + rc.Width / 2;
                    pts [2].Y = rc.Bottom - 1;
                    break;
                case ArrowDirection.Right:
                    pts [1].X = rc.X;
                    pts [1].Y = rc.Bottom;
                    pts [2].X = rc.Right - 1;
                    pts [2].Y = rc.Y + rc.Height / 2;
                    break;
            }

            // Antialiasing is turned on only for the arrow and reset afterwards, because the
            // Graphics object is shared with the rest of the node drawing.
            g.SmoothingMode = SmoothingMode.HighQuality;

            using (Pen pen = new Pen(color))
            {
                g.DrawPolygon(pen, pts);
            }
            using (Brush brush = new SolidBrush(color))
            {
                g.FillPolygon(brush, pts, FillMode.Alternate);
            }

            g.SmoothingMode = SmoothingMode.Default;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            Point pt = new Point(e.X, e.Y);
            TreeNode node = this.GetNodeAt(pt);
            if (node == null)
                return;

            Rectangle rc = node.Bounds;
            // Same 16-pixel column where OnDrawNode puts the arrow, so a press on the arrow does
            // not change the selection.
            rc.X -= 16;
            rc.Width = 16;

            if (rc.Contains(pt))
                return;

            this.SelectedNode = node;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            IntPtr wparam = new IntPtr(TVS_EX_DOUBLEBUFFER);
            // The extended-style message takes a mask in wParam and the new bits in lParam;
            // passing the flag in both sets only the double-buffer bit and leaves other extended
            // styles alone.
            SendMessage(this.Handle, TVM_SETEXTENDEDSTYLE, wparam, wparam);
        }
    }
}

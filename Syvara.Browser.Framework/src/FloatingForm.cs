/*
 * A borderless window that holds one strip dragged out of a DockLayoutPanel. It follows the mouse
 * while the strip is dragged, shows a DockPreviewForm while the mouse is over the panel's top band
 * (the left band for a TabStrip), docks the strip there again on drop, and closes once it has lost
 * its strip.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    internal class FloatingForm : Form, IDockPanelDragClient
    {
        const int floatMargin = 16;

        private readonly DockLayoutPanel dockPanel;
        private DockPreviewForm preview;
        private Point grabPoint;
        private bool dragging;

        protected FloatingForm(Point location)
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Location = location;
        }

        public FloatingForm(Control control, Point location)
            : this(location)
        {
            dockPanel = control.Parent as DockLayoutPanel;
            control.Parent = this;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);

            if (Controls.Count == 0)
                return;

            Control control = Controls[0];
            Size size = control.GetPreferredSize(Size.Empty);
            // A TabStrip measures to what it is offered, so it keeps its docked size.
            if (size.Width == 0 || size.Height == 0)
                size = control.Size;

            control.Bounds = new Rectangle(Point.Empty, size);
            ClientSize = size;
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);

            if (Controls.Count == 0 && !Disposing && !IsDisposed)
                Close();
        }

        void IDockPanelDragClient.BeginDrag(Control control, Point startLocation)
        {
            grabPoint = startLocation;
            dragging = true;
        }

        void IDockPanelDragClient.UpdateDrag()
        {
            if (!dragging)
                return;

            Point mouse = MousePosition;
            Control control = Controls[0];
            Location = new Point(mouse.X - grabPoint.X - control.Left, mouse.Y - grabPoint.Y - control.Top);

            Rectangle target = DockTarget(mouse);
            if (target.IsEmpty)
            {
                if (preview != null)
                    preview.Hide();
                return;
            }

            if (preview == null)
                preview = new DockPreviewForm();
            preview.Bounds = target;
            preview.Border.Size = target.Size;
            if (!preview.Visible)
                preview.Show(Owner);
        }

        void IDockPanelDragClient.EndDrag()
        {
            dragging = false;

            if (preview == null)
                return;

            bool dock = preview.Visible;
            preview.Dispose();
            preview = null;

            if (dock)
                dockPanel.Controls.Add(Controls[0]);
        }

        // The screen rectangle the strip would take if dropped at the given point, or empty.
        private Rectangle DockTarget(Point mouse)
        {
            if (dockPanel == null || dockPanel.IsDisposed)
                return Rectangle.Empty;

            Control control = Controls[0];
            bool tabStrip = control is TabStrip;
            DockPanelTarget side = tabStrip ? dockPanel.left : dockPanel.top;
            Rectangle band = side.Bounds;
            Rectangle rc = tabStrip
                ? new Rectangle(band.Right, band.Top, control.Width, band.Height)
                : new Rectangle(band.Left, band.Bottom, band.Width, control.Height - 17);
            // It joins the side's last band where DockLayoutPanel.OnControlAdded puts it there.
            DockPanelBand last = side.Bands.Count == 0 ? null : side.Bands[side.Bands.Count - 1];
            if (last != null && !last.CanStretch && last.IsResizable == tabStrip)
                rc = last.Bounds;

            band = Rectangle.Union(band, rc);
            band.Inflate(floatMargin, floatMargin);
            if (!band.Contains(dockPanel.PointToClient(mouse)))
                return Rectangle.Empty;

            return dockPanel.RectangleToScreen(rc);
        }
    }
}

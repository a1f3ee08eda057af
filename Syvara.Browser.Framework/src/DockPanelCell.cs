/*
 * Describes the rectangular pieces a docking layout is built from. Each cell keeps one Rectangle,
 * and its position and size properties read and write parts of that rectangle. A target adds the
 * side it is docked on, the DockLayoutPanel it belongs to, and the list of bands placed in it.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Syvara.Browser.Framework
{
    // An abstract element in the layout of a container (such as a DockLayoutPanel or DockPanelBand)
    internal abstract class DockPanelCell
    {
        /// <summary>
        /// Rectangle is a struct, so each setter below changes this field in place rather than a
        /// copy; that is why they write to bounds directly.
        /// </summary>
        Rectangle bounds;

        public Rectangle Bounds
        {
            get { return bounds; }
            set { bounds = value; }
        }

        public int Left
        {
            get { return bounds.X; }
            set { bounds.X = value; }
        }

        public int Top
        {
            get { return bounds.Y; }
            set { bounds.Y = value; }
        }

        public int Width
        {
            get { return bounds.Width; }
            set { bounds.Width = value; }
        }

        public int Height
        {
            get { return bounds.Height; }
            set { bounds.Height = value; }
        }
    }

    // A target to which new controls may be added- for example, the area left, right, top, bottom
    // of some other target or the Control of a DockLayoutPanel
    internal class DockPanelTarget : DockPanelCell
    {
        /// <summary>
        /// Fixed at construction, so a target never moves to another panel or side.
        /// </summary>
        readonly DockLayoutPanel control;
        readonly DockStyle dock;
        readonly List<DockPanelBand> bands = new List<DockPanelBand>();

        public DockPanelTarget(DockStyle dock, DockLayoutPanel control)
        {
            this.dock = dock;
            this.control = control;
        }

        public DockLayoutPanel Control
        {
            get { return control; }
        }

        public DockStyle Dock
        {
            get { return dock; }
        }

        public Orientation Orientation
        {
            // Only Top and Bottom give Horizontal; Left, Right, Fill and None all give Vertical.
            // IsHorizontal uses the same test and must stay in step with this one.
            get { return (dock == DockStyle.Top || dock == DockStyle.Bottom) ? Orientation.Horizontal : Orientation.Vertical; }
        }

        internal bool IsHorizontal
        {
            get { return dock == DockStyle.Top || dock == DockStyle.Bottom; }
        }

        /// <summary>
        /// The list itself is handed out, so callers add and remove bands directly; the reference
        /// cannot be replaced.
        /// </summary>
        public List<DockPanelBand> Bands
        {
            get { return bands; }
        }
    }
}

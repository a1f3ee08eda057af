/*
 * Hosts controls in five docking targets around a central TabStrip, whose single "View" tab holds
 * ContentPanel, and lays them out with the shared DockLayout engine. Adding a child places it into
 * a band: TabStrips go to the left target and other controls to the top, reusing the last band
 * when it suits. Mouse handling finds 4-pixel grab strips beside resizable bands and between their
 * items, and while the button is held it changes band Size or trades Length between neighboring
 * items before laying out again. Through IDockPanelDragClient, a dragged control is moved into a
 * FloatingForm that then takes over the drag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.Layout;

namespace Syvara.Browser.Framework
{
	public class DockLayoutPanel : Control, IDockPanelDragClient
	{
		/// <summary>
		/// One engine instance serves every panel; it keeps no state of its own.
		/// </summary>
		private static readonly DockLayout dockLayout = new DockLayout();
		
		/// <summary>
		/// An active splitter drag: the target and band being resized, the item whose trailing edge
		/// is dragged (Index, or -1 for the band's outer edge), which border moves, and the last
		/// mouse position in screen coordinates.
		/// </summary>
		private class ResizeState
		{
			public readonly DockPanelTarget Panel;
			public readonly DockPanelBand Row;
			public readonly int Index;
			public readonly DraggedBorder Border;
			public Point ScreenStartPoint;
			
			public ResizeState(DockPanelTarget panel, DockPanelBand band, DraggedBorder border)
			: this(panel, band, border, -1)
			{ }
			
			public ResizeState(DockPanelTarget panel, DockPanelBand band, DraggedBorder border, int index)
			{
				this.Panel = panel;
				this.Row = band;
				this.Index = index;
				this.Border = border;
			}
		}
		
		private enum DraggedBorder
		{
			Left = 1,
			Top = 2,
			Right = 4,
			Bottom = 8,
		}

		internal readonly DockPanelTarget left;
		internal readonly DockPanelTarget top;
		internal readonly DockPanelTarget right;
		internal readonly DockPanelTarget bottom;
		internal readonly DockPanelTarget fillp;
		internal readonly TabStrip content;
		
		const int floatMargin = 16;

		/// <summary>
		/// Search order is left, right, top, bottom, fill; the first match wins in HitTestResize
		/// and Orientation.
		/// </summary>
		DockPanelTarget[] panels;
		
		private readonly Panel fill;
		
		// context
		ResizeState resize;
		/// <summary>
		/// Set by BeginDrag and cleared by UpdateDrag or EndDrag.
		/// </summary>
		DragState drag;

		private class DragState
		{
			public Point GrabPoint;
			public Control Control;
		}

		public DockLayoutPanel()
		{
			// Layout is suspended while the targets and content are built, then resumed without an
			// immediate pass.
			SuspendLayout();

			this.Font = Theming.Font;

			// The targets must exist before Controls.Add(content), because OnControlAdded puts
			// content into fillp.
			left = new DockPanelTarget(DockStyle.Left, this);
			top = new DockPanelTarget(DockStyle.Top, this);
			right = new DockPanelTarget(DockStyle.Right, this);
			bottom = new DockPanelTarget(DockStyle.Bottom, this);
			fillp = new DockPanelTarget(DockStyle.Fill, this);

			panels = new DockPanelTarget[] { left, right, top, bottom, fillp };

			fill = new Panel();
			fill.Dock = DockStyle.Fill;
			fill.BackColor = ExpressionColorTable.Instance.ToolStripBackground.Color;


			content = new TabStrip();
			content.Dock = DockStyle.Fill;
			content.GripVisible = false;
			content.AllowClose = false;
			content.Items.Add(new TabStripItem("View", fill));

			Controls.Add(content);

			ResumeLayout(false);
		}

		public Panel ContentPanel
		{
			get { return fill; }
		}

		internal DockPanelTarget[] Panels
		{
			get { return panels; }
		}

		/// <summary>
		/// Returns the orientation of the target whose bands hold the control, or Horizontal when
		/// none do.
		/// </summary>
		internal Orientation Orientation(Control control)
		{
			foreach (DockPanelTarget target in panels)
				foreach (DockPanelBand band in target.Bands)
				{
					List<DockPanelItem> items = band.Items;
					if (items.Exists(delegate(DockPanelItem x) { return x.Control == control; }))
						return target.Orientation;
				}
			return System.Windows.Forms.Orientation.Horizontal;
		}

		public override LayoutEngine LayoutEngine
		{
			get { return DockLayoutPanel.dockLayout; }
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (e.Button == MouseButtons.Left)
			{
				Point point = new Point(e.X, e.Y);
				// A press on a grab strip starts a resize, and capture keeps move and up events
				// arriving when the pointer leaves the panel.
				resize = HitTestResize(point);
				if (resize != null)
				{
					SetCursor(resize);

					resize.ScreenStartPoint = PointToScreen(point);

					Capture = true;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			Point point = new Point(e.X, e.Y);
			// While resizing, each move applies the change; otherwise the cursor only shows
			// whether a strip is under the pointer.
			if (resize != null)
				ResizeControl(point);
			else
				SetCursor(HitTestResize(point));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (resize != null)
			{
				resize = null;
				Capture = false;
				Cursor = Cursors.Default;
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);

			if (!Capture)
				Cursor = Cursors.Default;
		}

		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			base.OnMouseCaptureChanged(e);

			// Losing capture by any other route also cancels the resize.
			if (!Capture)
			{
				resize = null;
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Returns the first grab strip under the point, checking only bands that contain a
		/// TabStrip. Each band has a 4-pixel strip on its inner side, such as right of a left band
		/// or above a bottom band. Each item but the last has a strip after it, below it in a
		/// column or right of it in a row, carrying that item's index.
		/// </summary>
		private ResizeState HitTestResize(Point point)
		{
			foreach (DockPanelTarget target in panels)
				foreach (DockPanelBand band in target.Bands)
				{
					if (!band.IsResizable)
						continue;

					Rectangle rectangle = band.Bounds;

					if (target.Dock == DockStyle.Left)
					{
						rectangle.X = rectangle.Right;
						rectangle.Width = 4;
						if (rectangle.Contains(point))
							return new ResizeState(target, band, DraggedBorder.Right);
					}
					else if (target.Dock == DockStyle.Right)
					{
						rectangle.X -= 4;
						rectangle.Width = 4;
						if (rectangle.Contains(point))
							return new ResizeState(target, band, DraggedBorder.Left);
					}
					else if (target.Dock == DockStyle.Top)
					{
						rectangle.Y = rectangle.Bottom;
						rectangle.Height = 4;
						if (rectangle.Contains(point))
							return new ResizeState(target, band, DraggedBorder.Bottom);
					}
					else if (target.Dock == DockStyle.Bottom)
					{
						rectangle.Y -= 4;
						rectangle.Height = 4;
						if (rectangle.Contains(point))
							return new ResizeState(target, band, DraggedBorder.Top);
					}

					for (int i = 0; i < band.Items.Count - 1; i++)
					{
						Control item = band.Items[i].Control;
						rectangle = item.Bounds;

						if (!target.IsHorizontal)
						{
							rectangle.Y = rectangle.Bottom;
							rectangle.Height = 4;
							if (rectangle.Contains(point))
								return new ResizeState(target, band, DraggedBorder.Bottom, i);
						}
						else
						{
							rectangle.X = rectangle.Right;
							rectangle.Width = 4;
							if (rectangle.Contains(point))
								return new ResizeState(target, band, DraggedBorder.Right, i);
						}
					}
				}

			return null;
		}

		private void SetCursor(ResizeState hitTest)
		{
			if (hitTest != null)
			{
				switch (hitTest.Border)
				{
					case DraggedBorder.Left:
					case DraggedBorder.Right:
						Cursor = Cursors.SizeWE;
						break;
					case DraggedBorder.Top:
					case DraggedBorder.Bottom:
						Cursor = Cursors.SizeNS;
						break;
				}
			}
			else
				Cursor = Cursors.Default;
		}

		private void ResizeControl(Point point)
		{
			Point screenPoint = PointToScreen(point);
			// Deltas are measured from the previous move and the start point is reset, so each
			// move applies only the latest step.
			int deltaX = screenPoint.X - resize.ScreenStartPoint.X;
			int deltaY = screenPoint.Y - resize.ScreenStartPoint.Y;
			resize.ScreenStartPoint = screenPoint;

			DockPanelBand row = resize.Row;
			int index = resize.Index;

			// size holds the band thickness on the cross axis and, for an item splitter, the
			// item's Length on the main axis.
			Size size = new Size();
			if (resize.Panel.IsHorizontal)
			{
				size.Height = row.Size;
				if (index != -1)
					size.Width = row.Items[index].Length;
			}
			else
			{
				size.Width = row.Size;
				if (index != -1)
					size.Height = row.Items[index].Length;
			}

			switch (resize.Border)
			{
				// Dragging a Left or Top border toward smaller coordinates enlarges the band, so
				// the delta is subtracted.
				case DraggedBorder.Left: size.Width -= deltaX; break;
				case DraggedBorder.Right: size.Width += deltaX; break;
				case DraggedBorder.Top: size.Height -= deltaY; break;
				case DraggedBorder.Bottom: size.Height += deltaY; break;
			}

			if (resize.Panel.IsHorizontal)
			{
				// Band thickness never goes below 24. For an item splitter the next item gets the
				// difference, so the total stays the same: a Length of 200 dragged 10 to the right
				// becomes 210, and the next item loses 10.
				row.Size = Math.Max(24, size.Height);
				if (0 <= index && index < row.Items.Count - 1)
				{
					int delta = row.Items[index].Length - size.Width;
					row.Items[index].Length = size.Width;
					row.Items[index + 1].Length += delta;
				}
			}
			else
			{
				row.Size = Math.Max(24, size.Width);
				if (0 <= index && index < row.Items.Count - 1)
				{
					int delta = row.Items[index].Length - size.Height;
					row.Items[index].Length = size.Height;
					row.Items[index + 1].Length += delta;
				}
			}
			PerformLayout();
		}

		// IDockPanelDragClient implementation

		void IDockPanelDragClient.BeginDrag(Control control, Point startLocation)
		{
			drag = new DragState();
			drag.Control = control;
			drag.GrabPoint = startLocation;
		}

		/// <summary>
		/// The first update floats the control and hands the drag to the new form, so this panel's
		/// drag state ends here.
		/// </summary>
		void IDockPanelDragClient.UpdateDrag()
		{
			if (drag == null)
				throw new InvalidOperationException();

			Float();
			drag = null;
		}


		void IDockPanelDragClient.EndDrag()
		{
			// Like UpdateDrag, this throws if no drag is active.
			if (drag == null)
				throw new InvalidOperationException();
			drag = null;
		}

		/// <summary>
		/// Moves the dragged control into a FloatingForm at the mouse position, owned by this
		/// panel's form. The control's bounds after the move give its offset inside the form. The
		/// form is then placed so the constrained grab point sits under the cursor, and the drag
		/// continues through the form's own IDockPanelDragClient.
		/// </summary>
		private void Float()
		{
			Point screenPoint = Control.MousePosition;
			Rectangle bounds = drag.Control.Bounds;
			FloatingForm form = new FloatingForm(drag.Control, screenPoint);
			form.Show(FindForm());
			Rectangle formBounds = drag.Control.Bounds;
			Point point = ConstrainGrabPoint(drag.GrabPoint, formBounds.Size, bounds.Size);

			Point location = screenPoint;
			location.X -= point.X + formBounds.X;
			location.Y -= point.Y + formBounds.Y;

			form.Location = location;
			IDockPanelDragClient client = form;
			client.BeginDrag(drag.Control, point);
		}

		/// <summary>
		/// Keeps the grab point inside a control that shrank when floated. A point beyond the new
		/// width keeps its distance from the right edge, capped at half the new width: old width
		/// 300, new width 200 and grab X 250 give 200 - min(100, 50) = 150. Height is handled the
		/// same way.
		/// </summary>
		private static Point ConstrainGrabPoint(Point point, Size newSize, Size oldSize)
		{
			if (point.X > newSize.Width)
			{
				point.X = newSize.Width - Math.Min(newSize.Width / 2, oldSize.Width - point.X);
			}
			if (point.Y > newSize.Height)
			{
				point.Y = newSize.Height - Math.Min(newSize.Height / 2, oldSize.Height - point.Y);
			}
			return point;
		}


		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);

			Control control = e.Control;
			// The content TabStrip gets its own band in the fill target and skips the placement
			// below.
			if (control == content)
			{
				DockPanelBand fillBand;

				fillBand = new DockPanelBand();
				fillp.Bands.Add(fillBand);
				fillBand.Items.Add(new DockPanelItem(control, 300));
				return;
			}

			DockPanelBand band;

			// A control already in a band is not placed again.
			band = BandFromControl(control);

			if (band == null)
			{
				DockPanelTarget target = null;
				if (control is TabStrip)
				{
					target = left;
				}
				else
				{
					target = top;
				}

				if (target.Bands.Count > 0)
				{
					band = target.Bands[target.Bands.Count - 1];
					// A band whose first item is not a ToolStrip, or is a stretching one, takes no
					// more items, so a new band is started.
					if (Stretch(band))
						band = null;
				}

				if (band != null)
				{
					// Rows containing a TabStrip only take TabStrips, and toolbar rows only take
					// other controls.
					if (band.IsResizable != (control is TabStrip))
					{
						band = null;
					}
				}

				if (band == null)
				{
					band = new DockPanelBand();
					target.Bands.Add(band);
				}


				// The offset lies just past the band's last item, so AddControl normally appends
				// the new control at the end.
				int rowOffset = 0;
				if (band.Items.Count != 0)
				{
					Rectangle banditemrect = Last(band.Items).Bounds;
					if (target.IsHorizontal)
						rowOffset = banditemrect.Right + 1;
					else
						rowOffset = banditemrect.Bottom + 1;
				}

				AddControl(control, target, band, rowOffset);
			}
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);

			// A control found in no band needs no removal; the layout is refreshed either way.
			DockPanelBand band = BandFromControl(e.Control);
			if (band != null)
				RemoveControl(e.Control, band);

			PerformLayout();
		}

		private void RemoveControl(Control control, DockPanelBand band)
		{
			int index = band.Items.FindIndex(delegate(DockPanelItem x) { return x.Control == control; });
			band.Items.RemoveAt(index);
			// An emptied band is removed from whichever target holds it.
			if (band.Items.Count == 0)
			{
				foreach (DockPanelTarget target in panels)
				{
					target.Bands.Remove(band);
				}
			}
		}

		private DockPanelBand BandFromControl(Control control)
		{
			foreach (DockPanelTarget target in panels)
				foreach (DockPanelBand band in target.Bands)
				{
					List<DockPanelItem> items = band.Items;
					if (items.FindIndex(delegate(DockPanelItem x) { return x.Control == control; }) != -1)
						return band;
				}

			return null;
		}

		/// <summary>
		/// Inserts the control before the first item that starts after rowOffset along the band
		/// (Left in rows, Top in columns), or at the end otherwise, with an initial Length of 300.
		/// A TabStrip alone in a band whose Size is 0 gets a Size of 300.
		/// </summary>
		private void AddControl(Control control, DockPanelTarget panel, DockPanelBand band, int rowOffset)
		{
			int index = band.Items.Count;
			if (panel.IsHorizontal)
			{
				for (int i = 0; i < index; i++)
				{
					if (rowOffset < band.Items[i].Control.Left)
					{
						index = i;
						break;
					}
				}
			}
			else
			{
				for (int i = 0; i < index; i++)
				{
					if (rowOffset < band.Items[i].Top)
					{
						index = i;
						break;
					}
				}
			}

			band.Items.Insert(index, new DockPanelItem(control, 300));
			if (control is TabStrip)
			{
				if (band.Items.Count == 1 && band.Size == 0)
				{
					if (panel.IsHorizontal)
					{
						band.Size = 300;
					}
					else
					{
						band.Size = 300;
					}
				}
			}

			PerformLayout();
		}

		/// <summary>
		/// Decides whether a control can join a band. A TabStrip only joins a resizable band. A
		/// ToolStrip is refused by a stretched or resizable band, and also by a non-empty band if
		/// the ToolStrip itself stretches. Otherwise the band's length minus its items' minimum
		/// sizes must still cover the control's minimum size.
		/// </summary>
		private bool CanAddControl(DockPanelTarget panel, DockPanelBand band, Control control)
		{
			if (control is TabStrip)
				return band.IsResizable;

			ToolStrip toolStrip = control as ToolStrip;
			if (toolStrip != null)
			{
				if (Stretch(band) || toolStrip.Stretch && band.Items.Count > 0 || band.IsResizable)
					return false;
			}

			if (panel.IsHorizontal)
			{
				int width = band.Bounds.Width;
				foreach (DockPanelItem subitem in band.Items)
				{
					width -= subitem.MinimumSize.Width;
				}

				return width >= control.MinimumSize.Width;
			}
			else
			{
				int height = band.Bounds.Height;
				foreach (DockPanelItem subitem in band.Items)
				{
					height -= subitem.MinimumSize.Height;
				}

				return height >= control.MinimumSize.Height;
			}
		}

		private static T Last<T>(IList<T> list)
		{
			return list[list.Count - 1];
		}

		/// <summary>
		/// Same test as DockPanelBand.CanStretch: false when empty, true when the first item is not
		/// a ToolStrip, and otherwise that ToolStrip's Stretch.
		/// </summary>
		private static bool Stretch(DockPanelBand band)
		{
			if (band.Items.Count == 0)
				return false;

			ToolStrip toolStrip = band.Items[0].Control as ToolStrip;
			if (toolStrip == null)
				return true;

			return toolStrip.Stretch;
		}


	}
}

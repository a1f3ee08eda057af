/*
 * Positions the docked bands of a DockLayoutPanel. The top and bottom targets are stacked first.
 * The left and right targets then fill the height left between them, and the fill target takes the
 * remaining center. Each target's bands are stacked outward from its edge, and inside a band the
 * items are placed side by side, with leftover or missing space given to the last item, to
 * stretching ToolStrips, or shaved off proportionally. Layout writes back band Size, item Length
 * and target sizes, which the panel's resize handling later reads and changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.Layout;
using System.Windows.Forms;
using System.Drawing;

namespace Syvara.Browser.Framework
{
	class DockLayout : LayoutEngine
	{
		public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
		{
			base.Layout(container, layoutEventArgs);

			// The cast assumes the container is a DockLayoutPanel.
			DockLayoutPanel panel = (DockLayoutPanel)container;
			// Edge targets start with zero thickness; Layout(DockPanelTarget) then sets their
			// Height or Width from the bands it stacks.
			Rectangle rc = Rectangle.Empty;
			rc.X = 0;
			rc.Width = panel.Width;
			rc.Height = 0;

			rc.Y = 0;
			panel.top.Bounds = rc;
			Layout(panel.top);

			// The bottom target starts at the panel's lower edge, and its Layout grows it upward
			// by moving its Top.
			rc.Y = panel.Height;
			panel.bottom.Bounds = rc;
			Layout(panel.bottom);

			// Order matters, because left and right use the final heights of top and bottom.
			// Example: in an 800x600 panel with top 52 and bottom 26 tall, the side strips start
			// at Y 52 and are 522 tall.
			rc.Y = panel.top.Height;
			rc.Width = 0;
			rc.Height = panel.Height - panel.top.Height - panel.bottom.Height;

			rc.X = 0;
			panel.left.Bounds = rc;
			Layout(panel.left);

			// The right target starts at the right edge with zero width, and its Layout moves its
			// Left inward.
			rc.X = panel.Width;
			panel.right.Bounds = rc;
			Layout(panel.right);

			// Center rectangle between the four targets; continuing the example with left 200 wide
			// and right.Left at 600, fill gets (200, 52, 400, 522).
			rc = new Rectangle(panel.left.Width, panel.top.Height, panel.right.Left - panel.left.Width, panel.bottom.Top - panel.top.Height);
			panel.fillp.Bounds = rc;
			Layout(panel.fillp);

			// Returning false tells the parent it need not lay out again.
			return false;
		}

		/// <summary>
		/// Stacks a target's bands outward from its edge with Spacing between them and sizes the
		/// target to their total. Top and left grow forward from the starting coordinate. Bottom
		/// and right grow backward from it and then move the target's Top or Left to the new start.
		/// Fill bands are each given the whole fill rectangle.
		/// </summary>
		static void Layout(DockPanelTarget panel)
		{
			List<DockPanelBand> bands = panel.Bands;

			// With no bands the target keeps the bounds the caller set, which is zero thickness
			// for edge targets.
			if (bands.Count == 0)
				return;

			Rectangle rc = panel.Bounds;
			// availableSize is the target's full size, passed to each band; the helpers change
			// only their own copy.
			Size availableSize = rc.Size;

			if (panel.Dock == DockStyle.Top || panel.Dock == DockStyle.Bottom)
			{
				if (panel.Dock == DockStyle.Top)
				{
					foreach (DockPanelBand band in bands)
					{
						rc.Y += LayoutHorizontal(band, rc, availableSize, true);
						// Spacing is also added after the last band, so the thickness includes a
						// trailing gap: two plain toolbar bands 25 tall give 25+1+25+1 = 52.
						rc.Y += Spacing(band);
					}

					panel.Height = rc.Y - panel.Bounds.Y;
				}
				else
				{
					foreach (DockPanelBand band in bands)
					{
						// For bottom bands, LayoutHorizontal places each band just above rc.Y, and
						// rc.Y then moves up by the band's size and gap.
						rc.Y -= LayoutHorizontal(band, rc, availableSize, false);
						rc.Y -= Spacing(band);
					}

					panel.Height = panel.Bounds.Y - rc.Y;
					panel.Top = rc.Y;
				}
			}
			else if (panel.Dock == DockStyle.Left || panel.Dock == DockStyle.Right)
			{
				if (panel.Dock == DockStyle.Left)
				{
					foreach (DockPanelBand band in bands)
					{
						rc.X += LayoutVertical(band, rc, availableSize, true);
						rc.X += Spacing(band);
					}
					panel.Width = rc.X - panel.Bounds.X;
				}
				else
				{
					foreach (DockPanelBand band in bands)
					{
						rc.X -= LayoutVertical(band, rc, availableSize, false);
						rc.X -= Spacing(band);
					}

					panel.Width = panel.Bounds.X - rc.X;
					panel.Left = rc.X;
				}
			}
			else if (panel.Dock == DockStyle.Fill)
			{
				// LayoutFill's return value is ignored, and the fill target keeps its bounds.
				foreach (DockPanelBand band in bands)
				{
					LayoutFill(band, rc, availableSize);
				}
			}
		}


		/// <summary>
		/// Lays out one row of items from rc.Location rightward and returns the band's height,
		/// which is also stored in band.Size. rc arrives with the caller's height, and the tallest
		/// preferred item height enlarges it. With top false, rc.Y is the band's lower edge and the
		/// items are moved above it.
		/// </summary>
		private static int LayoutHorizontal(DockPanelBand band, Rectangle rc, Size availableSize, bool top)
		{
			Rectangle[] rects = new Rectangle[band.Items.Count];
			Point point = rc.Location;


			// A band holding a TabStrip keeps its user-set height, so items are measured against
			// it.
			if (band.IsResizable)
				availableSize.Height = band.Size;

			for (int i = 0; i < rects.Length; i++)
			{
				Control element = band.Items[i].Control;
				Size preferredSize = band.Items[i].GetPreferredSize(availableSize);
				rc.Height = Math.Max(rc.Height, preferredSize.Height);

				if (element is TabStrip)
				{
					// The last TabStrip runs to the band's right end; the others use their stored
					// Length, which ResizeControl adjusts.
					if (i == band.Items.Count - 1)
						preferredSize.Width = rc.Right - point.X;
					else
						preferredSize.Width = band.Items[i].Length;
				}

				rects[i] = new Rectangle(point, preferredSize);
				point.X += preferredSize.Width;
				// No gap is added after the last item, so point.X ends at that item's right edge.
				if (i < rects.Length - 1)
					point.X += Spacing(band);
			}

			if (band.Size < rc.Height)
				band.Size = rc.Height;


			if (!top)
			{
				// Moves the row above the current bottom coordinate by the tallest item's height.
				rc.Y -= rc.Height;
				for (int i = 0; i < rects.Length; i++)
				{
					rects[i].Y = rc.Y;
				}
			}

			if (band.IsResizable)
			{
				for (int i = 0; i < rects.Length; i++)
				{
					if (band.Items[i].Control is TabStrip)
					{
						// TabStrips in a resizable band fill the user-set height; other items keep
						// their preferred height.
						rects[i].Height = band.Size;
					}
				}
			}
			else
			{
				// A plain toolbar row always takes exactly the tallest item's height.
				band.Size = rc.Height;
			}

			if (point.X < rc.Right)
			{
				if (band.IsResizable)
				{
					// Spare width in a resizable band goes to the last item.
					rects[rects.Length - 1].Width += rc.Right - point.X;
				}
				else
				{
					// Any stretching ToolStrip widens by the spare width, and the items after it
					// shift right by that amount. Example: a row ends at 400 of 500 with a
					// stretching strip first, so the strip widens by 100 and the next item moves
					// 100 right.
					int delta = 0;
					for (int i = 0; i < rects.Length; i++)
					{
						ToolStrip toolStrip = band.Items[i].Control as ToolStrip;
						if (toolStrip != null && toolStrip.Stretch)
						{
							delta = rc.Right - point.X;
							rects[i].Width += delta;
						}
						else
						{
							rects[i].X += delta;
						}
					}
				}
			}
			else if (point.X > rc.Right)
			{
				// On overflow each width shrinks in proportion to its width over point.X. Example:
				// with rc spanning 0 to 500 and point.X at 600, an item 300 wide loses
				// (int)(300/600*100) = 50. The items are then repacked from rc's left, and the
				// last one is cut at rc.Right if rounding still leaves it past the edge.
				int delta = point.X - rc.Right;
				for (int i = 0; i < rects.Length; i++)
				{
					Rectangle r = rects[i];
					r.Width -= (int)((float)r.Width / point.X * delta);
					rects[i] = r;
				}

				point = rc.Location;
				for (int i = 0; i < rects.Length; i++)
				{
					rects[i].Location = point;
					point.X += rects[i].Width;
					if (i < rects.Length - 1)
						point.X += Spacing(band);
				}

				Rectangle last = Last(rects);
				if (last.Right > rc.Right)
				{
					rects[rects.Length - 1].Width -= Last(rects).Right - rc.Right;
				}
			}

			for (int i = 0; i < rects.Length; i++)
			{
				// The computed rectangles are applied to the controls only here, after every
				// adjustment.
				band.Items[i].Control.Bounds = rects[i];
			}

			// The band's bounds and the return value use band.Size, which can exceed the tallest
			// item in a resizable band.
			rc.Height = band.Size;
			band.Bounds = rc;
			return rc.Height;
		}

		/// <summary>
		/// Column counterpart of LayoutHorizontal: it stacks items top to bottom and returns the
		/// band's width, also stored in band.Size. With left false, rc.X is the band's right edge
		/// and the column is placed left of it.
		/// </summary>
		private static int LayoutVertical(DockPanelBand band, Rectangle rc, Size availableSize, bool left)
		{
			Rectangle[] rects = new Rectangle[band.Items.Count];
			Point point = rc.Location;

			if (band.IsResizable)
			{
				// In a resizable column the stored Lengths are first rescaled so that, with the
				// 4-pixel gaps, they span rc.Height, and each is kept at 32 or more before and
				// after. Example: Lengths 300 and 300 total 604, so in a column 400 tall each
				// becomes 300*400/604 = 198.
				int length = 0;
				for (int i = 0; i < rects.Length; i++)
				{
					band.Items[i].Length = Math.Max(band.Items[i].Length, 32);
				}

				for (int i = 0; i < rects.Length; i++)
				{
					length += band.Items[i].Length;
					if (i < rects.Length - 1)
						length += Spacing(band);
				}

				if (length > rc.Height)
				{
					for (int i = 0; i < rects.Length; i++)
					{
						band.Items[i].Length = (band.Items[i].Length * rc.Height) / length;
					}
				}
				else if (length < rc.Height)
				{
					for (int i = 0; i < rects.Length; i++)
					{
						band.Items[i].Length = (band.Items[i].Length * rc.Height) / length;
					}
				}


				for (int i = 0; i < rects.Length; i++)
				{
					band.Items[i].Length = Math.Max(band.Items[i].Length, 32);
				}

				// A resizable column's width is its user-set size.
				availableSize.Width = band.Size;
			}

			for (int i = 0; i < rects.Length; i++)
			{
				Control element = band.Items[i].Control;
				Size preferredSize = band.Items[i].GetPreferredSize(availableSize);
				rc.Width = Math.Max(rc.Width, preferredSize.Width);

				if (element is TabStrip)
				{
					// The last TabStrip runs to the column's bottom; the others use their stored
					// Length.
					if (i == band.Items.Count - 1)
						preferredSize.Height = rc.Bottom - point.Y;
					else
						preferredSize.Height = band.Items[i].Length;
				}

				rects[i] = new Rectangle(point, preferredSize);
				point.Y += preferredSize.Height;
				if (i < rects.Length - 1)
					point.Y += Spacing(band);
			}

			if (band.Size < rc.Width)
				band.Size = rc.Width;


			if (!left)
			{
				rc.X -= rc.Width;
				for (int i = 0; i < rects.Length; i++)
				{
					rects[i].X = rc.X;
				}
			}

			if (band.IsResizable)
			{
				for (int i = 0; i < rects.Length; i++)
				{
					if (band.Items[i].Control is TabStrip)
					{
						rects[i].Width = band.Size;
					}
				}
			}
			else
			{
				band.Size = rc.Width;
			}


			if (point.Y < rc.Bottom)
			{
				if (band.IsResizable)
				{
					// Spare height in a resizable column goes to the last item.
					rects[rects.Length - 1].Height += rc.Bottom - point.Y;
				}
				else
				{
					int delta = 0;
					for (int i = 0; i < rects.Length; i++)
					{
						ToolStrip toolStrip = band.Items[i].Control as ToolStrip;
						if (toolStrip != null && toolStrip.Stretch)
						{
							delta = rc.Bottom - point.Y;
							rects[i].Height += delta;
						}
						else
						{
							rects[i].Y += delta;
						}
					}
				}
			}
			else if (point.Y > rc.Bottom)
			{
				// Overflow is shrunk only in plain toolbar columns; resizable columns keep the
				// Lengths rescaled above.
				if (!band.IsResizable)
				{
					int delta = point.Y - rc.Bottom;
					for (int i = 0; i < rects.Length; i++)
					{
						Rectangle r = rects[i];
						r.Height -= (int)((float)r.Height / point.Y * delta);
						rects[i] = r;
					}

					point = rc.Location;
					for (int i = 0; i < rects.Length; i++)
					{
						rects[i].Location = point;
						point.Y += rects[i].Height;
						if (i < rects.Length - 1)
							point.Y += Spacing(band);
					}

					Rectangle last = Last(rects);
					if (last.Bottom > rc.Bottom)
					{
						rects[rects.Length - 1].Height -= Last(rects).Bottom - rc.Bottom;
					}
				}
			}

			for (int i = 0; i < rects.Length; i++)
			{
				band.Items[i].Control.Bounds = rects[i];
			}

			rc.Width = band.Size;
			band.Bounds = rc;
			return rc.Width;
		}

		/// <summary>
		/// Stacks the items of a fill band top to bottom across the full width of rc. It uses the
		/// same 32-minimum Length rescaling as resizable columns, but measured against rc.Bottom.
		/// The last item takes whatever remains down to rc.Bottom.
		/// </summary>
		private static int LayoutFill(DockPanelBand band, Rectangle rc, Size availableSize)
		{
			Rectangle[] rects = new Rectangle[band.Items.Count];
			Point point = rc.Location;

			int length = 0;
			for (int i = 0; i < rects.Length; i++)
			{
				band.Items[i].Length = Math.Max(band.Items[i].Length, 32);
			}

			for (int i = 0; i < rects.Length; i++)
			{
				length += band.Items[i].Length;
				if (i < rects.Length - 1)
					length += Spacing(band);
			}
			if (length > rc.Bottom)
			{
				for (int i = 0; i < rects.Length; i++)
				{
					band.Items[i].Length = (band.Items[i].Length * rc.Bottom) / length;
				}
			}
			else if (length < rc.Bottom)
			{
				for (int i = 0; i < rects.Length; i++)
				{
					band.Items[i].Length = (band.Items[i].Length * rc.Bottom) / length;
				}
			}
			for (int i = 0; i < rects.Length; i++)
			{
				band.Items[i].Length = Math.Max(band.Items[i].Length, 32);
			}
			for (int i = 0; i < rects.Length; i++)
			{
				Control element = band.Items[i].Control;
				Size preferredSize = band.Items[i].GetPreferredSize(availableSize);
				// Fill items always span the whole width, and their preferred width is ignored.
				preferredSize.Width = rc.Width;
				if (i == band.Items.Count - 1)
					preferredSize.Height = rc.Bottom - point.Y;
				else
					preferredSize.Height = band.Items[i].Length;

				rects[i] = new Rectangle(point, preferredSize);
				point.Y += preferredSize.Height;
				if (i < rects.Length - 1)
					point.Y += Spacing(band);
			}

			if (point.Y < rc.Bottom)
			{
				rects[rects.Length - 1].Height += rc.Bottom - point.Y;
			}
			else if (point.Y > rc.Bottom)
			{
				if (!band.IsResizable)
				{
					int delta = point.Y - rc.Bottom;
					for (int i = 0; i < rects.Length; i++)
					{
						Rectangle r = rects[i];
						r.Height -= (int)((float)r.Height / point.Y * delta);
						rects[i] = r;
					}

					point = rc.Location;
					for (int i = 0; i < rects.Length; i++)
					{
						rects[i].Location = point;
						point.Y += rects[i].Height;
						if (i < rects.Length - 1)
							point.Y += Spacing(band);
					}

					Rectangle last = Last(rects);
					if (last.Bottom > rc.Bottom)
					{
						rects[rects.Length - 1].Height -= Last(rects).Bottom - rc.Bottom;
					}
				}
			}

			for (int i = 0; i < rects.Length; i++)
			{
				band.Items[i].Control.Bounds = rects[i];
			}

			band.Bounds = rc;
			return rc.Width;
		}

		/// <summary>
		/// Gap between bands and between items: 4 pixels in resizable bands, matching the 4-pixel
		/// grab strips in DockLayoutPanel.HitTestResize, and 1 pixel otherwise.
		/// </summary>
		private static int Spacing(DockPanelBand band)
		{
			if (band.IsResizable)
				return 4;
			else
				return 1;
		}

		/// <summary>
		/// Indexes the final element, so the list must not be empty.
		/// </summary>
		private static T Last<T>(IList<T> list)
		{
			return list[list.Count - 1];
		}
	}
}

/*
 * One row or column of docked items within a target, with Size as its thickness across the row; it
 * counts as resizable whenever any item is a TabStrip.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
	class DockPanelBand : DockPanelCell
	{
		public List<DockPanelItem> Items
		{
			get { return items; }
		}

		private readonly List<DockPanelItem> items = new List<DockPanelItem>();
		public int Size = 300;

		public bool IsResizable
		{
			get { return items.Find(delegate(DockPanelItem x) { return x.Control is TabStrip; }) != null; }
		}

		public bool CanStretch
		{
			get
			{
				if (items.Count == 0)
					return false;

				ToolStrip toolStrip = items[0].Control as ToolStrip;
				if (toolStrip == null)
					return true;

				return toolStrip.Stretch;
			}
		}
	}
}

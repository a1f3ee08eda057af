/*
 * Provides toolstrip controls built on a shared ToolStrip and ToolStripItem base. It includes a
 * checkable button, drop-down popups that stack their items in one column and close when clicked,
 * a context menu placed at a point relative to a control, a menu bar that routes mnemonics, and a
 * tab strip. The tab strip hosts one control per TabStripItem and shows only the selected tab's
 * control. Its own layout engine places overlapping tabs, an optional close button and a grip
 * along the top, then stretches every hosted control over the area below them.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using Syvara.Browser.Framework.Input;

namespace Syvara.Browser.Framework {
	public class ToolStripButton : ToolStripItem {
		
		/// <summary>
		/// Holds the state only when the item's command is not an IToggleCommand; otherwise the
		/// command owns it and this field is ignored.
		/// </summary>
		private CheckState checkState;
		private bool checkOnClick;
		
		public ToolStripButton() {
			DisplayStyle = ToolStripItemDisplayStyle.Image;
		}
		
		[DefaultValue(false)]
		public bool CheckOnClick {
			get { return checkOnClick; }
			set { checkOnClick = value; }
		}
		
		[DefaultValue(false)]
		public bool Checked {
			get { return CheckState == CheckState.Checked; }
			set { CheckState = (value ? CheckState.Checked : CheckState.Unchecked); }
		}
		
		[DefaultValue(CheckState.Unchecked)]
		public CheckState CheckState {
			get {
				IToggleCommand tcommand = CommandInternal as IToggleCommand;
				
				if (tcommand != null) return tcommand.CheckState;
				return checkState;
			}
			set {			
				// Compares against the effective state, whether it comes from the command or the
				// field, so assigning the current value skips the store and the repaint.
				if (CheckState == value) return;
				
				IToggleCommand tcommand = CommandInternal as IToggleCommand;
				
				if (tcommand != null)
					tcommand.CheckState = value;
				else
					checkState = value;
				
				Repaint();
			}
		}
		
		protected override void OnPaint(PaintEventArgs e) {
			Renderer.DrawButtonBackground(e.Graphics, this);
			Renderer.DrawItemContent(e.Graphics, this);
		}
		
		protected override void OnClick(EventArgs e) {
			// Toggles before base.OnClick, so click handlers already see the new state.
			if (CheckOnClick) Checked = !Checked;
			base.OnClick(e);
		}
	}
	
	public class ToolStripDropDown : ToolStrip {
		/// <summary>
		/// The item that opens this drop-down; null for a context menu. Font falls back to the base
		/// font only when it is null.
		/// </summary>
		private ToolStripDropDownItem ownerItem;
		private bool autoClose;
		
		/// <summary>
		/// Starts hidden with autoClose set; no setter exists, so AutoClose stays true.
		/// </summary>
		internal ToolStripDropDown(ToolStripDropDownItem ownerItem) {
			this.ownerItem = ownerItem;
			this.autoClose = true;
			Visible = false;
			
			if (ownerItem != null)
				Text = "DropDown-" + ownerItem.Text;
			else
				Text = "DropDownWindow";
		}
		
		[Browsable(false)]
		public ToolStripDropDownItem OwnerItem { 
			get { return ownerItem; } 
			set { ownerItem = value; }
		}
		
		protected override void OnPaint(PaintEventArgs e) {
			Renderer.DrawDropDownBackground(e.Graphics, this);
			PaintItems(e);
		}
		
		/// <summary>
		/// Hosts this drop-down in a new PopupForm at a screen point, owned by the current parent's
		/// form when there is a parent.
		/// </summary>
		internal void Show(Point location) {
		
			// Is this popup already visible?
			if (this.Parent is FloatingForm)
				return;
			
			PopupForm popup = new PopupForm(this, location);
			
			if (this.Parent != null)
				popup.Show(this.Parent.FindForm());
			else
				popup.Show();
		}
		
		public void Close(ToolStripDropDownCloseReason closeReason) {
			// Detaching from the host happens for every reason. Only ItemClicked and
			// AppFocusChange also reset the owner strip's DropDownAutoExpand, and only ItemClicked
			// dismisses every open drop-down.
			this.Parent = null;
			
			if (closeReason == ToolStripDropDownCloseReason.ItemClicked ||
				closeReason == ToolStripDropDownCloseReason.AppFocusChange) {
				
				if (ownerItem != null) {	
					ownerItem.Invalidate();
					ownerItem.Owner.DropDownAutoExpand = false;
					ownerItem.Owner.Update();
				}

				if (closeReason == ToolStripDropDownCloseReason.ItemClicked)
					ToolStripManager.DismissAllDropDowns();
			}
		}
		
		protected override void OnItemClicked(ToolStripItem item) {
			base.OnItemClicked(item);
			
			ToolStripDropDownItem dropDownItem = item as ToolStripDropDownItem;
			
			if (!AutoClose) return;
			
			// An item with sub-items keeps the menu open so its submenu can show; a split button
			// closes it anyway.
			if (dropDownItem == null || !dropDownItem.HasDropDownItems || item is ToolStripSplitButton)		
				Close(ToolStripDropDownCloseReason.ItemClicked);
		}
		
		protected override void OnVisibleChanged(EventArgs e) {
			base.OnVisibleChanged(e);
			
			// Hiding detaches the drop-down from its host, as Close does.
			if (!Visible)
				Parent = null;
				
			if (OwnerItem != null)
				OwnerItem.Invalidate();
		}
		
		public bool AutoClose { get { return autoClose; } }
		
		public override Font Font {
			get { return ownerItem != null ? ownerItem.Font : base.Font; }
			set { base.Font = value; }
		}
	}
	
	public class ToolStripDropDownMenu : ToolStripDropDown {
		
		public ToolStripDropDownMenu(ToolStripDropDownItem owner) : base(owner) {
		}
		
		protected override void OnLayout(LayoutEventArgs e) {
			// Stacks visible items from (2,2) with a 1px gap and gives them all the widest
			// measured width, at least 23. For example, items of 100x22 and 60x22 get (2,2,100,22)
			// and (2,25,100,22). Hidden items keep an empty rectangle, so they end up at the
			// origin with zero height.
			Rectangle[] rects = new Rectangle[Items.Count];
			Point p = new Point(2, 2); 					// Menu always has a small border
			int width = 22+1;
			
			DisplayedItems.Clear();
			
			// Measure each item and find the maximum width
			for (int i = 0; i < Items.Count; i++) {
				
				ToolStripItem item = Items[i];
				if (!item.Visible) continue;
				DisplayedItems.Add(item);
				
				Size size = item.Measure(Size.Empty);
				rects[i] = new Rectangle(p, size);				
				p.Y += size.Height + 1;
				
				// A width of int.MaxValue is left out of the maximum.
				if (size.Width != int.MaxValue && size.Width > width)
					width = size.Width;
			}
			
			// Apply that maxmimum width to all the items		
			for (int i = 0; i < Items.Count; i++) {
				rects[i].Width = width;
				Items[i].SetBounds(rects[i]);
			}
		}
		
		/// <summary>
		/// For two visible 80x22 items, the height is 22+1+22+1-1 = 45, then 49 with the border,
		/// and the width is 84. With no items, -1 is clamped to 22 and 23 before the border, giving
		/// 27x26.
		/// </summary>
		public override Size GetPreferredSize(Size sizeConstraints) {
			Size preferredSize = Size.Empty; 
			
			foreach (ToolStripItem item in Items) {
				if (!item.Visible || item.Overflow == ToolStripItemOverflow.Always)
					continue;
				
				Size itemSize = item.Measure(new Size(0, 22));
				if (itemSize.Width > preferredSize.Width)
					preferredSize.Width = itemSize.Width;
				
				preferredSize.Height += itemSize.Height + 1; // This +1 is unwarranted, but it's the only way to avoid the overlap with the parent menu
			}
			
			preferredSize.Height -= 1; 	// The last +1 is redundant, so we remove it here                
			
			if (preferredSize.Width < 23)
				preferredSize.Width = 23;
			
			if (preferredSize.Height < 22)
				preferredSize.Height = 22;
			
			preferredSize.Width += 4; // Border
			preferredSize.Height += 4;
			
			return preferredSize;
		}
	}
	
	public class ContextMenuStrip : ToolStripDropDownMenu {
		public ContextMenuStrip() : base(null) {
			// A context menu has no owner item to inherit a font from.
			Font = Theming.Font; // default to the regular font
		}
		
		public void Show(Control owner, Point location) {		
			// Converts the client point to screen coordinates before handing it to the popup.
			location = owner.PointToScreen(location);
			Show(location);
		}
		
		public void Show(Control owner, int x, int y) {
			Show(owner, new Point(x, y));
		}
	}
	
	
	public class MenuStrip : ToolStrip {
		
		public MenuStrip() {
			 Stretch = true;
			 AllowClose = false;
			 MinimumSize = new Size(22, 22);
		}
		
		protected override bool ProcessMnemonic(char charCode) {
			foreach (ToolStripItem item in Items) {
				// The first item whose text carries the mnemonic and that accepts it handles the
				// key.
				if (Control.IsMnemonic(charCode, item.Text) && item.ProcessMnemonic(charCode))
					return true;
			}
				
			return false;
		}
	}
	
	public class TabStrip : ToolStrip {
		/// <summary>
		/// One engine instance serves every TabStrip and stores the strip it is laying out in its
		/// own fields on each call.
		/// </summary>
		private static readonly TabStripLayout layoutEngine = new TabStripLayout();
		private TabStripItem selectedTab = null;
		
		public TabStrip() {
			// A click on the strip, its close button among it, leaves the focus where it is, so
			// the focus does not go into the tab that the close button then removes.
			SetStyle(ControlStyles.Selectable, false);
		}
		
		protected override ToolStripButton CreateCloseButton() {
			return new TabStripCloseButton();
		}
		
		public override Size GetPreferredSize(Size sizeProposed) {
			// The layout engine returns the proposed size unchanged, so the strip takes whatever
			// size it is offered.
			return layoutEngine.Measure(this, sizeProposed);
		}
				
		public override LayoutEngine LayoutEngine {
			get { return layoutEngine; }
		}
		
		internal override Orientation Orientation {
			get { return Orientation.Horizontal; }
		}
			
		/// <summary>
		/// Switching tabs hides the old control, then shows and focuses the new one and copies the
		/// tab's text to the strip. Setting null only hides the old control.
		/// </summary>
		internal TabStripItem SelectedTab {
			get { return selectedTab; }
			set { 
				if (value == selectedTab)
					return;
					
				if (selectedTab != null)	
					selectedTab.Control.Visible = false;
				
				selectedTab = value;
				
				if (selectedTab != null) {
					selectedTab.Control.Visible = true;
					selectedTab.Control.Select();
					Text = selectedTab.Text;
				}
				
				Invalidate();
			}
		}
		
		/// <summary>
		/// Removes the selected tab on click and disposes the whole strip once no items remain.
		/// </summary>
		private class TabStripCloseButton : ToolStripButton {
			
			protected override void OnPaint(PaintEventArgs e) {
				Renderer.DrawCloseButton(e.Graphics, this);
			}
			
			protected override void OnClick(EventArgs e) {
				// The base click runs first, so handlers see the tab before it is removed.
				base.OnClick(e);
				
				TabStrip strip = Parent as TabStrip;
				
				if (strip != null && strip.SelectedTab != null) {
					strip.Items.Remove(strip.SelectedTab);					
				
					if (strip.Items.Count == 0)
						strip.Dispose();
				}
			}
		}
		
		
		/// <summary>
		/// Each tab's control is added hidden, and SelectedTab reveals it. A count of 1 means the
		/// item is already in the collection, so the first tab added becomes selected.
		/// </summary>
		internal override void OnItemAdded(ToolStripItem item) {
			TabStripItem tabItem = item as TabStripItem;

			if (tabItem != null) {
				tabItem.Control.Visible = false;
				Controls.Add(tabItem.Control);
				
				if (Items.Count == 1) // first tab - select it
					SelectedTab = tabItem;
			}

			base.OnItemAdded(item);
		}
		
		internal override void OnItemRemoved(ToolStripItem item) {
			TabStripItem tabItem = item as TabStripItem;
			
			if (tabItem != null) {
				// Falls back to the first remaining item. If that item is not a TabStripItem, the
				// cast yields null and no tab stays selected.
				if (selectedTab == tabItem) {
					
					if (Items.Count > 0)
						SelectedTab = Items[0] as TabStripItem;
					else
						SelectedTab = null;
				}
				
				// Move the focus on before the control leaves the form, as Windows Forms does;
				// Mono would leave it with the detached control and the keyboard with it.
				if (tabItem.Control.ContainsFocus)
					FindForm().SelectNextControl(tabItem.Control, true, true, true, true);
					
				// The control leaves the strip only after focus has moved off it.
				tabItem.Control.Parent = null;
			}
				
			base.OnItemRemoved(item);
		}
		
		private class TabStripLayout : LayoutEngine {
			TabStrip strip;
			ToolStripItemCollection items;
			
			/// <summary>
			/// Clears both item lists before rebuilding them. Returning false tells the caller that
			/// the container's parent does not need another layout.
			/// </summary>
			public override bool Layout(object container, LayoutEventArgs e) {
  				strip = (TabStrip)container;
  				items = strip.Items;
  				
  				strip.DisplayedItems.Clear();
  				strip.OverflowItems.Clear();

  				Layout();			  	
				return false;
			}
			
			private void Layout() {				
				var location = Point.Empty;
				var rects = new Rectangle[items.Count];
				int height = 0;
				
				Size size = strip.Size;
				
				// A floating strip insets everything by 2px on each side.
				if (strip.IsFloating) {
					location.X += 2;
					location.Y += 2;
					
					size.Width  -= 4;
					size.Height -= 4;
				}
	
				// First, lay the items out so we can measure the width of tabstrip
				for (int i = 0, j = 0; i < items.Count; i++) {
					ToolStripItem item = items[i];
					if (!item.Visible) continue;
					
					Size item_size = item.Measure(Size.Empty);
					
					if (item_size.Height > height)
						height = item_size.Height;
					
					strip.DisplayedItems.Add(item);
					item.Parent = strip;
					
					rects[j] = new Rectangle(location, item_size);
					
					location.X += item_size.Width - 6; // -6 for tab overlap
					j++;
				}
				
				for (int i = 0; i < strip.DisplayedItems.Count; i++)
					strip.DisplayedItems[i].SetBounds(rects[i]);
				
				// The header band spans the full width at the height of the tallest tab.
				Rectangle bounds = new Rectangle(Point.Empty, new Size(size.Width, height));
				
				if (strip.IsFloating)
					bounds.Offset(2, 2);
				
				// Lay out supplementary tabstrip stuffs
				if (strip.AllowClose) {
					// A 16x16 button, centred vertically and pulled in from the right by the same
					// margin. With a header 24 high, the margin is 4, giving y=4 and x=width-20.
					Size close_size = new Size(16, 16);
					Rectangle close_bounds = bounds;
					close_bounds.Width = close_size.Width;
					close_bounds.X = bounds.Right - close_size.Width;
					close_bounds.Height = close_size.Height;
					close_bounds.Y += (bounds.Height - close_bounds.Height)/2;
					close_bounds.X -= (bounds.Height - close_bounds.Height)/2;
					
					strip.DisplayedItems.Add(strip.CloseButton);					
					strip.CloseButton.SetBounds(close_bounds);
				}
				
				if (strip.GripVisible) {
					strip.DisplayedItems.Add(strip.Grip);
					// The grip takes the whole header band.
					strip.Grip.SetBounds(bounds);
				}
				
				// Move the selected tab to the front
				if (strip.DisplayedItems.Contains(strip.selectedTab)) {
					// Bounds are already set, so this changes only the order of DisplayedItems,
					// not where the tab sits.
					strip.DisplayedItems.Remove(strip.selectedTab);
					strip.DisplayedItems.Insert(0, strip.selectedTab);
				}
				
				// The content area starts 1px below the header. A 300x200 strip with a 24px header
				// gives (0,25,300,175).
				bounds = new Rectangle(0, height+1, size.Width, size.Height-height-1);
				
				if (strip.IsFloating)
					bounds.Offset(2, 2);
				
				// Every hosted control gets the same bounds, hidden ones included; only the
				// selected tab's control is visible.
				foreach (Control control in strip.Controls)
					control.Bounds = bounds;
			}
			
			public Size Measure(TabStrip strip, Size sizeProposed) {
				return sizeProposed;
			}
		}
	}

}

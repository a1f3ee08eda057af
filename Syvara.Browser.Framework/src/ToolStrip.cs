/*
 * A self-drawn tool strip whose items are objects kept inside a ContainerControl. One shared
 * layout engine runs on every layout pass: it splits the visible items into DisplayedItems and
 * OverflowItems, sets their bounds, and also measures the strip's preferred size for its parent.
 * Painting and mouse input are routed by hand to the displayed items, with one tracked item under
 * the mouse. A drag is handed to a parent that implements IDockPanelDragClient. Item command
 * events are wired while the strip is visible and unwired when it hides, loses its handle or is
 * disposed.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace Syvara.Browser.Framework
{
    public class ToolStrip : ContainerControl
    {
        /// <summary>
        /// WM_MOUSEACTIVATE asks a window whether a click should activate it; MA_NOACTIVATE answers
        /// no, without discarding the click.
        /// </summary>
        const int WM_MOUSEACTIVATE = 0x21;
        const int MA_NOACTIVATE = 3;

        /// <summary>
        /// Draws itself through the renderer. A click detaches the item's strip from its container,
        /// and a FloatingForm left empty that way closes itself.
        /// </summary>
        private class ToolStripCloseButton : ToolStripButton
        {
            protected override void OnPaint(PaintEventArgs e)
            {
                Renderer.DrawCloseButton(e.Graphics, this);
            }

            protected override void OnClick(EventArgs e)
            {
                base.OnClick(e);
                Parent.Parent = null;
            }
        }
        
        /// <summary>
        /// One static instance serves every strip. The strip and items fields are set at the start
        /// of each Layout call and are overwritten by the next strip's layout.
        /// </summary>
        private class ToolStripLayout : LayoutEngine
        {
            private ToolStrip strip;
            private ToolStripItemCollection items;

            public override bool Layout(object container, LayoutEventArgs e)
            {
                strip = (ToolStrip)container;
                items = strip.items;

                // Both lists are rebuilt from scratch on every pass, so every visible item is
                // placed again each time.
                strip.DisplayedItems.Clear();
                strip.OverflowItems.Clear();

                if (strip.IsFloating)
                {
                    LayoutFloating();
                }
                else if(strip.Orientation == Orientation.Horizontal) 
                {
                    LayoutHorizontal();
                }
                else
                {
                    LayoutVertical();
                }
                // Returning false tells the container that its parent does not need to lay out
                // again.
                return false;
            }

            /// <summary>
            /// The grip fills a 17-pixel row at the top, and the items form one row below it. Each
            /// item is tested on its own, so a wide item can overflow while a narrower one after it
            /// still fits.
            /// </summary>
            private void LayoutFloating()
            {
                // Create an array to store the bounds of the displayed 
                // items between passes.
                Rectangle[] bounds = new Rectangle[items.Count];
                // Items start at y 18, just below the grip row that starts at y 1.
                Point pos = new Point(1, 18);
                
                int height = 0;

                if (strip.Grip.Visible)
                {
                    strip.DisplayedItems.Add(strip.Grip);
                }

                // Fill bounds with default values
                for (int i = 0, j = 0; i < items.Count; i++)
                {
                    var item = items[i];

                    // Hide hidden items.
                    if (!item.Visible)
                        continue;

                    // Measure...
                    var size = item.Measure(Size.Empty);

                    // The row height follows the tallest visible item, including items that end up
                    // in the overflow.
                    if(size.Height > height)
                        height = size.Height;

                    // For example, with a strip width of 100 and pos.X at 80, an item 30 wide
                    // reaches 110 and goes to the overflow.
                    if (item.Overflow == ToolStripItemOverflow.Always || (size.Width + pos.X) > strip.Width)
                    {
                        // A separator that does not fit is dropped, neither displayed nor listed
                        // in the overflow.
                        if (!(item is ToolStripSeparator))
                        {
                            strip.OverflowItems.Add(item);
                            item.Parent = strip.OverflowButton.DropDown;
                        }
                    }
                    else
                    {
                        strip.DisplayedItems.Add(item);
                        item.Parent = strip;
                        // Bounds are stored by displayed position j, not by item index, so they
                        // stay packed.
                        bounds[j] = new Rectangle(pos, size);
                        pos.X += size.Width;
                        j++;
                    }
                }

                // The row is at least 48 pixels wide, which gives the grip room for its buttons.
                if (pos.X < 48)
                    pos.X = 48;

                if (strip.Grip.Visible)
                {
                    strip.Grip.SetBounds(new Rectangle(1, 1, pos.X - 1, 17));
                }

                // The offset of one pairs each bounds entry with its item after the grip in slot
                // 0.
                for (int i = 0; i < strip.DisplayedItems.Count - 1; i++)
                {
                    strip.DisplayedItems[i + 1].SetBounds(LayoutUtils.CenterVertically(bounds[i], height + 2));
                }

                // The close button is a square cut from the right end of the grip. A grip at
                // (1,1,60,17) shrinks to width 43, and the close button goes to (44,1,17,17).
                if (strip.AllowClose && strip.DisplayedItems.Count > 0)
                {
                    var r = strip.DisplayedItems[0].Bounds;
                    r.Width -= r.Height;

                    strip.CloseButton.SetBounds(new Rectangle(r.Right, r.Top, r.Height, r.Height));
                    strip.DisplayedItems.Add(strip.CloseButton);
                    strip.Grip.SetBounds(r);
                }

                // The overflow button is cut from the grip in the same way, after the close button
                // has already shortened it. Drop-downs never get an overflow button.
                if (strip.OverflowItems.Count > 0 && !(strip is ToolStripDropDown))
                {
                    var r = strip.Grip.Bounds;
                    r.Width -= r.Height;
                    strip.OverflowButton.SetBounds(new Rectangle(r.Right, r.Top, r.Height, r.Height));
                    strip.Grip.SetBounds(r);

                    strip.DisplayedItems.Add(strip.OverflowButton);
                }
            }

            /// <summary>
            /// Two passes are made. The first places every item that is not always overflowing,
            /// left to right. If the row then reaches the strip's edge, trailing items move to the
            /// overflow until the last item kept ends within the room left beside the 12-pixel
            /// overflow button.
            /// </summary>
            private void LayoutHorizontal()
            {
                // Start laying out from top left corner.
                Point pos = new Point(1, 1);

                // We are going to limit our height to the height of the host strip
                Size proposedSize = new Size(0, strip.Height);

                // Add the grip first if visible.
                if(strip.Grip.Visible)
                {
                    strip.DisplayedItems.Add(strip.Grip);
                    var gripSize = strip.Grip.Measure(proposedSize);
                    // The grip spans the strip's height minus the one-pixel border above and
                    // below.
                    gripSize.Height = strip.Height - 2;
                    strip.Grip.SetBounds(new Rectangle(pos, gripSize));
                    pos.X += gripSize.Width;
                }

                // Create an array to store the bounds of the displayed 
                // items between passes.
                Rectangle[] bounds = new Rectangle[strip.Items.Count];
                int index = 0;
                // The items follow the grip in the displayed items, if it is shown
                int first = strip.DisplayedItems.Count;

                // Fill bounds with default values
                foreach (ToolStripItem item in strip.Items)
                {
                    // Hide hidden items.
                    if (!item.Visible)
                        continue;

                    // Overflow items live in the overflow
                    if (item.Overflow == ToolStripItemOverflow.Always)
                    {
                        if(!(item is ToolStripSeparator))
                        {
                            strip.OverflowItems.Add(item);
                            item.Parent = strip.OverflowButton.DropDown;
                        }
                    }
                    else
                    {
                        strip.DisplayedItems.Add(item);
                        item.Parent = strip;
                        Size size = item.Measure(proposedSize);
                        bounds[index++] = new Rectangle(pos, size);
                        pos.X += size.Width;
                    }
                }
                
                // Nothing overflows when CanOverflow is off, and items past the edge are simply
                // clipped.
                if (pos.X >= strip.Width && strip.CanOverflow)
                {
                    // Calculate a maximum width, reserving room for the overflow button
                    int maxWidth = strip.Width - 12;

                    // For example, with width 200 the limit is 188. Items ending at 150, 190 and
                    // 230 lose the last two and keep the first. Because the loop stops before i
                    // reaches 0, the first item always stays. Inserting at the front keeps the
                    // overflow in the original order, ahead of the always-overflowing items.
                    for (int i = index - 1; i > 0; i--)
                    {
                        // Stop when there's enough room
                        if (bounds[i].Right <= maxWidth)
                            break;

                        // Find i in the displayed items, its index could be out of sync 
                        // because of the grip
                        if(i + first < strip.DisplayedItems.Count)
                        {
                            var item = strip.DisplayedItems[i + first];
                            strip.DisplayedItems.RemoveAt(i + first);

                            if(!(item is ToolStripSeparator))
                            {
                                strip.OverflowItems.Insert(0, item);
                                item.Parent = strip.OverflowButton.DropDown;
                            }
                        }
                    }
                }

                // Removing only trailing items keeps bounds[i] matched to displayed slot i +
                // first. Each item is centred in the strip's height minus the border.
                for (int i = 0; i < strip.DisplayedItems.Count - first; i++)
                {
                    strip.DisplayedItems[i + first].SetBounds(LayoutUtils.CenterVertically(bounds[i], proposedSize.Height - 2));
                }

                if (strip.OverflowItems.Count > 0 && !(strip is ToolStripDropDown))
                {
                    // The overflow button is a 12-pixel column at the right edge. Inserting it at
                    // index 0 makes it the first item hit-tested and the last one painted.
                    strip.OverflowButton.SetBounds(new Rectangle(strip.Width - 12, 0, 12, strip.Height));
                    strip.DisplayedItems.Insert(0, strip.OverflowButton);
                }
            }

            /// <summary>
            /// Mirrors the horizontal pass on the y axis, with a 12-pixel overflow row at the
            /// bottom.
            /// </summary>
            private void LayoutVertical()
            {
                // Start laying out from top left corner.
                Point pos = new Point(1, 1);

                // We are going to limit our width to the width of the host strip
                Size proposedSize = new Size(strip.Width, 0);

                // Add the grip first if visible.
                if (strip.Grip.Visible)
                {
                    strip.DisplayedItems.Add(strip.Grip);
                    var gripSize = strip.Grip.Measure(proposedSize);
                    gripSize.Width = strip.Width - 2;
                    strip.Grip.SetBounds(new Rectangle(pos, gripSize));
                    pos.Y += gripSize.Height;
                }

                // Create an array to store the bounds of the displayed 
                // items between passes.
                Rectangle[] bounds = new Rectangle[items.Count];
                int index = 0;
                // The items follow the grip in the displayed items, if it is shown
                int first = strip.DisplayedItems.Count;

                // Fill bounds with default values
                foreach (ToolStripItem item in strip.Items)
                {
                    // Hide hidden items.
                    if (!item.Visible)
                        continue;

                    // Overflow items live in the overflow
                    if (item.Overflow == ToolStripItemOverflow.Always)
                    {
                        if (!(item is ToolStripSeparator))
                        {
                            strip.OverflowItems.Add(item);
                            item.Parent = strip.OverflowButton.DropDown;
                        }
                    }
                    else
                    {
                        strip.DisplayedItems.Add(item);
                        item.Parent = strip;
                        Size size = item.Measure(proposedSize);
                        bounds[index++] = new Rectangle(pos, size);
                        pos.Y += size.Height;
                    }
                }

                // For example, with height 100 the limit is 88, and items whose bottoms pass 88
                // move to the overflow from the end, except the first.
                if (pos.Y >= strip.Height && strip.CanOverflow)
                {
                    // Calculate a maximum height, reserving room for the overflow button
                    int maxHeight = strip.Height - 12;

                    for (int i = index - 1; i > 0; i--)
                    {
                        // Stop when there's enough room
                        if (bounds[i].Bottom <= maxHeight)
                            break;

                        // Find i in the displayed items, its index could be out of sync 
                        // because of the grip
                        if (i + first < strip.DisplayedItems.Count)
                        {
                            var item = strip.DisplayedItems[i + first];
                            strip.DisplayedItems.RemoveAt(i + first);

                            if (!(item is ToolStripSeparator))
                            {
                                strip.OverflowItems.Insert(0, item);
                                item.Parent = strip.OverflowButton.DropDown;
                            }
                        }
                    }
                }

                for (int i = 0; i < strip.DisplayedItems.Count - first; i++)
                {
                    strip.DisplayedItems[i + first].SetBounds(LayoutUtils.CenterHorizontally(bounds[i], proposedSize.Width - 2));
                }

                if (strip.OverflowItems.Count > 0 && !(strip is ToolStripDropDown))
                {
                    strip.OverflowButton.SetBounds(new Rectangle(0, strip.Height - 12, strip.Width, 12));
                    strip.DisplayedItems.Insert(0, strip.OverflowButton);
                }
            }

            /// <summary>
            /// Items are measured against a fixed cross extent: 22 pixels high for a horizontal
            /// strip, 23 wide for a vertical one.
            /// </summary>
            public Size Measure(ToolStrip strip, Size sizeProposed)
            {
                if (strip.Orientation == Orientation.Horizontal)
                {
                    return GetPreferredHorizontalSize(strip, sizeProposed);
                }
                else
                {
                    return GetPreferredVerticalSize(strip, sizeProposed);
                }
            }

            /// <summary>
            /// The width is the sum of the item widths and the height is the tallest item, plus a
            /// 2-pixel border. Docked items 23 and 40 wide and 22 high give (65,24), or (77,24)
            /// with an always-overflowing item. A floating strip adds the 18-pixel grip row
            /// instead.
            /// </summary>
            private Size GetPreferredHorizontalSize(ToolStrip strip, Size sizeProposed)
            {
                bool overflow = false;

                Size measureSize = Size.Empty;

                // The grip only adds width while docked; when floating it has its own row, which
                // is counted below.
                if (!strip.IsFloating && strip.Grip.Visible)
                {
                    var gripSize = strip.Grip.Measure(new Size(0, 22));
                    measureSize.Width += gripSize.Width;
                }

                foreach (var item in strip.Items)
                {
                    // Hide hidden items.
                    if (!item.Visible)
                        continue;

                    if((item is ToolStripGrip) && strip.IsFloating)
                        continue;

                    // Overflow items don't have measure
                    if (item.Overflow == ToolStripItemOverflow.Always)
                    {
                        overflow = true;
                        continue;
                    }

                    // Measure...
                    Size size = item.Measure(new Size(0, 22));
                    measureSize.Height = Math.Max(measureSize.Height, size.Height);
                    measureSize.Width += size.Width;
                }

                // The 48-pixel minimum matches the floating layout and applies only once the
                // overflow button has been created and is visible.
                if (strip.IsFloating)
                {
                    if (strip.overflowButton != null && strip.overflowButton.Visible)
                    {
                        measureSize.Width = Math.Max(measureSize.Width, 48);
                    }
                    measureSize.Height += 18;
                    measureSize.Width += 2;
                    measureSize.Height += 2;
                }
                else
                {
                    measureSize.Width += 2;
                    measureSize.Height += 2;
                    if(overflow)
                    {
                        measureSize.Width += 12;
                    }
                }

                return measureSize;
            }

            private Size GetPreferredVerticalSize(ToolStrip strip, Size sizeProposed)
            {
                bool overflow = false;

                Size measureSize = Size.Empty;

                // The grip is always counted here, because a floating strip is always horizontal
                // and never reaches this method.
                if (strip.Grip.Visible)
                {
                    var gripSize = strip.Grip.Measure(new Size(23, 0));
                    measureSize.Height += gripSize.Height;
                }

                foreach (var item in strip.Items)
                {
                    // Hide hidden items.
                    if (!item.Visible)
                        continue;

                    // Overflow items don't have measure
                    if (item.Overflow == ToolStripItemOverflow.Always)
                    {
                        overflow = true;
                        continue;
                    }

                    // Measure...
                    Size size = item.Measure(new Size(23, 0));
                    measureSize.Width = Math.Max(measureSize.Width, size.Width);
                    measureSize.Height += size.Height;

                }

                measureSize.Width += 2;
                measureSize.Height += 2;

                if(overflow)
                    measureSize.Height += 12;

                return measureSize;
            }
        }

        private static readonly ToolStripLayout layoutEngine = new ToolStripLayout();

        /// <summary>
        /// Each mask is the next bit after the previous one, giving 1, 2, 4, 8 and 16.
        /// </summary>
        private static readonly int stateStretch = BitVector32.CreateMask();
        private static readonly int stateDrag = BitVector32.CreateMask(stateStretch);
        private static readonly int stateDropDownAutoExpand = BitVector32.CreateMask(stateDrag);
        private static readonly int stateAllowClose = BitVector32.CreateMask(stateDropDownAutoExpand);
        private static readonly int stateCanOverflow = BitVector32.CreateMask(stateAllowClose);

        private ToolStripRenderer customRenderer;

        /// <summary>
        /// Starting the data at the AllowClose mask (8) turns that flag on and leaves the others
        /// off.
        /// </summary>
        private BitVector32 state = new BitVector32(stateAllowClose);

        private ToolStripGrip toolStripGrip;
        private ToolStripOverflowButton overflowButton;
        
        private ToolStripButton closeButton;

        private ToolStripItemCollection items;
        private ToolStripItemCollection displayedItems;
        private ToolStripItemCollection overflowItems;

        private ToolStripItem mouseItem;

        public ToolStrip()
        {
            // CanOverflow starts on, matching its default value attribute.
            state[stateCanOverflow] = true;

            // Opaque is safe because OnPaint fills the whole background itself. ResizeRedraw
            // repaints after every size change.
            SetStyle(ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.CacheText, true);
            
            DoubleBuffered = true;

            // Together with the empty ScaleControl below, this keeps the strip's bounds unchanged
            // by font or DPI scaling.
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            
            TabStop = false;

            // The theme font is read once, at construction. Later changes to Theming.Font do not
            // reach existing strips.
            Font = Theming.Font;
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // Do not scale
        }

        public override Size GetPreferredSize(Size sizeProposed)
        {
            return layoutEngine.Measure(this, sizeProposed);
        }

        /// <summary>
        /// Every strip returns the same shared engine.
        /// </summary>
        public override LayoutEngine LayoutEngine { get { return layoutEngine; } }

        [Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ToolStripItemCollection Items 
        { 
            get 
            {
                if(items == null)
                {
                    items = new ToolStripItemCollection(this);
                }
                return items; 
            }
        }

        protected internal virtual ToolStripItemCollection DisplayedItems 
        { 
            get 
            {
                if (displayedItems == null)
                {
                    // A work list rebuilt on every layout pass. It can also hold the grip, close
                    // and overflow buttons, which are not in Items.
                    displayedItems = new ToolStripItemCollection(null);
                }
                return displayedItems; 
            } 
        }

        [Browsable(false)]
        internal ToolStripItemCollection OverflowItems 
        { 
            get                 
            {
                if (overflowItems == null)
                {
                    overflowItems = new ToolStripItemCollection(null);
                }
                return overflowItems; 
            } 
        }

        [Browsable(false)]
        internal bool IsFloating 
        { 
            // A drop-down always counts as floating. Any other strip counts only while its direct
            // parent is a FloatingForm, which includes PopupForm.
            get 
            {
                if (this is ToolStripDropDown)
                    return true;

                return Parent is FloatingForm;
            }
        }

        [Category("Layout")]
        [DefaultValue(false)]
        public bool Stretch
        {
            get
            {
                // While floating the flag reads false but the stored bit is kept, so Stretch comes
                // back when the strip is docked again.
                if (IsFloating)
                    return false;
                return state[stateStretch];
            }
            set
            {
                state[stateStretch] = value;
                if (!IsFloating)
                    PerformLayout();
            }
        }

        [Category("Behavior")]
        [DefaultValue(true)]
        public bool AllowClose 
        { 
            get
            {
                return state[stateAllowClose];
            }
            set
            {
                // An unchanged value returns early and skips the relayout.
                if (state[stateAllowClose] == value)
                    return;
                state[stateAllowClose] = value;
                PerformLayout();
            }
        }

        [Category("Layout")]
        [DefaultValue(true)]
        public bool CanOverflow 
        { 
            get
            {
                return state[stateCanOverflow];
            }
            set
            {
                if (state[stateCanOverflow] == value)
                    return;
                state[stateCanOverflow] = value;
                PerformLayout();
            }
        }

        [Browsable(false)]
        internal virtual Orientation Orientation 
        { 
            // Floating forces horizontal; otherwise the layout style decides.
            get
            {
                if (IsFloating)
                    return Orientation.Horizontal;
                if (LayoutStyle == ToolStripLayoutStyle.VerticalStackWithOverflow)
                    return Orientation.Vertical;
                return Orientation.Horizontal;
            }
        }

        internal ToolStripLayoutStyle LayoutStyle
        {
            get 
            {
                if (IsFloating)
                    return ToolStripLayoutStyle.HorizontalStackWithOverflow;

                // Without a DockLayoutPanel parent, a Left or Right Dock makes the strip vertical;
                // inside one, the panel decides for this strip.
                DockLayoutPanel dp = Parent as DockLayoutPanel;
                if (dp == null)
                {
                    if (Dock == DockStyle.Left || Dock == DockStyle.Right)
                        return ToolStripLayoutStyle.VerticalStackWithOverflow;
                    else
                        return ToolStripLayoutStyle.HorizontalStackWithOverflow;
                }

                if (dp.Orientation(this) == System.Windows.Forms.Orientation.Vertical)
                    return ToolStripLayoutStyle.VerticalStackWithOverflow;
                else
                    return ToolStripLayoutStyle.HorizontalStackWithOverflow;
            }
        }

        protected ToolStripItem GetItemAt(int x, int y)
        {
            return GetItemAt(new Point(x, y));
        }

        /// <summary>
        /// The first hit in DisplayedItems order wins, so the overflow button at index 0 beats any
        /// item under it.
        /// </summary>
        protected ToolStripItem GetItemAt(Point point)
        {
            for (int i = 0; i < DisplayedItems.Count; i++)
            {
                var item = DisplayedItems[i];
                if (item.HitTest(point))
                    return item;
            }

            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Renderer.DrawToolStripBackground(e.Graphics, this);
            PaintItems(e);
        }

        /// <summary>
        /// Painting runs backwards so items near the front of the list, such as the overflow
        /// button, are drawn over later ones. An empty clip repaints every item.
        /// </summary>
        protected void PaintItems(PaintEventArgs e)
        {
            var clip = e.ClipRectangle;

            // Backwards...
            for (int i = DisplayedItems.Count - 1; i >= 0; i--)
            {
                var item = DisplayedItems[i];
                
                if(clip.IsEmpty || clip.IntersectsWith(item.Bounds))
                    item.HandlePaint(e);
            }
        }

        /// <summary>
        /// The old item gets its leave before the new one gets its enter. A null argument clears
        /// the tracked item.
        /// </summary>
        private void SetMouseItem(MouseEventArgs e)
        {
            var item = e == null ? null : GetItemAt(e.X, e.Y);
            
            if (item != mouseItem)
            {
                if (mouseItem != null)
                    mouseItem.HandleMouseLeave(e);
                
                mouseItem = item;

                if (mouseItem != null)
                    mouseItem.HandleMouseEnter(e);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // A stretched horizontal strip starts a drag when it is left-clicked past its last
            // item with the grip shown. For example, with items ending at 120, a click at x 300
            // starts a drag.
            if (e.Button == MouseButtons.Left && Orientation == Orientation.Horizontal && Stretch)
            {
                // Check to see if the mouse position is less the the horizontal bounds of the display items.
                int dw = 0;
                foreach (var item in DisplayedItems)
                {
                    var r = item.Bounds;
                    if (r.Right > dw)
                        dw = item.Bounds.Right;
                }
                if (e.X > dw && GripVisible)
                {
                    BeginMouseDrag(new Point(e.X, e.Y));
                    return;
                }
            }

            SetMouseItem(e);

            if (mouseItem != null)
            {
                mouseItem.HandleMouseDown(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // During a drag, only left-button moves go to the drag host, and capture is taken
            // again each time.
            if (state[stateDrag])
            {
                if (e.Button == MouseButtons.Left)
                {
                    Capture = true;
                    UpdateMouseDrag();
                }
                return;
            }

			// A captured item keeps getting moves even outside its bounds, and hovering does not
			// switch to another item.
			if (mouseItem != null && mouseItem.Capture)
			{
				mouseItem.HandleMouseMove(e);
                return;
			}

            SetMouseItem(e);

            if (mouseItem != null)
            {
                mouseItem.HandleMouseMove(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Any button release ends the drag.
            if (state[stateDrag])
            {
                EndMouseDrag();
                return;
            }

			if (mouseItem != null && mouseItem.Capture)
			{
				mouseItem.HandleMouseUp(e);
                return;
			}

            SetMouseItem(e);

            if (mouseItem != null)
            {
                mouseItem.HandleMouseUp(e);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (mouseItem != null)
            {
                mouseItem.HandleMouseLeave(e);
            }
            mouseItem = null;
        }

        // Called by item implementations
        internal void HandleItemClick(ToolStripItem item)
        {
            OnItemClicked(item);

            if(OverflowButton.Visible && item.Parent == OverflowButton.DropDown)
            {
                OverflowButton.DropDown.HandleItemClick(item);
            }
        }

        [Browsable(false)]
        internal bool DropDownAutoExpand 
        { 
            get
            {
                if (DesignMode)
                    return false;
                return state[stateDropDownAutoExpand];
            }
            set
            {
                state[stateDropDownAutoExpand] = value;
            }
        }

        internal virtual void OnItemAdded(ToolStripItem item)
        {
            // Nothing is done while the strip is unparented or hidden. Otherwise the parent lays
            // out again, since the strip's preferred size may have changed.
            if (Parent == null || !Visible)
                return;

            Invalidate();
            Parent.PerformLayout();
        }

        internal virtual void OnItemMoved()
        {
            if (Parent == null || !Visible)
                return;

            Invalidate();
            Parent.PerformLayout();
        }

        internal virtual void OnItemRemoved(ToolStripItem item)
        {
            if (Parent == null || !Visible)
                return;

            Invalidate();
            Parent.PerformLayout();
        }

        /// <summary>
        /// Update paints the invalidated item rectangle at once instead of waiting for the next
        /// paint message.
        /// </summary>
        internal void PaintItem(ToolStripItem item)
        {
            Invalidate(item.Bounds);
            Update();
        }

        protected virtual void OnItemClicked(ToolStripItem item)
        {
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            InvalidateMeasure();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // We access our parents font property for rendering
            InvalidateMeasure();
        }

        private void InvalidateMeasure()
        {
            foreach (var item in Items)
            {
                item.InvalidateMeasure();
            }

            // The displayed list is cleared as well, because it can hold the grip and buttons that
            // Items lacks.
            foreach (var item in DisplayedItems)
            {
                item.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Command events are live only while the strip is visible, so hidden items do not react to
        /// command changes.
        /// </summary>
        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                WireCommandEvents();
            }
            else
                UnwireCommandEvents();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // The strip may already be visible before its handle exists, so wiring is also done
            // here.
            if (Visible)
            {
                WireCommandEvents();
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);

            UnwireCommandEvents();
        }

        [Browsable(false)]
        internal ToolStripGrip Grip
        {
            get 
            {
                // Created on first use, owned and parented by this strip, and never overflowed.
                // Reading GripVisible also creates it.
                if (toolStripGrip == null)
                {
                    toolStripGrip = new ToolStripGrip();
                    toolStripGrip.Owner = this;
                    toolStripGrip.Parent = this;
                    toolStripGrip.Overflow = ToolStripItemOverflow.Never;
                }
                return toolStripGrip;
            }
        }

        [Browsable(false)]
        internal ToolStripOverflowButton OverflowButton
        {
            get 
            {
                if (overflowButton == null)
                {
                    overflowButton = new ToolStripOverflowButton();
                    overflowButton.Owner = this;
                    overflowButton.Parent = this;
                    overflowButton.Overflow = ToolStripItemOverflow.Never;
                }
                return overflowButton;
            }
        }

        [Browsable(false)]
        protected ToolStripButton CloseButton
        {
            get
            {
                if (closeButton == null)
                {
                    closeButton = CreateCloseButton();
                    closeButton.Owner = this;
                    closeButton.Parent = this;
                    closeButton.Overflow = ToolStripItemOverflow.Never;
                }
                return closeButton;
            }
        }

        /// <summary>
        /// Subclasses can return their own close button; the base returns one that detaches the
        /// strip.
        /// </summary>
        protected virtual ToolStripButton CreateCloseButton()
        {
            return new ToolStripCloseButton();
        }

        /// <summary>
        /// Nothing happens unless the direct parent implements IDockPanelDragClient. Open
        /// drop-downs are dismissed, the drag flag is set before the host starts, and capture keeps
        /// moves and the release coming here outside the strip.
        /// </summary>
        internal void BeginMouseDrag(Point startPoint) 
        {
            // Find Dock Panel if exists
            IDockPanelDragClient dockPanel = null;
            
            if (Parent is IDockPanelDragClient)
                dockPanel = Parent as IDockPanelDragClient;
            
            if(dockPanel == null)
                return;

            ToolStripManager.DismissAllDropDowns();

            state[stateDrag] = true;
            dockPanel.BeginDrag(this, startPoint);
            Capture = true;
        }

        private void UpdateMouseDrag() 
        {
            if(Parent is IDockPanelDragClient)
                ((IDockPanelDragClient)Parent).UpdateDrag();
        }

        private void EndMouseDrag() 
        {
            // The host is told first, and it may move the strip to another parent; the flag and
            // capture are cleared afterwards either way.
            if (Parent is IDockPanelDragClient)
                ((IDockPanelDragClient)Parent).EndDrag();

            state[stateDrag] = false;
            Capture = false;
        }

        protected override void OnChangeUICues(UICuesEventArgs e)
        {
            base.OnChangeUICues(e);
            Invalidate();
        }

        /// <summary>
        /// Wraps at both ends. With five items, forward from index 4 gives 0 and backward from 0
        /// gives 4. A start not in Items counts as index -1, giving the first item forward and the
        /// last one backward.
        /// </summary>
        internal ToolStripItem GetNextItem(ToolStripItem start, bool backward)
        {
            if (Items.Count == 0)
                return null;
            int i = Items.IndexOf(start);
            if (backward)
            {
                i = i > 0 ? i - 1 : Items.Count - 1;
            }
            else
            {
                i = (i + 1) % Items.Count;
            }
            return Items[i];
        }

        internal void SelectNextItem(bool backward)
        {
            ToolStripItem start = null;
            foreach (ToolStripItem tsi in Items)
            {
                if (tsi.Selected)
                {
                    start = tsi;
                    break;
                }
            }
            // With nothing selected, the search starts at the first item in either direction.
            ToolStripItem next = (start != null) ? GetNextItem(start, backward) : (Items.Count > 0 ? Items[0] : null);
            ToolStripItem first = next;
            while (next != null)
            {
                // Hidden items and items that cannot be selected are skipped.
                if (next.Selectable && next.Visible)
                    break;
                next = GetNextItem(next, backward);
                // Back at the first item tried: none can be selected
                if (next == first)
                    next = null;
            }
            if (next != null)
            {
                next.Select();
                // leave tool strip menus open if focus is moved via keyboard.
                if (DropDownAutoExpand)
                {
                    ToolStripDropDownItem item = next as ToolStripDropDownItem;
                    if (item != null)
                    {
                        item.ShowDropDown();
                    }
                }
            }
        }

        internal ToolStripItem SelectedItem
        {
            get
            {
                // Returns the first selected item in Items order, or null when none is selected.
                foreach (ToolStripItem tsi in items)
                    if (tsi.Selected)
                    {
                        return tsi;
                    }
                return null;
            }
        }

        [Category("Appearance"), DefaultValue(true)]
        public bool GripVisible
        {
            get { return Grip.Visible; }
            set { Grip.Visible = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnwireCommandEvents();
            }
            base.Dispose(disposing);
        }

        private void UnwireCommandEvents()
        {
            foreach (var item in Items)
            {
                item.UnwireCommandEvents();
            }
        }

        private void WireCommandEvents()
        {
            foreach (var item in Items)
            {
                item.WireCommandEvents();
            }
        }

        /// <summary>
        /// Hides the base property only to give the designer a default of false, matching the
        /// constructor.
        /// </summary>
        [DefaultValue(false)]
        public new bool TabStop
        {
            get
            {
                return base.TabStop;
            }
            set
            {
                base.TabStop = value;
            }
        }

        internal bool HotkeyPrefixVisible
        {
            // The hotkey prefix is shown exactly when keyboard cues are, and the UI-cues change
            // above repaints the strip when that switches.
            get { return ShowKeyboardCues; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal ToolStripRenderer Renderer
        {
            get
            {
                // Without a renderer of its own, the strip uses the manager's default. Setting the
                // same renderer again causes no repaint.
                if (customRenderer != null)
                    return customRenderer;
                return ToolStripManager.DefaultRenderer;
            }
            set
            {
                if (customRenderer == value)
                    return;
                customRenderer = value;
                Invalidate();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Left and Right move the selection whatever the orientation; every key still goes on
            // to the base handler.
            switch (e.KeyCode)
            {
                case Keys.Left:
                    SelectNextItem(true);
                    break;
                case Keys.Right:
                    SelectNextItem(false);
                    break;

            }
            base.OnKeyDown(e);
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // A floating strip other than a TabStrip keeps its window from being activated by a
            // click, while the click itself is still handled.
            if (IsFloating && !(this is TabStrip) && m.Msg == WM_MOUSEACTIVATE)
            {
                m.Result = (IntPtr)MA_NOACTIVATE;
                return;
            }

            base.WndProc(ref m);
        }

        internal void NotifySelectionChanged(ToolStripItem item)
        {
            // Selecting an item unselects the first other selected item found and stops there, so
            // at most one other item is cleared.
            if(item.Selected)
            {
                foreach (var other in items)
                {
                    if (other != item && other.Selected)
                    {
                        other.Unselect();
                        break;
                    }
                }
            }
        }
    }
}

/*
 * Defines the base for items hosted in a ToolStrip. It stores an item's bounds, display style,
 * overflow setting and a packed set of state flags, and routes text, image, enabled and shortcut
 * values through a command object. When no command is assigned, CommandInternal lazily creates a
 * private UICommand, and getters return defaults while neither command exists. The parent strip
 * drives the item through the Handle* methods, SetBounds and Measure, and the item calls back into
 * the parent to invalidate, lay out and paint, and into the owner for click and selection notices.
 * Measure caches its result until InvalidateMeasure clears the flag, which the size-affecting
 * setters do.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Syvara.Browser.Framework.Input;

namespace Syvara.Browser.Framework {
	
	public abstract class ToolStripItem {
		
		/// <summary>
		/// Pixel gap between image and text, and the inset of the image from the item's top-left
		/// corner.
		/// </summary>
		const int padding = 3;
		private static readonly int stateSelected;
		private static readonly int statePressed;
		private static readonly int stateCapture;
		private static readonly int stateVisible;
		private static readonly int stateSpring;
		private static readonly int stateMeasureValid;
		private static readonly Size defaultImageSize = new Size(16, 16);
		private ICommand command, commandInternal;
		private Rectangle bounds;
		private ToolStrip owner, parent;
		private ToolStripItemOverflow overflow;
		private ToolStripItemDisplayStyle displayStyle;
		/// <summary>
		/// Holds the six flags below as single bits of one integer.
		/// </summary>
		private BitVector32 state;
		private Size preferredSize;
		private object tag;
		private EventHandler Click_handler;
		
		/// <summary>
		/// Each CreateMask(previous) returns the next higher bit, so the masks are Selected=1,
		/// Pressed=2, Capture=4, Visible=8, Spring=16 and MeasureValid=32; the order only has to
		/// keep them distinct.
		/// </summary>
		static ToolStripItem() {
			stateSelected = BitVector32.CreateMask();
			statePressed = BitVector32.CreateMask(stateSelected);
			stateCapture = BitVector32.CreateMask(statePressed);
			stateVisible = BitVector32.CreateMask(stateCapture);
			stateSpring = BitVector32.CreateMask(stateVisible);
			stateMeasureValid = BitVector32.CreateMask(stateSpring);
		}
		
		protected ToolStripItem() {
			// Starting with data equal to stateVisible sets only the Visible bit, so MeasureValid
			// is false and the first Measure call computes a size.
			this.state = new BitVector32(stateVisible);
			this.displayStyle = ToolStripItemDisplayStyle.ImageAndText;
			this.overflow = ToolStripItemOverflow.AsNeeded;
		}
		
		[DefaultValue(null)] 
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ICommand Command { 
			get { return command; }
			
			// Only the old command is detached here; the new command's PropertyChanged is attached
			// later by WireCommandEvents.
			set {
				if (command == value) return;
				
				if (command != null) {
					command.PropertyChanged -= command_PropertyChanged;
					
					// Assume if we're unsetting the current command have no image, set us to display text only
					if (command.Image == null)
						DisplayStyle = ToolStripItemDisplayStyle.Text;
				}
				
				command = value;
				InvalidateMeasure();
			}
		}

		protected virtual void OnCommandChanged(EventArgs e) {}
		
		/// <summary>
		/// An assigned command always wins. Otherwise a private enabled command is created once and
		/// wired to command_PropertyChanged, so writes through it still trigger relayout and
		/// repaint.
		/// </summary>
		internal ICommand CommandInternal {
			get {
				if (command != null) 
					return command;
				
				if (commandInternal == null) {
					commandInternal = new UICommand(false);
					commandInternal.Enabled = true;
					commandInternal.PropertyChanged += command_PropertyChanged;
				}
				
				return commandInternal;
			}
		}

		/// <summary>
		/// Bounds are in the parent's coordinates (see TranslatePoint), so this dirties exactly the
		/// item's area of the parent.
		/// </summary>
		public void Invalidate() {
			
			if (parent != null)
				parent.Invalidate(Bounds, true);
		}
		
		public void Repaint() {
			
			if (parent != null)
				parent.PaintItem(this);
		}
		
		/// <summary>
		/// Example: with bounds at (10,5), the parent point (14,9) becomes (4,4) inside the item.
		/// </summary>
		internal Point TranslatePoint(Point point) { 
			// Converts a point relative to parent's coordinates into relative to item's
			return new Point(point.X - bounds.Left, point.Y - bounds.Top);			
		}
		
		#region Layout
		/// <summary>
		/// Identical bounds return early, so OnBoundsChanged fires only on a real change.
		/// </summary>
		internal virtual void SetBounds(Rectangle newBounds) {
			if (newBounds == bounds) return;
				
			bounds = newBounds;
			OnBoundsChanged(EventArgs.Empty);
		}
		
		protected virtual void OnBoundsChanged(EventArgs e) {}
		
		/// <summary>
		/// Invalidates only when the pressed bit actually flips; disabled or non-selectable items
		/// never become pressed.
		/// </summary>
		internal void Push(bool push) {
            if (Selectable && Enabled && (state[statePressed] != push)) {
                state[statePressed] = push;
                Invalidate();
            }
		}
		#endregion
		
		#region Font
		/// <summary>
		/// Without a parent the system icon-title font is used, which is why changing Parent
		/// invalidates the cached measure.
		/// </summary>
		public Font Font { 
			get { 
				if (parent == null) 
					return SystemFonts.IconTitleFont;
				
				return parent.Font; 
			}
		}

		[DefaultValue(true)]
		public bool Enabled {
			get {
				// Reading does not create the internal command; writing does.
				if (command == null && commandInternal == null) return true;
				return CommandInternal.Enabled;
			}
			
			set {				
				CommandInternal.Enabled = value;
			}
		}
		#endregion
		
		#region Bounds, Hit, Enabled, Overflow
		[Browsable(false)]
		public Rectangle Bounds { get { return bounds; } }
		
		[Browsable(false)]
		public virtual bool Selectable { get { return true; } }
		
		[DefaultValue(ToolStripItemOverflow.AsNeeded)]
		public ToolStripItemOverflow Overflow { 
			get { return overflow; }
			
			// Overflow placement belongs to the parent's layout, so a change asks the parent to
			// lay out again.
			set {
				if (overflow == value) return;
				overflow = value;
				
				if (parent != null)
					parent.PerformLayout();
			}
		}
		#endregion
		
		#region Item/parent heirarchy
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)] 
		public ToolStrip Owner {
			get { return owner; }
			
			// A non-null owner also becomes the parent; clearing the owner leaves Parent as it
			// was.
			set {
				if (owner == value) return;
				owner = value;
				
				if (value != null)
					Parent = value;
				
				if (owner == null && command != null)
					command.PropertyChanged -= command_PropertyChanged;
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)] 
		public ToolStrip Parent {
			get { return parent; }
			
			set {
				if (parent == value) return;
				
				ToolStrip oldParent = parent;
				parent = value;
				
				InvalidateMeasure();
				OnParentChanged(oldParent, parent);
			}
		}
		
		protected virtual void OnParentChanged(ToolStrip oldParent, ToolStrip newParent) {}
		#endregion
		
		#region Text, Image, Tag
		[DefaultValue(null)]
		public object Tag {
			get { return tag; }
			set { tag = value; }
		}
		
		[Localizable(true)]
		[DefaultValue("")]
		public string Text {
			get { 
				if (command == null && commandInternal == null) return string.Empty;
				return CommandInternal.Text;
			}
			
			set {
				CommandInternal.Text = value;
				InvalidateMeasure();
			}
		}
		
		/// <summary>
		/// Returns null when the style excludes text, when there is no command, or when the text is
		/// empty, so measuring and TextRectangle treat empty text as absent.
		/// </summary>
		internal string DisplayText {
			get {
				if ((displayStyle & ToolStripItemDisplayStyle.Text) == ToolStripItemDisplayStyle.None)
					return null;
				
				if (command == null && commandInternal == null) return null;
				
				string text = CommandInternal.Text;
				
				if (string.IsNullOrEmpty(text)) return null;
				return text;
			}
		}
		
		protected virtual void OnTextChanged(EventArgs e) {}
		
		[Localizable(true)]
		[DefaultValue(null)]
		public Image Image {
			get { 
				if (command == null && commandInternal == null) return null; 
				return CommandInternal.Image;
			}
			
			set {
				CommandInternal.Image = value;
				InvalidateMeasure();
			}
		}
		
		/// <summary>
		/// Null when the style excludes images or no command exists, which makes measurement
		/// reserve no image space.
		/// </summary>
		internal Image DisplayImage {
			get {
				if ((displayStyle & ToolStripItemDisplayStyle.Image) == ToolStripItemDisplayStyle.None)
					return null;
					
				if (command == null && commandInternal == null) return null;
				return CommandInternal.Image;
			}
		}
		#endregion
		
		#region Styles
		[DefaultValue(ToolStripItemDisplayStyle.ImageAndText)]
		public ToolStripItemDisplayStyle DisplayStyle { 
			get { return displayStyle; }
			
			set { 
				if (displayStyle == value)
					return;
				
				displayStyle = value;
				InvalidateMeasure();
			}
		}
		#endregion
		
		#region State
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Pressed { get { return state[statePressed]; } }
		
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		public bool Selected { get { return state[stateSelected]; } }
		
		[DefaultValue(true)]
		public bool Visible {
			get { return state[stateVisible]; }
			
			// Visibility changes the strip's content, so the parent re-lays out, resizes to its
			// preferred size and repaints.
			set {
				if (value == state[stateVisible]) return;
				
				state[stateVisible] = value;
				if (parent != null) {
					parent.PerformLayout();
					parent.Size = parent.GetPreferredSize(Size.Empty);
					parent.Invalidate();
				}
			}
		}

		[DefaultValue(false)]
		public bool Spring {
			get { return state[stateSpring]; }
			
			set {
				if (state[stateSpring] == value)
					return;
					
				state[stateSpring] = value;
				if (parent != null) {
					parent.PerformLayout();
					parent.Size = parent.GetPreferredSize(Size.Empty);
					parent.Invalidate();
				}
			}
		}
		#endregion

		#region Mouse/Paint Event Handling
		internal void HandlePaint(PaintEventArgs e) {	
			if (parent == null) 
				return;

			OnPaint(e);
		}
		
		protected virtual void OnPaint(PaintEventArgs e) {}
		
		internal bool Capture {
			get { return state[stateCapture]; }
			set { state[stateCapture] = value; }
		}
		
		internal virtual bool HitTest(Point point) {
			return bounds.Contains(point);
		}
		
		internal void HandleMouseEnter(EventArgs e) {
			if (!Enabled) return;
			
			Select();
			OnMouseEnter(e);
		}
		
		/// <summary>
		/// Only the left button presses the item, but capture is taken for any button and mirrored
		/// onto the parent so later move and up events keep reaching this item.
		/// </summary>
		internal void HandleMouseDown(MouseEventArgs e) {
			if (!Enabled) return;
			
			if (e.Button == MouseButtons.Left)
				Push(true);
			
			OnMouseDown(e);
			Capture = true;
			Parent.Capture = Capture;
		}
		
		internal void HandleMouseMove(MouseEventArgs e) {
			if (!Enabled) return;
			
			OnMouseMove(e);
		}
		
		/// <summary>
		/// A click needs a left-button release while still pressed; because HandleMouseLeave clears
		/// the pressed bit, dragging off the item and releasing yields no click. The owner hears of
		/// the click before OnClick runs and before the pressed state is cleared.
		/// </summary>
		internal void HandleMouseUp(MouseEventArgs e) {	
			if (!Enabled) return;
			
			if (e.Button == MouseButtons.Left && state[statePressed]) {
				if (owner != null) owner.HandleItemClick(this);
				
				OnClick(EventArgs.Empty);
				Push(false);
			}
			
			OnMouseUp(e);
			Capture = false;
			Parent.Capture = false;
		}
		
		internal void HandleMouseLeave(EventArgs e) {
			Push(false);
			Unselect();
			
			Invalidate();
			OnMouseLeave(e);
		}
		
		protected virtual void OnMouseEnter(EventArgs e) {}
		
		protected virtual void OnMouseLeave(EventArgs e) {}
		
		protected virtual void OnMouseDown(MouseEventArgs e) {}
		
		protected virtual void OnMouseMove(MouseEventArgs e) {}
		
		protected virtual void OnMouseUp(MouseEventArgs e) {}
		#endregion
		
		#region Events
		public event EventHandler Click {
            add { Click_handler += value; }
            remove { Click_handler -= value; }
        }
        
        /// <summary>
        /// The command executes before Click subscribers are invoked.
        /// </summary>
        protected virtual void OnClick(EventArgs e) {
			// Only execute command if we have one
			if (command != null || commandInternal != null)
	            CommandInternal.Execute();
			
			// If an event has been wired to this item, execute its delegate
			if (Click_handler != null)
				Click_handler(this, e);
		}
		#endregion
		
		#region Layout
		/// <summary>
		/// While the cached size is valid, proposedSize is ignored; only the call that recomputes
		/// sees it.
		/// </summary>
		public Size Measure(Size proposedSize) {
			if (!state[stateMeasureValid]) {
				preferredSize = MeasureOverride(proposedSize);
				state[stateMeasureValid] = true;
			}
			
			return preferredSize;
		}
		
		public void InvalidateMeasure() {
			state[stateMeasureValid] = false;
		}
		
		/// <summary>
		/// Example, horizontal, image plus text measuring 40x13: width 16+3+40=59, height
		/// max(16,14)=16, plus (7,6) gives 66x22. Vertically the text width runs along the item:
		/// height 59+6=65, width 16+7=23. With no parent the size is empty.
		/// </summary>
		protected virtual Size MeasureOverride(Size proposedSize) {
			if (parent == null)
				return Size.Empty;
			
			Size imageSize = Size.Empty;
			Size textSize = Size.Empty;
			Size itemSize = Size.Empty;
			
			if (DisplayImage != null)
				imageSize = defaultImageSize;
			
			if (DisplayText != null)
				textSize = TextRenderer.MeasureText(DisplayText, parent.Font);
			
			if (Orientation == Orientation.Horizontal) {
				itemSize.Width = imageSize.Width;
			    itemSize.Width += imageSize.Width > 0 && textSize.Width > 0 ? padding : 0;
				itemSize.Width += textSize.Width;
				itemSize.Height = Math.Max(imageSize.Height, textSize.Height + 1);
			} else {
                // vertical
            	itemSize.Height = imageSize.Height;
            	itemSize.Height += imageSize.Height > 0 && textSize.Width > 0 ? padding : 0;
			    itemSize.Height += textSize.Width;
				itemSize.Width = Math.Max(imageSize.Width, textSize.Height + 1);
			}

			itemSize += new Size(4 + 3, 4 + 2);
			return itemSize;
		}
		
		/// <summary>
		/// The image is always drawn at its 16x16 default size, inset by the padding from the
		/// item's corner.
		/// </summary>
		internal virtual Rectangle ImageRectangle {
			get {
				if (DisplayImage == null)
					return Rectangle.Empty;
				
				return new Rectangle(bounds.Location + new Size(padding, padding), defaultImageSize);
			}
		}
		
		/// <summary>
		/// Example, horizontal bounds (0,0,66,22) with an image: inflating by (-3,-1) gives
		/// (3,1,60,20), then X moves by 19 to 22 and Width shrinks by 16+6+2=24 to 36. The vertical
		/// branch applies the same arithmetic along Y, using the square image's width as its
		/// height.
		/// </summary>
		internal virtual Rectangle TextRectangle {
			get {
				if (DisplayText == null)
					return Rectangle.Empty;
				
				Rectangle text_bounds = Bounds;
				
				if (Orientation == Orientation.Horizontal) {
					text_bounds.Inflate(-padding, -1);
				
					if (DisplayImage != null) {
						text_bounds.X += defaultImageSize.Width + padding;
						text_bounds.Width -= defaultImageSize.Width + (padding << 1) + 2;
					}
				} else {
					text_bounds.Inflate(-1, -padding);
					
					// Vertical                
					if (DisplayImage != null) {
						text_bounds.Y += defaultImageSize.Width + padding;
						text_bounds.Height -= defaultImageSize.Width + (padding << 1) + 2;
					}
				}
				
				return text_bounds;
			}
		}
		#endregion
		
		#region Shortcuts
		[DefaultValue(Keys.None)]
		public Keys ShortcutKeys { 
			get {
				if (command == null && commandInternal == null) return Keys.None;
				return CommandInternal.ShortcutKeys;				
			}
			set {
				CommandInternal.ShortcutKeys = value;
			}
		}
		
		/// <summary>
		/// Formats the keys with the standard Keys type converter, giving null rather than text
		/// when no shortcut is set.
		/// </summary>
		internal string ShortcutText {
			get {
				if (command == null && commandInternal == null) 
					return null;
				
				if (CommandInternal.ShortcutKeys == Keys.None)
					return null;
					
				return TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString(CommandInternal.ShortcutKeys);
			}
		}
		#endregion

		#region Command Handling
		/// <summary>
		/// The subclass hook always runs. Layout and repaint happen only with an owner, and a
		/// change to Enabled skips relayout since it does not alter the item's size.
		/// </summary>
		private void command_PropertyChanged(object sender, PropertyChangedEventArgs e) {			
			OnCommandPropertyChanged(e);
			
			if (Owner == null) return;
			if (e.PropertyName != "Enabled") Owner.PerformLayout();
			Invalidate();
		}
		
		protected virtual void OnCommandPropertyChanged(PropertyChangedEventArgs e) {}
		
		internal void UnwireCommandEvents() {
			if (command != null) 
				command.PropertyChanged -= command_PropertyChanged;
		}
		
		/// <summary>
		/// Each call adds another subscription, so calls must alternate with UnwireCommandEvents to
		/// avoid duplicate notifications.
		/// </summary>
		internal void WireCommandEvents() {
			if (command != null) {
				command.PropertyChanged += command_PropertyChanged;
				OnCommandChanged(EventArgs.Empty);
			
				Invalidate();
			}
		}
		
		/// <summary>
		/// Any character clicks the item and reports it as handled; matching the character is left
		/// to overrides or callers.
		/// </summary>
		protected internal virtual bool ProcessMnemonic(char charCode) { 
			OnClick(EventArgs.Empty);			
			return true;
		}
		#endregion
		
		#region Helpers
		/// <summary>
		/// Reads through the parent, so it is usable only while the item has one.
		/// </summary>
		protected ToolStripRenderer Renderer {
			get { return parent.Renderer; }
		}

		/// <summary>
		/// The flag is set before the owner is notified, so the owner sees this item as Selected.
		/// </summary>
		public void Select() {
			if (!Selectable || Selected) return;
			state[stateSelected] = true;
			
			if (owner != null)
				owner.NotifySelectionChanged(this);
				
			Invalidate();
		}
		
		/// <summary>
		/// Unlike Select, clearing selection does not notify the owner.
		/// </summary>
		internal void Unselect() {
			if (!Selected) return;
			state[stateSelected] = false;
			
			Invalidate();
		}
		
		/// Used by all (so far) measure/bounds code to determine layout direction
		protected Orientation Orientation {
			// Checks are ordered: overflow host first, then owner, then parent, then a horizontal
			// default.
			get { 
				// Use horizontal layout for overflow menu,
				// Even if the widgets are floating on the screen.
				if (Parent is ToolStripOverflow)
					return Orientation.Horizontal;
	
				// prefer this item's owner over its parent
				if (Owner != null) return Owner.Orientation;
				if (Parent != null) return Parent.Orientation; 
	
				return Orientation.Horizontal; 
			}
		}
		#endregion
	}
}

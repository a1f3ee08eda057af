/*
 * Provides a toolbar button with a 12-pixel arrow area on its right side, or on its bottom side
 * when vertical. Measuring adds that area to the base size, and the text rectangle gives it back
 * so text never runs under the arrow. A left press inside the arrow area opens the drop-down menu
 * at once. A press anywhere else sets a pressed flag that painting can read, and the next mouse
 * release clears it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Syvara.Browser.Framework
{
    /// <summary>
    /// Represents a split button (with dropdown arrow) like that seen on the Back button in IE.
    /// </summary>
    public class ToolStripSplitButton : ToolStripDropDownItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ToolStripSplitButton()
        {
            // Starts as image only; callers can change DisplayStyle afterwards.
            DisplayStyle = ToolStripItemDisplayStyle.Image;
        }

        /// <summary>
        /// Creates the drop-down menu shown by the arrow part of the split button
        /// </summary>
        protected override ToolStripDropDown CreateDefaultDropDown()
        {
            return new ToolStripDropDownMenu(this);
        }

        //  Override default measurement (+extra size for the split button/arrow area)
        protected override Size MeasureOverride(Size proposedSize)
        {
            // Example: a horizontal button measured at 24 by 22 becomes 36 by 22, and a vertical
            // one becomes 24 by 34.
            Size baseMeasure = base.MeasureOverride(proposedSize);

            if (Orientation == System.Windows.Forms.Orientation.Horizontal)
                baseMeasure.Width += SplitSize;
            else
                baseMeasure.Height += SplitSize;

            return baseMeasure;
        }

        /// <summary>
        /// True only between a left press outside the arrow area and the next mouse release.
        /// </summary>
        private bool buttonPressed;
        /// <summary>
        /// Pressed state
        /// </summary>
        public bool ButtonPressed
        {
            get
            {
                return buttonPressed;
            }
        }

        /// <summary>
        /// Paint background and content
        /// </summary>
        /// <param name="e">Paint event args</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            ToolStripRenderer r = Renderer;
            // The background goes down first so the image and text drawn by DrawItemContent stay
            // on top.
            r.DrawSplitButtonBackground(g, this);
            r.DrawItemContent(g, this);
        }

        /// <summary>
        /// Event raised when the mouse button is pressed
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // A press while the item already reports Pressed changes nothing, so a second press
            // does not reopen the menu, set the flag or run the command on release.
            if (e.Button != MouseButtons.Left || Pressed)
            {
                Push(false);
                return;
            }
            
            // Determine drop-down arrow's rectangle
            Rectangle bounds = Bounds;

            if (Orientation == System.Windows.Forms.Orientation.Horizontal)
            {
                // Example: bounds X=10, Width=40 give an arrow strip from X=38 with Width 12,
                // ending at the same right edge of 50.
                bounds.X = bounds.Right - SplitSize;
                bounds.Width = SplitSize;
            }
            else
            {
                bounds.Y = bounds.Bottom - SplitSize;
                bounds.Height = SplitSize;
            }

            // Check if the mouse cursor is within it
            if (bounds.Contains(e.X, e.Y))
            {
                ShowDropDown(); // Their loss if they release to quickly
                Push(false); // so the release runs no command
            }
            else
                buttonPressed = true;
        }
        /// <summary>
        /// Used for measuring, hit-testing and text layout, so all three keep the same arrow size.
        /// </summary>
        private const int SplitSize = 12;


        /// <summary>
        /// Event raised when the mouse button is released
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Cleared before the base handler runs, so anything the base release triggers already
            // sees the button as released.
            buttonPressed = false;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Rectangles within which text should be laid out, reducing bounds of button for arrow
        /// </summary>
        internal override Rectangle TextRectangle
        {
            get
            {
                Rectangle bounds = base.TextRectangle;

                // Reduce text rectangle to not overlap drop-down arrow
                if (Orientation == System.Windows.Forms.Orientation.Horizontal)
                    bounds.Width -= SplitSize;
                else
                    bounds.Height -= SplitSize;
                // Example: a horizontal text rectangle 30 wide shrinks to 18, matching the 12
                // pixels that MeasureOverride added.
                return bounds;
            }
        }
    }
}

/*
 * Opens a menu item's sub-menu after a short delay, so a pointer moving down a menu does not open
 * every sub-menu it passes over. Start cancels any pending item, then opens at once for items that
 * are not on a drop-down, or else remembers the item and arms a 400 ms Windows Forms timer. The
 * tick opens the remembered item unless Cancel cleared it first. Only one item can be pending at a
 * time.
 */
using System;

namespace Syvara.Browser.Framework
{
    /// <summary>
    /// Provides timer services for ToolStripMenuItems.
    /// </summary>
    internal class ToolStripTimer
    {
        // Datamembers
        System.Windows.Forms.Timer timer;
        /// <summary>
        /// The item waiting to open; null when nothing is pending.
        /// </summary>
        ToolStripMenuItem currentItem;

        /// <summary>
        /// Constructor
        /// </summary>
        public ToolStripTimer()
        {
            timer          = new System.Windows.Forms.Timer();
            timer.Tick    += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// Start the timer
        ///   If the item is not a drop-down item's child, the drop-down is shown immediately,
        ///   otherwise the drop-down is opened on a timer so that dragging along the menu does not
        ///   instantly open all visited.
        /// </summary>
        /// <param name="item">Menu item that mouse is currently over</param>
        public void Start(ToolStripMenuItem item)
        {
            // Cancelling first means a new item always replaces a pending one rather than both
            // opening.
            Cancel();

            currentItem = item;

            if (currentItem == null)
                return;

            if (!currentItem.IsOnDropDown)  // Show drop-down immediately
                currentItem.ShowDropDown();
            else
            {
                // This branch is reached only when IsOnDropDown was true, so the 400 ms delay is
                // the value chosen here.
                timer.Interval = currentItem.IsOnDropDown ? 400 : 1;
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// Cancel a pending drop-down show event
        /// </summary>
        public void Cancel()
        {
            currentItem = null;  
            timer.Enabled = false;  
        }

        /// <summary>
        /// Cancel a drop-down item being shown if it was pending
        /// </summary>
        /// <param name="item">Item to cancel if it was pending</param>
        public void Cancel(ToolStripMenuItem item)
        {
            // Lets a caller withdraw only its own item, for example when the mouse leaves it,
            // without cancelling a different item that became pending later.
            if (currentItem == item)
                Cancel();
        }

        /// <summary>
        /// Raised when the timer interval expires; there is a little window to cancel the click due to OnTick events being in the queue.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // Disabling first makes the timer fire once per Start rather than repeat every
            // interval.
            timer.Enabled = false;
            if (currentItem != null)
                currentItem.ShowDropDown();
        }
    }
}

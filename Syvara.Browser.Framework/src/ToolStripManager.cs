/*
 * Holds the renderer every strip paints with and the drop-downs that are open. A mouse press
 * anywhere in the application outside the open drop-downs (and outside the item that opened one)
 * closes them all.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    internal static class ToolStripManager
    {
        private static readonly ToolStripRenderer defaultRenderer = new ExpressionRenderer();
        private static readonly List<PopupForm> popups = new List<PopupForm>();
        private static readonly PopupFilter filter = new PopupFilter();

        public static ToolStripRenderer DefaultRenderer
        {
            get { return defaultRenderer; }
        }

        public static void AddPopup(PopupForm popup)
        {
            if (popups.Count == 0)
                Application.AddMessageFilter(filter);
            popups.Add(popup);
        }

        public static void RemovePopup(PopupForm popup)
        {
            popups.Remove(popup);
            if (popups.Count == 0)
                Application.RemoveMessageFilter(filter);
        }

        public static void DismissAllDropDowns()
        {
            DismissDropDowns(null);
        }

        // Closes every open drop-down except keep and the drop-downs it was opened from.
        public static void DismissDropDowns(ToolStrip keep)
        {
            List<ToolStrip> chain = new List<ToolStrip>();
            for (ToolStripDropDown d = keep as ToolStripDropDown; d != null; d = d.OwnerItem == null ? null : d.OwnerItem.Parent as ToolStripDropDown)
                chain.Add(d);

            foreach (PopupForm popup in popups.ToArray())
            {
                if (!chain.Contains(popup.DropDown))
                    popup.DropDown.Close(ToolStripDropDownCloseReason.AppFocusChange);
            }
        }

        private class PopupFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                // Left, right and middle button down, in the client or non-client area.
                if (m.Msg != 0x201 && m.Msg != 0x204 && m.Msg != 0x207 && m.Msg != 0xA1 && m.Msg != 0xA4)
                    return false;

                Control control = Control.FromChildHandle(m.HWnd);
                if (control != null && control.FindForm() is PopupForm)
                    return false;

                int lparam = (int)m.LParam.ToInt64();
                Point point = new Point((short)lparam, (short)(lparam >> 16));
                foreach (PopupForm popup in popups)
                {
                    ToolStripItem item = popup.DropDown.OwnerItem;
                    if (item != null && item.Parent == control && item.Bounds.Contains(point))
                        return false;
                }

                DismissAllDropDowns();
                return false;
            }
        }
    }
}

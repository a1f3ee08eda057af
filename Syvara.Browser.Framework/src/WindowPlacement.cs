/*
 * Saves a form's position and show state into a "Placement" options object and restores them
 * later, one named integer per field of the native window placement. The key names used for saving
 * and loading must match. A window saved while minimized is restored as normal. Any failure during
 * either step is swallowed, so the form simply keeps its current placement.
 */
using System;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    public static class WindowPlacement
    {
        public static void LoadPlacement(Form window, IOptionsObject options)
        {
            if (window == null)
                throw new ArgumentNullException("window");

            // With no saved placement, for example on first run, the window keeps the position it
            // was given.
            if (!options.HasValue("Placement"))
                return;

            try
            {
                NativeMethods.WINDOWPLACEMENT wp = new NativeMethods.WINDOWPLACEMENT();
                options = options.GetObject("Placement");
                // Each read falls back to what the new structure already holds, so a missing key
                // leaves that field unchanged instead of failing.
                wp.ShowCmd = options.GetValue<int>("ShowCmd", wp.ShowCmd);
                wp.Flags = options.GetValue<int>("Flags", wp.Flags);
                wp.MinPosition.X = options.GetValue<int>("MinPosition.X", wp.MinPosition.X);
                wp.MinPosition.Y = options.GetValue<int>("MinPosition.Y", wp.MinPosition.Y);
                wp.MaxPosition.X = options.GetValue<int>("MaxPosition.X", wp.MaxPosition.X);
                wp.MaxPosition.Y = options.GetValue<int>("MaxPosition.Y", wp.MaxPosition.Y);
                wp.NormalPosition.Left = options.GetValue<int>("NormalPosition.Left", wp.NormalPosition.Left);
                wp.NormalPosition.Top = options.GetValue<int>("NormalPosition.Top", wp.NormalPosition.Top);
                wp.NormalPosition.Right = options.GetValue<int>("NormalPosition.Right", wp.NormalPosition.Right);
                wp.NormalPosition.Bottom = options.GetValue<int>("NormalPosition.Bottom", wp.NormalPosition.Bottom);

                // Keeps the window from reopening minimized, which would hide it at start-up.
                if (wp.ShowCmd == NativeMethods.SW_SHOWMINIMIZED)
                    wp.ShowCmd = NativeMethods.SW_SHOWNORMAL;

                // Reading Handle creates the native window if it does not exist yet, so this can
                // run before the form is shown.
                NativeMethods.SetWindowPlacement(window.Handle, wp);
            }
            catch
            {
            }
        }

        public static void SavePlacement(Form window, IOptionsObject options)
        {
            if (window == null)
                throw new ArgumentNullException("window");

            try
            {
                NativeMethods.WINDOWPLACEMENT wp = new NativeMethods.WINDOWPLACEMENT();
                // Reads the current position, including the normal-state rectangle the window
                // would return to from maximized or minimized.
                NativeMethods.GetWindowPlacement(window.Handle, wp);
                options = options.GetObject("Placement");
                options.SetValue("ShowCmd", wp.ShowCmd);
                options.SetValue("Flags", wp.Flags);
                options.SetValue("MinPosition.X", wp.MinPosition.X);
                options.SetValue("MinPosition.Y", wp.MinPosition.Y);
                options.SetValue("MaxPosition.X", wp.MaxPosition.X);
                options.SetValue("MaxPosition.Y", wp.MaxPosition.Y);
                options.SetValue("NormalPosition.Left", wp.NormalPosition.Left);
                options.SetValue("NormalPosition.Top", wp.NormalPosition.Top);
                options.SetValue("NormalPosition.Right", wp.NormalPosition.Right);
                options.SetValue("NormalPosition.Bottom", wp.NormalPosition.Bottom);
            }
            catch
            {
            }
        }
    }
}

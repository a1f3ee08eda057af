/*
 * Window placement through user32. Where user32 is missing (Mono on Linux) the same structure is
 * read from and applied to the Form itself.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    /// <summary>
    /// Each public method tries the user32 call first. Only a missing library or entry point makes
    /// it fall back to reading or changing the Form behind the handle, so callers use one path on
    /// every platform.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// These ShowCmd values are the Win32 SW_ show constants.
        /// </summary>
        public const int SW_SHOWNORMAL = 1;
        public const int SW_SHOWMINIMIZED = 2;
        public const int SW_SHOWMAXIMIZED = 3;

        /// <summary>
        /// Sequential layout marshals the fields in declared order, matching the native layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// A class rather than a struct, so the [In, Out] parameter passes it by reference and what
        /// the native call writes comes back. Length holds the marshalled size that the native
        /// calls expect.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class WINDOWPLACEMENT
        {
            public int Length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
            public int Flags;
            public int ShowCmd;
            public POINT MinPosition;
            public POINT MaxPosition;
            public RECT NormalPosition;
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowPlacement")]
        private static extern bool GetWindowPlacementNative(IntPtr hWnd, [In, Out] WINDOWPLACEMENT wp);

        [DllImport("user32.dll", EntryPoint = "SetWindowPlacement")]
        private static extern bool SetWindowPlacementNative(IntPtr hWnd, [In] WINDOWPLACEMENT wp);

        public static bool GetWindowPlacement(IntPtr hWnd, WINDOWPLACEMENT wp)
        {
            try
            {
                // Any other exception from the native call is not caught and propagates.
                return GetWindowPlacementNative(hWnd, wp);
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
            }

            Form form = (Form)Control.FromHandle(hWnd);
            // RestoreBounds gives the normal-state rectangle while the form is minimized or
            // maximized, which matches the meaning of NormalPosition.
            Rectangle rc = form.WindowState == FormWindowState.Normal ? form.DesktopBounds : form.RestoreBounds;
            // Only ShowCmd and NormalPosition are filled in; Flags, MinPosition and MaxPosition
            // keep what the caller put there.
            wp.ShowCmd = form.WindowState == FormWindowState.Maximized ? SW_SHOWMAXIMIZED
                : form.WindowState == FormWindowState.Minimized ? SW_SHOWMINIMIZED : SW_SHOWNORMAL;
            wp.NormalPosition = new RECT { Left = rc.Left, Top = rc.Top, Right = rc.Right, Bottom = rc.Bottom };
            return true;
        }

        public static bool SetWindowPlacement(IntPtr hWnd, WINDOWPLACEMENT wp)
        {
            try
            {
                return SetWindowPlacementNative(hWnd, wp);
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
            }

            Form form = (Form)Control.FromHandle(hWnd);
            RECT rc = wp.NormalPosition;
            // Manual start position keeps the assigned bounds when the form is first shown.
            form.StartPosition = FormStartPosition.Manual;
            form.DesktopBounds = Rectangle.FromLTRB(rc.Left, rc.Top, rc.Right, rc.Bottom);
            // Any value other than maximized, SW_SHOWMINIMIZED included, restores the form as
            // Normal.
            form.WindowState = wp.ShowCmd == SW_SHOWMAXIMIZED ? FormWindowState.Maximized : FormWindowState.Normal;
            return true;
        }
    }
}

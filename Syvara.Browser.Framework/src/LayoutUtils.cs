using System.Drawing;

namespace Syvara.Browser.Framework
{
    // Centre a rectangle across a line that starts at its own position, keeping its size.
    internal static class LayoutUtils
    {
        public static Rectangle CenterVertically(Rectangle rc, int height)
        {
            rc.Y += (height - rc.Height) / 2;
            return rc;
        }

        public static Rectangle CenterHorizontally(Rectangle rc, int width)
        {
            rc.X += (width - rc.Width) / 2;
            return rc;
        }
    }
}

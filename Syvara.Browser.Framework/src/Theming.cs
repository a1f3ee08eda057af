using System.Drawing;

namespace Syvara.Browser.Framework
{
    // Set once at start-up, before controls are made: the themed controls read it when created.
    public static class Theming
    {
        private static bool isEnabled = true;
        private static Font font = SystemFonts.MessageBoxFont;

        public static bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public static Font Font
        {
            get { return font; }
            set { font = value; }
        }
    }
}

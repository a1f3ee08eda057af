/*
 * Holds the dark palette as public read-only fields: brushes for areas filled directly, and colors
 * for states, borders and text. The grey levels run from the app background (34) up to the
 * selected highlight (191).
 */
using System.Drawing;

namespace Syvara.Browser.Framework
{
    // The dark palette of the strips and themed controls.
    internal class ExpressionColorTable
    {
        /// <summary>
        /// A shared instance created once with its type. Its brushes are kept for the whole
        /// process.
        /// </summary>
        public static readonly ExpressionColorTable Instance = new ExpressionColorTable();

        public readonly Brush AppBackground = new SolidBrush(Color.FromArgb(34, 34, 34));
        /// <summary>
        /// Typed as SolidBrush, unlike the other brushes, so callers can read its Color as well as
        /// fill with it.
        /// </summary>
        public readonly SolidBrush ToolStripBackground = new SolidBrush(Color.FromArgb(51, 51, 51));
        public readonly Brush MenuBackground = new SolidBrush(Color.FromArgb(60, 60, 60));
        public readonly Brush FloatingBorder = new SolidBrush(Color.FromArgb(89, 89, 89));

        public readonly Color ButtonPressed = Color.FromArgb(150, 150, 150);
        public readonly Color ButtonChecked = Color.FromArgb(120, 120, 120);
        /// <summary>
        /// The selected state is the lightest grey, which is why selected menu text switches to
        /// black.
        /// </summary>
        public readonly Color ButtonSelected = Color.FromArgb(191, 191, 191);
        public readonly Color MenuPressed = Color.FromArgb(80, 80, 80);
        public readonly Color MenuSelected = Color.FromArgb(191, 191, 191);
        public readonly Color DropDownBackground = Color.FromArgb(51, 51, 51);
        public readonly Color OverflowButton = Color.FromArgb(70, 70, 70);
        public readonly Color Grip = Color.FromArgb(140, 140, 140);
        public readonly Color GripFloating = Color.FromArgb(70, 70, 70);

        public readonly Color MenuBorder = Color.FromArgb(89, 89, 89);
        public readonly Color Separator = Color.FromArgb(89, 89, 89);
        public readonly Color ButtonBorderSelected = Color.FromArgb(170, 170, 170);

        /// <summary>
        /// White text is used on the dark fills; MenuTextSelected pairs black with the light
        /// selected fill.
        /// </summary>
        public readonly Color MenuText = Color.White;
        public readonly Color MenuTextPressed = Color.White;
        public readonly Color MenuTextSelected = Color.Black;
    }
}

/*
 * Makes a borderless, always-on-top window covering the primary screen that paints nothing itself.
 * Arrow keys are handled as input rather than used for focus movement.
 */
using System.Windows.Forms;

namespace Syvara.Browser.Views.Xna
{
    class FullScreenWindow : Form
    {
        public FullScreenWindow()
        {
            TopMost = true;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            // Manual start position is needed so this bounds value decides where the window goes.
            Bounds = Screen.PrimaryScreen.Bounds;
            ShowInTaskbar = false;
            // The Opaque style and the empty paint handlers below mean Windows Forms clears and
            // draws nothing, so other drawing on the window is not overwritten.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        protected override void OnPaint(PaintEventArgs e)
        {

        }

        /// <summary>
        /// Returning true for the four arrow keys sends them to key events instead of letting the
        /// form use them to move focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                    return true;

                default:
                    return base.IsInputKey(keyData);
            }
        }
    }
}

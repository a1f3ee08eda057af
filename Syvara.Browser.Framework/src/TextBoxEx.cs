/*
 * A TextBox that gets a single-line border, a dark background and white text when theming is on at
 * the moment it is created.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    public class TextBoxEx : TextBox
    {
        public TextBoxEx()
        {
            if (Theming.IsEnabled)
            {
                this.BorderStyle = BorderStyle.FixedSingle;
                this.BackColor = Color.FromArgb(51, 51, 51);
                this.ForeColor = Color.White;
            }
        }
    }
}

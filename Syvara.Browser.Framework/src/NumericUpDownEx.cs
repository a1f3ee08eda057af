/*
 * Gives the number box a flat single border and white on dark gray colors when theming is enabled.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Syvara.Browser.Framework
{
    public class NumericUpDownEx : NumericUpDown
    {
        public NumericUpDownEx()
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

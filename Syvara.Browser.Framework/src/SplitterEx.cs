/*
 * A Splitter that takes the dark app background color when theming is on at the moment it is
 * created.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    public class SplitterEx : Splitter
    {
        public SplitterEx()
        {
            if (Theming.IsEnabled)
                this.BackColor = Color.FromArgb(34, 34, 34);
        }
    }
}

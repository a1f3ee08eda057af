/*
 * A grid that selects whole rows, has no new-row line and no row headers, and is drawn in the dark
 * colors when theming is enabled.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    public class DataGridViewEx : DataGridView
    {
        public DataGridViewEx()
        {
            this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.AllowUserToAddRows = false;
            this.RowHeadersVisible = false;

            if (Theming.IsEnabled)
            {
                this.BorderStyle = BorderStyle.None;
                this.BackgroundColor = Color.FromArgb(51, 51, 51);
                this.GridColor = Color.FromArgb(89, 89, 89);
                this.EnableHeadersVisualStyles = false;
                this.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(70, 70, 70);
                this.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
                this.DefaultCellStyle.BackColor = Color.FromArgb(51, 51, 51);
                this.DefaultCellStyle.ForeColor = Color.White;
                this.DefaultCellStyle.SelectionBackColor = Color.FromArgb(191, 191, 191);
                this.DefaultCellStyle.SelectionForeColor = Color.Black;
            }
        }
    }
}

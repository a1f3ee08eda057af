/*
 * A borderless, disabled, 35% transparent form that is shown without taking focus, holding a
 * 3-pixel blue Border panel at its top-left corner.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Syvara.Browser.Framework
{
	class DockPreviewForm : Form
	{
		public Panel Border;

		public DockPreviewForm()
		{
			this.Enabled = false;
			this.FormBorderStyle = FormBorderStyle.None;
			this.Opacity = 0.35;
			this.ShowIcon = false;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;

			Border = new Panel();
			Border.BackColor = Color.FromArgb(97, 150, 255);
			Border.Size = new Size(3, 3);
			Border.Parent = this;
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}
	}
}

/*
 * Dialog form with an Animate and a Close button; Close is the cancel button, so it or Escape ends
 * the dialog with DialogResult.Cancel.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Views
{
	class SelectObjects : Form
	{
		IContainer components;
		Button btnAnimate;
		Button btnClose;

		public SelectObjects()
		{
			InitializeComponent();

			// Replaces the form's font after layout with the system icon-title font.
			Font = SystemFonts.IconTitleFont;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			this.btnAnimate = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnAnimate
			// 
			this.btnAnimate.Location = new System.Drawing.Point(604, 426);
			this.btnAnimate.Name = "btnAnimate";
			this.btnAnimate.Size = new System.Drawing.Size(75, 23);
			this.btnAnimate.TabIndex = 0;
			this.btnAnimate.Text = "Animate";
			this.btnAnimate.UseVisualStyleBackColor = true;
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(685, 426);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;
			// 
			// SelectObjects
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(772, 461);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnAnimate);
			this.Name = "SelectObjects";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SelectObjects";
			this.ResumeLayout(false);

		}
		#endregion
	}
}

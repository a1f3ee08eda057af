namespace Syvara.Browser.Views.Xna {
	partial class CameraSettingsControl {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.tbX = new Syvara.Browser.Framework.NumericUpDownEx();
			this.tbPitch = new Syvara.Browser.Framework.NumericUpDownEx();
			this.tbYaw = new Syvara.Browser.Framework.NumericUpDownEx();
			this.tbZ = new Syvara.Browser.Framework.NumericUpDownEx();
			this.tbY = new Syvara.Browser.Framework.NumericUpDownEx();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.btnReset = new Syvara.Browser.Framework.ButtonEx();
			this.timer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.tbX)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbPitch)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbYaw)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbZ)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbY)).BeginInit();
			this.SuspendLayout();
			// 
			// tbX
			// 
			this.tbX.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbX.DecimalPlaces = 2;
			this.tbX.Location = new System.Drawing.Point(47, 10);
			this.tbX.Maximum = new decimal(new int[] {
            32000,
            0,
            0,
            0});
			this.tbX.Minimum = new decimal(new int[] {
            32000,
            0,
            0,
            -2147483648});
			this.tbX.Name = "tbX";
			this.tbX.Size = new System.Drawing.Size(141, 20);
			this.tbX.TabIndex = 1;
			this.tbX.ThousandsSeparator = true;
			this.tbX.ValueChanged += new System.EventHandler(this.tbX_ValueChanged);
			// 
			// tbPitch
			// 
			this.tbPitch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbPitch.DecimalPlaces = 2;
			this.tbPitch.Location = new System.Drawing.Point(47, 118);
			this.tbPitch.Maximum = new decimal(new int[] {
            32000,
            0,
            0,
            0});
			this.tbPitch.Minimum = new decimal(new int[] {
            32000,
            0,
            0,
            -2147483648});
			this.tbPitch.Name = "tbPitch";
			this.tbPitch.Size = new System.Drawing.Size(141, 20);
			this.tbPitch.TabIndex = 9;
			this.tbPitch.ThousandsSeparator = true;
			this.tbPitch.ValueChanged += new System.EventHandler(this.tbPitch_ValueChanged);
			// 
			// tbYaw
			// 
			this.tbYaw.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbYaw.DecimalPlaces = 2;
			this.tbYaw.Location = new System.Drawing.Point(47, 91);
			this.tbYaw.Maximum = new decimal(new int[] {
            32000,
            0,
            0,
            0});
			this.tbYaw.Minimum = new decimal(new int[] {
            32000,
            0,
            0,
            -2147483648});
			this.tbYaw.Name = "tbYaw";
			this.tbYaw.Size = new System.Drawing.Size(141, 20);
			this.tbYaw.TabIndex = 7;
			this.tbYaw.ThousandsSeparator = true;
			this.tbYaw.ValueChanged += new System.EventHandler(this.tbYaw_ValueChanged);
			// 
			// tbZ
			// 
			this.tbZ.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbZ.DecimalPlaces = 2;
			this.tbZ.Location = new System.Drawing.Point(47, 64);
			this.tbZ.Maximum = new decimal(new int[] {
            32000,
            0,
            0,
            0});
			this.tbZ.Minimum = new decimal(new int[] {
            32000,
            0,
            0,
            -2147483648});
			this.tbZ.Name = "tbZ";
			this.tbZ.Size = new System.Drawing.Size(141, 20);
			this.tbZ.TabIndex = 5;
			this.tbZ.ThousandsSeparator = true;
			this.tbZ.ValueChanged += new System.EventHandler(this.tbZ_ValueChanged);
			// 
			// tbY
			// 
			this.tbY.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbY.DecimalPlaces = 2;
			this.tbY.Location = new System.Drawing.Point(47, 37);
			this.tbY.Maximum = new decimal(new int[] {
            32000,
            0,
            0,
            0});
			this.tbY.Minimum = new decimal(new int[] {
            32000,
            0,
            0,
            -2147483648});
			this.tbY.Name = "tbY";
			this.tbY.Size = new System.Drawing.Size(141, 20);
			this.tbY.TabIndex = 3;
			this.tbY.ThousandsSeparator = true;
			this.tbY.ValueChanged += new System.EventHandler(this.tbY_ValueChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(17, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "X:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(9, 39);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(17, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "Y:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(9, 66);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(17, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "Z:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(9, 93);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(31, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "Yaw:";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(9, 120);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(34, 13);
			this.label5.TabIndex = 8;
			this.label5.Text = "Pitch:";
			// 
			// btnReset
			// 
			this.btnReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnReset.AutoSize = true;
			this.btnReset.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btnReset.Location = new System.Drawing.Point(113, 147);
			this.btnReset.MinimumSize = new System.Drawing.Size(75, 23);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(75, 23);
			this.btnReset.TabIndex = 10;
			this.btnReset.Text = "&Reset";
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// timer
			// 
			this.timer.Interval = 400;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// CameraSettingsControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.btnReset);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbY);
            this.Controls.Add(this.tbZ);
			this.Controls.Add(this.tbYaw);
			this.Controls.Add(this.tbPitch);
			this.Controls.Add(this.tbX);
			this.Name = "CameraSettingsControl";
            this.Size = new System.Drawing.Size(200, 180);
			((System.ComponentModel.ISupportInitialize)(this.tbX)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbPitch)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbYaw)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbZ)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbY)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private Syvara.Browser.Framework.NumericUpDownEx tbX;
		private Syvara.Browser.Framework.NumericUpDownEx tbPitch;
		private Syvara.Browser.Framework.NumericUpDownEx tbYaw;
		private Syvara.Browser.Framework.NumericUpDownEx tbZ;
		private Syvara.Browser.Framework.NumericUpDownEx tbY;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private Syvara.Browser.Framework.ButtonEx btnReset;
		private System.Windows.Forms.Timer timer;
	}
}

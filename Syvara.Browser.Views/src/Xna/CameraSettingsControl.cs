/*
 * Binds a small panel of number boxes and a reset button to one Camera. Edits in a box go straight
 * into the matching camera property. Camera changes start a 400 ms timer rather than updating the
 * boxes at once, so a burst of changes refreshes the panel only once, when the timer ticks.
 * Switching cameras moves the event subscription from the old camera to the new one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Views.Xna
{
	partial class CameraSettingsControl : UserControl
	{
		Camera camera = null;

		public CameraSettingsControl()
		{
			InitializeComponent();

			ForeColor = Color.White;
			BackColor = Color.FromArgb(89, 89, 89);
		}

		public Camera Camera
		{
			get { return camera; }
			set
			{
				if (camera == value)
				{
					return;
				}

				// Unsubscribes from the old camera before the field changes, so it no longer starts
				// this panel's timer, and stops a refresh it left pending (the new camera may be null).
				OnCameraChanging();
				camera = value;
				OnCameraChanged();
			}
		}

		void OnCameraChanging()
		{
			if (camera == null)
			{
				return;
			}

			camera.CameraChanged -= camera_CameraChanged;
			timer.Stop();
		}

		void OnCameraChanged()
		{
			if (camera == null)
			{
				return;
			}

			camera.CameraChanged += camera_CameraChanged;
			UpdateControls();
		}

		void camera_CameraChanged(object sender, EventArgs e)
		{
			// Calling Start again on a running timer keeps it running, so repeated changes still
			// lead to a single refresh.
			timer.Start();
		}

		void UpdateControls()
		{
			// Setting a box fires its ValueChanged handler, which writes the value back to the
			// camera; the camera setters ignore values that have not changed. The boxes accept
			// only -32000 to 32000, and NumericUpDown throws for values outside that range.
			tbX.Value = (decimal)camera.X;
			tbY.Value = (decimal)camera.Y;
			tbZ.Value = (decimal)camera.Z;
			tbYaw.Value = (decimal)camera.Yaw;
			tbPitch.Value = (decimal)camera.Pitch;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		private void tbX_ValueChanged(object sender, EventArgs e)
		{
			camera.X = (float)tbX.Value;
		}

		private void tbY_ValueChanged(object sender, EventArgs e)
		{
			camera.Y = (float)tbY.Value;
		}

		private void tbZ_ValueChanged(object sender, EventArgs e)
		{
			camera.Z = (float)tbZ.Value;
		}

		private void tbYaw_ValueChanged(object sender, EventArgs e)
		{
			camera.Yaw = (float)tbYaw.Value;
		}

		private void tbPitch_ValueChanged(object sender, EventArgs e)
		{
			camera.Pitch = (float)tbPitch.Value;
		}

		private void btnReset_Click(object sender, EventArgs e)
		{
			camera.ResetView();
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// Stops first so the refresh runs once per burst instead of repeating every 400 ms.
			timer.Stop();
			UpdateControls();
		}
	}
}

/*
 * Keeps a movable 3D camera's position, yaw, pitch, orbit distance and perspective projection, and
 * turns them into view, projection and view-projection matrices. Every change goes through
 * OnCameraChanged, which bumps a version counter and raises CameraChanged. The View and
 * ViewProjection getters rebuild their cached matrices only when that counter has moved. When an
 * Animation is set, the current frame's matrix replaces the stored position and angles for
 * Position, Direction and View, while the X, Y, Z, Yaw and Pitch properties still read and write
 * the stored values.
 */
using System;
using Syvara.Browser.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.ComponentModel;

namespace Syvara.Browser.Views.Xna
{
	class Camera
	{
		/// <summary>
		/// Raised on every change; the cached matrices below are only valid while their version
		/// equals this one.
		/// </summary>
		int version = 0;

		/// <summary>
		/// Built only by UpdateProjectionTransform, so it stays the default matrix until a
		/// projection property is set; ViewWidth and ViewHeight both need nonzero values for a
		/// usable aspect ratio.
		/// </summary>
		Matrix projection;

		int cachedViewVersion = 0;
		Matrix cachedView;

		int cachedViewProjectionVersion = 0;
		Matrix cachedViewProjection;

		/// <summary>
		/// Distance the eye sits behind the position along the view direction; zero means a
		/// free-flying camera.
		/// </summary>
		float orbit = 0.0f;

		float fieldOfView = 45.0f;

		float viewWidth = 0;
		float viewHeight = 0;
		float nearPlaneDistance = 2.0f;
		float farPlaneDistance = 10000.0f;

		/// <summary>
		/// Both angles are kept in radians; the public properties convert to and from degrees.
		/// </summary>
		float yaw = 0.0f;
		float pitch = 0.0f;

		Vector3 position = new Vector3();

		Vector3[] frustumCorners = null;

		public Camera()
		{

		}

		/// <summary>
		/// Missing options keep their current values because each field is passed as its own
		/// default; no change event is raised here.
		/// </summary>
		public Camera(IOptionsObject options)
			: this()
		{
			position.X = options.GetValue<float>("X", position.X);
			position.Y = options.GetValue<float>("Y", position.Y);
			position.Z = options.GetValue<float>("Z", position.Z);

			yaw = options.GetValue<float>("Yaw", yaw);
			pitch = options.GetValue<float>("Pitch", pitch);
		}

		public int Version
		{
			get { return version; }
		}

		[Category("Projection")]
		public float FieldOfView
		{
			get { return fieldOfView; }
			set
			{
				fieldOfView = value;
				UpdateProjectionTransform();
				OnCameraChanged();
			}
		}

		[Category("Projection")]
		public float ViewWidth
		{
			get { return viewWidth; }
			set
			{
				viewWidth = value;

				UpdateProjectionTransform();
				OnCameraChanged();
			}
		}

		[Category("Projection")]
		public float ViewHeight
		{
			get { return viewHeight; }
			set
			{
				viewHeight = value;

				UpdateProjectionTransform();
				OnCameraChanged();
			}
		}

		[Category("Projection")]
		public float NearPlaneDistance
		{
			get { return nearPlaneDistance; }
			set
			{
				nearPlaneDistance = value;

				UpdateProjectionTransform();
				OnCameraChanged();
			}
		}

		[Category("Projection")]
		public float FarPlaneDistance
		{
			get { return farPlaneDistance; }
			set
			{
				farPlaneDistance = value;

				UpdateProjectionTransform();
				OnCameraChanged();
			}
		}

		void UpdateProjectionTransform()
		{
			projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(fieldOfView), viewWidth / viewHeight, nearPlaneDistance, farPlaneDistance);
		}

		public Matrix Projection
		{
			get { return projection; }
		}

		[Category("View")]
		public Vector3 Position
		{
			get
			{
				if (Animation != null)
				{
					// The modulo lets the frame counter keep growing and loop over the path, e.g.
					// frame 25 on a 10-matrix path uses matrix 5.
					Matrix matrix = Animation[AnimationFrame % Animation.Length];
					return matrix.Translation;
				}

				return position;
			}
			set
			{
				if (position == value)
				{
					return;
				}

				position = value;
				OnCameraChanged();
			}
		}

		public Vector3 Direction
		{
			get
			{
				if (Animation != null)
				{
					Matrix matrix = Animation[AnimationFrame % Animation.Length];
					return Vector3.TransformNormal(Vector3.Backward, matrix);
				}

				// Angles are negated so that the yaw and pitch shown to the user turn the camera
				// the other way from the raw quaternion; with both at zero the camera looks along
				// +Z (Backward).
				return Vector3.Transform(Vector3.Backward, Quaternion.CreateFromYawPitchRoll(-yaw, -pitch, 0));
			}
		}

		[Category("View")]
		public float Orbit
		{
			get { return orbit; }
			set
			{
				if (orbit == value)
				{
					return;
				}

				orbit = value;
				OnCameraChanged();
			}
		}

		[Category("View")]
		public float X
		{
			get { return position.X; }
			set
			{
				if (position.X == value)
				{
					return;
				}

				position.X = value;
				OnCameraChanged();
			}
		}

		[Category("View")]
		public float Y
		{
			get { return position.Y; }
			set
			{
				if (position.Y == value)
				{
					return;
				}

				position.Y = value;
				OnCameraChanged();
			}
		}

		[Category("View")]
		public float Z
		{
			get { return position.Z; }
			set
			{
				if (position.Z == value)
				{
					return;
				}

				position.Z = value;
				OnCameraChanged();
			}
		}

		[Category("View")]
		public float Yaw
		{
			get { return MathHelper.ToDegrees(yaw); }
			set
			{
				// Wraps into [0, 2π): 370 degrees becomes 6.457 rad, one turn is subtracted to
				// give 0.175 rad, and the getter then reports 10.
				float r = MathHelper.ToRadians(value);
				for (; r >= MathHelper.TwoPi; r -= MathHelper.TwoPi) { }
				for (; r < 0.0f; r += MathHelper.TwoPi) { }

				if (yaw != r)
				{
					yaw = r;
					OnCameraChanged();
				}
			}
		}

		[Category("View")]
		public float Pitch
		{
			get { return MathHelper.ToDegrees(pitch); }
			set
			{
				// Wraps into [-π, π], so 270 degrees becomes -90.
				float r = MathHelper.ToRadians(value);
				for (; r > MathHelper.Pi; r -= MathHelper.TwoPi) { }
				for (; r < -MathHelper.Pi; r += MathHelper.TwoPi) { }

				if (pitch != r)
				{
					pitch = r;
					OnCameraChanged();
				}
			}
		}

		public void ResetView()
		{
			position = Vector3.Zero;
			yaw = 0;
			pitch = 0;
			OnCameraChanged();
		}

		public Matrix View
		{
			get
			{
				if (cachedViewVersion != version)
				{
					Vector3 position, direction, up;
					if (Animation != null)
					{
						Matrix matrix = Animation[AnimationFrame % Animation.Length];
						direction = Vector3.TransformNormal(Vector3.Backward, matrix);
						up = Vector3.TransformNormal(Vector3.Up, matrix);
						position = matrix.Translation;
					}
					else
					{
						Quaternion rotation = Quaternion.CreateFromYawPitchRoll(-yaw, -pitch, 0);
						direction = Vector3.Transform(Vector3.Backward, rotation);
						up = Vector3.Transform(Vector3.Up, rotation);
						position = this.position;
					}
					// The eye is pulled back by orbit along the direction while the target stays
					// one unit ahead of the position, so a nonzero orbit circles the position
					// instead of turning in place.
					cachedView = Matrix.CreateLookAt(position - direction * orbit, position + direction, up);
					cachedViewVersion = version;
				}
				return cachedView;
			}
		}

		public Matrix ViewProjection
		{
			get
			{
				if (cachedViewProjectionVersion != version)
				{
					// Reading View first brings its own cache up to date for the same version.
					cachedViewProjection = View * projection;
					cachedViewProjectionVersion = version;
				}
				return cachedViewProjection;
			}
		}

		public void MoveForward(float distance)
		{
			// In orbit mode moving forward zooms by shrinking the orbit, clamped at 0.1 so it
			// never drops to zero and switches the camera into free movement; e.g. orbit 1 and
			// distance 5 gives -4, which becomes 0.1.
			if (Orbit != 0.0f)
			{
				float orbit = this.Orbit - distance;
				if (orbit < 0.1f)
				{
					orbit = 0.1f;
				}
				this.Orbit = orbit;
			}
			else
			{
				Position += distance * Direction;
			}
		}

		public void MoveBackward(float distance)
		{
			MoveForward(-distance);
		}

		public void MoveRight(float distance)
		{
			Position += distance * Vector3.Normalize(Vector3.Cross(Direction, Vector3.UnitY));
		}

		public void MoveLeft(float distance)
		{
			MoveRight(-distance);
		}

		public void MoveUp(float distance)
		{
			// The axis is perpendicular to both the view direction and the sideways axis used by
			// MoveRight.
			Position += distance * Vector3.Normalize(Vector3.Cross(Vector3.Cross(Direction, Vector3.UnitY), Direction));
		}

		public void MoveDown(float distance)
		{
			MoveUp(-distance);
		}

		public void RotateLeftRight(float angle)
		{
			// Works in degrees through the Yaw property, so the same wrapping applies.
			Yaw -= angle;
		}

		public void RotateUpDown(float angle)
		{
			Pitch -= angle;
		}

		public event EventHandler CameraChanged;

		void OnCameraChanged()
		{
			++version;

			if (CameraChanged != null)
			{
				CameraChanged(this, EventArgs.Empty);
			}
		}

		public Vector3 Unproject(GraphicsDevice device, Vector3 position)
		{
			// Uses an identity world matrix, so the result is in world coordinates.
			return device.Viewport.Unproject(position, Projection, View, Matrix.Identity);
		}

		public Vector3[] GetFrustumCorners()
		{
			// One array is reused on every call, so each call overwrites the corners a caller got
			// from the previous one.
			if (frustumCorners == null)
			{
				frustumCorners = new Vector3[8];
			}

			BoundingFrustum frustum = new BoundingFrustum(ViewProjection);
			frustum.GetCorners(frustumCorners);

			return frustumCorners;
		}

		Matrix[] animation;
		public Matrix[] Animation
		{
			get { return animation; }
			set { animation = value; ++version; }
		}

		int frame = 0;
		public int AnimationFrame
		{
			get { return frame; }
			set
			{
				if (frame == value)
				{
					return;
				}

				frame = value;
				// Bumps the version so the cached matrices follow the new frame, but does not
				// raise CameraChanged.
				++version;
			}
		}
	}
}

/*
 * Shows a door model. Each geometry part of a DOORInstance is loaded with one transform per
 * animation frame, and the camera is aimed at a bounding sphere around all parts as placed by the
 * animation's start matrix.
 */
using System;
using System.Windows.Forms;
using Syvara.Files;
using Microsoft.Xna.Framework;
using System.Linq;
using Syvara.Browser.Framework;
using Syvara.Browser.Views.Xna;

namespace Syvara.Browser.Views
{
	internal class DoorClassView : ModelView
	{
		public DoorClassView(IServiceProvider serviceProvider) : base(serviceProvider)
		{
		}
		
		protected override void LoadModel()
		{
			DOORInstance instance = (DOORInstance)Instance;
			var bb = new BoundingSphere();
			foreach(OFGAElement element in instance.Geometry.Parts) {
				var geometry = LoadGeometry(element.Geometry);
				// Each frame rotates and then translates, following XNA's row-vector order.
				geometry.Transforms = instance.Animation.Frames.Select(key => Matrix.CreateFromQuaternion(key.Rotation) * Matrix.CreateTranslation(key.Translation)).ToArray();
				var transformationMatrix = instance.Animation.Start;
				// ToArray copies the points, so transforming them in place leaves the geometry
				// unchanged.
				var positions = element.Geometry.Points.ToArray();
				Vector3.Transform(positions, ref transformationMatrix, positions);
				bb = BoundingSphere.CreateMerged(bb, BoundingSphere.CreateFromBoundingBox(BoundingBox.CreateFromPoints(positions)));
			}
			
			FrameCount = instance.Animation.Frames.Length;
               
			// The camera orbits the sphere centre at three radii, for example 30 units for a
			// radius of 10.
			Camera.Position = bb.Center;
			Camera.Orbit = bb.Radius * 3;
		}
	}
}

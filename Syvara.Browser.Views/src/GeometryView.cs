/*
 * Loads a mesh instance and frames it by placing the camera at the centre of its bounding sphere,
 * orbiting at three radii (radius 10 gives orbit 30).
 */
using System;

namespace Syvara.Browser.Views
{
	class GeometryView : ModelView
	{
		public GeometryView(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
		}

		protected override void LoadModel()
		{
			Syvara.Files.M3GMInstance m = (Syvara.Files.M3GMInstance)Instance;

			Microsoft.Xna.Framework.BoundingSphere sphere = Microsoft.Xna.Framework.BoundingSphere.CreateFromBoundingBox(m.Points.BoundingBox);
			Camera.Position = sphere.Center;
			Camera.Orbit = sphere.Radius * 3.0f;

			LoadGeometry(m);
		}
	}
}

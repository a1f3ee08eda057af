/*
 * Loads every geometry of an array and frames the camera on the union of their bounding spheres,
 * orbiting at three times the merged radius.
 */
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Syvara.Files;
using Syvara.Browser.Views.Xna;

namespace Syvara.Browser.Views
{
    class GeometryArrayView : ModelView
    {
        public GeometryArrayView(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        protected override void LoadModel()
        {
            var arr = (M3GAInstance)Instance;
            // Starts as a zero-radius sphere at the origin, so the merged bounds always include
            // the origin.
            var bounds = new BoundingSphere();
            foreach (var m3gm in arr)
            {
                LoadGeometry(m3gm);
                bounds = BoundingSphere.CreateMerged(bounds, BoundingSphere.CreateFromBoundingBox(m3gm.Points.BoundingBox));
            }
            Camera.Position = bounds.Center;
            Camera.Orbit = bounds.Radius * 3;
        }
    }
}

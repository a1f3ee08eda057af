/*
 * Shows a furniture object's 3D model by loading the geometry of every part not flagged invisible,
 * then aiming the orbiting camera at a sphere that encloses those parts.
 */
using System;
using Syvara.Files;
using Syvara.Browser.Views.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Syvara.Browser.Views
{
    class FurnitureView : ModelView
    {
        public FurnitureView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        protected override void LoadModel()
        {
            var ofga = (OFGAInstance)Instance;

            // The merge starts from a default sphere at the origin with zero radius, so the origin
            // always lies inside the framed volume.
            var shownBounds = new BoundingSphere();

            foreach (var part in ofga.Parts)
            {
                if ((part.GeometryFlags & AGQGFlags.Invisible) == 0)
                {
                    LoadGeometry(part.Geometry);
                    shownBounds = BoundingSphere.CreateMerged(shownBounds, BoundingSphere.CreateFromBoundingBox(part.Geometry.Points.BoundingBox));
                }
            }

            Camera.Position = shownBounds.Center;
            // The camera orbits at three times the radius; a radius of 2 gives an orbit of 6.
            Camera.Orbit = shownBounds.Radius * 3;
        }
    }
}

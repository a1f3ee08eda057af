/*
 * Renders an ONWC weapon: LoadModel frames the camera on its model's bounding sphere and loads the
 * geometry, then OnDraw overlays markers.
 */
using System;
using System.Windows.Forms;
using Syvara.Files;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Syvara.Browser.Framework;
using Syvara.Browser.Views.Xna;

namespace Syvara.Browser.Views
{
	internal class WeaponClassView : ModelView
	{
		public WeaponClassView(IServiceProvider serviceProvider) : base(serviceProvider)
		{
			
		}
		
		protected override void LoadModel()
		{
			ONWCInstance weapon = (ONWCInstance)Instance;
			M3GMInstance model = weapon.Model;
			
			BoundingSphere bs = BoundingSphere.CreateFromBoundingBox(model.Points.BoundingBox);
			this.Camera.Position = bs.Center;
			// Orbit distance is three radii, e.g. radius 2 gives 6.
			this.Camera.Orbit = bs.Radius * 3;
			
			LoadGeometry(model);
		}
		
		protected override void OnDraw() 
		{
			base.OnDraw();
			ONWCInstance weapon = (ONWCInstance)Instance;
			foreach (var particle in weapon.Particles) {
				DrawWireframeSphere(particle.Transform.Translation, 0.1f, Color.LightGreen);
			}
			// Needs at least one firing mode, otherwise indexing throws.
			DrawWireframeSphere(weapon.FiringModes[0].TargetingOrigin, 0.5f, Color.Red);
		}
	}
}

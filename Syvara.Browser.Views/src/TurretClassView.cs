/*
 * Shows a turret model by loading its base, turret and barrel geometry and moving the turret and
 * barrel into place with translations.
 */
using System;
using Syvara.Files;
using Syvara.Browser.Views.Xna;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Syvara.Browser.Views
{
    class TurretClassView : ModelView
    {
        public TurretClassView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        protected override void LoadModel()
        {
            var turr = (TURRInstance)Instance;

            var baseGeometry = LoadGeometry(turr.BaseGeometry);

            var turretGeometry = LoadGeometry(turr.TurretGeometry);
            // The turret is placed at its own position relative to the base.
            turretGeometry.Transforms[0] = Matrix.CreateTranslation(turr.TurretPosition);

            var barrelGeometry = LoadGeometry(turr.BarrelGeometry);
            // The barrel position is added to the turret position, so the barrel is placed
            // relative to the turret.
            barrelGeometry.Transforms[0] = Matrix.CreateTranslation(turr.BarrelPosition + turr.TurretPosition);
        }
    }
}

/*
 * Binds a texture array instance directly to the grid as its data source, or clears the grid when
 * the instance is null.
 */
using System;
using Syvara.Files;

namespace Syvara.Browser.Views
{
    class TextureArrayView : ArrayView
    {
        public TextureArrayView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {

        }

        protected override void OnInstanceChanged(EventArgs e)
        {
            base.OnInstanceChanged(e);

            // Casting null with a reference cast gives null rather than throwing, so this runs
            // before the null check.
            var txma = (TXMAInstance)Instance;

            if (Instance == null)
            {
                DataSource = null;
            }
            else
            {
                DataSource = txma;
            }
        }
    }
}

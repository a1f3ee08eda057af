/*
 * Lists the planes of a plane array in the grid that ArrayView provides, wrapping each plane with
 * its index so the grid shows the normal's X, Y and Z and the distance D as columns.
 */
using System;
using Syvara.Files;
using Microsoft.Xna.Framework;

namespace Syvara.Browser.Views
{
    class PlaneArrayView : ArrayView
    {
        public PlaneArrayView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        protected override void OnInstanceChanged(EventArgs e)
        {
            base.OnInstanceChanged(e);

            if (Instance == null)
            {
                // With no instance the grid is emptied instead of keeping the previous array's
                // rows.
                DataSource = null;
                return;
            }

            var plea = (PLEAInstance)Instance;

            var arrayElements = new PlaneWrapper[plea.Count];

            for (int i = 0; i < arrayElements.Length; i++)
            {
                arrayElements[i] = new PlaneWrapper(i, plea[i]);
            }

            DataSource = arrayElements;
        }

        /// <summary>
        /// Read-only adapter whose four properties expose the wrapped plane's normal components and
        /// D for display.
        /// </summary>
        class PlaneWrapper : ArrayElement<Plane>
        {
            public PlaneWrapper(int index, Plane value)
                : base(index, value)
            {
            }

            public float X
            {
                get { return value.Normal.X; }
            }

            public float Y
            {
                get { return value.Normal.Y; }
            }

            public float Z
            {
                get { return value.Normal.Z; }
            }

            public float D
            {
                get { return value.D; }
            }
        }
    }
}

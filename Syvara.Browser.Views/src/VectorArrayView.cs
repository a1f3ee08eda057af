/*
 * Lists the vectors of a VCRA instance as rows, one per index, each showing that vector's X, Y and
 * Z.
 */
using System;
using Microsoft.Xna.Framework;
using Syvara.Files;

namespace Syvara.Browser.Views
{
    class VectorArrayView : ArrayView
    {
        public VectorArrayView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        protected override void OnInstanceChanged(EventArgs e)
        {
            base.OnInstanceChanged(e);

            // Clearing DataSource empties the list when no instance is selected.
            if (Instance == null)
            {
                DataSource = null;
                return;
            }

            // The cast throws if Instance is some other type.
            var vcra = (VCRAInstance)Instance;
            var vectors = new Vector3Wrapper[vcra.Count];
            
            // Each wrapper keeps its position so the row can show the index beside the values.
            for (int i = 0; i < vectors.Length; i++)
                vectors[i] = new Vector3Wrapper(i, vcra[i]);

            DataSource = vectors;
        }

        /// <summary>
        /// Row object for one vector, exposing the components as read-only properties for display.
        /// </summary>
        class Vector3Wrapper : ArrayElement<Vector3>
        {
            public Vector3Wrapper(int index, Vector3 value)
                : base(index, value)
            {
            }

            public float X { get { return this.value.X; } }

            public float Y { get { return this.value.Y; } }

            public float Z { get { return this.value.Z; } }
        }
    }
}

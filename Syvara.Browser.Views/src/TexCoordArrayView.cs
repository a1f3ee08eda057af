/*
 * Lists the texture coordinates of a TXCA instance as rows, one per index, each showing that
 * coordinate's X and Y.
 */
using System;
using Microsoft.Xna.Framework;
using Syvara.Files;


namespace Syvara.Browser.Views
{
    class TexCoordArrayView : ArrayView
    {
        public TexCoordArrayView(IServiceProvider serviceProvider)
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
            var pnta = (TXCAInstance)Instance;
            var vectors = new Vector2Wrapper[pnta.Count];

            // Each wrapper keeps its position so the row can show the index beside the values.
            for (int i = 0; i < vectors.Length; i++)
                vectors[i] = new Vector2Wrapper(i, pnta[i]);

            DataSource = vectors;
        }
        /// <summary>
        /// Row object for one coordinate, exposing the components as read-only properties for
        /// display.
        /// </summary>
        private class Vector2Wrapper : ArrayElement<Vector2>
        {
            public Vector2Wrapper(int index, Vector2 value)
                : base(index, value)
            {
            }

            public float X { get { return this.value.X; } }

            public float Y { get { return this.value.Y; } }            
        }
    }
}

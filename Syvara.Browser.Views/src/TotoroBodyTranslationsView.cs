/*
 * Lists the Vector3 values of a translation array as grid rows. Each value is wrapped with its
 * position, and the wrapper exposes X, Y and Z so that each component gets its own column.
 */
using System;
using Syvara.Files;

namespace Syvara.Browser.Views
{
    class TotoroBodyTranslationsView : ArrayView
    {
        public TotoroBodyTranslationsView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {

        }

        protected override void OnInstanceChanged(EventArgs e)
        {
            base.OnInstanceChanged(e);

            // With no instance, the grid is cleared and no cast happens.
            if (Instance == null)
            {
                DataSource = null;
            }
            else
            {
                var trta = (TRTAInstance)Instance;

                var elements = new Vector3Wrapper[trta.Count];

                for (int i = 0; i < elements.Length; i++)
                {
                    // The position passed here is the row's array index in the instance.
                    elements[i] = new Vector3Wrapper(i, trta[i]);
                }

                DataSource = elements;
            }
        }

        /// <summary>
        /// Stores the index and the vector through ArrayElement. The properties below read the
        /// inherited value field.
        /// </summary>
        class Vector3Wrapper : ArrayElement<Microsoft.Xna.Framework.Vector3>
        {
            public Vector3Wrapper(int index, Microsoft.Xna.Framework.Vector3 value)
                : base(index, value)
            {

            }

            /// <summary>
            /// Each component is read-only, so the grid can display it but not edit it.
            /// </summary>
            public float X
            {
                get { return value.X; }
            }

            public float Y
            {
                get { return value.Y; }
            }

            public float Z
            {
                get { return value.Z; }
            }
        }
    }
}

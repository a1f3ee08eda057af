/*
 * Shows an index array as a grid, one row per entry. Each raw int is wrapped so that the row shows
 * the index with its sign bit removed, plus a marker when that bit is set.
 */
using System;
using Syvara.Files;

namespace Syvara.Browser.Views
{
    class IndexArrayView : ArrayView
    {
        public IndexArrayView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {

        }

        protected override void OnInstanceChanged(EventArgs e)
        {
            base.OnInstanceChanged(e);

            // With no instance the grid is cleared and nothing is cast.
            if (Instance == null)
            {
                DataSource = null;
                return;
            }
            else
            {
                IDXAInstance idxa = (IDXAInstance)Instance;

                var elements = new IDXAElementWrapper[idxa.Count];

                for (int i = 0; i < elements.Length; i++)
                {
                    elements[i] = new IDXAElementWrapper(idxa[i]);
                }

                DataSource = elements;
            }
        }

        /// <summary>
        /// Splits one raw int into two columns. The sign bit and the low 31 bits are read
        /// separately.
        /// </summary>
        class IDXAElementWrapper
        {
            int index;

            public IDXAElementWrapper(int index)
            {
                this.index = index;
            }

            public int Index
            {
                // Masking with 0x7FFFFFFF drops only the sign bit. For example, 0x80000005 gives 5
                // and 0x00000005 also gives 5.
                get { return index & 0x7FFFFFFF; }
            }

            public string Type
            {
                // A negative raw value means the sign bit is set, and that row is labelled as a
                // strip start. Any other row returns null, which leaves the cell blank.
                get { return index < 0 ? "Begin Strip" : null; }
            }
        }
    }
}

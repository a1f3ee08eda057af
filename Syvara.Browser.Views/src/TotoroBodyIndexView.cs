/*
 * Lists the entries of an index array as grid rows. Each entry is wrapped with its position, and
 * the position and the entry's parent, child and sibling fields are all shown as TRAMBone enum
 * values.
 */
using System;
using Syvara.Files;

namespace Syvara.Browser.Views
{
    class TotoroBodyIndexView : ArrayView
    {
        public TotoroBodyIndexView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {

        }

        protected override void OnInstanceChanged(EventArgs e)
        {
            base.OnInstanceChanged(e);

            // With no instance, the grid is cleared.
            if (Instance == null)
            {
                DataSource = null;
            }
            else
            {
                var trai = (TRIAInstance)Instance;

                var elements = new Wrapper[trai.Count];

                for (int i = 0; i < elements.Length; i++)
                {
                    // Only the element's three link fields are stored with it, so the position is
                    // passed in separately.
                    elements[i] = new Wrapper(trai[i], i);
                }

                DataSource = elements;
            }
        }

        /// <summary>
        /// Casting to TRAMBone makes each cell show an enum name. A number with no matching member
        /// shows as the plain number.
        /// </summary>
        class Wrapper
        {
            readonly TRIAElement value;
            readonly int index;

            public Wrapper(TRIAElement value, int index)
            {
                this.value = value;
                this.index = index;
            }

            /// <summary>
            /// Since the position uses the same enum as the link fields, a row and the rows it
            /// refers to read the same way.
            /// </summary>
            public TRAMBone Index
            {
                get { return (TRAMBone)index; }
            }

            public TRAMBone Parent
            {
                get { return (TRAMBone)value.Parent; }
            }

            public TRAMBone Child
            {
                get { return (TRAMBone)value.Child; }
            }

            public TRAMBone Sibling
            {
                get { return (TRAMBone)value.Sibling; }
            }
        }
    }
}

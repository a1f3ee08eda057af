/*
 * Reads a material record after skipping eight header bytes, two and then six, and stores a link
 * to a parent of the same material type.
 */
using System.ComponentModel;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a material instance.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MtrlInstance :
        Instance
    {
        private InstanceLink<MtrlInstance> parent;

        internal MtrlInstance( FileReader reader )
            :
            base( reader )
        {
            reader.SkipUnused(2);
            reader.SkipDead(6);
            // The parent link is typed MtrlInstance, so materials can form a chain that Parent
            // follows one step at a time.
            parent = reader.ReadInstanceLink<MtrlInstance>();
        }

                /// <summary>
        /// Gets the parent of the material.
        /// </summary>
        public MtrlInstance Parent
        {
            get
            {
                return parent.Instance;
            }
        }
    }
}

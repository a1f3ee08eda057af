using System.ComponentModel;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a impact instance.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ImptInstance :
        Instance
    {
        private InstanceLink<ImptInstance> parent;

        internal ImptInstance( FileReader reader )
            :
            base( reader )
        {
            reader.SkipUnused(2);
            reader.SkipDead(6);
            parent = reader.ReadInstanceLink<ImptInstance>();
        }

                /// <summary>
        /// Gets the parent of the impact.
        /// </summary>
        public ImptInstance Parent
        {
            get
            {
                return parent.Instance;
            }
        }
    }
}

using System.ComponentModel;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a ONOA instance.
    /// </summary>
    public class ONOAInstance :
        LongArrayInstance<ONOAElement>
    {
        internal ONOAInstance( FileReader reader )
            :
            base( reader )
        {
            for( int i = 0; i < elements.Length; i++ )
            {
                elements[i] = new ONOAElement( reader );
            }
        }
    }

    /// <summary>
    /// Gets a ONOA element.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ONOAElement
    {
        private int objectId;
        private InstanceLink<IDXAInstance> idxa; // always 01

        internal ONOAElement( FileReader reader )
        {
            objectId = reader.ReadInt32();
            idxa = reader.ReadInstanceLink<IDXAInstance>();
        }

        /// <summary>
        /// Gets ID of the physobj.
        /// </summary>
        public int ObjectId
        {
            get
            {
                return objectId;
            }
        }

        /// <summary>
        /// Gets a IDXA instance used by this element.
        /// </summary>
        public IDXAInstance IDXA
        {
            get
            {
                return idxa.Instance;
            }
        }
    }
}

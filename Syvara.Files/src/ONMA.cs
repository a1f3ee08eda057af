/*
 * Reads an ONMA array whose ShortArrayInstance base allocates the elements. Each ONMAElement is
 * then read in order as a 64-byte name followed by two Vector3 values, with the position first.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a ONMA instance.
    /// </summary>
    public class ONMAInstance :
        ShortArrayInstance<ONMAElement>
    {
        internal ONMAInstance( FileReader reader )
            :
            base( reader )
        {
            for( int i = 0; i < elements.Length; i++ )
            {
                elements[i] = new ONMAElement( reader );
            }
        }
    }

    /// <summary>
    /// Represents a ONMA element.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ONMAElement
    {
        private string name;
        private Vector3 position;
        private Vector3 unknown;

        internal ONMAElement( FileReader reader )
        {
            // The read order must match the stored layout: name, then position, then the second
            // vector exposed as Unknown. Swapping the two vector reads would mix them up without
            // any error.
            name = reader.ReadString( 64 );
            position = reader.ReadVector3();
            unknown = reader.ReadVector3();
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public Vector3 Position
        {
            get
            {
                return position;
            }
        }

        /// <summary>
        /// Returns the second vector read from the record exactly as stored, with no interpretation
        /// applied.
        /// </summary>
        public Vector3 Unknown
        {
            get
            {
                return unknown;
            }
        }
    }
}

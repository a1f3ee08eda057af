using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a ONFA instance.
    /// </summary>
    public class ONFAInstance :
        ArrayInstance<ONFAElement>
    {
        internal ONFAInstance( FileReader reader )
            :
            base( reader )
        {
            reader.SkipDead( 20 );
            int count = reader.ReadInt16();
            reader.ReadInt16();
            elements = new ONFAElement[count];
            for( int i = 0; i < elements.Length; i++ )
            {
                elements[i] = new ONFAElement( reader );
            }
        }
    }

    /// <summary>
    /// Gets a ONFA element.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ONFAElement
    {
        private Matrix transform;
        private Vector3 position;
        private float unknown1;
        private int flagId;
        private int unknown2;

        internal ONFAElement( FileReader reader )
        {
            transform = reader.ReadMatrix4x3();
            position = reader.ReadVector3();
            unknown1 = reader.ReadSingle();
            flagId = reader.ReadInt16();
            unknown2 = reader.ReadInt16();
        }

        /// <summary>
        /// Gets the transform of the wall.
        /// </summary>
        public Matrix Transform
        {
            get
            {
                return transform;
            }
        }

        /// <summary>
        /// Gets the position of the wall.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return position;
            }
        }

        /// <summary>
        /// Gets an unknown value.
        /// </summary>
        public float Unknown1
        {
            get
            {
                return unknown1;
            }
        }

        /// <summary>
        /// Gets the ID of this wall ability flag.
        /// </summary>
        public int FlagId
        {
            get
            {
                return flagId;
            }
        }
    }
}

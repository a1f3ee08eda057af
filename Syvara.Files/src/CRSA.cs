using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a CRSA instance.
    /// </summary>
    public class CRSAInstance :
        ArrayInstance<CRSAElement>
    {
        private int available;
        private int used;
        private int total;

        internal CRSAInstance( FileReader reader )
            :
            base( reader )
        {
            reader.SkipDead( 12 );
            available = reader.ReadInt32();
            used = reader.ReadInt32();
            total = reader.ReadInt32();
            elements = new CRSAElement[total];
            for( int i = 0; i < elements.Length; i++ )
            {
                elements[i] = new CRSAElement( reader );
            }
        }

        /// <summary>
        /// Gets the total number of elements.
        /// </summary>
        public int Total
        {
            get
            {
                return total;
            }
        }
    }

    /// <summary>
    /// Gets a CRSA element.
    /// </summary>
    public class CRSAElement
    {
        private string name;
        private InstanceLink<ONCCInstance> oncc;
        private Matrix[] boneTransforms;
        private BoundingBox boundingBox;

        internal CRSAElement( FileReader reader )
        {
            name = reader.ReadString( 32 );
            reader.SkipUnknown( 128 );
            oncc = reader.ReadInstanceLink<ONCCInstance>();
            boneTransforms = reader.ReadMatrix4x3Array( 19 );
            boundingBox = reader.ReadBoundingBox();
        }

        /// <summary>
        /// Gets the name of the character.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the ONCC associated with this character.
        /// </summary>
        public ONCCInstance CharacterClass
        {
            get
            {
                return oncc.Instance;
            }
        }

        /// <summary>
        /// Gets the bounding box of this character.
        /// </summary>
        public BoundingBox BoundingBox
        {
            get
            {
                return boundingBox;
            }
        }

        /// <summary>
        /// Gets the bone transforms associated with this character.
        /// </summary>
        public Matrix[] BoneTransforms
        {
            get
            {
                return boneTransforms;
            }
        }
    }
}

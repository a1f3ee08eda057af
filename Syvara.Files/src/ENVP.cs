using System;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a ENVP instance.
    /// </summary>
    public class ENVPInstance :
        ShortArrayInstance<ENVPElement>
    {
        internal ENVPInstance( FileReader reader )
            :
            base( reader )
        {
            for( int i = 0; i < elements.Length; i++ )
            {
                elements[i] = new ENVPElement( reader );
            }
        }
    }

    /// <summary>
    /// Represents a ENVP element.
    /// </summary>
    public struct ENVPElement
    {
        private string particleClass;
        private string tag;
        private Matrix transform;
        private Vector2 decalScale;
        private ENVPFlags flags;

        internal ENVPElement( FileReader reader )
        {
            particleClass = reader.ReadString( 64 );
            tag = reader.ReadString( 48 );
            transform = reader.ReadMatrix4x3();
            decalScale = reader.ReadVector2();
            flags = (ENVPFlags)reader.ReadUInt16();
            reader.SkipUnused( 38 );
        }

        /// <summary>
        /// Gets the flags of this particle emitter.
        /// </summary>
        public ENVPFlags Flags
        {
            get
            {
                return flags;
            }
        }

        /// <summary>
        /// Gets the particle class name.
        /// </summary>
        public string ParticleClass
        {
            get
            {
                return particleClass;
            }
        }
        /// <summary>
        /// Gets the tag.
        /// </summary>
        public string Tag
        {
            get
            {
                return tag;
            }
        }

        /// <summary>
        /// Gets the transform.
        /// </summary>
        public Matrix Transform
        {
            get
            {
                return transform;
            }
        }

        /// <summary>
        /// Gets the decal scale.
        /// </summary>
        public Vector2 DecalScale
        {
            get
            {
                return decalScale;
            }
        }
    }
}

using System;
using System.Linq;
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a OBAN instance.
    /// </summary>
    public class OBANInstance :
        Instance
    {
        private OBANFlags flags;
        private int delay;
        private int stop;
        private int length;
        private Matrix start;
        private Matrix scale;
        private OBANElement[] frames;

        internal OBANInstance( FileReader reader )
            :
            base( reader )
        {
            reader.SkipUnused(12);
            flags = (OBANFlags)reader.ReadInt32();
            start = reader.ReadMatrix4x3();
            scale = reader.ReadMatrix4x3();
            delay = reader.ReadInt16();
            length = reader.ReadInt16();
            stop = reader.ReadInt16();
            frames = new OBANElement[reader.ReadInt16()];
            for( int i = 0; i < frames.Length; i++ )
            {
                frames[i] = new OBANElement( reader );
            }
        }

        /// <summary>
        /// Gets the flags of this animation.
        /// </summary>
        public OBANFlags Flags
        {
            get
            {
                return flags;
            }
        }

        /// <summary>
        /// Gets the stop frame of this animation.
        /// </summary>
        public int Stop
        {
            get
            {
                return stop;
            }
        }

        /// <summary>
        /// Gets the number of frames.
        /// </summary>
        public int Length
        {
            get
            {
                return length;
            }
        }

        /// <summary>
        /// Gets the animation starting position and orientation.
        /// </summary>
        public Matrix Start
        {
            get
            {
                return start;
            }
        }

        /// <summary>
        /// Gets the animation scale.
        /// </summary>
        public Matrix Scale
        {
            get
            {
                return scale;
            }
        }

        /// <summary>
        /// Gets the array of animation frames.
        /// </summary>
        public OBANElement[] Frames
        {
            get
            {
                return frames;
            }
        }
    }

    /// <summary>
    /// Represents a frame in a OBAN instance.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OBANElement
    {
        private Quaternion rotation;
        private Vector3 translation;
        private int time;

        /// <summary>
        /// Initializes a new instance of the OBANElement class.
        /// </summary>
        /// <param name="reader">The reader to read from.</param>
        internal OBANElement( FileReader reader )
        {
            rotation = reader.ReadQuaternion();
            translation = reader.ReadVector3();
            time = reader.ReadInt32();
        }

        /// <summary>
        /// Gets the rotation component of the object transformation.
        /// </summary>
        public Quaternion Rotation
        {
            get
            {
                return rotation;
            }
        }

        /// <summary>
        /// Gets the translation component of the object transformation.
        /// </summary>
        public Vector3 Translation
        {
            get
            {
                return translation;
            }
        }

        /// <summary>
        /// Gets the frame's time code.
        /// </summary>
        public int Time
        {
            get
            {
                return time;
            }
        }
    }
}

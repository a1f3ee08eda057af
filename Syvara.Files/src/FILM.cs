using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a FILM instance.
    /// </summary>
    public class FILMInstance :
        Instance
    {
        private Vector3 position;
        private Quaternion rotation;
        private int duration;
        private InstanceLink<TRAMInstance> specialAnim1;
        private InstanceLink<TRAMInstance> specialAnim2;
        private FILMElement[] frames;

        internal FILMInstance( FileReader reader )
            :
            base( reader )
        {
            position = reader.ReadVector3();
            rotation = reader.ReadQuaternion();
            duration = reader.ReadInt32();
            specialAnim1 = reader.ReadInstanceLink<TRAMInstance>();
            specialAnim2 = reader.ReadInstanceLink<TRAMInstance>();
            reader.SkipDead(12);
            frames = new FILMElement[reader.ReadInt32()];
            for( int i = 0; i < frames.Length; i++ )
            {
                frames[i] = new FILMElement( reader );
            }
        }

        /// <summary>
        /// Gets the cinematic camera position.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return position;
            }
        }

        /// <summary>
        /// Gets the cinematic camera rotation.
        /// </summary>
        public Quaternion Rotation
        {
            get
            {
                return rotation;
            }
        }

        /// <summary>
        /// Gets the duration of the cinematic.
        /// </summary>
        public int Duration
        {
            get
            {
                return duration;
            }
        }

        /// <summary>
        /// Gets the first special annimation (used for exploding, shooting a gun, flying through the air, etc.)
        /// </summary>
        public TRAMInstance SpecialAnim1
        {
            get
            {
                return specialAnim1.Instance;
            }
        }

        /// <summary>
        /// Gets the second special annimation (used for exploding, shooting a gun, flying through the air, etc.)
        /// </summary>
        public TRAMInstance SpecialAnim2
        {
            get
            {
                return specialAnim2.Instance;
            }
        }

        /// <summary>
        /// Gets the frames used in this cinematic.
        /// </summary>
        public FILMElement[] Frames
        {
            get
            {
                return frames;
            }
        }
    }

    /// <summary>
    /// Represents a frame in a FILM instance.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FILMElement
    {
        private float pitch;
        private float facing;
        private FILMAction actions;
        private int frame;

        internal FILMElement( FileReader reader )
        {
            pitch = reader.ReadSingle();
            facing = reader.ReadSingle();
            actions = (FILMAction)reader.ReadUInt64();
            frame = reader.ReadInt32();
            reader.SkipUnused(4);
        }

        /// <summary>
        /// Gets the pitch of the cinematic camera.
        /// </summary>
        public float Pitch
        {
            get
            {
                return pitch;
            }
        }

        /// <summary>
        /// Gets the facing of the cinematic camera.
        /// </summary>
        public float Facing
        {
            get
            {
                return facing;
            }
        }

        /// <summary>
        /// Gets the actions fired by this cinematic camera frame.
        /// </summary>
        public FILMAction Actions
        {
            get
            {
                return actions;
            }
        }

        /// <summary>
        /// Gets the frame of the associated animation the cinematic camera is to use.
        /// </summary>
        public int Frame
        {
            get
            {
                return frame;
            }
        }
    }
}

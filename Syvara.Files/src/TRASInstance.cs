using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a TRAS instance.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TRASInstance :
        Instance
    {
        private InstanceLink<TRAMInstance> tram;
        private float maxLeft;
        private float maxRight;
        private short leftKeys;
        private short rightKeys;
        private float maxDown;
        private float maxUp;
        private short downKeys;
        private short upKeys;

        internal TRASInstance( FileReader reader )
            :
            base( reader )
        {
            tram = reader.ReadInstanceLink<TRAMInstance>();
            maxLeft = reader.ReadSingle();
            maxRight = reader.ReadSingle();
            leftKeys = reader.ReadInt16();
            rightKeys = reader.ReadInt16();
            maxDown = reader.ReadSingle();
            maxUp = reader.ReadSingle();
            downKeys = reader.ReadInt16();
            upKeys = reader.ReadInt16();
        }

        /// <summary>
        /// Gets the animation transform.
        /// </summary>
        public TRAMInstance Animation
        {
            get
            {
                return tram.Instance;
            }
        }

        /// <summary>
        /// Gets the max look left rotation, in degrees.
        /// </summary>
        public float MaxLeft
        {
            get
            {
                return MathHelper.ToDegrees(maxLeft);
            }
        }

        /// <summary>
        /// Gets the max look right rotation, in degrees.
        /// </summary>
        public float MaxRight
        {
            get
            {
                return MathHelper.ToDegrees(maxRight);
            }
        }

        /// <summary>
        /// Gets the max look up rotation, in degrees.
        /// </summary>
        public float MaxUp
        {
            get
            {
                return MathHelper.ToDegrees(maxUp);
            }
        }

        /// <summary>
        /// Gets the max look down rotation, in degrees.
        /// </summary>
        public float MaxDown
        {
            get
            {
                return MathHelper.ToDegrees(maxDown);
            }
        }

        /// <summary>
        /// Gets the max number of keys that will be played for each frame of left look.
        /// </summary>
        public int LeftKeys
        {
            get
            {
                return leftKeys;
            }
        }

        /// <summary>
        /// Gets the max number of keys that will be played for each frame of right look.
        /// </summary>
        public int RightKeys
        {
            get
            {
                return rightKeys;
            }
        }

        /// <summary>
        /// Gets the max number of keys that will be played for each frame of up look.
        /// </summary>
        public int UpKeys
        {
            get
            {
                return upKeys;
            }
        }

        /// <summary>
        /// Gets the max number of keys that will be played for each frame of down look.
        /// </summary>
        public int DownKeys
        {
            get
            {
                return downKeys;
            }
        }
    }
}

using System.ComponentModel;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a DOOR instance.
    /// </summary>
    public class DOORInstance :
        Instance
    {
        private InstanceLink<OFGAInstance> geometry;
        private InstanceLink<OBANInstance> animation;
        private float soundMuffleFraction;
        private int soundAllow;
        private AISoundType aiSoundType;
        private float aiSoundDistance;
        private string openSoundName;
        private string closeSoundName;

        internal DOORInstance( FileReader reader )
            :
            base( reader )
        {
            geometry = reader.ReadInstanceLink<OFGAInstance>();
            reader.SkipUnused(4);
            animation = reader.ReadInstanceLink<OBANInstance>();
            soundMuffleFraction = reader.ReadSingle();
            soundAllow = reader.ReadInt32();
            aiSoundType = (AISoundType)reader.ReadInt32();
            aiSoundDistance = reader.ReadSingle();
            openSoundName = reader.ReadString( 32 ) + ".imp"; // may be unknown bytes
            closeSoundName = reader.ReadString( 32 ) + ".imp";
            reader.SkipUnknown( 8 );
        }

        /// <summary>
        /// Gets the fraction of volume blocked when closed.
        /// </summary>
        public float SoundMuffleFraction
        {
            get
            {
                return soundMuffleFraction;
            }
        }

        /// <summary>
        /// Gets the wav files allowed to be output by this door when active/inactive.
        /// </summary>
        public int SoundAllow
        {
            get
            {
                return soundAllow;
            }
        }

        /// <summary>
        /// Gets the type of sound the door will emote for ai.
        /// </summary>
        public AISoundType AISoundType
        {
            get
            {
                return aiSoundType;
            }
        }

        /// <summary>
        /// Gets the distance the ai sound should play.
        /// </summary>
        public float AISoundDistance
        {
            get
            {
                return aiSoundDistance;
            }
        }

        /// <summary>
        /// Gets the OFGA instance used by this door.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public OFGAInstance Geometry
        {
            get
            {
                return geometry.Instance;
            }
        }

        /// <summary>
        /// Gets the OBAN instance used by this door.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public OBANInstance Animation
        {
            get
            {
                return animation.Instance;
            }
        }

        /// <summary>
        /// Gets the door open sound name.
        /// </summary>
        public string OpenSoundName
        {
            get
            {
                return openSoundName;
            }
        }

        /// <summary>
        /// Gets the door close sound name.
        /// </summary>
        public string CloseSoundName
        {
            get
            {
                return closeSoundName;
            }
        }
    }
}

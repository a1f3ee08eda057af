/*
 * Parses a binary sound record: after the base header it reads a length and an offset, then parses
 * the payload at that offset. The payload's first 32-bit value is a type tag that selects a sound
 * group, an ambient sound or an impulse sound, and the result is kept in one field. The typed
 * properties cast that field, so at most one of them is non-null.
 */
using System;
using System.ComponentModel;

namespace Syvara.Files
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OSBDInstance : Instance
    {
        /// <summary>
        /// These are type tags matched against the payload's first 32-bit value, and any other
        /// value makes parsing throw.
        /// </summary>
        private const int OSGr = 0x4F534772;
        private const int OSAm = 0x4F53416D;
        private const int OSIm = 0x4F53496D;

        private object data;

        internal OSBDInstance(FileReader reader)
            : base(reader)
        {
            // These two reads follow whatever the base constructor consumed, so their order must
            // match the record layout.
            int dataLength = reader.ReadInt32();
            int dataOffset = reader.ReadInt32();
            // The payload comes through a separate reader obtained for dataOffset, not from the
            // record's own stream.
            FileReader dataReader = File.GetSepReader(dataOffset);
            data = FromReader(dataReader, dataLength);
        }
        private object FromReader(FileReader reader, int dataLength)
        {
            int dataType = reader.ReadInt32();
            // This value is read only to step past it before the payload fields.
            int unknown = reader.ReadInt32();
            switch (dataType)
            {
                case OSGr:
                    return new SoundGroup(reader);
                case OSAm:
                    return new AmbientSound(reader);
                case OSIm:
                    return new ImpulseSound(reader);
                default:
                    // An unrecognised tag aborts construction of the whole instance.
                    throw new InvalidOperationException("Unknown binary sound type");
            }
        }
        [Category("Binary Data")]
        public object Data
        {
            get { return data; }
        }
        /// <summary>
        /// This is null when the payload is an ambient or impulse sound.
        /// </summary>
        public SoundGroup Group
        {
            get { return data as SoundGroup; }
        }
        public ImpulseSound Impulse
        {
            get { return data as ImpulseSound; }
        }
        public AmbientSound Ambient
        {
            get { return data as AmbientSound; }
        }
    }

    // A sound group: its volume and pitch and the names of the sounds it picks from, a 32-bit count
    // then 32 bytes a name.
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SoundGroup
    {
        private float volume;
        private float pitch;
        private string[] sounds;

        internal SoundGroup(FileReader reader)
        {
            volume = reader.ReadSingle();
            pitch = reader.ReadSingle();
            // The count is read first and gives the number of 32-byte names that follow.
            sounds = reader.ReadStringArray(reader.ReadInt32(), 32);
        }
        public float Volume
        {
            get { return volume; }
        }
        public float Pitch
        {
            get { return pitch; }
        }
        public string[] Sounds
        {
            get { return sounds; }
        }
    }

    // A placed sound: the 32-byte name of the group it plays, heard fully within MinDistance and
    // not beyond MaxDistance.
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class PlacedSound
    {
        private string group;
        private float minDistance;
        private float maxDistance;

        /// <summary>
        /// Subclasses read nothing more, so only the tag distinguishes ambient from impulse sounds.
        /// </summary>
        internal PlacedSound(FileReader reader)
        {
            group = reader.ReadString(32);
            minDistance = reader.ReadSingle();
            maxDistance = reader.ReadSingle();
        }
        public string Group
        {
            get { return group; }
        }
        public float MinDistance
        {
            get { return minDistance; }
        }
        public float MaxDistance
        {
            get { return maxDistance; }
        }
    }

    // A looping sound.
    public class AmbientSound : PlacedSound
    {
        internal AmbientSound(FileReader reader) : base(reader)
        {
        }
    }

    // A sound played once.
    public class ImpulseSound : PlacedSound
    {
        internal ImpulseSound(FileReader reader) : base(reader)
        {
        }
    }
}

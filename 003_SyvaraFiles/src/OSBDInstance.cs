using System;
using System.ComponentModel;

namespace Syvara.Files
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OSBDInstance : Instance
    {
        private const int OSGr = 0x4F534772;
        private const int OSAm = 0x4F53416D;
        private const int OSIm = 0x4F53496D;

        private object data;

        internal OSBDInstance(FileReader reader)
            : base(reader)
        {
            int dataLength = reader.ReadInt32();
            int dataOffset = reader.ReadInt32();
            FileReader dataReader = File.GetSepReader(dataOffset);
            data = FromReader(dataReader, dataLength);
        }
        private object FromReader(FileReader reader, int dataLength)
        {
            long startPosition = reader.BaseStream.Position;
            int dataType = reader.ReadInt32();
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
                    throw new InvalidOperationException("Unknown binary sound type");
            }
        }
        [Category("Binary Data")]
        public object Data
        {
            get { return data; }
        }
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
}

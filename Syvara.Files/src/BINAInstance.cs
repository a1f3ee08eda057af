/*
 * A block of binary data kept in the sep file: the record holds its size and offset, and the data
 * starts with a four-character type that says what follows: a list of level objects, a particle
 * class or an impact effect table.
 */
using System;
using System.ComponentModel;
using Syvara.Particles;

namespace Syvara.Files
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class BINAInstance : Instance
    {
        private const int OBJC = 0x4F424A43;
        private const int PART = 0x50415254;
        private const int IMPT = 0x494D5054;

        private object data;

        internal BINAInstance(FileReader reader)
            : base(reader)
        {
            // The size of the data; each payload finds its own end.
            reader.ReadInt32();
            FileReader dataReader = File.GetSepReader(reader.ReadInt32());

            switch (dataReader.ReadInt32())
            {
                case OBJC:
                    data = new BinaryObjectCollection(dataReader);
                    break;
                case PART:
                    data = new ParticleClass(dataReader);
                    break;
                case IMPT:
                    data = new ImpactEffects(dataReader);
                    break;
                default:
                    throw new InvalidOperationException("Unknown binary data type");
            }
        }

        public BinaryObjectCollection Collection
        {
            get { return data as BinaryObjectCollection; }
        }

        public ParticleClass ParticleClass
        {
            get { return data as ParticleClass; }
        }

        public ImpactEffects ImpactEffects
        {
            get { return data as ImpactEffects; }
        }
    }
}

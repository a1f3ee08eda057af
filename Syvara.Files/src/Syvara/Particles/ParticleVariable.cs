/*
 * Reads a named particle variable record: a 16-byte name, a storage type word, a storage offset,
 * and a ParticleValue that carries its own type word and 24-byte body.
 */
namespace Syvara.Particles
{
    using System.ComponentModel;
    using Syvara.Files;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ParticleVariable
    {
        string name;
        ParticleStorageType storageType;
        ParticleValue value;
        int storageOffset;

        internal ParticleVariable(FileReader reader)
        {
            this.name = reader.ReadString(16);
            this.storageType = (ParticleStorageType)reader.ReadInt32();

            // Throwing at this point stops the read partway through the record, after only the
            // name and storage type have been consumed.
            if (this.storageType == ParticleStorageType.Int16)
            {
                // All Int16 variables seriously look broken, always
                // appearing to use an Int32 offset beyond the end of
                // particle data
                throw new System.NotSupportedException();
            }

            // Kept as read; nothing here compares it with the size of the particle data.
            this.storageOffset = reader.ReadInt32();

            // Uses the constructor form that reads its own type word, so this value takes 28
            // bytes.
            this.value = new ParticleValue(reader);
        }

        public string Name
        {
            get { return this.name; }
        }

        public ParticleStorageType StorageType
        {
            get { return this.storageType; }
        }

        public int StorageOffset
        {
            get { return this.storageOffset; }
        }

        public ParticleValue Value
        {
            get { return this.value; }
        }

        public override string ToString()
        {
            return this.name;
        }
    }

    public enum ParticleStorageType
    {
        Int16 = 1
    }
}

/*
 * Reads a 24-byte reference slot that names a particle variable. The slot holds a 16-byte name
 * followed by 8 skipped bytes, so only the name is kept.
 */
namespace Syvara.Particles
{
    using System.ComponentModel;
    using Syvara.Files;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ParticleVariableReference
    {
        string name;

        internal ParticleVariableReference(FileReader reader)
        {
            this.name = reader.ReadString(16);

            // All variable references use an incorrect Int32 offset,
            // which would seriously break anything using it
            reader.SkipUnused(8);
        }

        [Browsable(false)]
        public bool IsDefined
        {
            // A name that is empty after being cut at its first NUL marks the slot as undefined,
            // and ParticleAction drops such slots.
            get { return (!string.IsNullOrEmpty(this.name)); }
        }

        public string Name
        {
            get { return this.name; }
        }

        public override string ToString()
        {
            return this.name;
        }

        /// <summary>
        /// A shared zero-length array, so actions without outputs still expose a non-null
        /// Variables.
        /// </summary>
        public static readonly ParticleVariableReference[] EmptyReferences = new ParticleVariableReference[0];
    }
}

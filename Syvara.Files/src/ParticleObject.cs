/*
 * Reads a particle level object. After the common BinaryObject fields it takes a 64-byte class
 * name, a 48-byte tag, a 16-bit flag word and a two-float decal scale, then exposes them
 * read-only.
 */
namespace Syvara.Files
{
    using Microsoft.Xna.Framework;
    using System;
    using System.ComponentModel;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ParticleObject : BinaryObject
    {
        string particleClass;
        string tag;
        ParticleFlags flags;
        Vector2 decalScale;

        internal ParticleObject(FileReader reader)
            : base(reader)
        {
            this.particleClass = reader.ReadString(64);
            this.tag = reader.ReadString(48);

            // Only the "Decal" flag appears to be used
            this.flags = (ParticleFlags)reader.ReadInt16() & ParticleFlags.Decal;

            // The decal scale is read as two consecutive floats, X then Y.
            this.decalScale = reader.ReadVector2();
        }

        public string ParticleClass
        {
            get { return this.particleClass; }
        }

        public ParticleFlags Flags
        {
            get { return this.flags; }
        }

        public string Tag
        {
            get { return this.tag; }
        }

        public Vector2 DecalScale
        {
            get { return this.decalScale; }
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", this.Position, this.particleClass);
        }
    }

    [Flags]
    public enum ParticleFlags : short
    {
        Decal = 2
    }
}

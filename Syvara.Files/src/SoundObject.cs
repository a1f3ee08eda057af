/*
 * Reads a sound level object: after the BinaryObject fields, a 32-byte sound name, the shape it is
 * heard in as a 32-bit word (0 sphere, 1 box), a box for the box shape and two radii for the sphere
 * shape.
 */
namespace Syvara.Files
{
    using System.ComponentModel;
    using Microsoft.Xna.Framework;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SoundObject : BinaryObject
    {
        string soundName;
        GeometryType geometryType;
        BoundingBox boundingBox;
        float minDistance;
        float maxDistance;

        internal SoundObject(FileReader reader)
            : base(reader)
        {
            this.soundName = reader.ReadString(32);
            this.geometryType = (GeometryType)reader.ReadInt32();
            this.boundingBox = reader.ReadBoundingBox();
            this.minDistance = reader.ReadSingle();
            this.maxDistance = reader.ReadSingle();
        }

        public string SoundName { get { return this.soundName; } }

        public GeometryType GeometryType { get { return this.geometryType; } }

        public BoundingBox BoundingBox { get { return this.boundingBox; } }

        public float MinDistance { get { return this.minDistance; } }

        public float MaxDistance { get { return this.maxDistance; } }
    }

    public enum GeometryType
    {
        Sphere = 0,
        Box = 1
    }
}

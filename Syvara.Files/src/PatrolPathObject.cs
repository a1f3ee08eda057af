/*
 * Reads a patrol path level object: after the BinaryObject fields, a 32-byte name, a 16-bit path
 * id, and a 32-bit count of the points that follow.
 */
namespace Syvara.Files
{
    using System.ComponentModel;
    using Microsoft.Xna.Framework;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PatrolPathObject : BinaryObject
    {
        string pathName;
        int pathId;
        Vector3[] points;

        internal PatrolPathObject(FileReader reader)
            : base(reader)
        {
            this.pathName = reader.ReadString(32);
            this.pathId = reader.ReadInt16();
            this.points = reader.ReadVector3Array(reader.ReadInt32());
        }

        public string PathName { get { return this.pathName; } }

        public int PathId { get { return this.pathId; } }

        public Vector3[] Points { get { return this.points; } }
    }
}

/*
 * Reads a melee settings level object: after the BinaryObject fields, a 64-byte name and a 16-bit
 * melee id.
 */
namespace Syvara.Files
{
    using System.ComponentModel;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MeleeObject : BinaryObject
    {
        string meleeName;
        int meleeId;

        internal MeleeObject(FileReader reader)
            : base(reader)
        {
            this.meleeName = reader.ReadString(64);
            this.meleeId = reader.ReadInt16();
        }

        public string MeleeName { get { return this.meleeName; } }

        public int MeleeId { get { return this.meleeId; } }
    }
}

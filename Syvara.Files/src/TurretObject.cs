/*
 * Reads a turret level object: after the BinaryObject fields, a 63-byte turret class and a 16-bit
 * turret id.
 */
namespace Syvara.Files
{
    using System.ComponentModel;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TurretObject : BinaryObject
    {
        string turretClass;
        int turretId;

        internal TurretObject(FileReader reader)
            : base(reader)
        {
            this.turretClass = reader.ReadString(63);
            this.turretId = reader.ReadInt16();
        }

        public string TurretClass { get { return this.turretClass; } }

        public int TurretId { get { return this.turretId; } }
    }
}

/*
 * Reads a combat settings level object: after the BinaryObject fields, a 64-byte name and a
 * 16-bit combat id.
 */
namespace Syvara.Files
{
    using System.ComponentModel;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CombatObject : BinaryObject
    {
        string combatName;
        int combatId;

        internal CombatObject(FileReader reader)
            : base(reader)
        {
            this.combatName = reader.ReadString(64);
            this.combatId = reader.ReadInt16();
        }

        public string CombatName { get { return this.combatName; } }

        public int CombatId { get { return this.combatId; } }
    }
}

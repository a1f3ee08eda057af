/*
 * Reads a trigger level object: after the BinaryObject fields, a 63-byte trigger class and a
 * 16-bit trigger id.
 */
namespace Syvara.Files
{
    using System.ComponentModel;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TriggerObject : BinaryObject
    {
        string triggerClass;
        int triggerId;

        internal TriggerObject(FileReader reader)
            : base(reader)
        {
            this.triggerClass = reader.ReadString(63);
            this.triggerId = reader.ReadInt16();
        }

        public string TriggerClass { get { return this.triggerClass; } }

        public int TriggerId { get { return this.triggerId; } }
    }
}

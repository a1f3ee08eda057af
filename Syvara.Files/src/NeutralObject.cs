/*
 * Reads a neutral character settings level object: after the BinaryObject fields, a 32-byte name
 * and a 16-bit neutral id.
 */
namespace Syvara.Files
{
    using System.ComponentModel;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class NeutralObject : BinaryObject
    {
        string neutralName;
        int neutralId;

        internal NeutralObject(FileReader reader)
            : base(reader)
        {
            this.neutralName = reader.ReadString(32);
            this.neutralId = reader.ReadInt16();
        }

        public string NeutralName { get { return this.neutralName; } }

        public int NeutralId { get { return this.neutralId; } }
    }
}

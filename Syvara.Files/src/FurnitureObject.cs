/*
 * Reads a furniture level object: after the BinaryObject fields, a 32-byte furniture class and a
 * 48-byte tag.
 */
namespace Syvara.Files
{
    using System.ComponentModel;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FurnitureObject : BinaryObject
    {
        string furnitureClass;
        string tag;

        internal FurnitureObject(FileReader reader)
            : base(reader)
        {
            this.furnitureClass = reader.ReadString(32);
            this.tag = reader.ReadString(48);
        }

        public string FurnitureClass { get { return this.furnitureClass; } }

        public string Tag { get { return this.tag; } }
    }
}

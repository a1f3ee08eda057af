/*
 * Reads a console level object: after the BinaryObject fields, a 63-byte console class and a
 * 16-bit console id.
 */
namespace Syvara.Files
{
    using System.ComponentModel;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ConsoleObject : BinaryObject
    {
        string consoleClass;
        int consoleId;

        internal ConsoleObject(FileReader reader)
            : base(reader)
        {
            this.consoleClass = reader.ReadString(63);
            this.consoleId = reader.ReadInt16();
        }

        public string ConsoleClass { get { return this.consoleClass; } }

        public int ConsoleId { get { return this.consoleId; } }
    }
}

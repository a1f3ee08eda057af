/*
 * Reads a flag level object, a marked point: after the BinaryObject fields, an ARGB colour and a
 * 16-bit flag id.
 */
namespace Syvara.Files
{
    using System.ComponentModel;
    using Microsoft.Xna.Framework;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FlagObject : BinaryObject
    {
        Color color;
        int flagId;

        internal FlagObject(FileReader reader)
            : base(reader)
        {
            this.color = reader.ReadColorArgb();
            this.flagId = reader.ReadInt16();
        }

        public Color Color { get { return this.color; } }

        public int FlagId { get { return this.flagId; } }
    }
}

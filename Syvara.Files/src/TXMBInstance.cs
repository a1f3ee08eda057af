/*
 * Reads a grid description and its TXMP instances. It reads width and height as 16-bit values,
 * discards an Int32, and then reads column and row counts. The element count comes from its own
 * Int32, not from columnCount times rowCount.
 */
using System.ComponentModel;

namespace Syvara.Files
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TXMBInstance : ArrayInstance<TXMPInstance>
    {
		int width;
		int height;
		int columnCount;
		int rowCount;

        internal TXMBInstance(FileReader reader) : base(reader)
        {
			reader.SkipDead(8);
			this.width = reader.ReadInt16();
			this.height = reader.ReadInt16();
			reader.ReadInt32();
			this.columnCount = reader.ReadInt16();
			this.rowCount = reader.ReadInt16();

			this.elements = reader.ReadInstanceArray<TXMPInstance>(reader.ReadInt32());
        }

		public int Width
		{
			get { return width; }
		}

		public int Height
		{
			get { return height; }
		}

		public int ColumnCount
		{
			get { return this.columnCount; }
		}

		public int RowCount
		{
			get { return this.rowCount; }
		}
    }
}

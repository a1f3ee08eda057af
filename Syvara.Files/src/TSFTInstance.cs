/*
 * Reads one font face: its size, style, ascending, descending and leading metrics, a run of 256
 * glyph blocks, and the raw glyph bitmap bytes.
 */
namespace Syvara.Files
{
	public class TSFTInstance : Instance
	{
		internal TSFTInstance(FileReader reader)
			: base(reader)
		{
			reader.SkipDead(6);

			this.size = reader.ReadInt16();
			this.style = (TSFTStyle)reader.ReadInt32();
			this.ascendingHeight = reader.ReadInt16();
			this.descendingHeight = reader.ReadInt16();
			this.leadingHeight = reader.ReadInt16();
			this.leadingWidth = reader.ReadInt16();

			this.tsga = reader.ReadInstanceArray<TSGAInstance>(256);

			// The stored count is in 32-bit units, so it is multiplied by 4 to get a byte count; a
			// count of 100 reads 400 bytes.
			this.glyphBitmaps = reader.ReadBytes(reader.ReadInt32()*4);
		}

		public int Size { get { return this.size; } }
		public TSFTStyle Style { get { return this.style; } }

		public int AscendingHeight { get { return this.ascendingHeight; } }
		public int DescendingHeight { get { return this.descendingHeight; } }
		public int LeadingHeight { get { return this.leadingHeight; } }
		public int LeadingWidth { get { return this.leadingWidth; } }

		public TSGAInstance[] Ghyphs { get { return this.tsga; } }
		public byte[] GlyphBitmaps { get { return this.glyphBitmaps; } }


		private int size;
		private TSFTStyle style;
		private int ascendingHeight;
		private int descendingHeight;
		private int leadingHeight;
		private int leadingWidth;
		private TSGAInstance[] tsga;
	  private byte[] glyphBitmaps;
	}
}

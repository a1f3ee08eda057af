/*
 * Reads a block of glyph records and exposes each glyph's index, width, bitmap size, origin and
 * bitmap offset.
 */
using System;
using System.ComponentModel;

namespace Syvara.Files
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TSGAInstance : ArrayInstance<TSGAElement>
	{
		internal TSGAInstance(FileReader reader)
			: base(reader)
		{				
			// The count is fixed at 256 rather than read from the file, so every block consumes
			// 256 records of 20 bytes, 5120 bytes in all.
			elements = new TSGAElement[256];

			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = new TSGAElement(reader);
			}
		}
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TSGAElement
	{
		/// <summary>
		/// Six 16-bit values are widened to int, then a 32-bit offset and four skipped bytes
		/// complete the 20-byte record.
		/// </summary>
		internal TSGAElement (FileReader reader)
		{
			this.index = reader.ReadInt16();
			this.width = reader.ReadInt16();
			this.glyphWidth = reader.ReadInt16();
			this.glyphHeight = reader.ReadInt16();
			this.glyphXOrigin = reader.ReadInt16();
			this.glyphYOrigin = reader.ReadInt16();
			this.glyphBitmapOffset = reader.ReadInt32();
			reader.SkipUnused(4);
		}

		public int Index { get { return this.index; } }
		public int Width { get { return this.width; } }
		public int GlyphWidth { get { return this.glyphWidth; } }
		public int GlyphHeight { get { return this.glyphHeight; } }
		public int GlyphXOrigin { get { return this.glyphXOrigin; } }
		public int GlyphYOrigin { get { return this.glyphYOrigin; } }
		public int GlyphBitmapOffset { get { return this.glyphBitmapOffset; } }

		private int index;
		private int width;
		private int glyphWidth;
		private int glyphHeight;
		private int glyphXOrigin;
		private int glyphYOrigin;
		private int glyphBitmapOffset;
	}

}

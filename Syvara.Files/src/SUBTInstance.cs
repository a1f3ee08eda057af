/*
 * Reads a table of name and text string pairs, stored as null-terminated character runs in the raw
 * data area that the record's offset points to.
 */
using System.Linq;
using System.Text;

namespace Syvara.Files
{
	public class SUBTInstance : ArrayInstance<SUBTElement>
	{
		internal SUBTInstance(FileReader reader)
			: base(reader)
		{
			reader.SkipDead(16);

			// The offset must be read before the count; a single raw reader then walks all
			// entries, so each element starts right after the previous text's terminator.
			int offset = reader.ReadInt32();
			FileReader strings = File.GetRawReader(offset);
			elements = new SUBTElement[reader.ReadInt32()];

			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = new SUBTElement(strings);
			}
		}
	}

	public class SUBTElement
	{
		/// <summary>
		/// A leading zero character ends a string at once, which gives an empty name or text.
		/// </summary>
		internal SUBTElement(FileReader rawReader)
		{
			StringBuilder s = new StringBuilder();
			char c = rawReader.ReadChar();

			while (c != 0)
			{
				s.Append(c);
				c = rawReader.ReadChar();
			}

			this.name = s.ToString();
			// Setting the length to zero clears the builder so that it can be reused for the text.
			s.Length = 0;

			c = rawReader.ReadChar();
			while (c != 0)
			{
				s.Append(c);
				c = rawReader.ReadChar();
			}

			this.text = s.ToString();
		}

		public string Name { get { return this.name; } }
		public string Text { get { return this.text; } }

		private string text;
		private string name;
	}
}

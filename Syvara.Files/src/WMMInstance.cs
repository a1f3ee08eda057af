/*
 * Reads a menu record: after skipping 18 bytes and one 16-bit value, it takes a 64-byte menu name,
 * then a 32-bit count followed by that many entries, each a 16-bit type, a 16-bit variable and a
 * 64-byte name.
 */
using System;

namespace Syvara.Files
{
	public class WMM_Instance : ArrayInstance<WMM_Element>
	{
		internal WMM_Instance(FileReader reader)
			: base(reader)
		{
			reader.SkipDead(18);

			reader.ReadInt16();
			
			this.name = reader.ReadString(64);

			// The count sizes the array before any entry is read, and a count of zero leaves it
			// empty.
			this.elements = new WMM_Element[reader.ReadInt32()];
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = new WMM_Element(reader);
			}
		}

		public string MenuName { get { return this.name; } }


		private string name;
	}

	public class WMM_Element
	{
		internal WMM_Element(FileReader reader)
		{
			this.type = reader.ReadInt16();

			this.variable = reader.ReadInt16();

			this.name = reader.ReadString(64);
		}

		public int Type { get { return this.type; } }
		public int Variable { get { return this.variable; } }
		public string Name { get { return this.name; } }

		private int type;
		private int variable;
		private string name;
	}
}

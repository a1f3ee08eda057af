/*
 * The adjacencies of a level's rooms: each names the room it leads to and the quad between them.
 */
using System.ComponentModel;

namespace Syvara.Files
{
	public class AKAAInstance : LongArrayInstance<AKAAElement>
	{
		internal AKAAInstance(FileReader reader) : base(reader)
		{
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = new AKAAElement(reader);
			}
		}
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AKAAElement
	{
		internal AKAAElement(FileReader reader)
		{
			this.bnvIndex = reader.ReadInt32();
			this.quadIndex = reader.ReadInt32();
		}

		public int BnvIndex { get { return this.bnvIndex; } }
		public int QuadIndex { get { return this.quadIndex; } }

		private int bnvIndex;
		private int quadIndex;
	}
}

/*
 * The interior nodes of a level's octtree: eight children each (>= 0 a node, -1 empty, else a
 * leaf index with the sign bit set).
 */
using System.ComponentModel;

namespace Syvara.Files
{
	public class OTITInstance : LongArrayInstance<OTITElement>
	{
		internal OTITInstance(FileReader reader) : base(reader)
		{
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = new OTITElement(reader);
			}
		}
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class OTITElement
	{
		internal OTITElement(FileReader reader)
		{
			this.children = reader.ReadInt32Array(8);
		}

		public int this[int i] { get { return this.children[i]; } }

		private int[] children;
	}
}

/*
 * The BSP trees of a level's rooms: each node splits by a plane (a negative index flips it) and
 * names its front and back children (-1 for a leaf).
 */
using System.ComponentModel;

namespace Syvara.Files
{
	public class AKBPInstance : LongArrayInstance<AKBPElement>
	{
		internal AKBPInstance(FileReader reader) : base(reader)
		{
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = new AKBPElement(reader);
			}
		}
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AKBPElement
	{
		internal AKBPElement(FileReader reader)
		{
			this.planeIndex = reader.ReadInt32();
			this.frontChildIndex = reader.ReadInt32();
			this.backChildIndex = reader.ReadInt32();
		}

		public int PlaneIndex { get { return this.planeIndex; } }
		public int FrontChildIndex { get { return this.frontChildIndex; } }
		public int BackChildIndex { get { return this.backChildIndex; } }

		private int planeIndex;
		private int frontChildIndex;
		private int backChildIndex;
	}
}

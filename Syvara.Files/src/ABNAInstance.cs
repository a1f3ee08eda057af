/*
 * The BSP tree of a level's transparent quads: each node splits by a plane (a negative index
 * flips it) and names the quad drawn at it and its front and back children (-1 for none).
 */
using System.ComponentModel;

namespace Syvara.Files
{
	public class ABNAInstance : LongArrayInstance<ABNAElement>
	{
		internal ABNAInstance(FileReader reader) : base(reader)
		{
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = new ABNAElement(reader);
			}
		}
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ABNAElement
	{
		internal ABNAElement(FileReader reader)
		{
			this.quadIndex = reader.ReadInt32();
			this.planeIndex = reader.ReadInt32();
			this.frontChildIndex = reader.ReadInt32();
			this.backChildIndex = reader.ReadInt32();
		}

		public int QuadIndex { get { return this.quadIndex; } }
		public int PlaneIndex { get { return this.planeIndex; } }
		public int FrontChildIndex { get { return this.frontChildIndex; } }
		public int BackChildIndex { get { return this.backChildIndex; } }

		private int quadIndex;
		private int planeIndex;
		private int frontChildIndex;
		private int backChildIndex;
	}
}

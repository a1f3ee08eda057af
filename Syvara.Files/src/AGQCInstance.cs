/*
 * Collision data of a level's quads, one element per quad: its plane (a negative index flips it)
 * and its bounding box.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
	public class AGQCInstance : LongArrayInstance<AGQCElement>
	{
		internal AGQCInstance(FileReader reader) : base(reader)
		{
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = new AGQCElement(reader);
			}
		}
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AGQCElement
	{
		internal AGQCElement(FileReader reader)
		{
			this.planeIndex = reader.ReadInt32();
			this.boundingBox = reader.ReadBoundingBox();
		}

		public int PlaneIndex { get { return this.planeIndex; } }
		public BoundingBox BoundingBox { get { return this.boundingBox; } }

		private int planeIndex;
		private BoundingBox boundingBox;
	}
}

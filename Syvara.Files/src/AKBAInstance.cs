/*
 * Reads an array of side records, each a plane index and a start and end range into an adjacency
 * list; the loop fills every slot that the base constructor sized.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
	public class AKBAInstance : LongArrayInstance<AKBAElement>
	{
		internal AKBAInstance(FileReader reader) : base(reader)
		{
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = new AKBAElement(reader);
			}
		}
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AKBAElement
	{
		internal AKBAElement(FileReader reader)
		{
			this.planeIndex = reader.ReadInt32();
			this.akaaIndexStart = reader.ReadInt32();
			this.akaaIndexEnd = reader.ReadInt32();

			// The sixteen bytes after the three indices are skipped so that the next record starts
			// at its own offset.
			reader.SkipUnknown(4 * 4);
		}

		public int PlaneIndex { get { return this.planeIndex; } }
		public int AdjacenyListStart { get { return this.akaaIndexStart; } }
		public int AdjacencyListEnd { get { return this.akaaIndexEnd; } }

		private int planeIndex;
		private int akaaIndexStart;
		private int akaaIndexEnd;
	}
}

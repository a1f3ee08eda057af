/*
 * The quads of a level. Each has four point indices, four texture coordinate indices, four
 * colours, its flags and the id of the object it belongs to (the upper byte is the object kind:
 * 3 is a door). The per-corner values are also kept in flat lists, four entries per quad.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
	public class AGQGInstance : LongArrayInstance<AGQGElement>
	{
		internal AGQGInstance(FileReader reader) : base(reader)
		{
			this.points = new int[elements.Length * 4];
			this.texCoords = new int[elements.Length * 4];
			this.colors = new Color[elements.Length * 4];
			this.flags = new AGQGFlags[elements.Length];

			for (int i = 0; i < elements.Length; i++)
			{
				reader.ReadInt32Array(4).CopyTo(this.points, i * 4);
				reader.ReadInt32Array(4).CopyTo(this.texCoords, i * 4);
				for (int j = 0; j < 4; j++)
				{
					this.colors[i * 4 + j] = reader.ReadColorArgb();
				}
				this.flags[i] = (AGQGFlags)reader.ReadInt32();
				elements[i] = new AGQGElement(this, i, reader.ReadInt32());
			}
		}

		public int[] Points { get { return this.points; } }
		public int[] TexCoords { get { return this.texCoords; } }
		public Color[] Colors { get { return this.colors; } }
		public AGQGFlags[] Flags { get { return this.flags; } }

		private int[] points;
		private int[] texCoords;
		private Color[] colors;
		private AGQGFlags[] flags;
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AGQGElement
	{
		internal AGQGElement(AGQGInstance quads, int index, int objectId)
		{
			this.quads = quads;
			this.index = index;
			this.objectId = objectId;
		}

		public AGQGFlags Flags { get { return this.quads.Flags[this.index]; } }
		public int ObjectId { get { return this.objectId; } }

		private AGQGInstance quads;
		private int index;
		private int objectId;
	}

	[Flags]
	public enum AGQGFlags
	{
		Ghost = 1 << 0,
		GhostStab = 1 << 1,
		GhostDan = 1 << 2,
		GhostFan = 1 << 3,
		Triangle = 1 << 4,
		ThreePointPolygon = Triangle,
		Beam = Triangle,
		Invisible = 1 << 6,
		InvisibleForCollision = 1 << 7,
		HasFurniture = 1 << 8,
		FlagBit9 = 1 << 9,
		ControlVisibility = 1 << 10,
		NotSolid = 1 << 11,
		RenderOnlyNotSolid = 1 << 12,
		IgnoreIt = 1 << 13,
		NoTexture = 1 << 14,
		TransparentNoGlass = 1 << 15,
		UnknownFlag1 = 1 << 25,
		UnknownFlag2 = 1 << 26,
		// The two bits that hold the AGQGProjectionPlane of the quad.
		ProjectionMask = UnknownFlag1 | UnknownFlag2
	}

	/// <summary>
	/// The plane a quad is projected onto for point-in-polygon tests, named by the axis it drops
	/// or by the two it keeps.
	/// </summary>
	public enum AGQGProjectionPlane
	{
		XY = 0,
		ProjectToXPlane = XY,
		XZ = 1,
		ProjectToYPlane = XZ,
		ProjectToZPlane = 2
	}
}

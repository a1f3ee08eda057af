/*
 * Reads one fixed-layout navigation element record and exposes its tree links, side-list range,
 * floor plane and grid geometry as read-only properties. The constructor only records where the
 * walkable-surface grid sits in the raw data and keeps the instance file. GetGrid later fetches
 * those bytes, run-length decodes them and caches the two-dimensional result, so the reader used
 * for construction is never needed again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Syvara.Files
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AKVAElement
	{
		/// <summary>
		/// Fields are read strictly in file order, and each Skip call consumes padding, so
		/// reordering any read shifts every later value.
		/// </summary>
		internal AKVAElement(FileReader reader)
		{
			this.akbpIndex = reader.ReadInt32();
			this.bnvId = reader.ReadInt32();
			
			this.akbaIndexStart = reader.ReadInt32();
			this.akbaIndexEnd = reader.ReadInt32();
			
			this.akvaChild = reader.ReadInt32();
			this.akvaSibling = reader.ReadInt32();

			reader.SkipUnused(4);

			this.xGridTiles = reader.ReadInt32();
			this.zGridTiles = reader.ReadInt32();
			this.ofsGridData = reader.ReadInt32();
			this.lenGridData = reader.ReadInt32();
			this.gridTileSize = reader.ReadSingle();
			this.boundingBox = reader.ReadBoundingBox();

			this.xGridOrigin = reader.ReadInt16();
			this.zGridOrigin = reader.ReadInt16();
			this.bnvId2 = reader.ReadInt32();
			reader.SkipUnused(12);
			this.flags = (AKVAFlags)reader.ReadInt32();
			this.floor = reader.ReadPlane();
			this.height = reader.ReadSingle();

			// GetGrid uses this later to open a raw reader at the grid data offset.
			this.file = reader.InstanceFile;
		}

		public AKVAFlags Flags { get { return this.flags; } }
		public BoundingBox BoundingBox { get { return this.boundingBox;  } }
		public int BnvId { get { return this.bnvId; } }

		public int BspNode { get { return this.akbpIndex; } }

		public int ChildIndex { get { return this.akvaChild; } }
		public int SiblingIndex { get { return this.akvaSibling; } }
		public int SideListStart { get { return akbaIndexStart; } }
		public int SideListEnd { get { return akbaIndexEnd; } }

		public Plane Floor { get { return floor;  } }
		public float Height { get { return height;  } }

		public int XGridOrigin { get { return this.xGridOrigin;  } }
		public int ZGridOrigin { get { return this.zGridOrigin;  } }
		public int XGridTiles { get { return this.xGridTiles;  } }
		public int ZGridTiles { get { return this.zGridTiles;  } }
		public float GridTileSize { get { return this.gridTileSize; } }

		public int XGridMargin { get { return this.xGridOrigin; } }
		public int ZGridMargin { get { return this.zGridOrigin; } }

		public int GridDataOffset { get { return this.ofsGridData; } }

		/**
		 * Gets the decompressed grid of walkable surface for this element.
		 */
		public byte[,] GetGrid()
		{
			// Later calls return the same cached array, so a caller that writes into it changes
			// what every other caller sees.
			if (this.uncompressedGrid != null)
				return uncompressedGrid;

			var result = new byte[this.xGridTiles, this.zGridTiles];

			// An offset of zero means no stored grid, and the result then stays all zeros at the
			// given dimensions.
			if (this.gridData == null && this.ofsGridData != 0)
			{
				var reader = this.file.GetRawReader(this.ofsGridData);
				this.gridData = reader.ReadBytes(this.lenGridData);
			}

			if (this.gridData != null)
			{
				var iterator = Decompress(this.gridData).GetEnumerator();
				// MoveNext runs once before the loop so that Current holds the first decoded byte.
				iterator.MoveNext();

				// Decoded bytes fill x fastest within each z row: with 3 x-tiles, the fourth byte
				// lands at [0, 1].
				for (int z = 0; z < this.zGridTiles; z++)
				{
					for (int x = 0; x < this.xGridTiles; x++)
					{
						result[x, z] = iterator.Current;
						iterator.MoveNext();
					}
				}
			}

			this.uncompressedGrid = result;
			return result;			
		}

		/// <summary>
		/// Each run byte holds the tile value in its low nibble and a repeat count in its high
		/// nibble, so 0x32 yields 2, 2, 2.
		/// </summary>
		private IEnumerable<byte> Decompress(byte[] data)
		{
			int index = 0;

			while (index < data.Length)
			{
				byte run = data[index++];

				byte type = (byte)(run & 0x0F);
				byte count = (byte)(run >> 4);

				// A zero high nibble means the next byte holds the count, which allows runs of up
				// to 255; 0x05 followed by 0x14 yields twenty 5s.
				if (count == 0)
					count = data[index++];

				for (int i = 0; i < count; i++)
				{
					yield return type;
				}
			}
		}

		private int akbpIndex;
		private int bnvId;
		private int akbaIndexStart, akbaIndexEnd;
		private int akvaChild, akvaSibling;
		private int xGridTiles, zGridTiles;
		private int xGridOrigin, zGridOrigin;
		private int ofsGridData, lenGridData;
		private byte[] gridData;
		private byte[,] uncompressedGrid;
		private float gridTileSize;
		private BoundingBox boundingBox;
		private int bnvId2;
		private AKVAFlags flags;
		private Plane floor;
		private float height;
		private InstanceFile file;
	}
}

/*
 * The packed 32-bit values of an octtree leaf (OTLF).
 * A quad or room range: the start index in the upper 24 bits, the length in the low 8 bits.
 * A position and size: the size is 1 << (bits 27-31); bits 18-26, 9-17 and 0-8 hold the leaf's
 * maximum X, Y and Z corner in steps of 16 within the root cube from -4096 to 4096, as
 * (corner + 4096) / 16 - 1.
 */
namespace Syvara.Files
{
	public struct PackedQuadRange
	{
		public PackedQuadRange(uint value)
		{
			this.value = value;
		}

		public int Start { get { return (int)(this.value >> 8); } }
		public int Length { get { return (int)(this.value & 0xff); } }
		public int End { get { return Start + Length; } }

		private uint value;
	}

	public struct PackedBnvRange
	{
		public PackedBnvRange(uint value)
		{
			this.value = value;
		}

		private uint value;
	}

	public struct PackedPositionSize
	{
		public PackedPositionSize(uint value)
		{
			this.value = value;
		}

		public int MaxX { get { return Corner(18); } }
		public int MaxY { get { return Corner(9); } }
		public int MaxZ { get { return Corner(0); } }
		public int Size { get { return 1 << (int)(this.value >> 27); } }

		private int Corner(int shift)
		{
			return (int)((this.value >> shift) & 0x1ff) * 16 + 16 - 4096;
		}

		private uint value;
	}
}

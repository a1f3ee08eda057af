/*
 * Fixed-size set of flags packed 32 to an int.
 */
namespace Syvara.Browser.Views.Utils
{
	struct BitVector
	{
		int[] bits;

		public BitVector(int length)
		{
			bits = new int[(length + 31) / 32];
		}

		public void Clear()
		{
			System.Array.Clear(bits, 0, bits.Length);
		}

		public bool this[int index]
		{
			get
			{
				// Index 37 reads bit 5 of word 1; a length of 33 allocates two words.
				return (bits[index / 32] & (1 << (index % 32))) != 0;
			}
			set
			{
				int mask = 1 << (index % 32);
				index /= 32;
				bits[index] = value ? bits[index] | mask : bits[index] & ~mask;
			}
		}
	}
}

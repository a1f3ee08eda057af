/*
 * Fills each slot of the base-sized element array with one TXMP instance, read in order.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Syvara.Files
{
	public class TRMAInstance : ShortArrayInstance<TXMPInstance>
	{
		internal TRMAInstance(FileReader reader) : base(reader)
		{
			for (int i = 0; i < this.elements.Length; i++) 
				this.elements[i] = reader.ReadInstance<TXMPInstance>();
		}
	}
}

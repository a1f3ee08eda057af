/*
 * Fills each slot of the base-sized element array with one M3GM instance, read in order.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Syvara.Files
{
	public class TRGAInstance : ShortArrayInstance<M3GMInstance>
	{
		internal TRGAInstance(FileReader reader) : base(reader)
		{
			for (int i = 0; i < this.elements.Length; i++) 
				this.elements[i] = reader.ReadInstance<M3GMInstance>();
		}
	}
}

/*
 * Skips 22 dead bytes, then reads a 16-bit count and that many Vector3 elements.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Syvara.Files
{
	public class TRTAInstance : ArrayInstance<Vector3>
	{
		internal TRTAInstance(FileReader reader) : base(reader)
		{
			reader.SkipDead(22);
			this.elements = reader.ReadVector3Array(reader.ReadInt16());
		}
	}
}

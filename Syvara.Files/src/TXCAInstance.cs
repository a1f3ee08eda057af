/*
 * Skips 20 dead bytes, then reads an Int32 count and that many Vector2 elements.
 */
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
	public class TXCAInstance : ArrayInstance<Vector2>
	{
		internal TXCAInstance(FileReader reader) : base(reader)
		{
			reader.SkipDead(20);
			this.elements = reader.ReadVector2Array(reader.ReadInt32());
		}
	}
}

/*
 * The texture of each of a level's quads: one index into the level's texture list per quad.
 */
namespace Syvara.Files
{
	public class AGQRInstance : LongArrayInstance<int>
	{
		internal AGQRInstance(FileReader reader) : base(reader)
		{
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = reader.ReadInt32();
			}
		}
	}
}

/*
 * Reads an array through the short-count base; each element consumes six 16-bit values, two floats
 * and a 64-byte string, 84 bytes in all.
 */
namespace Syvara.Files
{
	public class AITRInstance : ShortArrayInstance<AITRElement>
	{
		internal AITRInstance(FileReader reader)
			: base(reader)
		{
			for (int i = 0; i < this.elements.Length; i++)
			{
				elements[i] = new AITRElement(reader);
			}
		}
	}

	public class AITRElement
	{
		internal AITRElement(FileReader reader)
		{
			reader.ReadInt16();
			reader.ReadInt16();
			reader.ReadInt16();
			reader.ReadInt16();
			reader.ReadInt16();
			reader.ReadInt16();
			reader.ReadSingle();
			reader.ReadSingle();
			reader.ReadString(64);
		}
	}
}

/*
 * The doors of a level: one quad index per door.
 */
namespace Syvara.Files
{
	public class AKDAInstance : LongArrayInstance<int>
	{
		internal AKDAInstance(FileReader reader) : base(reader)
		{
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = reader.ReadInt32();
			}
		}
	}
}

/*
 * The rooms of a level, one AKVAElement each.
 */
using System;

namespace Syvara.Files
{
	public class AKVAInstance : LongArrayInstance<AKVAElement>
	{
		internal AKVAInstance(FileReader reader) : base(reader)
		{
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = new AKVAElement(reader);
			}
		}
	}

	[Flags]
	public enum AKVAFlags
	{
		// The room's floor is a plane that its points lie on.
		Horizontal = 1
	}
}

/*
 * Fills a short-count array with TRAS instances, each read with ReadInstance in file order.
 */
namespace Syvara.Files
{
	public class TRSCInstance : ShortArrayInstance<TRASInstance>
	{
		internal TRSCInstance(FileReader reader)
			: base(reader)
		{
			for (int i = 0; i < this.elements.Length; i++)
			{
				this.elements[i] = reader.ReadInstance<TRASInstance>();
			}
		}
	}
}

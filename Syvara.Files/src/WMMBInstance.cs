/*
 * Fills a long-count array with menu instances, each read with ReadInstance in file order.
 */
namespace Syvara.Files
{
	public class WMMBInstance : LongArrayInstance<WMM_Instance>
	{
		internal WMMBInstance(FileReader reader)
			: base(reader)
		{
			for (int i = 0; i < this.elements.Length; i++)
			{
				this.elements[i] = reader.ReadInstance<WMM_Instance>();
			}
		}
	}
}

/*
 * Reads a fixed array of five TRCM instances as its elements.
 */
namespace Syvara.Files
{
	public class TRBSInstance : ArrayInstance<TRCMInstance>
	{
		internal TRBSInstance(FileReader reader) : base(reader)
		{
			this.elements = reader.ReadInstanceArray<TRCMInstance>(5);
		}
	}
}

/*
 * Fills the element array with exactly 19 Mtrl instances, read in sequence.
 */
namespace Syvara.Files
{
	public class CBPMInstance : ArrayInstance<MtrlInstance>
	{
		internal CBPMInstance(FileReader reader)
			: base(reader)
		{
			this.elements = reader.ReadInstanceArray<MtrlInstance>(19);
		}
	}
}

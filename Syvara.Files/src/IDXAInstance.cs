/*
 * A list of indices, such as a model's triangle strips (a set sign bit begins a new strip).
 */
namespace Syvara.Files
{
	public class IDXAInstance : ArrayInstance<int>
	{
		internal IDXAInstance(FileReader reader) : base(reader)
		{
			reader.SkipDead(20);
			this.elements = reader.ReadInt32Array(reader.ReadInt32());
		}
	}
}

/*
 * Holds a single link to an IGPA page, and Page returns the linked Instance.
 */
namespace Syvara.Files
{
	public class TxtCInstance : Instance
	{
		internal TxtCInstance(FileReader reader)
			: base(reader)
		{
			this.page = reader.ReadInstanceLink<IGPAInstance>();
		}

		public IGPAInstance Page { get { return this.page.Instance; } }

		private InstanceLink<IGPAInstance> page;
	}
}

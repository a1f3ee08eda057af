/*
 * Reads two links in order, one to a weapon class and one to an IGPG page, and WeaponClass and
 * Page return their linked instances.
 */
namespace Syvara.Files
{
	public class WPgeInstance : Instance
	{
		internal WPgeInstance(FileReader reader)
			: base(reader)
		{
			this.weaponClass = reader.ReadInstanceLink<ONWCInstance>();
			this.page = reader.ReadInstanceLink<IGPGInstance>();
		}

		public ONWCInstance WeaponClass { get { return weaponClass.Instance; } }
		public IGPGInstance Page { get { return this.page.Instance; } }

		private InstanceLink<ONWCInstance> weaponClass;
		private InstanceLink<IGPGInstance> page;
	}
}

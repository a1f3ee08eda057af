/*
 * A level: its environment, its objects and its sky.
 */
namespace Syvara.Files
{
	public class ONLVInstance : Instance
	{
		/// <summary>
		/// Three links follow the header in the order environment, objects, sky. The properties
		/// below resolve them only when read.
		/// </summary>
		internal ONLVInstance(FileReader reader) : base(reader)
		{
			this.akev = reader.ReadInstanceLink<AKEVInstance>();
			this.oboa = reader.ReadInstanceLink<OBOAInstance>();
			this.onsk = reader.ReadInstanceLink<ONSKInstance>();
		}

		/// <summary>
		/// Each property returns null when its stored reference was empty.
		/// </summary>
		public AKEVInstance AKEV { get { return this.akev.Instance; } }
		public OBOAInstance OBOA { get { return this.oboa.Instance; } }
		public ONSKInstance ONSK { get { return this.onsk.Instance; } }

		private InstanceLink<AKEVInstance> akev;
		private InstanceLink<OBOAInstance> oboa;
		private InstanceLink<ONSKInstance> onsk;
	}
}

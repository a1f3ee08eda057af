/*
 * A level's octtree: its interior nodes, its leaves, the quadtrees inside the leaves and the list
 * of quads that the leaves index.
 */
namespace Syvara.Files
{
	public class AKOTInstance : Instance
	{
		internal AKOTInstance(FileReader reader) : base(reader)
		{
			this.otit = reader.ReadInstanceLink<OTITInstance>();
			this.otlf = reader.ReadInstanceLink<OTLFInstance>();
			this.qtna = reader.ReadInstanceLink<QTNAInstance>();
			this.idxa = reader.ReadInstanceLink<IDXAInstance>();
		}

		public OTITInstance Nodes { get { return this.otit.Instance; } }
		public OTLFInstance Leafs { get { return this.otlf.Instance; } }
		public QTNAInstance QuadtreeNodes { get { return this.qtna.Instance; } }
		public IDXAInstance QuadList { get { return this.idxa.Instance; } }

		private InstanceLink<OTITInstance> otit;
		private InstanceLink<OTLFInstance> otlf;
		private InstanceLink<QTNAInstance> qtna;
		private InstanceLink<IDXAInstance> idxa;
	}
}

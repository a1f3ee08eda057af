/*
 * A level's environment: links to the fourteen parts that hold its geometry, textures, rooms and
 * search trees.
 */
namespace Syvara.Files
{
	/// <summary>
	/// Each property on this class follows its link only when it is read, so loading an environment
	/// record reads none of the fourteen linked records.
	/// </summary>
	public class AKEVInstance : Instance
	{
		/// <summary>
		/// The base constructor has already consumed the 8-byte header, so these reads start at the
		/// record's first own field. Each call consumes the next stored reference, so this order
		/// must match the order on disk. Reordering two reads of different types would attach a
		/// reference to the wrong field and fail at the cast when that property is read.
		/// </summary>
		internal AKEVInstance(FileReader reader) : base(reader)
		{
			this.pnta = reader.ReadInstanceLink<PNTAInstance>();
			this.plea = reader.ReadInstanceLink<PLEAInstance>();
			this.txca = reader.ReadInstanceLink<TXCAInstance>();
			this.agqg = reader.ReadInstanceLink<AGQGInstance>();
			this.agqc = reader.ReadInstanceLink<AGQCInstance>();
			this.agdb = reader.ReadInstanceLink<AGDBInstance>();
			this.txma = reader.ReadInstanceLink<TXMAInstance>();
			this.idxa = reader.ReadInstanceLink<IDXAInstance>();
			this.abna = reader.ReadInstanceLink<ABNAInstance>();
			this.akva = reader.ReadInstanceLink<AKVAInstance>();
			this.akba = reader.ReadInstanceLink<AKBAInstance>();
			this.akaa = reader.ReadInstanceLink<AKAAInstance>();
			this.akbp = reader.ReadInstanceLink<AKBPInstance>();
			this.akot = reader.ReadInstanceLink<AKOTInstance>();
		}

		/// <summary>
		/// Each getter returns null when its stored reference was empty. Otherwise it returns the
		/// linked record, parsed on the first call and returned from the descriptor's cache
		/// afterwards, so repeated reads return the same object.
		/// </summary>
		public PNTAInstance Points { get { return this.pnta.Instance; } }
		public PLEAInstance Planes { get { return this.plea.Instance; } }
		public TXCAInstance TexCoords { get { return this.txca.Instance; } }
		public AGQGInstance Quads { get { return this.agqg.Instance; } }
		public AGQCInstance QuadCollision { get { return this.agqc.Instance; } }
		public AGDBInstance Debug { get { return this.agdb.Instance; } }
		public TXMAInstance Textures { get { return this.txma.Instance; } }
		public IDXAInstance QuadTextures { get { return this.idxa.Instance; } }
		public ABNAInstance AlphaBspTree { get { return this.abna.Instance; } }
		public AKVAInstance Rooms { get { return this.akva.Instance; } }
		public AKBAInstance RoomSides { get { return this.akba.Instance; } }
		public AKAAInstance RoomAdjacencies { get { return this.akaa.Instance; } }
		public AKBPInstance RoomBspTrees { get { return this.akbp.Instance; } }
		public AKOTInstance Octtree { get { return this.akot.Instance; } }

		/// <summary>
		/// InstanceLink is a struct, so a field holds no descriptor until the constructor assigns
		/// it, and the matching property returns null.
		/// </summary>
		private InstanceLink<PNTAInstance> pnta;
		private InstanceLink<PLEAInstance> plea;
		private InstanceLink<TXCAInstance> txca;
		private InstanceLink<AGQGInstance> agqg;
		private InstanceLink<AGQCInstance> agqc;
		private InstanceLink<AGDBInstance> agdb;
		private InstanceLink<TXMAInstance> txma;
		private InstanceLink<IDXAInstance> idxa;
		private InstanceLink<ABNAInstance> abna;
		private InstanceLink<AKVAInstance> akva;
		private InstanceLink<AKBAInstance> akba;
		private InstanceLink<AKAAInstance> akaa;
		private InstanceLink<AKBPInstance> akbp;
		private InstanceLink<AKOTInstance> akot;
	}
}

/*
 * Reads a position vector, a direction vector, a link to M3GM geometry and its 32-bit gunk flags,
 * in that order. Geometry returns the linked Instance, and GeometryFlags returns the stored flags.
 */
namespace Syvara.Files
{
	public class TRGEInstance : Instance
	{
		internal TRGEInstance(FileReader reader)
			: base(reader)
		{
			this.position = reader.ReadVector3();
			this.direction = reader.ReadVector3();
			this.geometry = reader.ReadInstanceLink<M3GMInstance>();
			this.gunkFlags = (AGQGFlags)reader.ReadInt32();
		}

		public Microsoft.Xna.Framework.Vector3 Position { get { return this.position; } }
		public Microsoft.Xna.Framework.Vector3 Direction { get { return direction; } }
		public M3GMInstance Geometry { get { return this.geometry.Instance; } }
		public AGQGFlags GeometryFlags { get { return this.gunkFlags; } }

		private Microsoft.Xna.Framework.Vector3 position;
		private Microsoft.Xna.Framework.Vector3 direction;
		private InstanceLink<M3GMInstance> geometry;
		private AGQGFlags gunkFlags;
	}
}

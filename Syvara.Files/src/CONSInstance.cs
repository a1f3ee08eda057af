/*
 * Reads a console placement record: flags, position, orientation, links to console and screen
 * geometry, screen flags and three fixed-width texture names. Geometry is kept as InstanceLink
 * values, and ConsoleGeometry and ScreenGeometry return each link's Instance.
 */
using System;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
	public class CONSInstance : Instance
	{
		internal CONSInstance(FileReader reader)
			: base(reader)
		{
			this.flags = (CONSFlags)reader.ReadInt32();
			this.position = reader.ReadVector3();
			this.orientation = reader.ReadVector3();
			this.console = reader.ReadInstanceLink<OFGAInstance>();
			this.screen = reader.ReadInstanceLink<M3GMInstance>();
			this.screenFlags = (AGQGFlags)reader.ReadInt32();
			// Each texture name occupies 32 bytes, stored in the order inactive, active, used,
			// which differs from the order of the properties.
			this.inactiveTextureName = reader.ReadString(32);
			this.activeTextureName = reader.ReadString(32);
			this.usedTextureName = reader.ReadString(32);
		}

		public CONSFlags Flags { get { return this.flags; } }
		public AGQGFlags ScreenFlags { get { return this.screenFlags; } }
		public Vector3 Position { get { return this.position; } }
		public Vector3 Orientation { get { return this.orientation; } }
		public OFGAInstance ConsoleGeometry { get { return this.console.Instance; } }
		public M3GMInstance ScreenGeometry { get { return this.screen.Instance; } }
		public string ActiveTextureName { get { return this.activeTextureName; } }
		public string InactiveTextureName { get { return this.inactiveTextureName; } }
		public string UsedTextureName { get { return this.usedTextureName; } }

		private CONSFlags flags;
		private Vector3 position;
		private Vector3 orientation;
		private InstanceLink<OFGAInstance> console;
		private InstanceLink<M3GMInstance> screen;
		private AGQGFlags screenFlags;
		private string inactiveTextureName;
		private string activeTextureName;
		private string usedTextureName;
	}
}

/*
 * Reads a turret definition: two 32-byte names, nine unsigned 16-bit settings, an aiming speed,
 * linked geometry with gunk flags for the base, turret and barrel, and then the turret and barrel
 * positions. Each geometry link is stored as an InstanceLink, and its property returns the linked
 * Instance.
 */
using System;

namespace Syvara.Files
{
	public class TURRInstance : Instance
	{
		internal TURRInstance(FileReader reader)
			: base(reader)
		{
			this.name = reader.ReadString(32);
			this.baseName = reader.ReadString(32);
			// These values are read as unsigned 16-bit, so values from 32768 to 65535 stay
			// positive when widened to int; 0xFFFF becomes 65535.
			this.flags = reader.ReadUInt16();
			this.freeTime = reader.ReadUInt16();
			this.reloadTime = reader.ReadUInt16();
			this.barrelCount = reader.ReadUInt16();
			this.recoilAnimType = reader.ReadUInt16();
			this.reloadAnimType = reader.ReadUInt16();
			this.maxAmmo = reader.ReadUInt16();
			this.attachmentCount = reader.ReadUInt16();
			this.shooterCount = reader.ReadUInt16();

			// Two bytes are skipped after the nine 16-bit fields, which make 18 bytes, so the
			// aiming-speed float starts at its stored offset.
			reader.SkipDead(2);

			this.aimingSpeed = reader.ReadSingle();
			this.baseGeometry = reader.ReadInstanceLink<M3GMInstance>();
			// The base has an extra link read here, between its geometry and its flags, and
			// removing this read would shift every later field.
			this.baseLightSource = reader.ReadInstanceLink<OBLSInstance>();
			this.baseGunkFlags = (AGQGFlags)reader.ReadInt32();

			// The turret and barrel follow the base pattern without the extra link: a geometry
			// link, then 32-bit gunk flags.
			this.turretGeometry = reader.ReadInstanceLink<M3GMInstance>();
			this.turretGunkFlags = (AGQGFlags)reader.ReadInt32();

			this.barrelGeometry = reader.ReadInstanceLink<M3GMInstance>();
			this.barrelGunkFlags = (AGQGFlags)reader.ReadInt32();

			this.turretPosition = reader.ReadVector3();
			this.barrelPosition = reader.ReadVector3();
		}

		public string TurretName { get { return this.name; } }
		public string BaseName { get { return this.baseName; } }

		public int Flags { get { return this.flags; } }
		public int FreeTime { get { return this.freeTime; } }
		public int ReloadTime { get { return this.reloadTime; } }
		public int MaxAmmo { get { return this.maxAmmo; } }

		public int RecoilAnimType { get { return this.recoilAnimType; } }
		public int ReloadAnimType { get { return this.reloadAnimType; } }

		public int BarrelCount { get { return this.barrelCount; } }
		public int ShooterCount { get { return this.shooterCount; } }
		public int AttachmentCount { get { return this.attachmentCount; } }

		public M3GMInstance BaseGeometry { get { return this.baseGeometry.Instance; } }
		public AGQGFlags BaseGunkFlags { get { return this.baseGunkFlags; } }

		public M3GMInstance TurretGeometry { get { return this.turretGeometry.Instance; } }
		public Microsoft.Xna.Framework.Vector3 TurretPosition { get { return this.turretPosition; } }
		public AGQGFlags TurretGunkFlags { get { return this.turretGunkFlags; } }

		public M3GMInstance BarrelGeometry { get { return this.barrelGeometry.Instance; } }
		public Microsoft.Xna.Framework.Vector3 BarrelPosition { get { return this.barrelPosition; } }
		public AGQGFlags BarrelGunkFlags { get { return this.barrelGunkFlags; } }

		private string name;
		private string baseName;
		private int flags;
		private int freeTime;
		private int reloadTime;
		private int barrelCount;
		private int recoilAnimType;
		private int reloadAnimType;
		private int maxAmmo;
		private int attachmentCount;
		private int shooterCount;
		private float aimingSpeed;

		private InstanceLink<M3GMInstance> baseGeometry;
		private InstanceLink<OBLSInstance> baseLightSource;
		private AGQGFlags baseGunkFlags;

		private InstanceLink<M3GMInstance> turretGeometry;
		private AGQGFlags turretGunkFlags;

		private InstanceLink<M3GMInstance> barrelGeometry;
		private AGQGFlags barrelGunkFlags;

		private Microsoft.Xna.Framework.Vector3 turretPosition;
		private Microsoft.Xna.Framework.Vector3 barrelPosition;
	}
}

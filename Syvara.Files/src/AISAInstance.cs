/*
 * Reads a list of AI character setups, each a fixed-size record holding a name, script and team
 * identifiers, flags, links to a character class and a weapon class, the names of scripts for
 * events, and ammunition and drop counts. The instance constructor lets its base create the
 * element array, then builds one AISAElement per slot from the same reader, so the elements are
 * read back to back.
 */
using System;
using System.ComponentModel;

namespace Syvara.Files
{
	public class AISAInstance : ShortArrayInstance<AISAElement>
	{
		internal AISAInstance(FileReader reader)
			: base(reader)
		{
			for (int i = 0; i < this.elements.Length; i++)
			{
				elements[i] = new AISAElement(reader);
			}
		}
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AISAElement
	{
		/// <summary>
		/// Every string is a 32-byte field, and the identifiers, ammo and drop counts are 16-bit
		/// values widened to int; changing any read width or order misaligns all later fields and
		/// the next element.
		/// </summary>
		internal AISAElement(FileReader reader)
		{
			this.name = reader.ReadString(32);
			this.scriptId = reader.ReadInt16();
			this.flagId = reader.ReadInt16();
			this.flags = (AISAFlag)reader.ReadInt16();
			this.teamId = reader.ReadInt16();
			// Class links are held as InstanceLink values, and CharacterClass and WeaponClass
			// return the linked Instance.
			this.characterClass = reader.ReadInstanceLink<ONCCInstance>();
			this.dieVariable = reader.ReadString(32);
			this.executedScripts = reader.ReadInt32();
			this.spawnScript = reader.ReadString(32);
			this.dieScript = reader.ReadString(32);
			this.awareScript = reader.ReadString(32);
			this.alarmScript = reader.ReadString(32);
			this.hitScript = reader.ReadString(32);
			this.lowHealthScript = reader.ReadString(32);
			this.lowAmmoScript = reader.ReadString(32);
			this.noPathScript = reader.ReadString(32);
			this.weaponClass = reader.ReadInstanceLink<ONWCInstance>();
			this.ammo = reader.ReadInt16();
			this.droppedAmmo = reader.ReadInt16();
			this.droppedClips = reader.ReadInt16();
			this.droppedHypos = reader.ReadInt16();
			this.droppedCells = reader.ReadInt16();
			// The last two bytes are skipped to finish the record, so the next element's name
			// starts where the loop expects.
			reader.SkipUnknown(2);
		}

		public string Name { get { return this.name; } }
		public int ScriptId { get { return this.scriptId; } }
		public AISAFlag Flags { get { return this.flags; } }
		public int TeamId { get { return this.teamId; } }
		public int FlagId { get { return this.flagId; } }
		public ONCCInstance CharacterClass { get { return this.characterClass.Instance; } }
		public ONWCInstance WeaponClass { get { return this.weaponClass.Instance; } }
		public int Ammo { get { return this.ammo; } }

		/// <summary>
		/// The Script category groups the script names under one heading when they are shown in a
		/// property grid.
		/// </summary>
		[Category("Script")]
		public string DieVariable { get { return this.dieVariable; } }

		[Category("Script")]
		public string SpawnScript { get { return this.spawnScript; } }

		[Category("Script")]
		public string DieScript { get { return this.dieScript; } }

		[Category("Script")]
		public string AwareScript { get { return this.awareScript; } }

		[Category("Script")]
		public string HitScript { get { return this.hitScript; } }

		[Category("Script")]
		public string LowHealthScript { get { return this.lowHealthScript; } }

		[Category("Script")]
		public string LowAmmoScript { get { return this.lowAmmoScript; } }

		public int DroppedAmmo { get { return this.droppedAmmo;  } }
		public int DroppedClips { get { return this.droppedClips; } }
		public int DroppedHypos { get { return this.droppedHypos; } }
		public int DroppedCells { get { return this.droppedCells; } }

		private string name;
		private int scriptId;
		private AISAFlag flags;
		private int teamId;
		private int flagId;
		private InstanceLink<ONCCInstance> characterClass;
		private string dieVariable;
		private int executedScripts;
		private string spawnScript;
		private string dieScript;
		private string awareScript;
		private string alarmScript;
		private string hitScript;
		private string lowHealthScript;
		private string lowAmmoScript;
		private string noPathScript;
		private InstanceLink<ONWCInstance> weaponClass;
		private int ammo;
		private int droppedAmmo;
		private int droppedClips;
		private int droppedHypos;
		private int droppedCells;
	}
}

/*
 * Reads a fixed-layout record. After skipping unused and dead bytes, it takes a 16-bit bone count,
 * a 64-wide name and three instance links in order. The Geometry, Translations and Tree properties
 * return the instances those links resolve to.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Syvara.Files
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRCMInstance : Instance
	{
		int boneCount;
		string name;
		
		InstanceLink<TRGAInstance> trga;
		InstanceLink<TRTAInstance> trta;
		InstanceLink<TRIAInstance> tria;

		internal TRCMInstance(FileReader reader) : base(reader)
		{
			reader.SkipUnused(4);
			this.boneCount = reader.ReadInt16();
			reader.SkipDead(2);
			this.name = reader.ReadString(64);
			reader.SkipUnused(12);

			this.trga = reader.ReadInstanceLink<TRGAInstance>();
			this.trta = reader.ReadInstanceLink<TRTAInstance>();
			this.tria = reader.ReadInstanceLink<TRIAInstance>();
		}

		public TRGAInstance Geometry
		{
			get { return this.trga.Instance; }
		}

		public TRTAInstance Translations
		{
			get { return this.trta.Instance; }
		}

		public TRIAInstance Tree
		{
			get { return this.tria.Instance; }
		}
	}
}

/*
 * A character class: links to its variant, its body set (the body at five levels of detail) and
 * the textures of the body parts.
 */
using System.ComponentModel;

namespace Syvara.Files
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ONCCInstance : Instance
	{
		InstanceLink<ONCVInstance> variant;
		InstanceLink<TRBSInstance> bodySet;
		InstanceLink<TRMAInstance> textures;

		internal ONCCInstance(FileReader reader) : base(reader)
		{
			this.variant = reader.ReadInstanceLink<ONCVInstance>();
			this.bodySet = reader.ReadInstanceLink<TRBSInstance>();
			this.textures = reader.ReadInstanceLink<TRMAInstance>();
		}

		public ONCVInstance Variant
		{
			get { return this.variant.Instance; }
		}

		public TRBSInstance BodySet
		{
			get { return this.bodySet.Instance; }
		}

		public TRMAInstance Textures
		{
			get { return this.textures.Instance; }
		}
	}
}

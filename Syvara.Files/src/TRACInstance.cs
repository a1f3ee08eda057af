/*
 * An animation collection: a link to the parent collection it extends, then a 32-bit count of
 * elements, each a link to an animation.
 */
using System.ComponentModel;

namespace Syvara.Files
{
	public class TRACInstance : ArrayInstance<TRACElement>
	{
		InstanceLink<TRACInstance> parent;

		internal TRACInstance(FileReader reader) : base(reader)
		{
			reader.SkipDead(16);
			this.parent = reader.ReadInstanceLink<TRACInstance>();
			this.elements = new TRACElement[reader.ReadInt32()];

			for (int i = 0; i < this.elements.Length; i++)
				this.elements[i] = new TRACElement(reader);
		}

		public TRACInstance Parent
		{
			get { return this.parent.Instance; }
		}
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRACElement
	{
		InstanceLink<TRAMInstance> tram;

		internal TRACElement(FileReader reader)
		{
			this.tram = reader.ReadInstanceLink<TRAMInstance>();
		}

		public TRAMInstance TRAM
		{
			get { return this.tram.Instance; }
		}
	}
}

/*
 * A trigger class: the colour of its beam, the beam's on and off times in 1/60 s, a link to its
 * base geometry and one to its emitter.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TRIGInstance : Instance
	{
		Color color;
		int timeOn;
		int timeOff;
		InstanceLink<M3GMInstance> baseGeometry;
		InstanceLink<TRGEInstance> emitter;

		internal TRIGInstance(FileReader reader) : base(reader)
		{
			this.color = reader.ReadColorRgb();
			this.timeOn = reader.ReadInt16();
			this.timeOff = reader.ReadInt16();
			this.baseGeometry = reader.ReadInstanceLink<M3GMInstance>();
			this.emitter = reader.ReadInstanceLink<TRGEInstance>();
		}

		public Color Color
		{
			get { return this.color; }
		}

		public int TimeOn
		{
			get { return this.timeOn; }
		}

		public int TimeOff
		{
			get { return this.timeOff; }
		}

		public M3GMInstance BaseGeometry
		{
			get { return this.baseGeometry.Instance; }
		}

		public TRGEInstance Emitter
		{
			get { return this.emitter.Instance; }
		}
	}
}

/*
 * A light source attached to a geometry: its colour and intensity.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class OBLSInstance : Instance
	{
		Color color;
		float intensity;

		internal OBLSInstance(FileReader reader) : base(reader)
		{
			this.color = reader.ReadColorRgb();
			this.intensity = reader.ReadSingle();
		}

		public Color Color
		{
			get { return this.color; }
		}

		public float Intensity
		{
			get { return this.intensity; }
		}
	}
}

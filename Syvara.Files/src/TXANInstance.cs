/*
 * Keeps a 16-bit speed after 12 dead bytes. It then discards two 16-bit values and two dead bytes,
 * reads an Int32 count, and reads that many TXMP instances in order.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TXANInstance : ArrayInstance<TXMPInstance>
	{
		short speed;

		internal TXANInstance(FileReader reader)
			: base(reader)
		{
			reader.SkipDead(12);
			this.speed = reader.ReadInt16();
			reader.ReadInt16();
			reader.ReadInt16();
			reader.SkipDead(2);

			this.elements = new TXMPInstance[reader.ReadInt32()];
			for (int i = 0; i < this.elements.Length; i++)
				this.elements[i] = reader.ReadInstance<TXMPInstance>();
		}

		public int Speed
		{
			get { return this.speed; }
		}
	}
}

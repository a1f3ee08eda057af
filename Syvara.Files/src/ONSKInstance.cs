/*
 * A level's sky box: the six textures of its sides.
 */
namespace Syvara.Files
{
	public class ONSKInstance : Instance
	{
		internal ONSKInstance(FileReader reader) : base(reader)
		{
			// The six links are read as one block in the order top, bottom, left, right, front,
			// back, which the getters below index as 0 to 5.
			this.sides = reader.ReadInstanceLinkArray<TXMPInstance>(6);
		}

		/// <summary>
		/// A side with no stored texture returns null, not an empty texture.
		/// </summary>
		public TXMPInstance Top { get { return this.sides[0].Instance; } }
		public TXMPInstance Bottom { get { return this.sides[1].Instance; } }
		public TXMPInstance Left { get { return this.sides[2].Instance; } }
		public TXMPInstance Right { get { return this.sides[3].Instance; } }
		public TXMPInstance Front { get { return this.sides[4].Instance; } }
		public TXMPInstance Back { get { return this.sides[5].Instance; } }

		private InstanceLink<TXMPInstance>[] sides;
	}
}

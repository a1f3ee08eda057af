/*
 * A list of points, with the box that holds them all.
 */
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
	public class PNTAInstance : ArrayInstance<Vector3>
	{
		internal PNTAInstance(FileReader reader) : base(reader)
		{
			reader.SkipDead(20);
			this.elements = reader.ReadVector3Array(reader.ReadInt32());
			this.boundingBox = BoundingBox.CreateFromPoints(this.elements);
		}

		public BoundingBox BoundingBox { get { return this.boundingBox; } }

		private BoundingBox boundingBox;
	}
}

/*
 * An extent: a bounding box.
 */
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
	public class TREXInstance : Instance
	{
		BoundingBox extent;

		internal TREXInstance(FileReader reader) : base(reader)
		{
			this.extent = reader.ReadBoundingBox();
		}

		public BoundingBox Extent
		{
			get { return this.extent; }
		}
	}
}

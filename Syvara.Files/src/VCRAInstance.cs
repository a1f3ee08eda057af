/*
 * A list of vectors, such as the normals of a model's points or faces.
 */
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
	public class VCRAInstance : ArrayInstance<Vector3>
	{
		internal VCRAInstance(FileReader reader) : base(reader)
		{
			reader.SkipDead(20);
			this.elements = reader.ReadVector3Array(reader.ReadInt32());
		}
	}
}

/*
 * Vertex layouts for geometry drawn with a base pose.
 */
using Microsoft.Xna.Framework;

namespace Syvara.Files.Binary
{
	public static class VertexDeclarations
	{
		public struct M3GMVertexWithBasePose
		{
			public Vector3 Position;
			public Vector3 BasePosition;
			public Vector3 Normal;
			public Vector2 TextureCoordinate;
		}
	}
}

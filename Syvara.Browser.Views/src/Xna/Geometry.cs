/*
 * Holds one drawable slice of shared vertex and index buffers, together with its textures and
 * per-frame transforms, and draws it with GenericEffect. Draw picks the plain or
 * environment-mapped technique, sets blending, textures and the frame's world matrix, applies the
 * pass and issues an indexed draw. The buffers must already be bound on the device.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Syvara.Files;

namespace Syvara.Browser.Views.Xna
{
	internal class Geometry
	{
		public M3GMInstance Source;
		public int VertexBase;
		public int VertexCount;
		public int StartIndex;
		public int PrimitiveCount;
		public Texture2D Texture;
        public Texture2D EnvTexture;
		public Matrix[] Transforms;
        public bool Transparent;

		public Geometry()
		{
			// One identity matrix by default, so only frame 0 is valid until Transforms is
			// replaced. Any other frame throws IndexOutOfRangeException.
			Transforms = new[] { Matrix.Identity };
		}

		public void Draw(GraphicsDevice device, GenericEffect effect, int frame)
		{
            if (EnvTexture == null)
            {
                effect.CurrentTechnique = effect.NormalTextureTechnique;
            }
            else
            {
                effect.CurrentTechnique = effect.NormalTextureEnvMapTechnique;
            }

            // Transparent geometry blends with non-premultiplied alpha; everything else
            // overwrites.
            device.BlendState = Transparent ? BlendState.NonPremultiplied : BlendState.Opaque;

			effect.Texture0 = Texture;
            effect.Texture1 = EnvTexture;
			effect.World = Transforms[frame];
			effect.CurrentTechnique.Passes[0].Apply();
			// VertexBase is added to every index. PrimitiveCount 4 reads 12 indices starting at
			// StartIndex.
			device.DrawIndexedPrimitives(PrimitiveType.TriangleList, VertexBase, 0, VertexCount, StartIndex, PrimitiveCount);
		}
	}
}

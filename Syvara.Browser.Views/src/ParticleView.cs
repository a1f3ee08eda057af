/*
 * Previews a particle class by drawing its texture on a square above a grid, stepping through
 * texture frames over time. Setting Instance reloads content. LoadContent builds the camera, the
 * quad buffers and, when an instance is set, the frame textures, which OnDraw then binds through
 * SetTexture. Particles flagged for UV animation get no textures, so only the grid is drawn for
 * them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Syvara.Browser.Views.Xna;
using Syvara.Files;
using Syvara.Particles;

using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace Syvara.Browser.Views
{
	class ParticleView : GraphicsView
	{
		BINAInstance instance;
		ParticleClass particle;
		TXMPInstance txmp;

		Texture2D[] textures;

		VertexBuffer quad;
		IndexBuffer quadIndices;

		Random rand = new Random();

		public ParticleView(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
		}

		/// <summary>
		/// Assigning the current instance again is ignored; any other value, null included, calls
		/// ReloadContent.
		/// </summary>
		public BINAInstance Instance
		{
			get
			{
				return instance;
			}
			set
			{
				if (instance == value)
					return;

				instance = value;
				ReloadContent();
			}
		}

		#region GraphicsView overrides

		protected override void LoadContent()
		{
			base.LoadContent();

			Camera.Position = new Vector3(0, 50, 0);
			Camera.Yaw = 180;
			Camera.Pitch = -90;

			// Unit square at y = 1 spanning -0.5..0.5 in X and Z; the four indices drawn as a
			// triangle strip make its two triangles.
			var quadData = new[]
			{
				new VertexPositionTexture(new Vector3(-0.5f, 1, -0.5f), new Vector2(0, 0)),
				new VertexPositionTexture(new Vector3(+0.5f, 1, -0.5f), new Vector2(1, 0)),
				new VertexPositionTexture(new Vector3(-0.5f, 1, +0.5f), new Vector2(0, 1)),
				new VertexPositionTexture(new Vector3(+0.5f, 1, +0.5f), new Vector2(1, 1)),
			};

			quad = CreateVertexBuffer(quadData);
			ushort[] quadIndices = { 0, 1, 2, 3 };
			this.quadIndices = CreateIndexBuffer(quadIndices);

			if (instance != null)
				LoadParticleClass();
		}

		void LoadParticleClass()
		{
			particle = instance.ParticleClass;

			var textureName = particle.Appearance.TextureName;
			// UV-animated particles leave txmp and textures null, which OnDraw checks before
			// drawing.
			if ((particle.Flags1 & ParticleClassFlags1.UVAnimation) != 0)
			{
				txmp = null;
				textures = null;
				return;
			}
			else
			{
				txmp = instance.File.GetInstance<TXMPInstance>(textureName);
			}

			if (txmp != null)
			{
				var frameCount = 1;
				if (txmp.Animation != null)
					frameCount = txmp.Animation.Count;

				// Frame 0 comes from txmp.Load and the rest from the animation entries, so a
				// four-frame animation fills slots 1 to 3 from Animation[1] to Animation[3].
				textures = new Texture2D[frameCount];
				textures[0] = txmp.Load(GraphicsDevice);

				for (int i = 1; i < frameCount; i++)
					textures[i] = txmp.Animation[i].Texture;
			}
		}

		protected override void UnloadContent()
		{
			base.UnloadContent();

			if (quad != null)
			{
				quad.Dispose();
				quad = null;
			}

			if (quadIndices != null)
			{
				quadIndices.Dispose();
				quadIndices = null;
			}

			if (textures != null)
			{
				foreach (var texture in textures)
					texture.Dispose();

				textures = null;
			}
		}

		protected override void OnDraw()
		{
			base.OnDraw();

			DrawGrid();

			if (textures != null)
			{
				if ((txmp.Flags & TXMPFlags.Additive) != 0)
					device.BlendState = BlendState.Additive;
				else
					device.BlendState = BlendState.AlphaBlend;

				// Depth testing and culling are off, so the quad draws over the grid from either
				// side; blending is set back to opaque afterwards.
				device.DepthStencilState = DepthStencilState.None;
				device.RasterizerState = RasterizerState.CullNone;

				device.SetVertexBuffer(quad);
				device.Indices = quadIndices;

				effect.CurrentTechnique = effect.TextureTechnique;
				effect.World = Matrix.CreateScale(10);
				effect.CurrentTechnique.Passes[0].Apply();

				SetTexture();

				device.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, 4 * 100, 0, 2);

				device.BlendState = BlendState.Opaque;
			}
		}

		void SetTexture()
		{
			var anim = txmp.Animation;
			if (anim == null)
			{
				device.Textures[0] = textures[0];
				return;
			}

			var frame = RealTimeFrame / anim.Speed;
			int i;
			if ((txmp.Flags & TXMPFlags.AnimRandom) != 0)
			{
				// Random animation picks a new frame on every draw, whatever the elapsed time.
				i = rand.Next(anim.Count);
			}
			else if ((txmp.Flags & TXMPFlags.Bidir) != 0)
			{
				// With 4 frames f is 7, so frame counts 0 to 6 give indices 0,1,2,3,3,2,1 before
				// wrapping.
				int f = anim.Count * 2 - 1;
				i = frame % f;
				if (i >= anim.Count)
					i = f - i;
			}
			else
			{
				i = frame % anim.Count;
			}

			device.Textures[0] = textures[i];
		}

		#endregion
	}
}

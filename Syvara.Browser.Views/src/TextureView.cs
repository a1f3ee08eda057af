/*
 * Shows one texture centred over a tiled checker background, with mouse-wheel zoom. When the
 * texture has an animation, its frames play in turn. Setting the instance reloads content.
 * LoadContent builds the frame list and the 2x2 background tile, and UnloadContent disposes both.
 * OnDraw first fills the view with the repeated tile through the effect, then draws the current
 * frame with a sprite batch. The blend mode comes from the texture's additive flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Syvara.Browser.Views.Xna;
using Syvara.Files;

namespace Syvara.Browser.Views
{
    class TextureView : GraphicsView, IInstanceView
    {
        TXMPInstance txmp;
        Texture2D background;
        /// <summary>
        /// The base texture comes first, then each non-null animation frame. Null means nothing is
        /// loaded.
        /// </summary>
        List<Texture2D> textures;
        /// <summary>
        /// The zoom factor is kept between 0.0625 and 16.
        /// </summary>
        float zoom = 1;

        public TextureView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {

        }

        public Instance Instance
        {
            get { return txmp; }
            set
            {
                txmp = (TXMPInstance)value;
                ReloadContent();
            }
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            if (txmp == null)
            {
                return;
            }

            textures = new List<Texture2D>();
            textures.Add(txmp.Load(GraphicsDevice));

            // Null animation entries are skipped, so the list can be shorter than the animation.
            if (txmp.Animation != null)
            {
                foreach (var item in txmp.Animation)
                {
                    if (item != null)
                    {
                        textures.Add(item.Texture);
                    }
                }

                // Half the animation speed is applied per texture, but never less than one. For
                // example, 4 textures at speed 6 give 12, and at speed 1 give 4.
                FrameCount = textures.Count * Math.Max(1, txmp.Animation.Speed / 2);
            }

            // The two distinct values sit on the diagonals, which makes a 2x2 checker tile.
            background = new Texture2D(GraphicsDevice, 2, 2);
            background.SetData(new[]
            {
                0x333333,
                0x444444,
                0x444444,
                0x333333,
            });
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();

            if (textures != null)
            {
                foreach (var texture in textures)
                {
                    texture.Dispose();
                }

                textures = null;
            }
            if (background != null)
            {
                background.Dispose();
                background = null;
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // Each 480 units of wheel delta changes the zoom by 1. For example, a delta of 120
            // from zoom 1 gives 1.25.
            float zoom = this.zoom + (e.Delta / 480f);

            if (zoom < 0.0625f)
            {
                zoom = 0.0625f;
            }
            else if (zoom > 16)
            {
                zoom = 16;
            }

            this.zoom = zoom;

            // Redraws at once so the new zoom shows without waiting for another update.
            Invalidate();
        }

        protected override void OnDraw()
        {
            base.OnDraw();

            if (textures == null)
            {
                return;
            }

            effect.CurrentTechnique = effect.Techniques["Screen"];
            // Maps pixel coordinates with y pointing down, so vertices below are given directly in
            // control pixels.
            effect.ViewProjection = Matrix.CreateOrthographicOffCenter(0, Width, Height, 0, -1, 1);
            effect.Color = Color.Red;
            effect.Texture0 = background;
            effect.CurrentTechnique.Passes[0].Apply();

            // Wrap sampling repeats the 2x2 tile across the quad. Point filtering keeps the texel
            // edges sharp.
            device.SamplerStates[0] = SamplerState.PointWrap;
            device.RasterizerState = RasterizerState.CullNone;
            device.DepthStencilState = DepthStencilState.None;

            // The UVs run to Width/16, so the tile repeats every 16 pixels and each texel covers
            // 8x8 pixels. For example, a 320-pixel-wide view shows 20 tiles across.
            device.DrawUserPrimitives(
                primitiveType: PrimitiveType.TriangleStrip,
                vertexData: new[]
                {
                    new VertexPositionColorTexture(new Vector3(0, 0, 0), Color.White, new Vector2(0, 0)),
                    new VertexPositionColorTexture(new Vector3(Width, 0, 0), Color.White, new Vector2(Width / 16f, 0)),
                    new VertexPositionColorTexture(new Vector3(0, Height, 0), Color.White, new Vector2(0, Height / 16f)),
                    new VertexPositionColorTexture(new Vector3(Width, Height, 0), Color.White, new Vector2(Width / 16f, Height / 16f)),
                },
                vertexOffset: 0,
                primitiveCount: 2);

            // Each texture stays on screen for two real-time frames, then the index cycles back to
            // the start.
            var texture = textures[(RealTimeFrame / 2) % textures.Count];
            var rect = new Rectangle(0, 0, (int)(texture.Width * zoom), (int)(texture.Height * zoom));

            // Centres the scaled texture. When it is larger than the view, the offset goes
            // negative and the texture is cropped evenly on both sides.
            rect.X = (Width - rect.Width) / 2;
            rect.Y = (Height - rect.Height) / 2;

            if ((txmp.Flags & TXMPFlags.Additive) != 0)
            {
                spriteBatch.Begin(
                    sortMode: SpriteSortMode.BackToFront,
                    blendState: BlendState.Additive,
                    samplerState: SamplerState.PointClamp,
                    depthStencilState: DepthStencilState.None,
                    rasterizerState: RasterizerState.CullNone);
            }
            else
            {
                spriteBatch.Begin(
                    sortMode: SpriteSortMode.BackToFront,
                    blendState: BlendState.AlphaBlend,
                    samplerState: SamplerState.PointClamp,
                    depthStencilState: DepthStencilState.None,
                    rasterizerState: RasterizerState.CullNone);
            }

            spriteBatch.Draw(
                texture: texture,
                destinationRectangle: rect,
                color: Color.White);

            spriteBatch.End();
        }
    }
}

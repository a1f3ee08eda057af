/*
 * Previews a font by packing the glyphs for character codes 32 to 255 into one 256x256 texture and
 * drawing it centred in the view. Setting Instance reloads content and rebuilds the texture.
 * UnloadContent disposes the texture and nulls the field, so OnDraw draws nothing until the next
 * load.
 */
using System;
using Syvara.Browser.Views.Xna;
using Syvara.Files;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Syvara.Browser.Views
{
    class FontView : GraphicsView, IInstanceView
    {
        public FontView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        TSFTInstance tsft;
        Texture2D fontTexture;

        public Instance Instance
        {
            get { return tsft; }
            set
            {
                // Any non-font value throws on this cast; null leaves the view empty because
                // LoadContent returns before building a texture.
                tsft = (TSFTInstance)value;
                ReloadContent();
            }
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            if (tsft == null)
                return;

            CreateFontTexture();
            // Requests a draw right away so the new texture shows without waiting for another
            // repaint.
            Draw();
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();

            if (fontTexture != null)
                fontTexture.Dispose();

            fontTexture = null;
        }

        protected override void OnDraw()
        {
            base.OnDraw();

            if (fontTexture != null)
            {
                // A fixed 256x256 target centred in the view; in a 400x300 view it lands at (72,
                // 22).
                var dest = new Rectangle(0, 0, 256, 256);

                dest.X = (Width - dest.Width) / 2;
                dest.Y = (Height - dest.Height) / 2;

                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                spriteBatch.Draw(fontTexture, dest, Color.White);
                spriteBatch.End();
            }
        }

        void CreateFontTexture()
        {
            int w = 256;
            int h = 256;

            fontTexture = new Texture2D(device, w, h, false, SurfaceFormat.Color);
            var buffer = new int[w * h];
            FillFontTextureData(buffer, fontTexture.Format);
            fontTexture.SetData(buffer);
        }

        void FillFontTextureData(int[] data, SurfaceFormat format)
        {
            int x = 0;
            int y = 0;

            for (int i = ' '; i < 256; i++)
            {
                var tsga = tsft.Ghyphs[0][i];

                int o = tsga.GlyphBitmapOffset * 4;
                int w = tsga.GlyphWidth;
                int h = tsga.GlyphHeight;

                // Glyphs with index 0 reserve a 10-pixel cell that takes part in row wrapping but
                // gets no pixels copied.
                if (tsga.Index == 0)
                {
                    // HACK: Fudge it for space
                    w = 10;
                }

                // Wraps to a new row by this glyph's height and stops once a row would pass the
                // bottom of the texture.
                if (x + w > 256)
                {
                    x = 0;
                    y += h;

                    if (y + h > 256)
                    {
                        // Batch is full
                        return;
                    }
                }

                if (tsga.Index == 0)
                {
                    x += w;
                    continue;
                }

                for (int yy = 0; yy < h; yy++)
                {
                    for (int xx = 0; xx < w; xx++)
                    {
                        int a = 255 - tsft.GlyphBitmaps[o++];
                        // The inverted bitmap value fills the three low bytes of the pixel, and
                        // the top byte stays zero.
                        data[x + xx + (y + yy) * 256] = (a & 0xFF) | ((a & 0xFF) << 8) | ((a & 0xFF) << 16);
                    }
                }

                x += w;
            }
        }
    }
}

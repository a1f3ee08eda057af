/*
 * Previews one skin part as a 128x128 nine-slice image centred in the view. Setting Instance first
 * unloads the old texture and sprite batch, then reloads, which creates a fresh sprite batch and
 * loads the part's texture. OnDraw does nothing while the texture is null.
 */
using System;
using Syvara.Browser.Views.Xna;
using Syvara.Files;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Syvara.Browser.Views
{
    class PartSpecView : GraphicsView, IInstanceView
    {
        public PartSpecView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        PSpcInstance pspc;
        Texture2D texture;

        public Instance Instance
        {
            get { return pspc; }
            set
            {
                // Unloading before the field changes lets UnloadContent reach the previous part
                // through pspc and release its texture.
                UnloadContent();
                pspc = (PSpcInstance)value;
                ReloadContent();
            }
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            if (pspc == null)
                return;

            // A new sprite batch is created on each load, and UnloadContent disposes it.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            texture = pspc.Texture.Load(GraphicsDevice);
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();

            if (spriteBatch != null)
                spriteBatch.Dispose();

            if (pspc != null)
                pspc.Texture.Unload();

            texture = null;
        }

        protected override void OnDraw()
        {
            base.OnDraw();

            if (texture == null)
                return;

            // Centring replaces the initial 64,64 position; in a 400x300 view the part lands at
            // (136, 86).
            var bounds = new Rectangle(64, 64, 128, 128);
            bounds.X = (Width - bounds.Width) / 2;
            bounds.Y = (Height - bounds.Height) / 2;

            spriteBatch.Begin();
            DrawPart(pspc, bounds);
            spriteBatch.End();
        }

        /// <summary>
        /// Reads slice i = y * 3 + x from the paired top-left and bottom-right point arrays and
        /// skips slots whose right or bottom coordinate is zero. Slices 3 and 5 take the full
        /// bounds width, 1 and 7 the full bounds height, and centre slice 4 both, while corners
        /// keep their source size.
        /// </summary>
        void DrawPart(PSpcInstance pspc, Rectangle bounds)
        {
            int destY = 0;
            for (int x = 0; x < 3; x++)
            {
                int destX = 0;
                for (int y = 0; y < 3; y++)
                {
                    int i = y * 3 + x;

                    int left = pspc.TopLeftPoints[i].X;
                    int top = pspc.TopLeftPoints[i].Y;
                    int right = pspc.BottomRightPoints[i].X;
                    int bottom = pspc.BottomRightPoints[i].Y;

                    if (right == 0 || bottom == 0)
                        continue;

                    var source = new Rectangle(left, top, right - left, bottom - top);
                    var dest = new Rectangle(
                        bounds.X + destX, 
                        bounds.Y + destY,
                        source.Width, source.Height);

                    if (i == 3 || i == 5)
                        dest.Width = bounds.Width;
                    else if (i == 1 || i == 7)
                        dest.Height = bounds.Height;
                    else if (i == 4)
                    {
                        dest.Width = bounds.Width;
                        dest.Height = bounds.Height;
                    }

                    spriteBatch.Draw(texture, dest, source, Color.White);

                    // destX adds up widths across the inner loop, and destY advances only after
                    // the inner loop's last step.
                    destX += dest.Width;

                    if (y == 2)
                        destY += dest.Height;
                }
            }
        }
    }
}

/*
 * Draws every texture of a big texture instance in rows inside one sprite batch. Setting the
 * instance unloads the old textures, swaps the instance and reloads. LoadContent builds the
 * texture list, UnloadContent clears it and unloads each part, and OnDraw draws only while the
 * list exists.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Syvara.Browser.Views.Xna;
using Syvara.Files;

namespace Syvara.Browser.Views
{
    class TextureBigView : GraphicsView, IInstanceView
    {
        /// <summary>
        /// The current instance. Each element is enumerated as a part texture.
        /// </summary>
        TXMBInstance txmb;

        /// <summary>
        /// Null whenever nothing is loaded. OnDraw uses this to skip drawing.
        /// </summary>
        List<Texture2D> textures;

        public TextureBigView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {

        }

        public Instance Instance
        {
            get { return txmb; }
            set
            {
                // Unloading runs while the old instance is still stored, so the unload loop
                // reaches the old parts, not the new ones.
                UnloadContent();
                txmb = (TXMBInstance)value;
                ReloadContent();
            }
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            if (txmb == null)
            {
                return;
            }

            textures = new List<Texture2D>();

            // Textures keep the enumeration order of the instance, and OnDraw lays them out in
            // that order.
            foreach (TXMPInstance txmp in txmb)
            {
                textures.Add(txmp.Load(GraphicsDevice));
            }
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();

            if (txmb == null)
            {
                return;
            }

            // Clearing the list first means OnDraw stops drawing even if an unload call below
            // fails.
            textures = null;

            foreach (TXMPInstance txmp in txmb)
            {
                txmp.Unload();
            }
        }

        protected override void OnDraw()
        {
            base.OnDraw();

            if (textures == null)
            {
                return;
            }

            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            int x = 0;
            int y = 0;

            Rectangle r;

            foreach (var texture in textures)
            {
                // The 2-pixel offset insets the grid from the top-left corner.
                r = new Rectangle(2 + x, 2 + y, texture.Width, texture.Height);

                spriteBatch.Draw(
                    texture: texture,
                    destinationRectangle: r,
                    color: Color.White);

                x += texture.Width;

                // Wraps to a new row once the running width reaches the instance width. For
                // example, with width 512 and 256-wide parts, two parts fit per row. The row
                // advances by the height of the part that caused the wrap.
                if (x >= txmb.Width)
                {
                    x = 0;
                    y += texture.Height;
                }
            }

            spriteBatch.End();
        }
    }
}

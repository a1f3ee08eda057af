/*
 * Renders a dialog resource as a flat mock-up with sprite batches. It draws each control's
 * rectangle with a nine-slice skin part, and for buttons and checkboxes it also draws the
 * control's text. Setting Instance swaps the dialog and reloads content. LoadContent finds the
 * skin collection named "psui_syvaraUI" in the dialog's own file and loads every part texture, and
 * UnloadContent releases those textures and every cached font. Drawing happens only when both the
 * dialog and the skin were found, and fonts are built on demand into glyph-atlas textures that
 * stay cached per font instance until unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syvara.Browser.Views.Xna;
using Syvara.Files;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Syvara.Browser.Views
{
    class DialogWindowView : GraphicsView, IInstanceView
    {
        public DialogWindowView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        /// <summary>
        /// The dialog currently shown; while it is null nothing is drawn.
        /// </summary>
        WMDDInstance dialog;
        /// <summary>
        /// Resolved during LoadContent; stays null when the dialog is null or its file has no such
        /// instance, which turns drawing off.
        /// </summary>
        PSUIInstance psui;

        public Instance Instance
        {
            get { return dialog; }
            set
            {
                // The cast throws for any non-null value that is not a dialog instance; null is
                // accepted and clears the view.
                dialog = (WMDDInstance)value;
                // Reloading re-resolves the skin and its textures for the new dialog, so the skin
                // never belongs to the previous dialog's file.
                ReloadContent();
            }
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            // The skin is looked up by a fixed name in the same file as the dialog, so dialogs
            // from different files each get their own file's skin.
            psui = dialog == null ? null : dialog.File.GetInstance<PSUIInstance>("psui_syvaraUI");
            if (psui == null)
                return;

            foreach (var part in psui.All)
            {
                // Part textures must be loaded here before DrawPart reads pspc.Texture.Texture
                // during drawing.
                part.Texture.Load(GraphicsDevice);
            }
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();

            // GetFont creates the font cache lazily, so it is null when no text was ever drawn.
            if (fonts != null)
            {
                foreach (var kvp in fonts)
                {
                    kvp.Value.Dispose();
                }
                // Clearing after disposal keeps GetFont from handing out a disposed font after the
                // next load.
                fonts.Clear();
            }

            if (psui != null)
            {
                foreach (var part in psui.All)
                {
                    part.Texture.Unload();
                }
            }
        }

        protected override void OnDraw()
        {
            base.OnDraw();
            DrawDialog();
        }

        void DrawDialog()
        {
            if (dialog == null || psui == null)
                return;

            // One Deferred batch draws sprites in submission order, so the order of the loop below
            // decides what ends up on top.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // Controls are walked in reverse, so the first control in the list is drawn last and
            // covers later ones where they overlap.
            foreach (var control in dialog.Controls.Reverse())
            {
                if (control.ClassId == WMDDControlClass.Button)
                {
                    DrawBackground(control, psui.Button);
                    // Button captions are centred both horizontally and vertically inside the
                    // button bounds.
                    DrawControlText(control, psui.Button, true, true);
                }
                else if (control.ClassId == WMDDControlClass.EditBox)
                {
                    // Edit boxes, progress bars, sliders, combo boxes and lists get only their
                    // skin background; no text or value is drawn for them.
                    DrawBackground(control, psui.TextBox);
                }
                else if (control.ClassId == WMDDControlClass.Progress)
                {
                    DrawBackground(control, psui.ProgressBar);
                }
                else if (control.ClassId == WMDDControlClass.Slider)
                {
                    DrawBackground(control, psui.Slider);
                }
                else if (control.ClassId == WMDDControlClass.ComboBox)
                {
                    DrawBackground(control, psui.DropDown);
                }
                else if (control.ClassId == WMDDControlClass.List)
                {
                    DrawBackground(control, psui.Outline);
                }
                else if (control.ClassId == WMDDControlClass.Checkbox)
                {
                    DrawBackground(control, psui.Outline);
                    // Checkbox text starts at the top-left of the control bounds with no centring.
                    // Control classes not matched above are skipped entirely.
                    DrawControlText(control, psui.Outline, false, false);
                }
            }

            spriteBatch.End();
        }

        /// <summary>
        /// A null skin part draws nothing for that control.
        /// </summary>
        void DrawBackground(WMDDControl control, PSpcInstance part)
        {
            var bounds = control.Bounds;

            if (part != null)
            {
                DrawPart(part, bounds);
            }
        }

        /// <summary>
        /// If no font in the family is small enough for the requested size, the text is left out
        /// without error.
        /// </summary>
        void DrawControlText(WMDDControl control, PSpcInstance part, bool hAlign, bool vAlign)
        {
            var bounds = control.Bounds;

            var font = GetFont(control.FontFamily, control.FontStyle, control.FontSize);
            if (font != null)
            {
                font.DrawString(control.Text, bounds, control.FontColor, hAlign, vAlign);
            }
        }

        void DrawDialogWindow(Rectangle b)
        {
        }

        /// <summary>
        /// Nine-slice layout: corners keep their size, edge slices stretch along one axis and the
        /// centre (index 4) stretches in both. sw and sh are the source span measured from
        /// rectangle 0, and the growth is w - sw and h - sh. For example, a 30x30 skin in a 100x40
        /// button grows the centre by 70 and 10, shifts slices 6 to 8 right by 70 and slices 2, 5
        /// and 8 down by 10.
        /// </summary>
        void DrawPart(PSpcInstance pspc, Rectangle bounds)
        {
            var texture = pspc.Texture.Texture;

            var rects = pspc.Rectangles;
            var dest = pspc.Rectangles;

            int w = bounds.Width;
            int h = bounds.Height;

            int sw = 0, sh = 0;

            for (int i = 0; i < rects.Length; i++)
            {
                if (rects[i].Right > sw) sw = rects[i].Right - rects[0].Left;
                if (rects[i].Bottom > sh) sh = rects[i].Bottom - rects[0].Top;
            }

            for (int i = 0; i < dest.Length; i++)
            {
                // Offsets are made relative to rectangle 0 so the layout starts at the bounds
                // origin; coordinates already at zero are left as they are.
                if (dest[i].X != 0)
                    dest[i].X -= rects[0].X;
                if (dest[i].Y != 0)
                    dest[i].Y -= rects[0].Y;
            }

            dest[4].Width += w - sw;
            dest[4].Height += h - sh;

            // Slices 1 and 7 take the centre's stretched height and slices 3 and 5 its stretched
            // width, so the frame lines up with the centre.
            dest[1].Height = dest[4].Height;
            dest[7].Height = dest[4].Height;

            dest[3].Width = dest[4].Width;
            dest[5].Width = dest[4].Width;

            dest[2].Y += h - sh;
            dest[5].Y += h - sh;
            dest[8].Y += h - sh;

            dest[6].X += w - sw;
            dest[7].X += w - sw;
            dest[8].X += w - sw;

            for (int i = 0; i < rects.Length; i++)
            {
                // Slots whose rectangle has zero right and zero bottom are unused and are not
                // drawn.
                if (rects[i].Right != 0 || rects[i].Bottom != 0)
                {
                    var d = dest[i];

                    // Up to here the positions are relative; adding the control's top-left corner
                    // moves them into view space.
                    d.X += bounds.X;
                    d.Y += bounds.Y;

                    spriteBatch.Draw(texture, d, rects[i], Color.White);
                }
            }
        }

        /// <summary>
        /// Keyed by font instance so each font's atlas is built once per load; UnloadContent
        /// disposes the entries and clears the cache.
        /// </summary>
        Dictionary<TSFTInstance, GraphicsFont> fonts;

        /// <summary>
        /// Picks the last font in enumeration order whose style matches and whose size does not
        /// exceed the request, and failing that the last font of any style within the size. For
        /// example, with sizes 7, 9 and 12 enumerated in that order and a request of 10, the result
        /// is the size 9 font. Returns null when every font is larger than requested.
        /// </summary>
        GraphicsFont GetFont(TSFFInstance family, TSFTStyle style, int size)
        {
            TSFTInstance bestMatch = null;

            foreach (var font in family)
                if (font.Style == style && font.Size <= size)
                    bestMatch = font;

            if (bestMatch == null)
            {
                foreach (var font in family)
                    if (font.Size <= size)
                        bestMatch = font;
            }

            if (bestMatch == null)
                return null;

            if (fonts == null)
                fonts = new Dictionary<TSFTInstance, GraphicsFont>();

            GraphicsFont graphicsFont;
            if (!fonts.TryGetValue(bestMatch, out graphicsFont))
            {
                graphicsFont = new GraphicsFont(device, spriteBatch, bestMatch);
                fonts.Add(bestMatch, graphicsFont);
            }

            return graphicsFont;
        }

        /// <summary>
        /// Font renderer backed by one 256x256 atlas holding the glyphs for character codes 32 to
        /// 127, plus a table of glyph rectangles indexed directly by character code.
        /// </summary>
        internal class GraphicsFont : IDisposable
        {
            readonly GraphicsDevice device;
            readonly SpriteBatch spriteBatch;
            readonly TSFTInstance font;

            Texture2D fontTexture;
            Rectangle[] glyphs;

            public GraphicsFont(GraphicsDevice device, SpriteBatch spriteBatch, TSFTInstance font)
            {
                this.device = device;
                this.spriteBatch = spriteBatch;
                this.font = font;
                CreateFontTexture();
            }

            /// <summary>
            /// Draws glyph by glyph from the atlas, advancing by each glyph's width. With centring,
            /// a string 40 pixels wide in a box 100 pixels wide starts at bounds.X + 30; without
            /// centring it starts at the box's top-left corner.
            /// </summary>
            public void DrawString(string text, Rectangle bounds, Color color, bool halign, bool valign)
            {
                var measure = MeasureString(text);

                int w = (int)measure.X;
                int h = (int)measure.Y;

                int left = bounds.X;
                int top = bounds.Y;

                if (halign)
                    left += (bounds.Width - w) / 2;

                if (valign)
                    top += (bounds.Height - h) / 2;

                for (int i = 0; i < text.Length; i++)
                {
                    Rectangle src = glyphs[text[i]];

                    // Characters without an atlas entry have empty rectangles and are skipped
                    // without moving the pen.
                    if (src.Width == 0 || src.Height == 0)
                        continue;

                    Rectangle dest = new Rectangle(left, top, src.Width, src.Height);

                    // A glyph that crosses the right edge is narrowed to end at that edge; there
                    // is no clipping on the left, top or bottom.
                    if (dest.X + src.Width > bounds.Right)
                        dest.Width = bounds.Right - dest.X;

                    spriteBatch.Draw(fontTexture, dest, src, color);

                    left += src.Width;
                }
            }

            /// <summary>
            /// Width is the sum of glyph widths. Height is ascending plus descending height but is
            /// set only inside the loop, so an empty string measures zero by zero.
            /// </summary>
            public Vector2 MeasureString(string text)
            {
                Vector2 result = Vector2.Zero;

                for (int i = 0; i < text.Length; i++)
                {
                    var e = glyphs[text[i]];

                    result.X += e.Width;
                    result.Y = font.AscendingHeight + font.DescendingHeight;
                }

                return result;
            }

            void CreateFontTexture()
            {
                int w = 256;
                int h = 256;

                // The Color format uses four bytes per pixel, hence a w * h * 4 byte buffer, which
                // is filled before SetData uploads it.
                fontTexture = new Texture2D(device, w, h, false, SurfaceFormat.Color);
                var buffer = new byte[w * h * 4];
                FillFontTextureData(buffer, fontTexture.Format);
                fontTexture.SetData(buffer);
            }

            void FillFontTextureData(byte[] data, SurfaceFormat format)
            {
                int x = 0;
                int y = 0;

                // Entries outside 32 to 127, and any glyph that did not fit, stay as empty
                // rectangles that DrawString treats as undrawable.
                glyphs = new Rectangle[256];

                for (int i = 32; i < 128; i++)
                {
                    var tsga = font.Ghyphs[0][i];

                    int o = tsga.GlyphBitmapOffset * 4;
                    int w = tsga.Width;
                    int h = tsga.GlyphHeight;

                    // Glyphs are packed left to right. When the next one would pass column 256,
                    // the row advances by this glyph's height, and packing stops once a new row
                    // would pass row 256.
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

                    glyphs[i] = new Rectangle(x, y, w, h);

                    for (int yy = 0; yy < h; yy++)
                    {
                        for (int xx = 0; xx < tsga.GlyphWidth; xx++)
                        {
                            int d = x + xx + (y + yy) * 256;

                            if (format == SurfaceFormat.Alpha8)
                            {
                                byte c = (byte)(255 - font.GlyphBitmaps[o++]);
                                data[d] = c;
                            }
                            else if (format == SurfaceFormat.Color)
                            {
                                // The inverted bitmap value is written to all four channels of the
                                // pixel, alpha included.
                                byte alpha = font.GlyphBitmaps[o++];
                                byte rgb = (byte)(255 - alpha);
                                data[d * 4 + 0] = rgb;
                                data[d * 4 + 1] = rgb;
                                data[d * 4 + 2] = rgb;
                                data[d * 4 + 3] = rgb;
                            }
                            else if (format == SurfaceFormat.Bgra4444)
                            {
                                byte alpha = font.GlyphBitmaps[o++];
                                // In the 4-bit format only pixels whose value is not 0xFF are
                                // written, keeping the value's top four bits.
                                if (alpha != 0xFF)
                                {
                                    data[d * 2 + 0] = 0xFF;
                                    data[d * 2 + 1] = (byte)(alpha & 0xF0 | 0xF);
                                }
                            }
                        }
                    }

                    x += w;
                }
            }

            /// <summary>
            /// Releases only the atlas texture; the device and sprite batch come from the view and
            /// are not disposed here.
            /// </summary>
            public void Dispose()
            {
                if (fontTexture != null)
                    fontTexture.Dispose();
            }
        }
    }
}

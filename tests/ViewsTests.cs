/*
 * Tests that build small instance files with InstanceFileBuilder, open them, and show the view
 * ViewFactory picks for a record inside a real WinForms form. The test class itself is the service
 * provider and the navigation, selection and status-bar service the views query, so whatever a
 * view reports lands in three fields that the tests assert on. Protected handlers such as
 * OnKeyDown or OnMouseDown, and non-public fields and properties, are reached by reflection, so
 * input can be simulated without real window messages. Helper builders lay out the record bytes
 * for each tag, from plain arrays up to a whole level with its octree.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Syvara.Browser.Views;
using Syvara.Files;
using Xunit;

namespace Syvara.Tests
{
    /// <summary>
    /// xUnit runs tests that share a named collection one at a time, so no two of these tests drive
    /// forms at once.
    /// </summary>
    [Collection("WinForms")]
    public class ViewsTests : IServiceProvider, INavigationService, ISelectionService, IStatusBarService
    {
        /// <summary>
        /// Each field keeps only the last value its service received; xUnit makes a new instance of
        /// the class for every test, so each test starts with all three null.
        /// </summary>
        private Instance navigated;
        private object selected;
        private string status;

        /// <summary>
        /// Returns this for any service interface the class implements, such as INavigationService,
        /// and null for anything else, so a view asking for another service gets null.
        /// </summary>
        public object GetService(Type type)
        {
            return type.IsInstanceOfType(this) ? this : null;
        }

        void INavigationService.NavigateToInstance(Instance instance) { navigated = instance; }

        /// <summary>
        /// Ignored, so no test can observe a view asking to show another view.
        /// </summary>
        void INavigationService.ShowView(Control view) { }

        void ISelectionService.SetSelectedObject(object selectedObject) { selected = selectedObject; }

        void IStatusBarService.SetStatusText(string text) { status = text; }

        // Shows the view of the record in a form, as the main window does.
        private Control Show(Instance instance)
        {
            // The view factory gets this test object as its service provider, which is how the
            // views' callbacks reach the fields above.
            var view = new ViewFactory(this).GetView(instance);
            var form = new Form { ClientSize = new System.Drawing.Size(320, 240) };
            view.Dock = DockStyle.Fill;
            form.Controls.Add(view);
            // Showing the form and pumping pending messages lets the view be created and laid out
            // at the 320 by 240 client size before a test reads it or clicks in it.
            form.Show();
            Application.DoEvents();
            return view;
        }

        internal static void Call(Control control, Type type, string method, object e)
        {
            // The method is found on the given type, such as Control, and invoked on the control
            // with the event as its only argument; since the handlers are virtual, the view's own
            // override is the one that runs.
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new[] { e });
        }

        private static InstanceFileBuilder Ints(params int[] values)
        {
            var b = new InstanceFileBuilder();
            // An AGQR array named "ints": 20 zero bytes, the element count, then each value;
            // Ints(7, 8) writes 20 zeros, then 2, 7 and 8.
            b.Add(TemplateTag.AGQR, "ints", w => { w.Write(new byte[20]); w.Write(values.Length); foreach (int v in values) w.Write(v); });
            return b;
        }

        private static InstanceFileBuilder Texture()
        {
            var b = new InstanceFileBuilder();
            // Raw gets -1 before the record is added; the TXMP record "white" has two shorts of 1
            // ahead of the ARGB8888 format.
            b.Raw.Write(-1);
            b.Add(TemplateTag.TXMP, "white", w => { w.Write(0); w.Write((short)1); w.Write((short)1); w.Write((int)TXMPFormat.TEXTURE_ARGB8888); w.Write(0L); w.Write(0); });
            return b;
        }

        [Fact]
        public void TagPicksItsTableView()
        {
            var b = new InstanceFileBuilder();
            // The count is 2, the first point is the 12 zero bytes and the second is (1, 2, 3).
            b.Add(TemplateTag.PNTA, "points", w => { w.Write(new byte[20]); w.Write(2); w.Write(new byte[12]); w.Write(1f); w.Write(2f); w.Write(3f); });
            var view = Show(b.Open().Descriptors[0].Instance);

            Assert.Equal("PointArrayView", view.GetType().Name);
            var grid = (DataGridView)view.Controls[0];
            // Rows[1].Cells[3] is the Z of the second point, so it must be 3.
            Assert.Equal(new[] { "Index", "X", "Y", "Z" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
            Assert.Equal(2, grid.Rows.Count);
            Assert.Equal(3f, grid.Rows[1].Cells[3].Value);
        }

        [Fact]
        public void UnregisteredArrayGetsArrayViewAndRecordGetsPropertyView()
        {
            var b = Ints(7, 8);
            b.Add(TemplateTag.TxtC, "text", w => w.Write(0));
            var file = b.Open();
            var factory = new ViewFactory(this);

            // Descriptor 0 is the AGQR array from Ints, which has no table view of its own and
            // falls back to ArrayView; descriptor 1 is the TxtC record, shown by PropertyView.
            Assert.Equal(typeof(ArrayView), factory.GetView(file.Descriptors[0].Instance).GetType());
            Assert.Equal("PropertyView", factory.GetView(file.Descriptors[1].Instance).GetType().Name);
        }

        [Fact]
        public void RowSelectionReachesSelectionService()
        {
            var grid = (DataGridView)Show(Ints(7, 8, 9).Open().Descriptors[0].Instance).Controls[0];
            // Clearing first leaves row 2 as the only selected row, so the selected object must be
            // that row's element, whose Value is 9.
            grid.ClearSelection();
            grid.Rows[2].Selected = true;

            Assert.Equal(9, selected.GetType().GetProperty("Value").GetValue(selected));
        }

        [Fact]
        public void DoubleClickOnDescriptorNavigates()
        {
            var b = Ints(7);
            b.Add(TemplateTag.TxtC, "text", w => w.Write(0));
            var file = b.Open();
            var view = (ArrayView)Show(file.Descriptors[0].Instance);
            // The descriptors are handed to the view before the double-click; the event names
            // column 0, row 1, and the navigation service must then receive descriptor 1's
            // instance, the TxtC record.
            view.InstanceDescriptors = file.Descriptors;
            Call(view.Controls[0], typeof(DataGridView), "OnCellDoubleClick", new DataGridViewCellEventArgs(0, 1));

            Assert.Same(file.Descriptors[1].Instance, navigated);
        }

        [Fact]
        public void SoundSaveAsWritesWaveData()
        {
            var b = new InstanceFileBuilder();
            // The four raw bytes sit ahead of the SNDD record, and the saved file must equal what
            // GetSoundData returns.
            b.Raw.Write(new byte[] { 1, 2, 3, 4 });
            b.Add(TemplateTag.SNDD, "beep", w => { w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16); w.Write(60); w.Write(4); w.Write(0); });
            var sndd = b.Open().GetInstance<SNDDInstance>("beep");
            var view = Show(sndd);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");
            // Clicking Save As opens a modal dialog that blocks the test; the timer ticks on the
            // UI thread inside the dialog's message loop and checks every 200 ms until the dialog
            // appears.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // The dialog is taken to be the last open form with an accept button; until it
                // exists the tick returns and waits for the next one.
                var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.AcceptButton != null);
                if (dialog == null)
                    return;
                // The timer is stopped before acting so that a later tick cannot type into a
                // second dialog.
                timer.Stop();
                // The path goes into the dialog's editable combo box before the accept button is
                // pressed.
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();
            ((Button)view.Controls["btnSaveAs"]).PerformClick();

            Assert.Equal(sndd.GetSoundData(), File.ReadAllBytes(path));
            Assert.Contains("1.00 seconds", view.Controls.Cast<Control>().Select(c => c.Text));
            // With the instance set to null, pressing Play must not throw.
            view.GetType().GetProperty("Instance").SetValue(view, null);
            ((Button)view.Controls["btnPlay"]).PerformClick();
        }

        [Fact]
        public void GraphicsViewCreatesDeviceAndEffect()
        {
            var view = Show(Texture().Open().Descriptors[0].Instance);

            Assert.Equal("TextureView", view.GetType().Name);
            Assert.NotNull(view.GetType().GetProperty("GraphicsDevice").GetValue(view));
            // The effect field is read from the view's base type, where it is declared, because
            // reflection on the derived type does not return private fields of its base.
            Assert.NotNull(view.GetType().BaseType.GetField("effect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view));
        }

        [Fact]
        public void F12WritesScreenshot()
        {
            var view = Show(Texture().Open().Descriptors[0].Instance);
            string folder = Path.Combine(Application.StartupPath, "Screenshots");
            // Files already in the folder are noted first, so that the set difference after F12
            // holds the one new screenshot; Single fails on none or on more than one.
            var before = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
            Call(view, typeof(Control), "OnKeyDown", new KeyEventArgs(Keys.F12));
            string path = Directory.GetFiles(folder).Except(before).Single();

            // The bitmap keeps its file locked until disposed, so it is disposed before the file
            // is deleted.
            using (var png = new System.Drawing.Bitmap(path))
                Assert.Equal(view.ClientSize, png.Size);
            File.Delete(path);
        }

        private static object Field(object o, string name)
        {
            // Only fields found on the object's runtime type can be read this way.
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        // A model "m" of one triangle, 8 wide and 6 high, with the given texture; returns its reference.
        internal static int Model(InstanceFileBuilder b, int texture = 0)
        {
            // Points (0, 0, 0), (8, 0, 0) and (8, 6, 0) make the triangle 8 wide and 6 high.
            int p = b.Add(TemplateTag.PNTA, "p", w => { w.Write(new byte[20]); w.Write(3); foreach (float f in new[] { 0f, 0, 0, 8, 0, 0, 8, 6, 0 }) w.Write(f); });
            // Three zeroed texture coordinates of 8 bytes each fill the 24 bytes after the count.
            int t = b.Add(TemplateTag.TXCA, "t", w => { w.Write(new byte[20]); w.Write(3); w.Write(new byte[24]); });
            int s = b.Add(TemplateTag.IDXA, "s", w => { w.Write(new byte[20]); w.Write(3); w.Write(int.MinValue); w.Write(1); w.Write(2); });
            // The M3GM record refers to the three arrays by the references Add returned, with the
            // texture reference last; 0 is the default.
            return b.Add(TemplateTag.M3GM, "m", w => { w.Write(p); w.Write(0); w.Write(t); w.Write(s); w.Write(0L); w.Write(texture); });
        }

        [Fact]
        public void ModelAndWeaponViewsFrameTheModel()
        {
            var b = new InstanceFileBuilder();
            int m = Model(b);
            // A weapon with that model, no particles and one firing mode.
            b.Add(TemplateTag.ONWC, "w", w => { w.Write(new byte[88]); w.Write(m); w.Write(new byte[102]); w.Write((short)0); w.Write((short)1); w.Write(new byte[2000]); });
            var file = b.Open();
            // The model is viewed directly and through the weapon that refers to it, and both
            // views must frame it the same way.
            foreach (var view in new[] { Show(file.GetInstance<M3GMInstance>("m")), Show(file.GetInstance<ONWCInstance>("w")) })
            {
                var camera = view.GetType().GetProperty("Camera").GetValue(view);
                // The camera must sit at the centre of the model's box, (4, 3, 0): halfway along 0
                // to 8 in X and 0 to 6 in Y.
                Assert.Equal(new Microsoft.Xna.Framework.Vector3(4, 3, 0), camera.GetType().GetProperty("Position").GetValue(camera));
                Assert.Equal(15f, (float)camera.GetType().GetProperty("Orbit").GetValue(camera), 3);
            }
        }

        [Fact]
        public void ModelWithAlphaTextureIsDrawnBlended()
        {
            var b = new InstanceFileBuilder();
            // Read as an ARGB4444 texel, 0x7FFF has alpha 7 out of 15, so the glass texture is
            // partly transparent.
            b.Raw.Write((short)0x7FFF);
            int glass = b.Add(TemplateTag.TXMP, "glass", w => { w.Write(0); w.Write((short)1); w.Write((short)1); w.Write((int)TXMPFormat.TEXTURE_ARGB4444); w.Write(0L); w.Write(0); });
            Model(b, glass);
            var view = Show(b.Open().GetInstance<M3GMInstance>("m"));
            view.GetType().GetMethod("Draw").Invoke(view, null);
            var device = (Microsoft.Xna.Framework.Graphics.GraphicsDevice)view.GetType().GetProperty("GraphicsDevice").GetValue(view);

            // Drawing the model with that texture must leave the device in non-premultiplied alpha
            // blending.
            Assert.Same(Microsoft.Xna.Framework.Graphics.BlendState.NonPremultiplied, device.BlendState);
        }

        [Fact]
        public void RightDragMovesTheCameraAgainstTheMouse()
        {
            var b = new InstanceFileBuilder();
            Model(b);
            var view = Show(b.Open().GetInstance<M3GMInstance>("m"));
            object camera = view.GetType().GetProperty("Camera").GetValue(view);
            // ResetView gives the camera a fixed starting point, independent of the framing done
            // when the view was shown.
            camera.GetType().GetMethod("ResetView").Invoke(camera, null);
            // Looking along +Z, 8 pixels right and 8 down move the camera 2 to its left (+X) and 2 up.
            Call(view, typeof(Control), "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 100, 100, 0));
            // Only the move between the two events counts: from (100, 100) to (108, 108) is 8
            // pixels right and 8 down.
            Call(view, typeof(Control), "OnMouseMove", new MouseEventArgs(MouseButtons.Right, 0, 108, 108, 0));

            Assert.Equal(new Microsoft.Xna.Framework.Vector3(2, 2, 0), camera.GetType().GetProperty("Position").GetValue(camera));
        }

        [Fact]
        public void DialogFontReadsGlyphBitmapAtGlyphWidth()
        {
            var b = Texture();
            int part = b.Add(TemplateTag.PSpc, "part", w => { w.Write(new byte[36]); w.Write((short)4); w.Write((short)4); w.Write(new byte[32]); w.Write(1); });
            // The skin record refers to the same part 0x2C times.
            b.Add(TemplateTag.PSUI, "psui_syvaraUI", w => { for (int i = 0; i < 0x2C; i++) w.Write(part); });
            // The glyph array holds 256 entries of 20 bytes: 65 zeroed entries, then entry 65 with
            // its six shorts plus 8 zero bytes, then 190 more zeroed entries.
            int glyphs = b.Add(TemplateTag.TSGA, "g", w => { w.Write(new byte[65 * 20]); foreach (short v in new short[] { 65, 5, 4, 1, 0, 0 }) w.Write(v); w.Write(new byte[8 + 190 * 20]); });
            int font = b.Add(TemplateTag.TSFT, "f", w => { w.Write(new byte[20]); w.Write(glyphs); w.Write(new byte[255 * 4]); w.Write(1); w.Write(new byte[] { 0, 0, 0, 255 }); });
            int family = b.Add(TemplateTag.TSFF, "ff", w => { w.Write(new byte[20]); w.Write(1); w.Write(font); });
            // The dialog's only text byte is 65, the code of the one filled glyph entry, and the
            // family reference ties it to the font and so to the glyph array.
            b.Add(TemplateTag.WMDD, "d", w => { w.Write(new byte[276]); w.Write(1); w.Write(new byte[] { 65 }); w.Write(new byte[255]); w.Write((short)1); w.Write(new byte[14]); w.Write((short)20); w.Write((short)20); w.Write(family); w.Write(new byte[10]); w.Write((short)9); });
            var file = b.Open();
            var view = Show(file.GetInstance<WMDDInstance>("d"));
            view.GetType().GetMethod("Draw").Invoke(view, null);
            // Drawing builds one font, whose texture is read from the private fonts dictionary.
            var texture = Field(((System.Collections.IDictionary)Field(view, "fonts")).Values.Cast<object>().Single(), "fontTexture");

            // The first row of the glyph's bitmap must hold three set pixels followed by two clear
            // ones.
            Assert.Equal(new uint[] { uint.MaxValue, uint.MaxValue, uint.MaxValue, 0, 0 }, ((uint[])Field(texture, "Pixels")).Take(5));
            // The skin's corner slice lies at the texture's origin and is still a slice.
            Assert.Equal(new Microsoft.Xna.Framework.Rectangle(0, 0, 4, 4), file.GetInstance<PSpcInstance>("part").Rectangles[0]);
        }

        [Fact]
        public void DialogOfAFileWithoutSkinDraws()
        {
            var b = new InstanceFileBuilder();
            // No skin record exists in this file, so the edit-box control must be drawn without
            // one.
            b.Add(TemplateTag.WMDD, "d", w => { w.Write(new byte[276]); w.Write(1); w.Write(new byte[256]); w.Write((short)WMDDControlClass.EditBox); w.Write(new byte[34]); });
            var view = Show(b.Open().Descriptors[0].Instance);
            view.GetType().GetMethod("Draw").Invoke(view, null);
        }

        [Fact]
        public void ViewsShowNothingOnceTheirInstanceIsSetToNull()
        {
            var b = Texture();
            b.Add(TemplateTag.TStr, "s", w => w.Write(new byte[152]));
            b.Add(TemplateTag.TXMB, "big", w => { w.Write(new byte[20]); w.Write(1); w.Write(1); });
            b.Add(TemplateTag.PSpc, "part", w => { w.Write(new byte[72]); w.Write(1); });
            b.Add(TemplateTag.WMDD, "d", w => { w.Write(new byte[276]); w.Write(0); });
            // Skip(1) leaves the texture out of the loop although it stays in the file; each other
            // record gets its own view.
            foreach (var descriptor in b.Open().Descriptors.Skip(1))
            {
                var view = Show(descriptor.Instance);
                // After the instance is cleared, Draw runs only on views that have one, and the
                // test passes as long as nothing throws.
                view.GetType().GetProperty("Instance").SetValue(view, null);
                var draw = view.GetType().GetMethod("Draw");
                if (draw != null)
                    draw.Invoke(view, null);
            }
        }

        private static int Long(InstanceFileBuilder b, TemplateTag tag, int count, params object[] values)
        {
            // Writes 20 zero bytes, the count as given, then each value as a float or an int; the
            // count is not derived from the values, and a boxed value of any other type fails the
            // int cast.
            return b.Add(tag, null, w => { w.Write(new byte[20]); w.Write(count); foreach (object v in values) if (v is float) w.Write((float)v); else w.Write((int)v); });
        }

        // Shows a level "level" of the given thirteen parts and an empty octree, with its camera reset.
        private Control ShowLevel(InstanceFileBuilder b, params int[] parts)
        {
            // The octree has one OTIT node whose eight children are all -1, and empty OTLF, QTNA
            // and IDXA arrays.
            int[] octree = { Long(b, TemplateTag.OTIT, 1, -1, -1, -1, -1, -1, -1, -1, -1), Long(b, TemplateTag.OTLF, 0), Long(b, TemplateTag.QTNA, 0), Long(b, TemplateTag.IDXA, 0) };
            int akot = b.Add(TemplateTag.AKOT, null, w => { foreach (int part in octree) w.Write(part); });
            // The AKEV record is the given parts in order followed by the AKOT reference, which
            // lists the four octree arrays in that order.
            b.Add(TemplateTag.AKEV, "level", w => { foreach (int part in parts) w.Write(part); w.Write(akot); });
            var view = Show(b.Open().GetInstance<AKEVInstance>("level"));
            object camera = view.GetType().GetProperty("Camera").GetValue(view);
            camera.GetType().GetMethod("ResetView").Invoke(camera, null);
            return view;
        }

        [Fact]
        public void ClickPicksTheTriangleUnderTheMouseAndShowsWhereItHit()
        {
            // A triangle at z = 10 straight ahead, and a square at z = 5 that is nearer but beside the line of sight.
            var b = new InstanceFileBuilder();
            // The seven points are the triangle's three at z = 10 and the square's four at z = 5;
            // the two planes, (0, 0, 1, -10) and (0, 0, 1, -5), are z = 10 and z = 5; and the two
            // AGQC boxes bound the triangle and the square.
            var view = ShowLevel(b,
                Long(b, TemplateTag.PNTA, 7, -5f, -5f, 10f, 5f, -5f, 10f, 0f, 5f, 10f, 20f, 0f, 5f, 30f, 0f, 5f, 30f, 10f, 5f, 20f, 10f, 5f),
                Long(b, TemplateTag.PLEA, 2, 0f, 0f, 1f, -10f, 0f, 0f, 1f, -5f),
                Long(b, TemplateTag.TXCA, 1, 0f, 0f),
                Long(b, TemplateTag.AGQG, 2, 0, 1, 2, 2, 0, 0, 0, 0, -1, -1, -1, -1, (int)AGQGFlags.Triangle, 0, 3, 4, 5, 6, 0, 0, 0, 0, -1, -1, -1, -1, 0, 0),
                Long(b, TemplateTag.AGQC, 2, 0, -5f, -5f, 10f, 5f, 5f, 10f, 1, 20f, 0f, 5f, 30f, 10f, 5f), 0,
                Long(b, TemplateTag.TXMA, 1, 0), Long(b, TemplateTag.IDXA, 2, 0, 0), Long(b, TemplateTag.ABNA, 0), Long(b, TemplateTag.AKVA, 0), 0, 0, 0);
            // With the view filling the 320 by 240 client area, (160, 120) is its centre, so the
            // ray goes straight ahead past the square and into the triangle.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 160, 120, 0) });

            Assert.Equal(0, selected.GetType().GetProperty("Index").GetValue(selected));
            // The hit point on the triangle's plane is (0, 0, 10), which the status bar shows.
            Assert.Equal("{X:0 Y:0 Z:10}", status);
        }

        [Fact]
        public void SeeThroughQuadsAreDrawnFarthestFirst()
        {
            // Two ghost quads ahead: at z = 10 (white once textures are off) and, nearer, at z = 5 (untextured, so blue).
            var b = new InstanceFileBuilder();
            var view = ShowLevel(b,
                Long(b, TemplateTag.PNTA, 1, 0f, 0f, 0f), Long(b, TemplateTag.PLEA, 2, 0f, 0f, 1f, -10f, 0f, 0f, 1f, -5f), Long(b, TemplateTag.TXCA, 1, 0f, 0f),
                Long(b, TemplateTag.AGQG, 2, 0, 0, 0, 0, 0, 0, 0, 0, -1, -1, -1, -1, (int)AGQGFlags.Ghost, 0, 0, 0, 0, 0, 0, 0, 0, 0, -1, -1, -1, -1, (int)(AGQGFlags.Ghost | AGQGFlags.NoTexture), 0),
                Long(b, TemplateTag.AGQC, 0), 0, Long(b, TemplateTag.TXMA, 1, 0), Long(b, TemplateTag.IDXA, 2, 0, 0),
                // The near quad's node lies behind the far quad's plane, on the camera's side.
                Long(b, TemplateTag.ABNA, 2, 0, 0, -1, 1, 1, 1, -1, -1), Long(b, TemplateTag.AKVA, 0), 0, 0, 0);
            // T turns textures off, P shows ghosts; each key redraws. The last texture set is the last quad drawn.
            Call(view, typeof(Control), "OnKeyDown", new KeyEventArgs(Keys.T));
            // Both AGQG quads use point 0 only; what tells them apart is their planes, z = 10 and
            // z = 5, and their flags.
            Call(view, typeof(Control), "OnKeyDown", new KeyEventArgs(Keys.P));
            var device = (Microsoft.Xna.Framework.Graphics.GraphicsDevice)view.GetType().GetProperty("GraphicsDevice").GetValue(view);

            // The far quad is drawn first and the near, untextured one last, so the texture left
            // bound on the device is the near quad's.
            Assert.Equal(0x50800000u, ((uint[])Field(device.Textures[0], "Pixels"))[0]);
        }

        [Fact]
        public void RoomOfAFileWithoutLevelFillsThePropertiesWithNo3DView()
        {
            var b = new InstanceFileBuilder();
            // One room of 29 ints: 0, 5, 0, 0, -1, -1, then 23 zeros.
            Long(b, TemplateTag.AKVA, 1, new object[] { 0, 5, 0, 0, -1, -1 }.Concat(Enumerable.Repeat((object)0, 23)).ToArray());
            var view = Show(b.Open().Descriptors[0].Instance);
            var rooms = view.Controls.OfType<TreeView>().Single();
            rooms.SelectedNode = rooms.Nodes[0];

            // Selecting the room's tree node passes its element to the selection service, and
            // BnvId is read from the second value, 5.
            Assert.Equal(5, ((AKVAElement)selected).BnvId);
            // With no level record in the file, no 3D level view is added to the controls.
            Assert.DoesNotContain("AKEVView", view.Controls.Cast<Control>().Select(c => c.GetType().Name));
        }

        [Fact]
        public void RoomWhoseTreeSplitsBesideItDrawsItsFloor()
        {
            // A room 0..10 whose tree first splits at x = 20, beside the room, with a node on each side.
            var b = new InstanceFileBuilder();
            // The room's values place two corner points of 0 and 10, so the room lies between 0
            // and 10 on each axis.
            int rooms = Long(b, TemplateTag.AKVA, 1, new object[] { 0, 5, 0, 0, -1, -1, 0, 0, 0, 0, 0, 0f, 0f, 0f, 0f, 10f, 10f, 10f }.Concat(Enumerable.Repeat((object)0, 11)).ToArray());
            // The AKBP tree has three nodes: node 0 splits on plane 0, x = 20, and has nodes 1 and
            // 2 as children, whose own children are -1; room 0 lies entirely on one side of that
            // split.
            int[] parts = { Long(b, TemplateTag.PNTA, 1, 0f, 0f, 0f), Long(b, TemplateTag.PLEA, 1, 1f, 0f, 0f, -20f), 0, Long(b, TemplateTag.AGQG, 0), Long(b, TemplateTag.AGQC, 0),
                0, 0, 0, 0, rooms, 0, 0, Long(b, TemplateTag.AKBP, 3, 0, 1, 2, 0, -1, -1, 0, -1, -1), 0 };
            // This AKEV record is the fourteen parts alone, with no octree reference appended.
            b.Add(TemplateTag.AKEV, "level", w => { foreach (int part in parts) w.Write(part); });
            var view = Show(b.Open().Descriptors[0].Instance);
            var tree = view.Controls.OfType<TreeView>().Single();
            tree.SelectedNode = tree.Nodes[0];
            var level = view.Controls.Cast<Control>().Single(c => c.GetType().Name == "AKEVView");
            // Drawing the room must not throw, and its element must still reach the selection
            // service.
            level.GetType().GetMethod("Draw").Invoke(level, null);

            Assert.Equal(5, ((AKVAElement)selected).BnvId);
        }

        [Fact]
        public void ObjectGridShowsSphereSoundsAndUnnamedTeams()
        {
            var sounds = BinaryFilesTests.ReadBina(0x4F424A43, w =>
            {
                w.Write(1);
                BinaryFilesTests.ObjectHeader(w, 4 + 32 + 32 + 4 + 24 + 8, 0x534E4447, 1, 0f);
                w.Write(new byte[32 + 4 + 24]);
                w.Write(2f); w.Write(9f);
                w.Write(0);
            });
            var characters = BinaryFilesTests.ReadBina(0x4F424A43, w =>
            {
                w.Write(1);
                BinaryFilesTests.ObjectHeader(w, 4 + 32 + 63 + 32 + 63 + 4, 0x43484152, 2, 0f);
                w.Write(new byte[63 + 32 + 63]);
                w.Write(3);
                w.Write(0);
            });

            // Each pair gives the object class to show, a grid column, and the text that column
            // must display in its first row.
            foreach (var pair in new[] { Tuple.Create(sounds, "GeometryType", "Sphere"), Tuple.Create(characters, "Team", "3") })
            {
                var grid = Show(pair.Item1).Controls.OfType<DataGridView>().Single();
                Assert.Equal(pair.Item3, grid.Rows[0].Cells[pair.Item2].FormattedValue);
            }

            // A particle class shown next in the same view hides the object grid.
            var view = Show(sounds);
            // The same view object is reused and given a particle class, so the grid made for the
            // object class is still among its controls.
            view.GetType().GetProperty("Instance").SetValue(view, BinaryFilesTests.ReadBina(0x50415254, w => w.Write(new byte[108])));
            Assert.False(view.Controls.OfType<DataGridView>().Single().Visible);
        }
    }
}

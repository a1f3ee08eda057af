using System;
using System.Reflection;
using System.Windows.Forms;
using Syvara.Browser.Views;
using Syvara.Files;
using Xunit;

namespace Syvara.Tests
{
    [Collection("WinForms")]
    public class LevelViewsTests : IServiceProvider, ISelectionService, IStatusBarService
    {
        private object selected;
        private string status;

        public object GetService(Type type)
        {
            return type.IsInstanceOfType(this) ? this : null;
        }

        void ISelectionService.SetSelectedObject(object selectedObject) { selected = selectedObject; }

        void IStatusBarService.SetStatusText(string text) { status = text; }

        private static int Long(InstanceFileBuilder b, TemplateTag tag, int count, params object[] values)
        {
            return b.Add(tag, null, w => { w.Write(new byte[20]); w.Write(count); foreach (object v in values) if (v is float) w.Write((float)v); else w.Write((int)v); });
        }

        [Fact]
        public void ClickPicksTheTriangleUnderTheMouseAndShowsWhereItHit()
        {
            // A triangle at z = 10 straight ahead, and a square at z = 5 that is nearer but beside the line of sight.
            var b = new InstanceFileBuilder();
            int[] parts = {
                Long(b, TemplateTag.PNTA, 7, -5f, -5f, 10f, 5f, -5f, 10f, 0f, 5f, 10f, 20f, 0f, 5f, 30f, 0f, 5f, 30f, 10f, 5f, 20f, 10f, 5f),
                Long(b, TemplateTag.PLEA, 2, 0f, 0f, 1f, -10f, 0f, 0f, 1f, -5f),
                Long(b, TemplateTag.TXCA, 1, 0f, 0f),
                Long(b, TemplateTag.AGQG, 2, 0, 1, 2, 2, 0, 0, 0, 0, -1, -1, -1, -1, (int)AGQGFlags.Triangle, 0, 3, 4, 5, 6, 0, 0, 0, 0, -1, -1, -1, -1, 0, 0),
                Long(b, TemplateTag.AGQC, 2, 0, -5f, -5f, 10f, 5f, 5f, 10f, 1, 20f, 0f, 5f, 30f, 10f, 5f), 0,
                Long(b, TemplateTag.TXMA, 1, 0), Long(b, TemplateTag.IDXA, 2, 0, 0), Long(b, TemplateTag.ABNA, 0), Long(b, TemplateTag.AKVA, 0), 0, 0, 0,
                Long(b, TemplateTag.OTIT, 1, -1, -1, -1, -1, -1, -1, -1, -1), Long(b, TemplateTag.OTLF, 0), Long(b, TemplateTag.QTNA, 0), Long(b, TemplateTag.IDXA, 0) };
            int akot = b.Add(TemplateTag.AKOT, null, w => { for (int i = 13; i < 17; i++) w.Write(parts[i]); });
            b.Add(TemplateTag.AKEV, "level", w => { for (int i = 0; i < 13; i++) w.Write(parts[i]); w.Write(akot); });
            var view = new ViewFactory(this).GetView(b.Open().GetInstance<AKEVInstance>("level"));
            var form = new Form { ClientSize = new System.Drawing.Size(320, 240) };
            view.Dock = DockStyle.Fill;
            form.Controls.Add(view);
            form.Show();
            object camera = view.GetType().GetProperty("Camera").GetValue(view);
            camera.GetType().GetMethod("ResetView").Invoke(camera, null);
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 160, 120, 0) });

            Assert.Equal(0, selected.GetType().GetProperty("Index").GetValue(selected));
            Assert.Equal("{X:0 Y:0 Z:10}", status);
        }
    }
}

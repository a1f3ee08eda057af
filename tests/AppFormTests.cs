/*
 * Drives the main application form end to end: a file built in memory is opened, the form is
 * shown, and its tree, content panel and property grid are found and checked. The first test
 * checks three things: the tree groups records by template tag, selecting or navigating to a
 * record shows its view and properties, and opening an empty file clears both. The second test
 * checks that the camera tab, opened by a key press on a model view, can be opened again after it
 * has been closed and disposed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Syvara.Browser;
using Syvara.Browser.Framework;
using Syvara.Browser.Views;
using Syvara.Files;
using Xunit;

namespace Syvara.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these forms never run at the
    /// same time as the other WinForms test classes.
    /// </summary>
    [Collection("WinForms")]
    public class AppFormTests
    {
        private static IEnumerable<Control> All(Control control)
        {
            // Flattens the control tree depth first, so each control is followed by all its
            // descendants; this lets the tests find a control by type however deeply it is nested.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        [Fact]
        public void OpenedFileListsByTemplateAndSelectionShowsTheView()
        {
            var b = new InstanceFileBuilder();
            int text = b.Add(TemplateTag.TStr, "hello", w => { w.Write(Encoding.ASCII.GetBytes("hi".PadRight(128, '\0'))); w.Write(new byte[24]); });
            b.Add(TemplateTag.AGQR, "quads", w => { w.Write(new byte[20]); w.Write(1); w.Write(5); });
            var form = new AppForm();
            form.OpenFile(b.Save());
            form.Show();
            // Pumps the pending window messages after Show, before the controls are inspected.
            Application.DoEvents();
            var tree = All(form).OfType<TreeViewEx>().Single();
            var content = All(form).OfType<DockLayoutPanel>().Single().ContentPanel;

            // AGQR comes before TStr here, although it was added second, so the order of the tag
            // nodes does not follow the order of the records.
            Assert.Equal(new[] { "AGQR", "TStr" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            // Selecting the first record under the AGQR tag node puts an ArrayView into the
            // content panel.
            tree.SelectedNode = tree.Nodes[0].Nodes[0];
            Assert.IsType<ArrayView>(content.Controls.Cast<Control>().Single());

            // Each record node's Tag holds its InstanceDescriptor, through which the loaded
            // instance is reached.
            var hello = ((InstanceDescriptor)tree.Nodes[1].Nodes[0].Tag).Instance;
            ((INavigationService)form).NavigateToInstance(hello);
            Assert.Same(tree.Nodes[1].Nodes[0], tree.SelectedNode);
            // The 128-byte text field was padded with NULs, but the view shows only "hi".
            Assert.Equal("hi", content.Controls.Cast<Control>().Single().Text);
            Assert.Same(hello, All(form).OfType<PropertyGrid>().Single().SelectedObject);

            // An empty file replaces the current one, and both the content panel and the property
            // grid are cleared.
            form.OpenFile(new InstanceFileBuilder().Save());
            Assert.Empty(content.Controls);
            Assert.Null(All(form).OfType<PropertyGrid>().Single().SelectedObject);
            form.Close();
        }

        [Fact]
        public void CameraTabComesBackAfterItIsClosed()
        {
            var b = new InstanceFileBuilder();
            ViewsTests.Model(b);
            var form = new AppForm();
            form.OpenFile(b.Save());
            form.Show();
            var tree = All(form).OfType<TreeViewEx>().Single();
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "M3GM").Nodes[0];
            var view = All(form).OfType<DockLayoutPanel>().Single().ContentPanel.Controls[0];
            System.Func<TabStrip> cameraTab = () => All(form).OfType<TabStrip>().SingleOrDefault(s => s.Text == "Camera");

            ViewsTests.Call(view, typeof(Control), "OnKeyDown", new KeyEventArgs(Keys.C));
            var first = cameraTab();
            first.Items.Remove(first.Items[0]);
            first.Dispose();
            Assert.Null(cameraTab());
            ViewsTests.Call(view, typeof(Control), "OnKeyDown", new KeyEventArgs(Keys.C));
            Assert.NotNull(cameraTab());
            form.Close();
        }
    }
}

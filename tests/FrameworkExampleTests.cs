/*
 * Runs the framework's strips through the scenarios of its example program. It calls their
 * protected mouse handlers by reflection instead of sending real input. The tests cover a split
 * button's two parts, a context menu's hover submenu and checkable item, floating a tool strip by
 * dragging its grip and docking it back, and the floating window's close button.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using Syvara.Browser.Framework;
using Syvara.Browser.Framework.Input;
using Xunit;
using WF = System.Windows.Forms;

namespace Syvara.Tests
{
    // What the framework's example program shows, driven by mouse events sent to the strips.
    [Collection("WinForms")]
    public class FrameworkExampleTests
    {
        private static void Mouse(WF.Control c, string name, int x, int y)
        {
            // The MethodInfo comes from Control, but Invoke dispatches virtually, so the strip's
            // own overrides run.
            typeof(WF.Control).GetMethod("OnMouse" + name, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { new WF.MouseEventArgs(WF.MouseButtons.Left, 1, x, y, 0) });
        }

        private static void Click(WF.Control c, Rectangle r, int x)
        {
            // The pointer sits 5 pixels below the rectangle's top, inside the item's row.
            Mouse(c, "Down", x, r.Top + 5);
            Mouse(c, "Up", x, r.Top + 5);
        }

        // Drags a strip by its grip or title bar until the pointer is at the given screen point.
        private static void Drag(ToolStrip bar, int x, int y, Point screen)
        {
            // The cursor is moved first, because the strip ends up where the cursor is, not where
            // the event coordinates point. The events themselves move only 2 pixels.
            WF.Cursor.Position = screen;
            Mouse(bar, "Down", x, y);
            Mouse(bar, "Move", x + 1, y);
            Mouse(bar, "Move", x + 2, y);
            Mouse(bar, "Up", x + 2, y);
            WF.Application.DoEvents();
        }

        private static WF.Form Show(DockLayoutPanel dock, ToolStrip bar)
        {
            // The form has a fixed, manual position so that the client points used by the drags
            // map to known screen points.
            var form = new WF.Form { StartPosition = WF.FormStartPosition.Manual, Bounds = new Rectangle(0, 0, 400, 300) };
            dock.Dock = WF.DockStyle.Fill;
            form.Controls.Add(dock);
            bar.Items.Add(new ToolStripButton { Text = "One", DisplayStyle = WF.ToolStripItemDisplayStyle.Text });
            bar.Items.Add(new ToolStripButton { Text = "Two", DisplayStyle = WF.ToolStripItemDisplayStyle.Text });
            dock.Controls.Add(bar);
            form.Show();
            WF.Application.DoEvents();
            return form;
        }

        [Fact]
        public void SplitButtonArrowOpensDropDownAndButtonRunsCommand()
        {
            var command = new UICommand(true);
            int runs = 0;
            command.Executed += (s, e) => runs++;
            var split = new ToolStripSplitButton { Command = command, Text = "Back", DisplayStyle = WF.ToolStripItemDisplayStyle.Text };
            split.DropDownItems.Add(new ToolStripMenuItem("Page"));
            var bar = new ToolStrip();
            bar.Items.Add(split);
            using (Show(new DockLayoutPanel(), bar))
            {
                // A click 3 pixels from the left edge hits the button part, which runs the command
                // without opening the drop-down.
                Click(bar, split.Bounds, split.Bounds.Left + 3);
                Assert.Equal(1, runs);
                Assert.False(split.DropDown.Visible);
                // A click 3 pixels from the right edge hits the arrow, which opens the drop-down
                // and does not run the command.
                Click(bar, split.Bounds, split.Bounds.Right - 3);
                Assert.True(split.DropDown.Visible);
                Assert.Equal(1, runs);
                Click(bar, split.Bounds, split.Bounds.Right - 3);
                Assert.Equal(1, runs);
                // The drop-down is closed here so that it does not stay open after the form is
                // disposed.
                split.DropDown.Close(WF.ToolStripDropDownCloseReason.AppFocusChange);
            }
        }

        [Fact]
        public void ContextMenuOpensSubMenuOnHoverAndTogglesCheckedItem()
        {
            var wrap = new ToolStripMenuItem("Wrap") { CheckOnClick = true, Checked = true };
            var copy = new ToolStripMenuItem("Copy") { ShortcutKeys = WF.Keys.Control | WF.Keys.C };
            var more = new ToolStripMenuItem("More");
            more.DropDownItems.Add(new ToolStripMenuItem("First"));
            var menu = new ContextMenuStrip();
            menu.Items.Add(wrap);
            menu.Items.Add(copy);
            menu.Items.Add(more);
            using (var form = Show(new DockLayoutPanel(), new ToolStrip()))
            {
                menu.Show(form, new Point(10, 10));
                // Measured while the shortcut text is set, so the width includes it. After
                // InvalidateMeasure the item is measured again without the shortcut, and it must
                // come out narrower.
                int width = copy.Measure(Size.Empty).Width;
                copy.ShortcutKeys = WF.Keys.None;
                copy.InvalidateMeasure();
                Assert.True(width > copy.Measure(Size.Empty).Width);

                Mouse(menu, "Move", more.Bounds.Left + 5, more.Bounds.Top + 5);
                Assert.False(more.DropDown.Visible);
                // The submenu opens on a timer, not at once, so the loop pumps messages for up to
                // 100 × 20 ms, about two seconds.
                for (int i = 0; i < 100 && !more.DropDown.Visible; i++)
                {
                    WF.Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.True(more.DropDown.Visible);

                // Clicking a CheckOnClick item toggles it and closes the whole menu chain,
                // including the open submenu.
                Click(menu, wrap.Bounds, wrap.Bounds.Left + 5);
                Assert.False(wrap.Checked);
                Assert.False(menu.Visible);
                Assert.False(more.DropDown.Visible);
            }
        }

        [Fact]
        public void StripFloatsByItsGripAndDocksAgainOnDrop()
        {
            var dock = new DockLayoutPanel();
            var bar = new ToolStrip { Text = "Tools" };
            using (var form = Show(dock, bar))
            {
                // Dragging by the grip near the strip's left edge moves the strip into a floating
                // form.
                Drag(bar, 3, 5, form.PointToScreen(new Point(200, 200)));
                Assert.IsAssignableFrom<WF.Form>(bar.Parent);

                WF.Cursor.Position = dock.PointToScreen(new Point(30, 5));
                Mouse(bar, "Down", 20, 8);
                Mouse(bar, "Move", 21, 8);
                Mouse(bar, "Move", 22, 8);
                // While a floating strip is dragged over the dock panel, a preview form is shown;
                // releasing the button docks the strip back into the panel.
                Assert.Contains(WF.Application.OpenForms.Cast<WF.Form>(), f => f.GetType().Name == "DockPreviewForm");
                Mouse(bar, "Up", 22, 8);
                Assert.Same(dock, bar.Parent);
            }
        }

        [Fact]
        public void FloatingStripCloseButtonRemovesIt()
        {
            var dock = new DockLayoutPanel();
            var bar = new ToolStrip { Text = "Tools" };
            using (var form = Show(dock, bar))
            {
                Drag(bar, 3, 5, form.PointToScreen(new Point(200, 200)));
                var floating = (WF.Form)bar.Parent;
                // The rectangle only supplies the height: the click lands at y 9, 10 pixels from
                // the strip's right edge, where the floating strip's close button is.
                Click(bar, new Rectangle(0, 4, 0, 0), bar.Width - 10);
                Assert.Null(bar.Parent);
                Assert.False(floating.Visible);
            }
        }
    }
}

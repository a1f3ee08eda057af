/*
 * Tests the framework's own controls, which the using aliases put in place of the WinForms types
 * with the same names. The tests cover how the dock panel arranges tool strips and tab strips, how
 * a tool strip overflows, how a menu opens and closes its drop-down, how a tab strip selects tabs
 * and moves the focus, how a shared command enables its items, how window placement round-trips
 * through an options file, and how the service registry answers lookups.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Syvara.Browser.Framework;
using Syvara.Browser.Framework.Input;
using Xunit;
using ToolStrip = Syvara.Browser.Framework.ToolStrip;
using ToolStripButton = Syvara.Browser.Framework.ToolStripButton;
using ToolStripMenuItem = Syvara.Browser.Framework.ToolStripMenuItem;
using MenuStrip = Syvara.Browser.Framework.MenuStrip;
using ToolStripDropDown = Syvara.Browser.Framework.ToolStripDropDown;
using ToolStripSplitButton = Syvara.Browser.Framework.ToolStripSplitButton;

namespace Syvara.Tests
{
    [Collection("WinForms")]
    public class FrameworkTests
    {
        private static Form Show(params Control[] controls)
        {
            // The form has a fixed size and position, so the layout assertions do not depend on
            // the screen.
            var form = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(0, 0, 640, 480) };
            form.Controls.AddRange(controls);
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static ToolStrip Strip(params string[] texts)
        {
            var strip = new ToolStrip();
            foreach (string text in texts)
                strip.Items.Add(new ToolStripButton { Text = text, DisplayStyle = ToolStripItemDisplayStyle.Text });
            return strip;
        }

        // Presses (and releases) the left button at the middle of an item, as the mouse would.
        private static void Click(Control strip, Syvara.Browser.Framework.ToolStripItem item, bool release = true)
        {
            // The middle of the item's bounds. For bounds (10, 2, 40, 20) this is (30, 12).
            Point p = item.Bounds.Location + new Size(item.Bounds.Width / 2, item.Bounds.Height / 2);
            var e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
            // With release false only the press is sent, for checks that must happen before the
            // button is released.
            foreach (string name in release ? new[] { "OnMouseDown", "OnMouseUp" } : new[] { "OnMouseDown" })
                typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(strip, new object[] { e });
        }

        [Fact]
        public void DockPanelLaysOutToolStripsInOrderAndTabStripsStacked()
        {
            var panel = new DockLayoutPanel { Dock = DockStyle.Fill };
            ToolStrip a = Strip("One", "Two", "Three"), b = Strip("B"), c = Strip("C");
            TabStrip t1 = new TabStrip(), t2 = new TabStrip();
            t1.Items.Add(new TabStripItem("Tree", new Panel()));
            t2.Items.Add(new TabStripItem("Grid", new Panel()));
            foreach (Control control in new Control[] { a, b, c, t1, t2 })
                panel.Controls.Add(control);
            using (Show(panel))
            {
                // Tool strips share one row, side by side in the order they were added.
                Assert.True(a.Right <= b.Left && b.Right <= c.Left && c.Top == a.Top);
                Assert.Equal(0, t1.Left);
                // The tab strips are stacked down the panel's left edge below the tool strips, and
                // the last one reaches the bottom of the client area.
                Assert.True(t1.Top >= a.Bottom && t2.Top > t1.Bottom && t2.Bottom == panel.ClientSize.Height);
                // Two tool windows of one band start at the same length, so they share it evenly
                // once the lengths have settled to the band's height.
                for (int i = 0; i < 3; i++)
                    panel.PerformLayout();
                // A tolerance of 2 pixels allows for rounding when the band's height is split.
                Assert.InRange(t1.Height - t2.Height, -2, 2);
                // The content panel starts to the right of the tab strips, so they do not overlap
                // it.
                Assert.True(panel.ContentPanel.RectangleToScreen(panel.ContentPanel.ClientRectangle).Left >= t1.RectangleToScreen(t1.ClientRectangle).Right);
            }
        }

        [Fact]
        public void ToolStripOverflowsItemsThatDoNotFitAndAButtonThereClosesTheOverflow()
        {
            ToolStrip strip = Strip("One", "Two", "Three", "Four", "Five");
            var split = new ToolStripSplitButton { Text = "Six", DisplayStyle = ToolStripItemDisplayStyle.Text };
            split.DropDownItems.Add(new ToolStripMenuItem("Page"));
            strip.Items.Add(split);
            // At 120 pixels not all six items fit. Items that fit keep the strip as parent, while
            // the others move to an overflow drop-down.
            strip.Width = 120;
            strip.PerformLayout();

            Assert.Same(strip, strip.Items[0].Parent);
            var overflow = (ToolStripDropDown)split.Parent;
            Assert.NotSame(strip, overflow);
            using (Show(strip))
            {
                // The overflow drop-down's OwnerItem is the button that shows it.
                overflow.OwnerItem.ShowDropDown();
                Assert.True(overflow.Visible);
                // Clicking the middle of the split button inside the overflow closes the overflow.
                Click(overflow, split);
                Assert.False(overflow.Visible);
            }

            // Without the grip and with an item hidden, a strip laid across or down still starts
            // with its first item and overflows the items that do not fit.
            foreach (DockStyle dock in new[] { DockStyle.Top, DockStyle.Left })
            {
                ToolStrip bare = Strip("One", "Two", "Three", "Four", "Five", "Six");
                bare.Dock = dock;
                bare.Items[5].Visible = false;
                bare.GripVisible = false;
                bare.Size = new Size(120, 80);
                bare.PerformLayout();
                // The first item starts 1 pixel from the leading edge, whichever way the strip is
                // laid.
                Assert.Equal(1, dock == DockStyle.Top ? bare.Items[0].Bounds.Left : bare.Items[0].Bounds.Top);
                // At 120 by 80 the fifth item no longer fits, so it moves to the overflow.
                Assert.NotSame(bare, bare.Items[4].Parent);
            }
        }

        [Fact]
        public void MenuItemOpensItsDropDownAndClosesItOnSecondPress()
        {
            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add(new ToolStripMenuItem("&Recent") { Visible = false });
            file.DropDownItems.Add(new ToolStripMenuItem("E&xit"));
            var menu = new MenuStrip { Dock = DockStyle.Top };
            menu.Items.Add(file);
            using (Show(menu))
            {
                Click(menu, file);
                Application.DoEvents();
                // The first press opens the drop-down and leaves the item shown as pressed. The
                // drop-down is hosted in a form of its own.
                Assert.True(file.DropDown.Visible && file.Pressed);
                Assert.IsAssignableFrom<Form>(file.DropDown.Parent);
                // The hidden item leaves no gap: the item after it lies inside the drop-down.
                Assert.True(file.DropDownItems[1].Bounds.Height > 0 && file.DropDownItems[1].Bounds.Bottom <= file.DropDown.Height);

                Click(menu, file);
                Assert.False(file.DropDown.Visible);

                // An arrow key on a strip with no item to select selects none, and returns.
                file.Visible = false;
                var key = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
                // The key is handled on a task with a 5-second wait, so a handler that never
                // returns fails the test instead of hanging it.
                Assert.True(Task.Run(() => key.Invoke(menu, new object[] { new KeyEventArgs(Keys.Right) })).Wait(5000));
            }
        }

        [Fact]
        public void TabStripSelectsTabAndShowsItsControl()
        {
            Panel first = new Panel(), second = new Panel();
            var strip = new TabStrip { Dock = DockStyle.Fill };
            var tab = new TabStripItem("Second", second);
            strip.Items.Add(new TabStripItem("First", first));
            strip.Items.Add(tab);
            var field = new TextBox();
            var fieldStrip = new TabStrip { Dock = DockStyle.Bottom };
            fieldStrip.Items.Add(new TabStripItem("Field", new Panel { Controls = { field } }));
            var outside = new TextBox { Dock = DockStyle.Top };
            using (Show(strip, fieldStrip, outside))
            {
                Assert.True(first.Visible && !second.Visible);
                Click(strip, tab, false);
                // Selection already happened on the press alone, and only the selected tab's
                // control is visible.
                Assert.True(tab.IsSelected && second.Visible && !first.Visible);
                // The strip's Text follows the selected tab.
                Assert.Equal("Second", strip.Text);

                // Closing the tab that holds the focus moves the focus on, out of the closed tab.
                field.Focus();
                Assert.True(field.Focused);
                // Removing the item closes the tab that holds the focused field.
                fieldStrip.Items.Remove(fieldStrip.Items[0]);
                Assert.True(outside.Focused);
            }
        }

        [Fact]
        public void CommandEnablesAndDisablesTheItemsSharingIt()
        {
            var command = new UICommand(true) { Text = "Open" };
            int executed = 0;
            command.Executed += delegate { executed++; };
            var button = new ToolStripButton { Command = command, DisplayStyle = ToolStripItemDisplayStyle.Text };
            // The menu item is never added to a strip, yet it follows the command too, because it
            // shares it.
            var item = new ToolStripMenuItem { Command = command };
            ToolStrip strip = Strip();
            strip.Dock = DockStyle.Top;
            strip.Items.Add(button);
            using (Show(strip))
            {
                Click(strip, button);
                command.Enabled = false;
                Assert.False(button.Enabled || item.Enabled);
                // A click on the disabled button does not run the command, so the count stays at
                // 1.
                Click(strip, button);
                Assert.Equal(1, executed);

                command.Enabled = true;
                Assert.True(button.Enabled && item.Enabled);
                // The item gets its text from the command.
                Assert.Equal("Open", item.Text);
            }
        }

        [Fact]
        public void WindowPlacementSavesAndLoadsThroughOptionsFile()
        {
            // A fresh folder under the temp path keeps the test from reading settings left by
            // another run.
            string path = Path.Combine(Path.GetTempPath(), "syvara-" + Guid.NewGuid().ToString("N"), "settings.txt");
            var bounds = new Rectangle(50, 60, 400, 300);
            using (Form form = Show())
            {
                form.DesktopBounds = bounds;
                var options = new OptionsFile(path);
                WindowPlacement.SavePlacement(form, options);
                // The placement is written to disk before the form is disposed, and a new
                // OptionsFile then reads it back from the path.
                options.Save();
            }

            var loaded = new OptionsFile(path);
            Assert.True(loaded.HasValue("Placement"));
            using (var form = new Form())
            {
                // The placement is loaded before Show, and the form then shows with the saved
                // bounds.
                WindowPlacement.LoadPlacement(form, loaded);
                form.Show();
                Assert.Equal(bounds, form.DesktopBounds);
            }
        }

        [Fact]
        public void ServiceRegistryReturnsWhatWasAdded()
        {
            var services = new AppServices();
            // The registry is added as its own IServiceProvider, so the lookup returns the same
            // object.
            services.AddService(typeof(IServiceProvider), services);

            Assert.Same(services, services.GetService(typeof(IServiceProvider)));
            // A type that was never added gives null rather than an exception.
            Assert.Null(services.GetService(typeof(Form)));
        }
    }
}

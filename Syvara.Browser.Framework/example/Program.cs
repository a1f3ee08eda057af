// Shows the parts of the framework that the main window does not use: a tool bar (split and drop-down buttons,
// overflow), a context menu, the themed controls, and strips that float and dock again.
using System;
using System.Drawing;
using Syvara.Browser.Framework;
using Syvara.Browser.Framework.Input;
using WF = System.Windows.Forms;

namespace Syvara.Browser.Framework.Example
{
    /// <summary>
    /// Main builds the whole window in one pass and then hands it to the message loop. Button and
    /// Menu create every item the same way, so each click reports its own caption through the
    /// shared say callback.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread, for example for the
        /// clipboard and drag-and-drop.
        /// </summary>
        [STAThread]
        static void Main()
        {
            var form = new WF.Form { Text = "Framework example", ClientSize = new Size(640, 360) };
            var dock = new DockLayoutPanel { Dock = WF.DockStyle.Fill };
            var status = new WF.Label { Dock = WF.DockStyle.Bottom, Text = "Ready" };
            // Each demo event goes to the status label and also to the console, so it can be
            // followed in both places.
            Action<string> say = s => { status.Text = s; Console.WriteLine(s); };
            // Windows Forms docks the control added last first, so the status label takes the
            // bottom edge and the Fill panel gets the space that is left.
            form.Controls.Add(dock);
            form.Controls.Add(status);

            // With twelve items, this strip is long enough that a narrow window can push its
            // trailing buttons into the overflow.
            var bar = new ToolStrip { Text = "Standard" };
            foreach (string name in new[] { "New", "Open", "Save" })
                bar.Items.Add(Button(name, say));
            bar.Items.Add(new ToolStripSeparator());
            // The split button is bound to a command object, so Back is reported by the command's
            // Executed handler and not by a Click handler on the item.
            var back = new UICommand(true) { Text = "Back" };
            back.Executed += (s, e) => say("Back");
            var split = new ToolStripSplitButton { Command = back, DisplayStyle = WF.ToolStripItemDisplayStyle.Text };
            split.DropDownItems.Add(Menu("Page 1", say));
            split.DropDownItems.Add(Menu("Page 2", say));
            bar.Items.Add(split);
            var view = new ToolStripDropDownButton { Text = "View" };
            view.DropDownItems.Add(Menu("Tiles", say));
            view.DropDownItems.Add(Menu("List", say));
            bar.Items.Add(view);
            foreach (string name in new[] { "Cut", "Copy", "Paste", "Undo", "Redo", "Find" })
                bar.Items.Add(Button(name, say));
            // The strips go into the dock panel's own controls, while the themed controls below go
            // into its ContentPanel.
            dock.Controls.Add(bar);

            var tools = new ToolStrip { Text = "Tools" };
            tools.Items.Add(Button("Zoom", say));
            tools.Items.Add(Button("Grid", say));
            dock.Controls.Add(tools);

            // The context menu shows a check-on-click item that starts checked, an item with
            // Ctrl+C as its shortcut, and a nested submenu.
            var menu = new ContextMenuStrip();
            var wrap = Menu("Word wrap", say);
            wrap.CheckOnClick = true;
            wrap.Checked = true;
            menu.Items.Add(wrap);
            var copy = Menu("Copy", say);
            copy.ShortcutKeys = WF.Keys.Control | WF.Keys.C;
            menu.Items.Add(copy);
            var more = Menu("More", say);
            more.DropDownItems.Add(Menu("First", say));
            more.DropDownItems.Add(Menu("Second", say));
            menu.Items.Add(more);
            // The menu opens when the right button is released over the content panel, at the
            // click point in that panel's coordinates.
            dock.ContentPanel.MouseUp += (s, e) => { if (e.Button == WF.MouseButtons.Right) menu.Show(dock.ContentPanel, e.Location); };

            var check = new CheckBoxEx { Text = "Check box", Location = new Point(8, 8), ForeColor = Color.White };
            check.CheckedChanged += (s, e) => say("Check box " + check.Checked);
            var button = new ButtonEx { Text = "Button", Location = new Point(8, 40) };
            button.Click += (s, e) => say("Button");
            var number = new NumericUpDownEx { Location = new Point(8, 72) };
            number.ValueChanged += (s, e) => say("Number " + number.Value);
            // The three controls are stacked at x 8, 32 pixels apart (y 8, 40 and 72).
            dock.ContentPanel.Controls.AddRange(new WF.Control[] { check, button, number });

            // Run shows the form and blocks until it is closed.
            WF.Application.Run(form);
        }

        /// <summary>
        /// Text-only display, so the button needs no image. The lambda captures text, so each
        /// button reports its own caption.
        /// </summary>
        static ToolStripButton Button(string text, Action<string> say)
        {
            var item = new ToolStripButton { Text = text, DisplayStyle = WF.ToolStripItemDisplayStyle.Text };
            item.Click += (s, e) => say(text);
            return item;
        }

        static ToolStripMenuItem Menu(string text, Action<string> say)
        {
            var item = new ToolStripMenuItem(text);
            item.Click += (s, e) => say(text);
            return item;
        }
    }
}

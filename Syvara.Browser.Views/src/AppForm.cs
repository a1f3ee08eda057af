/*
 * The main window: a menu and a tool bar sharing the Open command, a tool window listing the open
 * file's instances by template, one with a property grid, and a status line. It is also the
 * services the views ask for.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Syvara.Browser.Framework;
using Syvara.Browser.Framework.Input;
using Syvara.Browser.Views;
using Syvara.Files;
using MenuStrip = Syvara.Browser.Framework.MenuStrip;
using ToolStrip = Syvara.Browser.Framework.ToolStrip;
using ToolStripButton = Syvara.Browser.Framework.ToolStripButton;
using ToolStripMenuItem = Syvara.Browser.Framework.ToolStripMenuItem;

namespace Syvara.Browser
{
    public class AppForm : Form, INavigationService, ISelectionService, IStatusBarService, IUIService
    {
        internal DockLayoutPanel dockPanel;
        private readonly AppServices services = new AppServices();
        private readonly OptionsFile settings = new OptionsFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SyvaraBrowser", "settings.txt"));
        private readonly UICommand openCommand = new UICommand(true);
        private readonly TreeViewEx tree = new TreeViewEx();
        private readonly PropertyGrid propertyGrid = new PropertyGrid();
        private readonly Label status = new Label();
        private readonly ViewFactory viewFactory;
        private Control view;

        public AppForm()
        {
            Text = "Syvara Browser";
            Size = new Size(1024, 720);
            BackColor = Color.FromArgb(51, 51, 51);
            viewFactory = new ViewFactory(services);
            services.AddService(typeof(INavigationService), this);
            services.AddService(typeof(ISelectionService), this);
            services.AddService(typeof(IStatusBarService), this);
            services.AddService(typeof(IUIService), this);

            openCommand.Text = "&Open...";
            openCommand.Executed += delegate { ShowOpenDialog(); };

            ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add(new ToolStripMenuItem { Command = openCommand });
            ToolStripMenuItem exit = new ToolStripMenuItem("E&xit");
            exit.Click += delegate { Close(); };
            fileMenu.DropDownItems.Add(exit);
            MenuStrip menu = new MenuStrip();
            menu.Items.Add(fileMenu);

            ToolStrip toolBar = new ToolStrip { Text = "Standard" };
            toolBar.Items.Add(new ToolStripButton { Command = openCommand, DisplayStyle = ToolStripItemDisplayStyle.Text });

            tree.AfterSelect += delegate
            {
                InstanceDescriptor descriptor = tree.SelectedNode.Tag as InstanceDescriptor;
                if (descriptor != null)
                    ShowInstance(descriptor.Instance);
                else
                    ShowView(new ArrayView(services) { InstanceDescriptors = tree.SelectedNode.Nodes.Cast<TreeNode>().Select(n => (InstanceDescriptor)n.Tag).ToList() });
            };
            TabStrip instances = new TabStrip();
            instances.Items.Add(new TabStripItem("Instances", tree));
            TabStrip properties = new TabStrip();
            properties.Items.Add(new TabStripItem("Properties", propertyGrid));

            dockPanel = new DockLayoutPanel { Dock = DockStyle.Fill };
            dockPanel.Controls.Add(menu);
            dockPanel.Controls.Add(toolBar);
            dockPanel.Controls.Add(instances);
            dockPanel.Controls.Add(properties);
            status.Dock = DockStyle.Bottom;
            status.Height = 20;
            status.ForeColor = Color.White;
            Controls.Add(dockPanel);
            Controls.Add(status);
        }

        public void OpenFile(string path)
        {
            InstanceFile file = new FileManager(Path.GetDirectoryName(Path.GetFullPath(path))).OpenFile(path);
            CloseView();
            SetSelectedObject(null);
            tree.BeginUpdate();
            tree.Nodes.Clear();
            foreach (var group in file.Descriptors.GroupBy(d => d.Template.Name).OrderBy(g => g.Key))
            {
                TreeNode node = tree.Nodes.Add(group.Key);
                foreach (InstanceDescriptor descriptor in group)
                    node.Nodes.Add(new TreeNode(descriptor.Name ?? "#" + descriptor.Index) { Tag = descriptor });
            }
            tree.EndUpdate();
            Text = Path.GetFileName(path) + " - Syvara Browser";
            SetStatusText(file.Descriptors.Count + " instances");
        }

        private void ShowOpenDialog()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Instance files (*.dat)|*.dat|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    OpenFile(dialog.FileName);
            }
        }

        private void ShowInstance(Instance instance)
        {
            ShowView(viewFactory.GetView(instance));
            SetSelectedObject(instance);
        }

        public void NavigateToInstance(Instance instance)
        {
            foreach (TreeNode group in tree.Nodes)
                foreach (TreeNode node in group.Nodes)
                    if (node.Tag == instance.Descriptor)
                    {
                        tree.SelectedNode = node;
                        tree.Focus();
                        return;
                    }
            ShowInstance(instance);
        }

        public void ShowView(Control view)
        {
            CloseView();
            this.view = view;
            view.Dock = DockStyle.Fill;
            dockPanel.ContentPanel.Controls.Add(view);
        }

        private void CloseView()
        {
            if (view != null)
            {
                dockPanel.ContentPanel.Controls.Remove(view);
                viewFactory.ReturnView(view);
                view = null;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            WindowPlacement.LoadPlacement(this, settings);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            WindowPlacement.SavePlacement(this, settings);
            settings.Save();
        }

        public void SetSelectedObject(object selectedObject)
        {
            propertyGrid.SelectedObject = selectedObject;
        }

        public void SetStatusText(string text)
        {
            status.Text = text;
        }

        IWin32Window IUIService.GetDialogOwnerWindow() { return this; }
        IDictionary IUIService.Styles { get { return new Hashtable(); } }
        bool IUIService.CanShowComponentEditor(object component) { return false; }
        void IUIService.SetUIDirty() { }
        bool IUIService.ShowComponentEditor(object component, IWin32Window parent) { return false; }
        DialogResult IUIService.ShowDialog(Form form) { return form.ShowDialog(this); }
        void IUIService.ShowError(string message) { MessageBox.Show(this, message); }
        void IUIService.ShowError(Exception ex) { MessageBox.Show(this, ex.Message); }
        void IUIService.ShowError(Exception ex, string message) { MessageBox.Show(this, message); }
        void IUIService.ShowMessage(string message) { MessageBox.Show(this, message); }
        void IUIService.ShowMessage(string message, string caption) { MessageBox.Show(this, message, caption); }
        DialogResult IUIService.ShowMessage(string message, string caption, MessageBoxButtons buttons) { return MessageBox.Show(this, message, caption, buttons); }
        bool IUIService.ShowToolWindow(Guid toolWindow) { return false; }
    }
}

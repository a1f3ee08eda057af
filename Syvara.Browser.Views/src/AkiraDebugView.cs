using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Syvara.Files;
using Syvara.Browser.Framework;

namespace Syvara.Browser.Views
{
	class AkiraDebugView : UserControl, IInstanceView
	{
		private IServiceProvider serviceProvider;
		private AGDBInstance agdb;
		private AkiraView onlvView;
		private readonly TreeViewEx tvEnvObjects;
		private readonly Splitter splitter;
		
		public AkiraDebugView(IServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
			
			this.splitter = new SplitterEx();
			Controls.Add(splitter);
			
			this.tvEnvObjects = new TreeViewEx();
			this.tvEnvObjects.Dock = DockStyle.Left;
			this.tvEnvObjects.Width = 200;
			this.tvEnvObjects.AfterSelect += tvEnvObjects_AfterSelect;
			this.Controls.Add(tvEnvObjects);
		}
		
		public Instance Instance {
			get { return agdb; }
			set { 
				agdb = value as AGDBInstance;
				UpdateView();
			}
		}
		
		void UpdateView()
		{
			tvEnvObjects.BeginUpdate();
			tvEnvObjects.Nodes.Clear();
			if (agdb != null) {
				Dictionary<string, TreeNode> fileNodes = new Dictionary<string, TreeNode>();
				Dictionary<string, TreeNode> objectNodes = new Dictionary<string, TreeNode>();
				foreach (AGDBElement el in agdb) {
					TreeNode fileNode;
					if (!fileNodes.TryGetValue(el.FileName, out fileNode)) {
						fileNode = new TreeNode();
						fileNode.Text = el.FileName;
						fileNode.Tag = el;
						tvEnvObjects.Nodes.Add(fileNode);
						fileNodes.Add(el.FileName, fileNode);
					}
					string key = string.Format("{0}|{1}", el.FileName, el.ObjectName);
					if (!objectNodes.ContainsKey(key)) {
						TreeNode objectNode = fileNode.Nodes.Add(el.ObjectName);
						objectNode.Tag = el;
						objectNodes.Add(key, objectNode);
					}
				}
				tvEnvObjects.Sort();
			}
			tvEnvObjects.EndUpdate();
		}
		
		void tvEnvObjects_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node == null) {
				return;
			}
			AGDBElement agdbElement = e.Node.Tag as AGDBElement;
			if (onlvView == null || onlvView.Instance == null) {
				var onlvInstances = agdb.File.GetDescriptors(TemplateTag.AKEV);
				if (onlvInstances.Count > 0) {
					if (onlvView == null) {
						onlvView = new AkiraView(serviceProvider);
						onlvView.Dock = DockStyle.Fill;
						Controls.Add(onlvView);
						onlvView.BringToFront();
					}
					onlvView.Instance = onlvInstances[0].Instance;
				}
			}		
			if (onlvView != null && onlvView.Instance != null) {
				if (agdbElement != null) {
					onlvView.FileNameFilter = agdbElement.FileName;
					if (e.Node.Parent != null) {
						onlvView.ObjectNameFilter = agdbElement.ObjectName;
					} else {
						onlvView.ObjectNameFilter = null;
					}
				} else {
					onlvView.FileNameFilter = null;
					onlvView.ObjectNameFilter = null;
				}
			}
			ISelectionService selectionService = GetService<ISelectionService>();
			if (selectionService != null) {
				selectionService.SetSelectedObject(agdbElement);
			}
		}
	
		private T GetService<T>() where T : class
		{
			return (T)serviceProvider.GetService(typeof(T));
		}
	}
}

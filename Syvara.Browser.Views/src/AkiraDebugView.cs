/*
 * Pairs a tree of AGDB elements with an AkiraView. The tree groups elements by file name and,
 * under each file, by object name; selecting a node filters the AkiraView to that file or object.
 * The AkiraView is created lazily on a selection, from the first AKEV descriptor in the same file
 * as the AGDB instance. Each selection is also published to the selection service.
 */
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
		private AkiraView akevView;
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
				// Anything that is not an AGDBInstance becomes null, which leaves the tree empty.
				agdb = value as AGDBInstance;
				UpdateView();
			}
		}
		
		void UpdateView()
		{
			tvEnvObjects.BeginUpdate();
			tvEnvObjects.Nodes.Clear();
			if (agdb != null) {
				// These maps prevent duplicates: there is one file node per file name and one
				// object node per file and object pair. Each node's Tag is the first element seen
				// for it.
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
					// The file name is part of the key, so equal object names in different files
					// get separate nodes.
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
			// This lookup repeats on each selection until an AKEV instance has been assigned. If
			// the file has none, no view is created and the filters below are skipped.
			if (akevView == null || akevView.Instance == null) {
				var akevDescriptors = agdb.File.GetDescriptors(TemplateTag.AKEV);
				if (akevDescriptors.Count > 0) {
					if (akevView == null) {
						akevView = new AkiraView(serviceProvider);
						akevView.Dock = DockStyle.Fill;
						Controls.Add(akevView);
						akevView.BringToFront();
					}
					akevView.Instance = akevDescriptors[0].Instance;
				}
			}		
			if (akevView != null && akevView.Instance != null) {
				if (agdbElement != null) {
					akevView.FileNameFilter = agdbElement.FileName;
					// A root node stands for a whole file, so only the file filter applies; a
					// child node also narrows the view to its object.
					if (e.Node.Parent != null) {
						akevView.ObjectNameFilter = agdbElement.ObjectName;
					} else {
						akevView.ObjectNameFilter = null;
					}
				} else {
					akevView.FileNameFilter = null;
					akevView.ObjectNameFilter = null;
				}
			}
			// This runs even when the node carries no element, in which case the selected object
			// is set to null.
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

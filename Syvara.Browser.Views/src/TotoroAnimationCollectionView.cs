/*
 * Shows an animation collection as a tree beside an animation preview. UpdateView gathers the
 * collection's animations plus those inherited from parent collections and groups them under one
 * node per animation type. Each animation node gets a placeholder child so it can be expanded, and
 * expanding replaces the placeholder with every known animation whose start state equals this
 * one's end state. Chains of follow-up animations therefore load one level at a time. Selecting an
 * animation node shows it in the preview and reports it to the selection service.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Syvara.Files;
using Syvara.Browser.Framework;

namespace Syvara.Browser.Views
{
    /// <summary>
    /// Provides a tree view like interface for viewing the available trams.
    /// </summary>
    class TotoroAnimationCollectionView : UserControl, IInstanceView
    {
        /// <summary>
        /// Used on selection to fetch the selection service; a missing service is tolerated.
        /// </summary>
        IServiceProvider serviceProvider;

        TRACInstance trac;

        TotoroAnimationView tramView;
        TreeViewEx tvAnimations;
        Splitter splitter;

        /// <summary>
        /// Kept after UpdateView so BeforeExpand can search the full deduplicated list; left
        /// unchanged when a null collection is set.
        /// </summary>
        List<TRACElement> trams; // Used to lazily load animations.

        public TotoroAnimationCollectionView(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;

            tramView = new TotoroAnimationView(serviceProvider);
            tramView.Dock = DockStyle.Fill;
            tramView.TabIndex = 1;
            Controls.Add(tramView);

            splitter = new SplitterEx();
            Controls.Add(splitter);

            tvAnimations = new TreeViewEx();
            tvAnimations.Dock = DockStyle.Left;
            tvAnimations.Width = 250;

            tvAnimations.BeforeExpand += new TreeViewCancelEventHandler(tvAnimations_BeforeExpand);
            tvAnimations.AfterSelect += new TreeViewEventHandler(tvAnimations_AfterSelect);

            Controls.Add(tvAnimations);
        }

        public Instance Instance
        {
            get
            {
                return trac;
            }

            set
            {
                // A value that is not a collection does not throw here; it becomes null and the
                // tree is cleared.
                trac = value as TRACInstance;
                UpdateView();
            }
        }

        void UpdateView()
        {
            // BeginUpdate and EndUpdate batch the rebuild so the tree repaints once.
            tvAnimations.BeginUpdate();

            tvAnimations.Nodes.Clear();

            if (trac != null)
            {
                trams = new List<TRACElement>();

                // Tracks names already taken so that an animation from a collection hides any
                // animation of the same name in its parents.
                var seenAnimations = new Dictionary<string, bool>();

                LoadAnimations(trac, trams, seenAnimations);

                var typeNodes = new Dictionary<TRAMType, TreeNode>();

                foreach (var tram in trams)
                {
                    TreeNode typeNode;
                    if (!typeNodes.TryGetValue(tram.TRAM.Type, out typeNode))
                    {
                        typeNode = new TreeNode();
                        typeNode.Text = tram.TRAM.Type.ToString();

                        typeNodes.Add(tram.TRAM.Type, typeNode);
                    }

                    var node = new TreeNode();
                    // Node text reads "name (from->to)", built from the animation's start and end
                    // states.
                    node.Text = string.Format("{0} ({1}->{2})", tram.TRAM.Name, tram.TRAM.FromState, tram.TRAM.ToState);
                    node.Tag = tram.TRAM;

                    typeNode.Nodes.Add(node);

                    // The placeholder tagged "." makes the node expandable before its follow-ups
                    // are known, and BeforeExpand recognises it by that tag.
                    var dummyChild = new TreeNode();
                    dummyChild.Tag = ".";
                    node.Nodes.Add(dummyChild);
                }

                foreach (var typeNode in typeNodes.Values)
                {
                    tvAnimations.Nodes.Add(typeNode);
                }

                // Sorts type nodes and their children by text.
                tvAnimations.Sort();
            }

            tvAnimations.EndUpdate();
        }

        void tvAnimations_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node == null)
                return;

            var tram = e.Node.Tag as TRAMInstance;

            if (tram != null)
                tramView.Instance = tram;

            // Type nodes carry no animation, so selecting one passes null to the selection service
            // and leaves the preview unchanged.
            var selectionService = (ISelectionService)serviceProvider.GetService(typeof(ISelectionService));

            if (selectionService != null)
                selectionService.SetSelectedObject(tram);
        }

        /// <summary>
        /// Walks the collection first and then its parent chain recursively, so the nearest
        /// collection wins a name clash: a name present in both child and parent keeps the child's
        /// entry.
        /// </summary>
        void LoadAnimations(TRACInstance trac, List<TRACElement> entries, IDictionary<string, bool> seenAnimations)
        {
            foreach (var tram in trac)
            {
                if (!seenAnimations.ContainsKey(tram.TRAM.Name))
                {
                    seenAnimations.Add(tram.TRAM.Name, true);
                    entries.Add(tram);
                }
            }

            if (trac.Parent != null)
                LoadAnimations(trac.Parent, entries, seenAnimations);
        }

        void tvAnimations_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Type nodes and placeholder nodes have no animation tag and are ignored.
            var tram = e.Node.Tag as TRAMInstance;

            if (tram == null)
                return;

            if (e.Node.Nodes.Count == 0)
                return;

            // If our sole child is the dummy node then load the children for this
            // node.

            var child = e.Node.Nodes[0];

            // Only a node whose first child is still the placeholder gets filled; later expansions
            // return here and keep the existing children.
            if ((child.Tag as string) != ".")
                return;

            child.Remove();

            foreach (var subTram in trams)
            {
                // A candidate follows this node when its start state equals this node's end state.
                // The same animation can appear again deeper down, because nodes are built lazily
                // without checking for cycles.
                if (subTram.TRAM.FromState == tram.ToState)
                {
                    var tramNode = new TreeNode();
                    tramNode.Text = string.Format("{0} ({1}->{2})", subTram.TRAM.Name, subTram.TRAM.FromState, subTram.TRAM.ToState);
                    tramNode.Tag = subTram.TRAM;

                    e.Node.Nodes.Add(tramNode);

                    var dummyChild = new TreeNode();
                    dummyChild.Tag = ".";
                    tramNode.Nodes.Add(dummyChild);
                }
            }
        }
    }
}

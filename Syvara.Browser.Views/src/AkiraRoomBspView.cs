/*
 * Shows a room BSP array as an expandable grid, one row per node, with its role and its splitting
 * plane. Setting Instance finds the AKEV in the same file that owns this BSP array so its planes
 * can be shown, then treats every node that no other node names as a child as a root and recurses
 * through front and back children. Without a matching AKEV, plane indices are shown as raw
 * numbers.
 */
using System;
using System.Windows.Forms;
using Syvara.Files;
using Syvara.Browser.Framework;
using Microsoft.Xna.Framework;

namespace Syvara.Browser.Views
{
    /// <summary>
    /// Displays the BSP tree of a room as a spreadsheet.
    /// </summary>
    class AkiraRoomBspView : UserControl, IInstanceView
    {
        private TreeGridView treeView;
        AKBPInstance akbp;
        public AkiraRoomBspView(IServiceProvider serviceProvider)
        {
            this.treeView = new TreeGridView();
            this.treeView.Dock = DockStyle.Fill;
            this.treeView.Parent = this;

            this.treeView.Columns.Add(new TreeGridColumn()
            {
                HeaderText = "Type",
            });

            this.treeView.Columns.Add(new DataGridViewTextBoxColumn()
            {
                HeaderText = "Plane",
            });
        }

        PLEAInstance plea;

        public Instance Instance
        {
            get { return akbp; }
            set
            {
                // A non-null value of another type makes this cast throw.
                akbp = (AKBPInstance)value;
                LoadInstance();
            }
        }

        void LoadInstance()
        {
            this.treeView.Nodes.Clear();

            if (akbp == null)
                return;

            plea = null;
            foreach (InstanceDescriptor descriptor in akbp.File.GetDescriptors(TemplateTag.AKEV))
            {
                var akev = descriptor.Instance as AKEVInstance;
                if (akev != null && akev.RoomBspTrees == akbp)
                {
                    plea = akev.Planes;
                    break;
                }
            }

            // Marks every index named as a front or back child; unmarked nodes become roots and
            // show their array index.
            bool[] isChild = new bool[akbp.Count];
            foreach (AKBPElement elem in akbp)
            {
                if (elem.FrontChildIndex != -1)
                    isChild[elem.FrontChildIndex] = true;
                if (elem.BackChildIndex != -1)
                    isChild[elem.BackChildIndex] = true;
            }

            for (int i = 0; i < akbp.Count; i++)
            {
                if (!isChild[i])
                {
                    AKBPElement elem = akbp[i];
                    var root = new TreeGridNode();
                    treeView.Nodes.Add(root);
                    root.Cells[0].Value = i.ToString();
                    root.Cells[1].Value = GetPlane(elem);
                    AddChildNodes(root, elem);
                }
            }
        }

        /// <summary>
        /// The front child comes before the back child, and each child row shows only its role and
        /// plane, not its index.
        /// </summary>
        void AddChildNodes(TreeGridNode parent, AKBPElement node)
        {
            if (node.FrontChildIndex != -1)
            {
                var child = new TreeGridNode();
                parent.Nodes.Add(child);
                child.Cells[0].Value = "Front";
                child.Cells[1].Value = GetPlane(akbp[node.FrontChildIndex]);
                AddChildNodes(child, akbp[node.FrontChildIndex]);
            }

            if (node.BackChildIndex != -1)
            {
                var child = new TreeGridNode();
                parent.Nodes.Add(child);
                child.Cells[0].Value = "Back";
                child.Cells[1].Value = GetPlane(akbp[node.BackChildIndex]);
                AddChildNodes(child, akbp[node.BackChildIndex]);
            }
        }

        string GetPlane(AKBPElement node)
        {
            if (plea == null)
                return node.PlaneIndex.ToString();

            // A negative PlaneIndex means the plane is used flipped: masking with int.MaxValue
            // clears the sign bit, so 0x80000005 reads plane 5, and negating both Normal and D
            // keeps the same plane facing the other way.
            Plane plane = plea[node.PlaneIndex & int.MaxValue];
            if (node.PlaneIndex < 0)
            {
                plane.Normal = -plane.Normal;
                plane.D = -plane.D;
            }
            return plane.ToString();
        }
    }
}

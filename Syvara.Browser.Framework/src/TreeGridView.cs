/*
 * A grid whose rows form a tree. The first column (a TreeGridColumn) indents each row by its level
 * and shows an arrow on rows with children; a press on the arrow expands or collapses the row.
 * A node gets its cells when it is added, so its values can be set even while its parent is
 * collapsed; its row joins the grid only while all its ancestors are expanded.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    public class TreeGridView : DataGridViewEx
    {
        /// <summary>
        /// The root node has no row of its own and is made expanded. Its children are the top-level
        /// nodes, at level 0.
        /// </summary>
        private readonly TreeGridNode root;

        public TreeGridView()
        {
            root = new TreeGridNode(this);
            this.ReadOnly = true;
        }

        public TreeGridNodeCollection Nodes
        {
            get { return root.Nodes; }
        }

        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseDown(e);

            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !(Columns[e.ColumnIndex] is TreeGridColumn))
                return;

            TreeGridNode node = Rows[e.RowIndex] as TreeGridNode;
            // Any press left of the text toggles the row, including one on a row without children;
            // at level 1 that is X below 32.
            if (node == null || e.X >= node.Level * 16 + 16)
                return;

            if (node.IsExpanded)
                node.Collapse();
            else
                node.Expand();
        }
    }

    public class TreeGridColumn : DataGridViewTextBoxColumn
    {
        public TreeGridColumn()
        {
            this.CellTemplate = new TreeGridCell();
        }
    }

    public class TreeGridCell : DataGridViewTextBoxCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Base painting leaves out the content, so the text is drawn only once, indented
            // below.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);

            TreeGridNode node = OwningRow as TreeGridNode;
            // The indent is 16 pixels per level plus 16 for the arrow.
            int indent = node == null ? 0 : node.Level * 16 + 16;
            Color color = (cellState & DataGridViewElementStates.Selected) != 0 ? cellStyle.SelectionForeColor : cellStyle.ForeColor;

            Rectangle rc = new Rectangle(cellBounds.X + indent, cellBounds.Y, cellBounds.Width - indent, cellBounds.Height);
            TextRenderer.DrawText(graphics, formattedValue as string, cellStyle.Font, rc, color,
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);

            if (node == null || node.Nodes.Count == 0)
                return;

            // The arrow sits 11 pixels left of the text around the cell's middle. It points down
            // when expanded (6x6) and right when collapsed (4 wide, 8 tall).
            int x = rc.X - 11, y = cellBounds.Y + cellBounds.Height / 2 - 3;
            Point[] pts = node.IsExpanded
                ? new Point[] { new Point(x, y), new Point(x + 6, y), new Point(x + 3, y + 6) }
                : new Point[] { new Point(x, y - 1), new Point(x, y + 7), new Point(x + 4, y + 3) };
            using (Brush brush = new SolidBrush(color))
            {
                graphics.FillPolygon(brush, pts);
            }
        }
    }

    public class TreeGridNode : DataGridViewRow
    {
        private TreeGridView grid;
        /// <summary>
        /// OnNodeAdded sets grid and parent; the root gets grid from its constructor and keeps
        /// parent null.
        /// </summary>
        private TreeGridNode parent;
        private TreeGridNodeCollection nodes;
        private bool expanded;

        public TreeGridNode()
        {
        }

        internal TreeGridNode(TreeGridView grid)
        {
            this.grid = grid;
            // Only the root starts expanded; other nodes start collapsed.
            this.expanded = true;
        }

        public TreeGridNodeCollection Nodes
        {
            get
            {
                if (nodes == null)
                    nodes = new TreeGridNodeCollection(this);
                return nodes;
            }
        }

        public bool IsExpanded
        {
            get { return expanded; }
        }

        public int Level
        {
            get
            {
                int level = 0;
                // Counts ancestors below the root, so a top-level node is 0 and its children are
                // 1.
                for (TreeGridNode p = parent; p != null && p.parent != null; p = p.parent)
                    level++;
                return level;
            }
        }

        public void Expand()
        {
            if (expanded)
                return;
            expanded = true;
            // Child rows go in only if this node's own row is in the grid; otherwise InsertRows
            // adds them with the node later.
            if (DataGridView != null)
                InsertChildRows(Index + 1);
        }

        public void Collapse()
        {
            if (!expanded)
                return;
            // Descendants keep their own expanded flags, so expanding again restores the same
            // shown subtree.
            RemoveChildRows();
            expanded = false;
        }

        private bool ShowsChildren
        {
            get { return parent == null || (expanded && DataGridView != null); }
        }

        // The grid row after this node and its shown descendants.
        private int NextRowIndex
        {
            get
            {
                // Recurses into the last child while expanded. A node at row 4 with shown leaf
                // children at 5 and 6 gives 7.
                if (parent == null)
                    return grid.Rows.Count;
                if (expanded && Nodes.Count > 0)
                    return Nodes[Nodes.Count - 1].NextRowIndex;
                return Index + 1;
            }
        }

        private int InsertRows(int index)
        {
            grid.Rows.Insert(index, this);
            // Returns the row after everything inserted, so siblings chain their inserts.
            return expanded ? InsertChildRows(index + 1) : index + 1;
        }

        private int InsertChildRows(int index)
        {
            foreach (TreeGridNode node in Nodes)
                index = node.InsertRows(index);
            return index;
        }

        private void RemoveRows()
        {
            // A node with no row stops the walk, since its descendants' rows are inserted only
            // along with it.
            if (DataGridView == null)
                return;
            foreach (TreeGridNode node in Nodes)
                node.RemoveRows();
            grid.Rows.Remove(this);
        }

        internal void OnNodeAdded(int index, TreeGridNode node)
        {
            node.parent = this;
            node.grid = grid;
            // Cells are made from the grid's columns only when the node has none.
            if (node.Cells.Count == 0)
                node.CreateCells(grid);

            if (!ShowsChildren)
                return;
            // The new row goes after the previous sibling's shown subtree, or right after the
            // parent's row; a first top-level node goes to row 0.
            int row = index > 0 ? Nodes[index - 1].NextRowIndex : (parent == null ? 0 : Index + 1);
            node.InsertRows(row);
        }

        internal void RemoveChildRows()
        {
            foreach (TreeGridNode node in Nodes)
                node.RemoveRows();
        }
    }

    public class TreeGridNodeCollection : Collection<TreeGridNode>
    {
        private readonly TreeGridNode owner;

        internal TreeGridNodeCollection(TreeGridNode owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, TreeGridNode item)
        {
            // Inserting first makes Nodes[index - 1] in OnNodeAdded the new node's previous
            // sibling.
            base.InsertItem(index, item);
            owner.OnNodeAdded(index, item);
        }

        protected override void ClearItems()
        {
            // Rows are removed before the list empties, because RemoveChildRows walks this list.
            owner.RemoveChildRows();
            base.ClearItems();
        }
    }
}

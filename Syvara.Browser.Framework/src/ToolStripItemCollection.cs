/*
 * The items of a strip. With an owner, an item added gets the owner as Owner and Parent, and the
 * owner hears of each item added or removed after the list has changed. Without an owner it is a
 * plain list (the displayed and overflow items of a layout).
 */
using System.Collections;
using System.Collections.Generic;

namespace Syvara.Browser.Framework
{
    public class ToolStripItemCollection : IEnumerable<ToolStripItem>
    {
        private readonly ToolStrip owner;
        private readonly List<ToolStripItem> items = new List<ToolStripItem>();

        public ToolStripItemCollection(ToolStrip owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public ToolStripItem this[int index]
        {
            get { return items[index]; }
        }

        public void Add(ToolStripItem item)
        {
            Insert(items.Count, item);
        }

        public void Insert(int index, ToolStripItem item)
        {
            items.Insert(index, item);
            if (owner != null)
            {
                item.Owner = owner;
                owner.OnItemAdded(item);
            }
        }

        public void Remove(ToolStripItem item)
        {
            int index = items.IndexOf(item);
            if (index >= 0)
                RemoveAt(index);
        }

        public void RemoveAt(int index)
        {
            ToolStripItem item = items[index];
            items.RemoveAt(index);
            if (owner != null)
            {
                item.Owner = null;
                item.Parent = null;
                owner.OnItemRemoved(item);
            }
        }

        public void Clear()
        {
            while (items.Count > 0)
                RemoveAt(items.Count - 1);
        }

        public bool Contains(ToolStripItem item)
        {
            return items.Contains(item);
        }

        public int IndexOf(ToolStripItem item)
        {
            return items.IndexOf(item);
        }

        public IEnumerator<ToolStripItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}

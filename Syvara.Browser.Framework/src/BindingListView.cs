/*
 * A sortable copy of a BindingList, optionally filtered, for a grid's DataSource: a click on a
 * column header sorts by that property. Values that cannot be compared sort by their text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Syvara.Browser.Framework
{
    /// <summary>
    /// The base list wraps a new List built from the source, so sorting reorders this copy only.
    /// Later changes to the source list do not show up here.
    /// </summary>
    public class BindingListView<T> : BindingList<T>
    {
        private PropertyDescriptor sortProperty;
        private ListSortDirection sortDirection;

        public BindingListView(BindingList<T> list)
            : base(new List<T>(list))
        {
        }

        /// <summary>
        /// FindAll keeps the items for which filter returns true, in their original order. A null
        /// filter throws ArgumentNullException.
        /// </summary>
        public BindingListView(BindingList<T> list, Predicate<T> filter)
            : base(new List<T>(list).FindAll(filter))
        {
        }

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        /// <summary>
        /// Reports sorted from the first ApplySortCore until RemoveSortCore clears the property.
        /// </summary>
        protected override bool IsSortedCore
        {
            get { return sortProperty != null; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return sortProperty; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return sortDirection; }
        }

        protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
        {
            sortProperty = property;
            sortDirection = direction;

            // Negating the comparison reverses the order. If 3 against 5 gives -1, descending
            // turns it into 1, so 5 comes first. List.Sort is not stable, so rows with equal keys
            // may change places.
            int sign = direction == ListSortDirection.Ascending ? 1 : -1;
            ((List<T>)Items).Sort((a, b) => sign * Compare(property.GetValue(a), property.GetValue(b)));
            // Reset tells a bound grid to reread every row, because any position may have moved.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Only the sort marker is cleared. The items keep their sorted order and the earlier order
        /// is not restored.
        /// </summary>
        protected override void RemoveSortCore()
        {
            sortProperty = null;
        }

        /// <summary>
        /// The left value decides the method. An IComparable left value goes to the default
        /// comparer; anything else is compared by ordinal text, where for example "B" sorts before
        /// "a".
        /// </summary>
        private static int Compare(object x, object y)
        {
            if (x is IComparable)
                return Comparer.Default.Compare(x, y);
            return string.CompareOrdinal(Convert.ToString(x), Convert.ToString(y));
        }
    }
}

/*
 * Base of the records that hold a list of elements. The subclass reads its count and fills
 * elements; the base reads nothing beyond the record header.
 */
using System.Collections;
using System.Collections.Generic;

namespace Syvara.Files
{
    public abstract class ArrayInstance<T> : Instance, IEnumerable<T>
    {
        protected T[] elements;

        internal ArrayInstance(FileReader reader)
            : base(reader)
        {
        }

        public int Count
        {
            get { return this.elements.Length; }
        }

        public T this[int index]
        {
            get { return this.elements[index]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)this.elements).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.elements.GetEnumerator();
        }

        public static implicit operator T[](ArrayInstance<T> instance)
        {
            return instance == null ? null : instance.elements;
        }
    }
}

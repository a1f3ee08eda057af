/*
 * Lightweight view of a slice of an array, walked by foreach through a struct enumerator, so
 * looping needs no heap allocation or boxing.
 */
using System;

namespace Syvara.Browser.Views.Utils
{
	public struct ArrayRange<T>
	{
		readonly T[] array;
		readonly int start;
		readonly int end;

		public ArrayRange(T[] array, int start, int end)
		{
			this.array = array;
			this.start = start;
			this.end = end;
		}

		public T[] Array
		{
			get { return array; }
		}

		public int Start
		{
			get { return start; }
		}

		public int End
		{
			get { return end; }
		}

		public Enumerator GetEnumerator()
		{
			return new Enumerator(array, start, end);
		}

		public struct Enumerator
		{
			readonly T[] array;
			readonly int start;
			readonly int end;
			int index;
			T current;

			public Enumerator(T[] array, int start, int end)
			{
				this.array = array;
				this.start = start;
				this.end = end;
				this.index = start;
				this.current = default(T);
			}

			public T Current
			{
				get { return current; }
			}

			public bool MoveNext()
			{
				// End is exclusive: a range (a, 2, 5) yields a[2], a[3], a[4] and then stops.
				if (index == end)
					return false;

				current = array[index++];
				return true;
			}

			public void Reset()
			{
				// Rewinds to start so the same enumerator can walk the range again.
				index = start;
				current = default(T);
			}
		}
	}
}

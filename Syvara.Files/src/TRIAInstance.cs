/*
 * A body hierarchy: after the short-count header, for each bone the bytes of its parent, first
 * child and next sibling bone, and one unused byte. A child or sibling of 0 means none.
 */
namespace Syvara.Files
{
	public class TRIAInstance : ShortArrayInstance<TRIAElement>
	{
		internal TRIAInstance(FileReader reader) : base(reader)
		{
			for (int i = 0; i < this.elements.Length; i++)
				this.elements[i] = new TRIAElement(reader);
		}
	}

	public class TRIAElement
	{
		int parent;
		int child;
		int sibling;

		internal TRIAElement(FileReader reader)
		{
			this.parent = reader.ReadByte();
			this.child = reader.ReadByte();
			this.sibling = reader.ReadByte();
			reader.SkipUnused(1);
		}

		public int Parent
		{
			get { return this.parent; }
		}

		public int Child
		{
			get { return this.child; }
		}

		public int Sibling
		{
			get { return this.sibling; }
		}
	}
}

/*
 * Reads a long-count array of pairs, each a 32-bit identifier followed by a PSpc instance. The
 * instance is read directly with ReadInstance rather than held as a link, and Part returns it.
 */
namespace Syvara.Files
{
	public class WMCLInstance : LongArrayInstance<WMCLElement>
	{
		internal WMCLInstance(FileReader reader)
			: base(reader)
		{
			for (int i = 0; i < this.elements.Length; i++)
			{
				elements[i] = new WMCLElement(reader);
			}
		}
	}

	public class WMCLElement
	{
		internal WMCLElement(FileReader reader)
		{
			this.id = reader.ReadInt32();
			
			this.part = reader.ReadInstance<PSpcInstance>();
		}

		public int Id { get { return this.id;  } }
		public PSpcInstance Part { get { return this.part; } }

		private int id;
		private PSpcInstance part;
	}
}

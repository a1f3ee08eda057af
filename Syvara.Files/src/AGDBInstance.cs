/*
 * Debug names of a level's quads, one element per quad: the source file and object each quad
 * came from, both kept as strings in the raw data.
 */
using System.ComponentModel;

namespace Syvara.Files
{
	public class AGDBInstance : LongArrayInstance<AGDBElement>
	{
		internal AGDBInstance(FileReader reader) : base(reader)
		{
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = new AGDBElement(reader);
			}
		}
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AGDBElement
	{
		internal AGDBElement(FileReader reader)
		{
			this.objectName = reader.ReadRawString();
			this.fileName = reader.ReadRawString();
		}

		public string ObjectName { get { return this.objectName; } }
		public string FileName { get { return this.fileName; } }

		private string objectName;
		private string fileName;
	}
}

/*
 * Reads five consecutive 64-byte strings, 320 bytes in all, and Breaking returns the second one.
 */
namespace Syvara.Files
{
	public class TSFLInstance : Instance
	{
		internal TSFLInstance(FileReader reader)
			: base(reader)
		{
			this.unknown1 = reader.ReadString(64);
			this.breaking = reader.ReadString(64);
			this.unknown2 = reader.ReadString(64);
			this.unknown3 = reader.ReadString(64);
			this.unknown4 = reader.ReadString(64);
		}

		public string Breaking { get { return this.breaking; } }

		private string unknown1;
		private string breaking;
		private string unknown2;
		private string unknown3;
		private string unknown4;
	}
}

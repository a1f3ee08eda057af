/*
 * Reads a font family: after 16 skipped bytes it reads a language instance, then a 32-bit count
 * and that many font faces, each read with ReadInstance.
 */
namespace Syvara.Files
{
	public class TSFFInstance : ArrayInstance<TSFTInstance>
	{
		internal TSFFInstance(FileReader reader)
			: base(reader)
		{
			reader.SkipDead(16);
			this.fontLanguage = reader.ReadInstance<TSFLInstance>();
			elements = new TSFTInstance[reader.ReadInt32()];

			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = reader.ReadInstance<TSFTInstance>();
			}
		}

		public TSFLInstance FontLanguage { get { return this.fontLanguage; } }

		private TSFLInstance fontLanguage;
	}
}

/*
 * Reads three consecutive runs of exactly 19 Impt instances each, for hit, blocked and kill
 * impacts in that order, and exposes each run as its own array.
 */
namespace Syvara.Files
{
	public class CBPIInstance : Instance
	{
		internal CBPIInstance(FileReader reader)
			: base(reader)
		{
			this.hitImpacts = reader.ReadInstanceArray<ImptInstance>(19);
			this.blockedImpacts = reader.ReadInstanceArray<ImptInstance>(19);
			this.killImpacts = reader.ReadInstanceArray<ImptInstance>(19);
		}

		public ImptInstance[] HitImpacts { get { return this.hitImpacts; } }
		public ImptInstance[] BlockedImpacts { get { return this.blockedImpacts; } }
		public ImptInstance[] KillImpacts { get { return this.killImpacts; } }

		private ImptInstance[] hitImpacts;
		private ImptInstance[] blockedImpacts;
		private ImptInstance[] killImpacts;
	}
}

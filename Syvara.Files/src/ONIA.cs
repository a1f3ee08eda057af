/*
 * Fills a long array of ONIAElement records. Each record is read as three fixed-length strings
 * followed by four skipped bytes, in file order.
 */
namespace Syvara.Files
{
    public class ONIAInstance : LongArrayInstance<ONIAElement>
    {
        internal ONIAInstance(FileReader reader)
            : base(reader)
        {
            // The base constructor runs first, so the elements array already exists when this loop
            // fills it.
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = new ONIAElement(reader);
            }
        }
    }
    public class ONIAElement
    {
        private string particleName;
        private string impactName;
        private string modifier;

        internal ONIAElement(FileReader reader)
        {
            particleName = reader.ReadString(16);
            impactName = reader.ReadString(128);
            modifier = reader.ReadString(16);
            // Both two-byte skips must stay so that the next element begins at its own record
            // boundary.
            reader.SkipUnknown(2);
            reader.SkipUnknown(2); // padding
        }
        public string ParticleName
        {
            get { return particleName; }
        }
        public string ImpactName
        {
            get { return impactName; }
        }
        public string Modifier
        {
            get { return modifier; }
        }
    }
}

/*
 * Reads three small instance kinds: a page entry with a level number and a page link, a long array
 * of ONCV instances obtained through the reader, and a short array of empty ONTAElement objects.
 */
namespace Syvara.Files
{
    public class OPgeInstance : Instance
    {
        private int levelNumber;
        private InstanceLink<IGPAInstance> page;

        internal OPgeInstance(FileReader reader)
            : base(reader)
        {
            // Two dead bytes come before the level number, which is a 16-bit value widened to int.
            reader.SkipDead(2);
            levelNumber = reader.ReadInt16();
            page = reader.ReadInstanceLink<IGPAInstance>();
        }
        public int LevelNumber
        {
            get { return levelNumber; }
        }
        public IGPAInstance Page
        {
            get { return page.Instance; }
        }
    }

    public class ONVLInstance : LongArrayInstance<ONCVInstance>
    {
        internal ONVLInstance(FileReader reader)
            : base(reader)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                // Each element is obtained through ReadInstance rather than built in place, unlike
                // the other array types here.
                elements[i] = reader.ReadInstance<ONCVInstance>();
            }
        }
    }

    public class ONTAInstance : ShortArrayInstance<ONTAElement>
    {
        internal ONTAInstance(FileReader reader)
            : base(reader)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = new ONTAElement(reader);
            }
        }
    }
    public class ONTAElement
    {
        internal ONTAElement(FileReader reader)
        {
        }
    }
}

/*
 * Reads a short array of fixed-layout records from a FileReader. The base constructor runs first,
 * then each element constructor reads its own record in file order, so the reader must be
 * positioned at the first element.
 */
namespace Syvara.Files
{
    public class OBDCInstance : ShortArrayInstance<OBDCElement>
    {
        internal OBDCInstance(FileReader reader)
            : base(reader)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = new OBDCElement(reader);
            }
        }
    }
    public class OBDCElement
    {
        private int doorId;
        private InstanceLink<OBANInstance> oban;
        private float doorActivationRadius;

        /// <summary>
        /// Fields are read in file order. The two SkipUnused calls keep the reader aligned so that
        /// the next element starts at its own record.
        /// </summary>
        internal OBDCElement(FileReader reader)
        {
            doorId = reader.ReadInt32();
            oban = reader.ReadInstanceLink<OBANInstance>();
            reader.SkipUnused(4);
            doorActivationRadius = reader.ReadSingle();
            reader.SkipUnused(8);
        }
        public int DoorId
        {
            get { return doorId; }
        }
        public float DoorActivationRadius
        {
            get { return doorActivationRadius; }
        }
        public OBANInstance OBAN
        {
            get { return oban.Instance; }
        }
    }
}

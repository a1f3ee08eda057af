namespace Syvara.Files
{
    /// <summary>
    /// Represents a DPge instance.
    /// </summary>
    public class DPgeInstance :
        Instance
    {
        private int levelNumber;
        private int pageNumber;
        private InstanceLink<IGPGInstance> page;

        internal DPgeInstance( FileReader reader )
            :
            base( reader )
        {
            levelNumber = reader.ReadInt16();
            pageNumber = reader.ReadInt16();
            reader.SkipDead(4);
            reader.SkipUnused(48);
            page = reader.ReadInstanceLink<IGPGInstance>();
        }

        /// <summary>
        /// Gets the page number.
        /// </summary>
        public int PageNumber
        {
            get
            {
                return pageNumber;
            }
        }

        /// <summary>
        /// Gets the level number.
        /// </summary>
        public int LevelNumber
        {
            get
            {
                return levelNumber;
            }
        }

        /// <summary>
        /// Gets the IGPG of this DPge.
        /// </summary>
        public IGPGInstance Page
        {
            get
            {
                return page.Instance;
            }
        }
    }
}

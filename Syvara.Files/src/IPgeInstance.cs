namespace Syvara.Files
{
    /// <summary>
    /// Represents a IPge instance.
    /// </summary>
    public class IPgeInstance :
        Instance
    {
        private int pageNumber;
        private InstanceLink<IGPGInstance> page;

        internal IPgeInstance( FileReader reader )
            :
            base( reader )
        {
            pageNumber = reader.ReadInt32();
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
        /// Gets the IGPG of this IPge.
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

namespace Syvara.Files
{
    /// <summary>
    /// Represents an HPge instance.
    /// </summary>
    public class HPgeInstance :
        Instance
    {
        private InstanceLink<IGPGInstance> page;

        internal HPgeInstance( FileReader reader )
            :
            base( reader )
        {
            reader.SkipDead( 4 );
            page = reader.ReadInstanceLink<IGPGInstance>();
        }

        /// <summary>
        /// Gets the IGPG of this HPge.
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

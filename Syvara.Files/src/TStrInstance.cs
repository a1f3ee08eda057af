using System.ComponentModel;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a TStr instance.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TStrInstance :
        Instance
    {
        private string text;

        internal TStrInstance( FileReader reader )
            :
            base( reader )
        {
            text = reader.ReadString( 128 );
            reader.SkipDead(24);
        }

        /// <summary>
        /// Gets the cached string value.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
        }
    }
}

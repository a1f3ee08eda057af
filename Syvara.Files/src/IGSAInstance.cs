/*
 * Fills a LongArrayInstance of IGSt instances, relying on the base constructor to allocate
 * elements and reading each one in order through reader.ReadInstance.
 */
namespace Syvara.Files
{
    /// <summary>
    /// Represents a IGSA instance.
    /// </summary>
    public class IGSAInstance :
        LongArrayInstance<IGStInstance>
    {
        internal IGSAInstance( FileReader reader )
            :
            base( reader )
        {
            for( int i = 0; i < elements.Length; i++ )
                elements[i] = reader.ReadInstance<IGStInstance>();
        }
    }
}

/*
 * Fills a LongArrayInstance of M3GM instances. The base constructor allocates elements, and each
 * slot is then read in order through reader.ReadInstance.
 */
namespace Syvara.Files
{
    /// <summary>
    /// Represents a M3GA instance.
    /// </summary>
    public class M3GAInstance :
        LongArrayInstance<M3GMInstance>
    {
        internal M3GAInstance( FileReader reader )
            :
            base( reader )
        {
            for( int i = 0; i < elements.Length; i++ )
            {
                elements[i] = reader.ReadInstance<M3GMInstance>();
            }
        }
    }
}

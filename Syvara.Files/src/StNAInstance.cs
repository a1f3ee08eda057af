/*
 * Fills a ShortArrayInstance of TStr instances. The base constructor allocates the elements, and
 * each slot is then read in order with reader.ReadInstance.
 */
namespace Syvara.Files
{
    /// <summary>
    /// Represents a StNA instance.
    /// </summary>
    public class StNAInstance :
        ShortArrayInstance<TStrInstance>
    {
        internal StNAInstance( FileReader reader )
            :
            base( reader )
        {
            for( int i = 0; i < elements.Length; i++ )
            {
                elements[i] = reader.ReadInstance<TStrInstance>();
            }
        }
    }
}

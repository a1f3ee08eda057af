/*
 * Fills each slot of a LongArrayInstance of IGPG pages, in order, with reader.ReadInstance,
 * relying on the base constructor to allocate elements.
 */
namespace Syvara.Files
{
    /// <summary>
    /// Represents a igpg array instance.
    /// </summary>
    public class IGPAInstance :
        LongArrayInstance<IGPGInstance>
    {
        internal IGPAInstance( FileReader reader )
            :
            base( reader )
        {
            for( int i = 0; i < elements.Length; i++ )
                elements[i] = reader.ReadInstance<IGPGInstance>();
        }
    }
}

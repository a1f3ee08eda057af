/*
 * After the base constructor's reads, skips 22 bytes and allocates elements from a 16-bit count.
 */
namespace Syvara.Files
{
    public class ShortArrayInstance<T> : ArrayInstance<T>
    {
        internal ShortArrayInstance(FileReader reader)
            : base(reader)
        {
            reader.SkipDead(22);
            this.elements = new T[reader.ReadInt16()];
        }
    }
}

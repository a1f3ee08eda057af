/*
 * After the base constructor's reads, skips 20 bytes and allocates elements from a 32-bit count.
 */
namespace Syvara.Files
{
    public class LongArrayInstance<T> : ArrayInstance<T>
    {
        internal LongArrayInstance(FileReader reader)
            : base(reader)
        {
            reader.SkipDead(20);
            this.elements = new T[reader.ReadInt32()];
        }
    }
}

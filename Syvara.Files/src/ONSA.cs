/*
 * Builds a short array of ONSAElement objects whose constructor reads nothing, so every element is
 * empty and takes up no bytes.
 */
namespace Syvara.Files
{
    public class ONSAInstance : ShortArrayInstance<ONSAElement>
    {
        internal ONSAInstance(FileReader reader)
            : base(reader)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = new ONSAElement(reader);
            }
        }
    }
    public class ONSAElement
    {
        internal ONSAElement(FileReader reader)
        {
        }
    }
}

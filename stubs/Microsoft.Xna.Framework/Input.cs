// Stand-in for XNA 4.0: the Input namespace holds only this enum; no keyboard or mouse state is read.
namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        None
    }
}

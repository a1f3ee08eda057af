/*
 * Reads a weapon level object: after the BinaryObject fields, a 32-byte weapon class.
 */
namespace Syvara.Files
{
    using System.ComponentModel;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WeaponObject : BinaryObject
    {
        string weaponClass;

        internal WeaponObject(FileReader reader)
            : base(reader)
        {
            this.weaponClass = reader.ReadString(32);
        }

        public string WeaponClass { get { return this.weaponClass; } }
    }
}

/*
 * Reads a character level object: after the BinaryObject fields, a 63-byte character class, a
 * 32-byte name, a 63-byte weapon class and the team as a 32-bit word.
 */
namespace Syvara.Files
{
    using System.ComponentModel;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CharacterObject : BinaryObject
    {
        string characterClass;
        string characterName;
        string weaponClass;
        CharacterTeam team;

        internal CharacterObject(FileReader reader)
            : base(reader)
        {
            this.characterClass = reader.ReadString(63);
            this.characterName = reader.ReadString(32);
            this.weaponClass = reader.ReadString(63);
            this.team = (CharacterTeam)reader.ReadInt32();
        }

        public string CharacterClass { get { return this.characterClass; } }

        public string CharacterName { get { return this.characterName; } }

        public string WeaponClass { get { return this.weaponClass; } }

        public CharacterTeam Team { get { return this.team; } }
    }

    // The plain converter shows a team the code does not name as its number.
    [TypeConverter(typeof(TypeConverter))]
    public enum CharacterTeam
    {
        Player1 = 0
    }
}

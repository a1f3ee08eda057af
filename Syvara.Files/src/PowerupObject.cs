/*
 * Reads a powerup level object: after the BinaryObject fields, a 32-byte powerup class and the
 * seconds until it appears again.
 */
namespace Syvara.Files
{
    using System.ComponentModel;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PowerupObject : BinaryObject
    {
        string powerupClass;
        float respawnTime;

        internal PowerupObject(FileReader reader)
            : base(reader)
        {
            this.powerupClass = reader.ReadString(32);
            this.respawnTime = reader.ReadSingle();
        }

        public string PowerupClass { get { return this.powerupClass; } }

        public float RespawnTime { get { return this.respawnTime; } }
    }
}

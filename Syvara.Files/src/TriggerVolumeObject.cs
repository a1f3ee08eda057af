/*
 * Reads a trigger volume level object: after the BinaryObject fields, a 63-byte name and the size
 * of the box that starts at the position.
 */
namespace Syvara.Files
{
    using System.ComponentModel;
    using Microsoft.Xna.Framework;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TriggerVolumeObject : BinaryObject
    {
        string volumeName;
        Vector3 size;

        internal TriggerVolumeObject(FileReader reader)
            : base(reader)
        {
            this.volumeName = reader.ReadString(63);
            this.size = reader.ReadVector3();
        }

        public string VolumeName { get { return this.volumeName; } }

        public Vector3 Size { get { return this.size; } }
    }
}

/*
 * Reads a door level object. After the BinaryObject fields come a 63-byte class name, three 16-bit
 * words for the door id, key id and flags, a center point, a float holding the squared activation
 * radius, two 63-byte texture names and five skipped bytes.
 */
namespace Syvara.Files
{
    using System;
    using System.ComponentModel;
    using Microsoft.Xna.Framework;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DoorObject : BinaryObject
    {
        string doorClass;
        int doorId;
        int keyId;
        DoorFlags flags;
        Vector3 center;
        float activationRadius;
        string firstDoorTexture;
        string secondDoorTexture;

        internal DoorObject(FileReader reader)
            : base(reader)
        {
            // Every width here fixes the offset of all later fields, so changing one shifts the
            // rest; BinaryObjectCollection still re-seeks to the record end afterwards.
            this.doorClass = reader.ReadString(63);
            // Ids are signed 16-bit values, so stored values above 32767 read as negative.
            this.doorId = reader.ReadInt16();
            this.keyId = reader.ReadInt16();
            this.flags = (DoorFlags)reader.ReadInt16();
            this.center = reader.ReadVector3();
            // The file holds the square of the radius, and taking the root gives a distance, so a
            // stored 16 yields 4; a negative stored value yields NaN.
            this.activationRadius = (float)Math.Sqrt(reader.ReadSingle());
            this.firstDoorTexture = reader.ReadString(63);
            this.secondDoorTexture = reader.ReadString(63);
            reader.SkipUnused(5);
        }

        public string DoorClass
        {
            get { return this.doorClass; }
        }

        public int DoorId
        {
            get { return this.doorId; }
        }

        public int KeyId
        {
            get { return this.keyId; }
        }

        public DoorFlags DoorFlags
        {
            get { return this.flags; }
        }

        public Vector3 Center
        {
            get { return this.center; }
        }

        public float ActivationRadius
        {
            get { return this.activationRadius; }
        }

        public string FirstDoorTexure
        {
            get { return this.firstDoorTexture; }
        }

        public string SecondDoorTexture
        {
            get { return this.secondDoorTexture; }
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", this.Position, this.doorClass);
        }
    }
}

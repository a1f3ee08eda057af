/*
 * Base for placed level objects: reads an id, flags, a position and a per-axis rotation in
 * degrees, and exposes them read-only for a property grid under the Object category.
 */
using System;
using Microsoft.Xna.Framework;
using System.ComponentModel;

namespace Syvara.Files
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class BinaryObject
    {
        private int objectId;
        private BinaryObjectFlags objectFlags;
        private Vector3 position;
        private Vector3 rotation;

        /// <summary>
        /// The base constructor runs before any subclass constructor body, so these shared fields
        /// are always read before the subclass's own fields.
        /// </summary>
        internal BinaryObject(FileReader reader)
        {
            this.objectId = reader.ReadInt32();
            this.objectFlags = (BinaryObjectFlags)reader.ReadInt32();
            this.position = reader.ReadVector3();
            this.rotation = reader.ReadVector3();
        }

        [Category("Object")]
        public Vector3 Position { get { return position; } }

        [Category("Object")]
        public Vector3 Rotation { get { return rotation; } }

        [Category("Object")]
        public int ObjectId { get { return objectId; } }

        [Category("Object")]
        public BinaryObjectFlags ObjectFlags { get { return objectFlags; } }

        [Browsable(false)]
        public Quaternion RotationQuaternion
        {
            get
            {
                // Converts degrees to radians and multiplies rotations about X (Right), Y (Up) and
                // Z (Backward) in that order. For example, (0, 90, 0) gives a 90° turn about Up
                // alone.
                Quaternion q =
                    Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.ToRadians(this.rotation.X));
                q *= Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(this.rotation.Y));
                q *= Quaternion.CreateFromAxisAngle(Vector3.Backward, MathHelper.ToRadians(this.rotation.Z));

                return q;
            }
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", this.objectId, this.position);
        }
    }

    [Flags]
    public enum BinaryObjectFlags
    {
    }
}

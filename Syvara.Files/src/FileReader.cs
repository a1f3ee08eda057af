/*
 * Extends BinaryReader with readers for the fixed-width strings, vectors, matrices, colours and
 * instance references used by the file formats, all reading from the current position. BeginRead
 * and EndRead form a stack: BeginRead saves the position and current descriptor and jumps to a
 * descriptor's data, and EndRead must get that same descriptor to restore them, so nested instance
 * reads return to where they began. The link and instance readers turn a stored 32-bit reference
 * into an entry of the InstanceFile descriptor table, while ReadRawString follows an offset
 * through a separate raw reader.
 */
namespace Syvara.Files
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    using Microsoft.Xna.Framework;

    public class FileReader : BinaryReader
    {
        /// <summary>
        /// One frame saved by BeginRead: where the stream was and which descriptor was current.
        /// </summary>
        struct State
        {
            public int Position;
            public InstanceDescriptor Descriptor;
        }

        /// <summary>
        /// The scale applied to each raw Int16 angle in ReadCompressedQuaternion.
        /// </summary>
        const float RotationAngleScale = 0.0000958752636f;

        InstanceFile instanceFile;
        InstanceDescriptor descriptor;
        /// <summary>
        /// Created lazily by the first BeginRead, so EndRead needs a matching earlier BeginRead.
        /// </summary>
        Stack<State> stateStack;

        internal FileReader(Stream stream, InstanceFile instanceFile)
            : base(stream, Encoding.ASCII)
        {
            this.instanceFile = instanceFile;
        }

        public InstanceFile InstanceFile
        {
            get { return this.instanceFile; }
        }

        public void BeginRead(InstanceDescriptor descriptor)
        {
            if (this.stateStack == null)
            {
                this.stateStack = new Stack<State>();
            }

            var state = new State();
            state.Position = (int)this.BaseStream.Position;
            // Saving the outer descriptor lets Descriptor name the outer instance again once
            // EndRead runs.
            state.Descriptor = this.descriptor;

            this.stateStack.Push(state);

            this.descriptor = descriptor;
            // Reads after this start at the instance's DataOffset, until the matching EndRead
            // restores the saved position.
            this.BaseStream.Position = descriptor.DataOffset;
        }

        public InstanceDescriptor Descriptor
        {
            get { return this.descriptor; }
        }

        public void EndRead(InstanceDescriptor descriptor)
        {
            // Requiring the same descriptor catches unbalanced calls: ending an outer read while
            // an inner one is open throws before the stack is touched.
            if (descriptor != this.descriptor)
            {
                throw new InvalidOperationException();
            }

            var state = this.stateStack.Pop();

            this.descriptor = state.Descriptor;
            this.BaseStream.Position = state.Position;
        }

        /// <summary>
        /// The three Skip methods move the stream the same way, byteCount bytes from the current
        /// position; only their names differ.
        /// </summary>
        public void SkipDead(int byteCount)
        {
            this.BaseStream.Seek(byteCount, SeekOrigin.Current);
        }

        public void SkipUnused(int byteCount)
        {
            this.BaseStream.Seek(byteCount, SeekOrigin.Current);
        }

        public void SkipUnknown(int byteCount)
        {
            this.BaseStream.Seek(byteCount, SeekOrigin.Current);
        }

        public void SkipCString()
        {
            // Reads bytes until one is zero, leaving the stream just past the terminator; b starts
            // at 1 only so the condition passes before the first read.
            for (int b = 1; b != 0 && b != -1; b = this.ReadByte())
            {
            }
        }

        public float[] ReadSingleArray(int length)
        {
            var result = new float[length];

            for (int i = 0; i < length; i++)
            {
                result[i] = this.ReadSingle();
            }

            return result;
        }

        public short[] ReadInt16Array(int length)
        {
            var result = new short[length];

            for (int i = 0; i < length; i++)
            {
                result[i] = this.ReadInt16();
            }

            return result;
        }

        public ushort[] ReadUInt16Array(int length)
        {
            var result = new ushort[length];

            for (int i = 0; i < length; i++)
            {
                result[i] = this.ReadUInt16();
            }

            return result;
        }

        public int[] ReadInt32Array(int length)
        {
            var result = new int[length];

            for (int i = 0; i < length; i++)
            {
                result[i] = this.ReadInt32();
            }

            return result;
        }

        public Rectangle ReadRectangle()
        {
            // C# evaluates arguments left to right, so the four Int16 values map to X, Y, Width
            // and Height in file order.
            return new Rectangle(this.ReadInt16(), this.ReadInt16(), this.ReadInt16(), this.ReadInt16());
        }

        public Vector2 ReadVector2()
        {
            return new Vector2(this.ReadSingle(), this.ReadSingle());
        }

        public Vector2[] ReadVector2Array(int length)
        {
            var result = new Vector2[length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i].X = this.ReadSingle();
                result[i].Y = this.ReadSingle();
            }

            return result;
        }

        public Vector3 ReadVector3()
        {
            return new Vector3(this.ReadSingle(), this.ReadSingle(), this.ReadSingle());
        }

        public Vector3[] ReadVector3Array(int length)
        {
            var result = new Vector3[length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i].X = this.ReadSingle();
                result[i].Y = this.ReadSingle();
                result[i].Z = this.ReadSingle();
            }

            return result;
        }

        public BoundingBox ReadBoundingBox()
        {
            return new BoundingBox(this.ReadVector3(), this.ReadVector3());
        }

        public BoundingSphere ReadBoundingSphere()
        {
            var result = new BoundingSphere();
            result.Center = this.ReadVector3();
            result.Radius = this.ReadSingle();
            return result;
        }

        public Quaternion ReadQuaternion()
        {
            // Only the fourth float is negated; for a unit quaternion, (x, y, z, -w) is the
            // negated conjugate and so gives the inverse rotation.
            return new Quaternion(this.ReadSingle(), this.ReadSingle(), this.ReadSingle(), -this.ReadSingle());
        }

        public Quaternion ReadCompressedQuaternion()
        {
            // Each angle is a signed Int16 times RotationAngleScale; the axis rotations are
            // multiplied X, then Y, then Z, and quaternion products are order-dependent.
            float rotationX = this.ReadInt16() * RotationAngleScale;
            float rotationY = this.ReadInt16() * RotationAngleScale;
            float rotationZ = this.ReadInt16() * RotationAngleScale;

            return Quaternion.CreateFromAxisAngle(Vector3.UnitX, rotationX)
                * Quaternion.CreateFromAxisAngle(Vector3.UnitY, rotationY)
                * Quaternion.CreateFromAxisAngle(Vector3.UnitZ, rotationZ);
        }

        public Plane ReadPlane()
        {
            return new Plane(this.ReadSingle(), this.ReadSingle(), this.ReadSingle(), this.ReadSingle());
        }

        public Plane[] ReadPlaneArray(int length)
        {
            var result = new Plane[length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i].Normal.X = this.ReadSingle();
                result[i].Normal.Y = this.ReadSingle();
                result[i].Normal.Z = this.ReadSingle();
                result[i].D = this.ReadSingle();
            }

            return result;
        }

        public Matrix ReadMatrix4x3()
        {
            // Twelve floats are read three per row, and the fourth column is filled with 0, 0, 0,
            // 1, so the last row read becomes the translation.
            return new Matrix(this.ReadSingle(), this.ReadSingle(), this.ReadSingle(), 0f,
                this.ReadSingle(), this.ReadSingle(), this.ReadSingle(), 0f,
                this.ReadSingle(), this.ReadSingle(), this.ReadSingle(), 0f,
                this.ReadSingle(), this.ReadSingle(), this.ReadSingle(), 1f);
        }

        public Matrix[] ReadMatrix4x3Array(int length)
        {
            var result = new Matrix[length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = this.ReadMatrix4x3();
            }

            return result;
        }

        public Color ReadColorRgb()
        {
            int argb = this.ReadInt32();

            // The top byte is discarded, so the XNA Color constructor leaves alpha fully opaque.
            byte r = (byte)((argb >> 16) & 0xFF);
            byte g = (byte)((argb >> 8) & 0xFF);
            byte b = (byte)(argb & 0xFF);

            return new Color(r, g, b);
        }

        public Color[] ReadColorRgbArray(int length)
        {
            var result = new Color[length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = this.ReadColorRgb();
            }

            return result;
        }

        public Color ReadColorArgb()
        {
            int argb = this.ReadInt32();

            // Unlike ReadColorRgb, the top byte becomes alpha, so 0x80FF0000 gives red with alpha
            // 128.
            byte a = (byte)((argb >> 24) & 0xFF);
            byte r = (byte)((argb >> 16) & 0xFF);
            byte g = (byte)((argb >> 8) & 0xFF);
            byte b = (byte)(argb & 0xFF);

            return new Color(r, g, b, a);
        }

        public Point ReadPoint()
        {
            return new Point(this.ReadInt16(), this.ReadInt16());
        }

        public Point[] ReadPointArray(int length)
        {
            var result = new Point[length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i].X = this.ReadInt16();
                result[i].Y = this.ReadInt16();
            }

            return result;
        }

        public string ReadString(int maxLength)
        {
            // Consumes maxLength bytes, so the stream moves past the full field even when the text
            // ends early.
            char[] chars = this.ReadChars(maxLength);

            for (int i = 0; i < chars.Length; i++)
            {
                // The text ends at the first NUL; if there is none, all maxLength characters are
                // kept.
                if (chars[i] == '\0')
                {
                    return new string(chars, 0, i);
                }
            }

            return new string(chars);
        }

        public string[] ReadStringArray(int arrayLength, int stringMaxLength)
        {
            var result = new string[arrayLength];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = this.ReadString(stringMaxLength);
            }

            return result;
        }

        public string ReadRawString()
        {
            // The field is an offset into the raw data, and this reader advances only past these 4
            // bytes.
            int offset = this.ReadInt32();

            var stringBuilder = new StringBuilder();

            // Characters come from the separate raw reader up to a NUL, with no length limit.
            var reader = this.instanceFile.GetRawReader(offset);

            char charValue = reader.ReadChar();

            while (charValue != '\0')
            {
                stringBuilder.Append(charValue);

                charValue = reader.ReadChar();
            }

            return stringBuilder.ToString();
        }

        internal InstanceLink<T> ReadInstanceLink<T>()
            where T : Instance
        {
            // Zero means no link and gives a default link; otherwise the upper 24 bits index the
            // descriptor table, so 0x00000301 selects descriptor 3 and the low byte is ignored.
            int value = this.ReadInt32();

            if (value == 0)
            {
                return default(InstanceLink<T>);
            }

            return new InstanceLink<T>(this.instanceFile.Descriptors[value >> 8]);
        }

        internal InstanceLink<T>[] ReadInstanceLinkArray<T>(int count)
            where T : Instance
        {
            var result = new InstanceLink<T>[count];

            for (int i = 0; i < count; i++)
            {
                int value = this.ReadInt32();

                if (value == 0)
                {
                    result[i] = default(InstanceLink<T>);
                    continue;
                }

                // Same decoding as ReadInstanceLink, applied to count consecutive 32-bit slots.
                result[i] = new InstanceLink<T>(this.instanceFile.Descriptors[value >> 8]);
            }

            return result;
        }

        internal T ReadInstance<T>()
            where T : Instance
        {
            int value = this.ReadInt32();

            if (value == 0)
            {
                return default(T);
            }

            // Returns the descriptor's Instance cast to T, so an instance of another type throws
            // InvalidCastException.
            return (T)this.instanceFile.Descriptors[value >> 8].Instance;
        }

        internal T[] ReadInstanceArray<T>(int length)
            where T : Instance
        {
            var result = new T[length];

            for (int i = 0; i < length; i++)
            {
                result[i] = this.ReadInstance<T>();
            }

            return result;
        }
    }
}

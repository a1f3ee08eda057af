/*
 * Reads one typed particle value from a 24-byte body and stores it boxed in Value. The type
 * selects the payload: a 16-character string, a float, a Vector2 pair, an ARGB Color, two colours
 * packed in an Int64, or an Int32. The type either comes from the stream through the one-argument
 * constructor or is passed by a caller that already read it, as ParticleAction does. ValueString
 * renders the value in the call-like form used by ParticleAction.ToString.
 */
namespace Syvara.Particles
{
    using System.ComponentModel;
    using Microsoft.Xna.Framework;
    using Syvara.Files;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ParticleValue
    {
        ParticleValueType type;
        object value;

        /// <summary>
        /// This form reads the 4-byte type word first, so it consumes 28 bytes in all.
        /// </summary>
        internal ParticleValue(FileReader reader)
            : this((ParticleValueType)reader.ReadInt32(), reader)
        {
        }

        internal ParticleValue(ParticleValueType type, FileReader reader)
        {
            this.type = type;

            // Marks the start of the body, so the padding below can be worked out from how much
            // the chosen case actually read.
            long start = reader.BaseStream.Position;

            switch (type)
            {
                case ParticleValueType.Variable:
                case ParticleValueType.InstanceName:
                    this.value = reader.ReadString(16);
                    break;
                case ParticleValueType.Float:
                    this.value = reader.ReadSingle();
                    break;
                case ParticleValueType.RandomFloat:
                case ParticleValueType.NormalDistributionFloat:
                    this.value = reader.ReadVector2();
                    break;
                case ParticleValueType.Color:
                    this.value = reader.ReadColorArgb();
                    break;
                case ParticleValueType.RandomColor:
                case ParticleValueType.NormalDistributionColor:
                    this.value = reader.ReadInt64();
                    break;
                case ParticleValueType.Int32:
                    this.value = reader.ReadInt32();
                    break;
                case ParticleValueType.TimeCycle:
                    this.value = reader.ReadVector2();
                    break;
                // Any type without a case throws, which is why ParticleAction skips Int16 slots
                // itself before reaching this constructor.
                default:
                    throw new System.NotSupportedException(string.Format("Unknown value type {0}", type));
            }

            // Pads the body to 24 bytes: a Float reads 4 and skips 20, a string reads 16 and skips
            // 8, and an Int64 reads 8 and skips 16.
            reader.SkipUnused(24 - (int)(reader.BaseStream.Position - start));
        }

        [Browsable(false)]
        internal bool IsDefined
        {
            // True for every type except Unknown; for Unknown it holds only when the value is a
            // non-empty string.
            get { return (this.type != ParticleValueType.Unknown || !string.IsNullOrEmpty(this.value as string)); }
        }

        public ParticleValueType Type
        {
            get { return this.type; }
        }

        public object Value
        {
            get { return this.value; }
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", this.type, this.value);
        }

        public string ValueString()
        {
            switch (this.type)
            {
                case ParticleValueType.InstanceName:
                    return string.Format("\"{0}\"", this.value);

                case ParticleValueType.Variable:
                    return this.value.ToString();

                case ParticleValueType.Float:
                    return this.value.ToString();

                case ParticleValueType.Color:
                    return this.value.ToString();

                case ParticleValueType.Int32:
                    return this.value.ToString();

                case ParticleValueType.TimeCycle:
                    {
                        var range = (Vector2)this.value;

                        return string.Format("TimeCycle({0}, {1})", range.X, range.Y);
                    }

                case ParticleValueType.RandomFloat:
                    {
                        var range = (Vector2)this.value;

                        return string.Format("Random({0}, {1})", range.X, range.Y);
                    }

                case ParticleValueType.NormalDistributionFloat:
                    {
                        var range = (Vector2)this.value;

                        return string.Format("NormalDistribution({0}, {1})", range.X, range.Y);
                    }

                // The low 32 bits hold the first colour and the high 32 bits the second, both
                // printed as signed ints; 0x0000000200000001 prints "Random(1, 2)".
                case ParticleValueType.RandomColor:
                    {
                        long colors = (long)this.value;

                        int color1 = (int)(colors & 0xFFFFFFFF);
                        int color2 = (int)(colors >> 32);

                        return string.Format("Random({0}, {1})", color1, color2);
                    }

                case ParticleValueType.NormalDistributionColor:
                    {
                        long colors = (long)this.value;

                        int color1 = (int)(colors & 0xFFFFFFFF);
                        int color2 = (int)(colors >> 32);

                        return string.Format("NormalDistribution({0}, {1})", color1, color2);
                    }

                default:
                    // Types without a case yield null.
                    return null;
            }
        }

        /// <summary>
        /// A shared zero-length array, so callers receive a non-null Parameters array without an
        /// allocation.
        /// </summary>
        public static readonly ParticleValue[] EmptyValues = new ParticleValue[0];
    }

    /// <summary>
    /// An empty slot holds zeros: a Variable with no name, which IsDefined leaves out.
    /// </summary>
    public enum ParticleValueType
    {
        Unknown = 0,
        Variable = 0,
        InstanceName = 1,
        Float = 2,
        RandomFloat = 3,
        NormalDistributionFloat = 4,
        Color = 5,
        RandomColor = 6,
        NormalDistributionColor = 7,
        Int32 = 8,
        Int16 = 9,
        TimeCycle = 10
    }
}

/*
 * Reads an IGHH record from the shared FileReader. The header holds left and right TXMP texture
 * links and four integers. A count-prefixed array of IGHHElement entries follows, each a text
 * string with a left and top position. Reading is strictly sequential, so the order of the Read
 * calls fixes the binary layout.
 */
using System.ComponentModel;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a IGHH instance.
    /// </summary>
    public class IGHHInstance :
        ArrayInstance<IGHHElement>
    {
        private InstanceLink<TXMPInstance> leftTexture;
        private InstanceLink<TXMPInstance> rightTexture;
        private int leftOffset;
        private int rightOffset;
        private int leftCount;
        private int rightCount;

        internal IGHHInstance( FileReader reader )
            :
            base( reader )
        {
            // Skips 28 bytes before the first texture link. Every later header field is read at a
            // fixed position after this gap, so changing the count shifts all of them.
            reader.SkipUnused(28);
            leftTexture = reader.ReadInstanceLink<TXMPInstance>();
            rightTexture = reader.ReadInstanceLink<TXMPInstance>();
            leftOffset = reader.ReadInt32();
            rightOffset = reader.ReadInt32();
            leftCount = reader.ReadInt32();
            rightCount = reader.ReadInt32();
            // The element count is read directly before the elements, so it must stay the last
            // header field read. A count of zero gives an empty array and no element reads, while
            // a negative count makes the array creation throw an OverflowException.
            elements = new IGHHElement[reader.ReadInt32()];
            for( int i = 0; i < elements.Length; i++ )
            {
                elements[i] = new IGHHElement( reader );
            }
        }

        public TXMPInstance LeftTexture
        {
            get
            {
                return leftTexture.Instance;
            }
        }

        public TXMPInstance RightTexture
        {
            get
            {
                return rightTexture.Instance;
            }
        }
    }

    /// <summary>
    /// Represents an element of a IGHH instance.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class IGHHElement
    {
        private string text;
        private int left;
        private int top;

        /// <summary>
        /// Each element takes a 64-byte string followed by two 16-bit values. The Int16 reads are
        /// widened to int, so a negative left or top keeps its sign, for example -5 stays -5.
        /// </summary>
        internal IGHHElement( FileReader reader )
        {
            text = reader.ReadString( 64 );
            left = reader.ReadInt16();
            top = reader.ReadInt16();
        }

        /// <summary>
        /// Gets the element text.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
        }

        /// <summary>
        /// Gets the left position.
        /// </summary>
        public int Left
        {
            get
            {
                return left;
            }
        }

        /// <summary>
        /// Gets the top position.
        /// </summary>
        public int Top
        {
            get
            {
                return top;
            }
        }
    }
}

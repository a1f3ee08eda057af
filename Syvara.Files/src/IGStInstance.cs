using System.Linq;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a IGST instance.
    /// </summary>
    public class IGStInstance :
        Instance
    {
        private InstanceLink<TSFFInstance> fontFamily;
        private TSFTStyle fontStyle;
        private Color fontColor;
        private int fontSize;
        private IGStUsedFields usedFields;
        private string text;

        /// <summary>
        /// Initializes a new instance of the IGStInstance class.
        /// </summary>
        /// <param name="reader">The reader to read from.</param>
        internal IGStInstance( FileReader reader )
            :
            base( reader )
        {
            fontFamily = reader.ReadInstanceLink<TSFFInstance>();
            fontStyle = (TSFTStyle)reader.ReadInt32();
            fontColor = reader.ReadColorRgb();
            fontSize = reader.ReadInt16();
            usedFields = (IGStUsedFields)reader.ReadInt16();
            text = reader.ReadString(384);
        }

        /// <summary>
        /// Gets the text to display.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
        }

        /// <summary>
        /// Gets the font family.
        /// </summary>
        public TSFFInstance FontFamily
        {
            get
            {
                return fontFamily.Instance;
            }
        }

        /// <summary>
        /// Gets the font style.
        /// </summary>
        public TSFTStyle FontStyle
        {
            get
            {
                return fontStyle;
            }
        }

        /// <summary>
        /// Gets the font size.
        /// </summary>
        public int FontSize
        {
            get
            {
                return fontSize;
            }
        }

        /// <summary>
        /// Gets the color for the font.
        /// </summary>
        public Color Color
        {
            get
            {
                return fontColor;
            }
        }
    }
}

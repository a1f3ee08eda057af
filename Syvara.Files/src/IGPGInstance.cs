using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a IGPG instance.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class IGPGInstance :
        Instance
    {
        private InstanceLink<TSFFInstance> fontFamily;
        private TSFTStyle fontStyle;
        private Color fontColor;
        private int fontSize;
        private int usedFontProperties;
        private InstanceLink<Instance> image; // TXMP or Ppsc instance
        private InstanceLink<IGSAInstance> content;
        private InstanceLink<IGSAInstance> notes;

        /// <summary>
        /// Initializes a new instance of the IGPGInstance class.
        /// </summary>
        /// <param name="reader">The reader to read from.</param>
        internal IGPGInstance( FileReader reader )
            :
            base( reader )
        {
            fontFamily = reader.ReadInstanceLink<TSFFInstance>();
            fontStyle = (TSFTStyle)reader.ReadInt32();
            fontColor = reader.ReadColorRgb();
            fontSize = reader.ReadInt16();
            usedFontProperties = reader.ReadInt16();
            image = reader.ReadInstanceLink<Instance>();
            content = reader.ReadInstanceLink<IGSAInstance>();
            notes = reader.ReadInstanceLink<IGSAInstance>();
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
        /// Gets the font color.
        /// </summary>
        public Color FontColor
        {
            get
            {
                return fontColor;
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

        public TXMPInstance Texture
        {
            get
            {
                return image.Instance as TXMPInstance;
            }
        }

        public PSpcInstance Image
        {
            get
            {
                return image.Instance as PSpcInstance;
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
        /// Gets the content.
        /// </summary>
        public IGSAInstance Content
        {
            get
            {
                return content.Instance;
            }
        }

        /// <summary>
        /// Gets the notes.
        /// </summary>
        public IGSAInstance Notes
        {
            get
            {
                return notes.Instance;
            }
        }
    }
}

using System.ComponentModel;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a KeyIInstance instance.
    /// </summary>
    public class KeyIInstance :
        Instance
    {
        private TXMPInstance[] textures;

        internal KeyIInstance(FileReader reader)
            :
            base(reader)
        {
            textures = reader.ReadInstanceArray<TXMPInstance>(10);
        }

        /// <summary>
        /// Gets the punch texture.
        /// </summary>
        [Category("Textures")]
        public TXMPInstance Punch { get { return textures[0]; } }

        /// <summary>
        /// Gets the kick texture.
        /// </summary>
        [Category("Textures")]
        public TXMPInstance Kick { get { return textures[1]; } }

        /// <summary>
        /// Gets the backward texture.
        /// </summary>
        [Category("Textures")]
        public TXMPInstance Backward { get { return textures[2]; } }

        /// <summary>
        /// Gets the forward texture.
        /// </summary>
        [Category("Textures")]
        public TXMPInstance Forward { get { return textures[3]; } }

        /// <summary>
        /// Gets the left texture.
        /// </summary>
        [Category("Textures")]
        public TXMPInstance Left { get { return textures[4]; } }

        /// <summary>
        /// Gets the right texture.
        /// </summary>
        [Category("Textures")]
        public TXMPInstance Right { get { return textures[5]; } }

        /// <summary>
        /// Gets the crouch texture.
        /// </summary>
        [Category("Textures")]
        public TXMPInstance Crouch { get { return textures[6]; } }

        /// <summary>
        /// Gets the jump texture.
        /// </summary>
        [Category("Textures")]
        public TXMPInstance Jump { get { return textures[7]; } }

        /// <summary>
        /// Gets the hold texture.
        /// </summary>
        [Category("Textures")]
        public TXMPInstance Hold { get { return textures[8]; } }

        /// <summary>
        /// Gets the plus texture.
        /// </summary>
        [Category("Textures")]
        public TXMPInstance Plus { get { return textures[9]; } }
    }
}

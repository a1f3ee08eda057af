// Stand-in for XNA 4.0: render state objects that only carry their names' settings; nothing applies them.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum CullMode
    {
        None
    }

    public enum FillMode
    {
        WireFrame = 1
    }

    public class BlendState
    {
        /// <summary>
        /// The four presets are alike here and can be told apart only by reference; XNA's presets
        /// carry their blend factors.
        /// </summary>
        public static readonly BlendState Opaque = new BlendState();
        public static readonly BlendState AlphaBlend = new BlendState();
        public static readonly BlendState NonPremultiplied = new BlendState();
        public static readonly BlendState Additive = new BlendState();
    }

    public class DepthStencilState
    {
        public static readonly DepthStencilState Default = new DepthStencilState();
        public static readonly DepthStencilState DepthRead = new DepthStencilState();
        public static readonly DepthStencilState None = new DepthStencilState();
    }

    public class RasterizerState
    {
        public static readonly RasterizerState CullNone = new RasterizerState();

        public CullMode CullMode { get; set; }
        public FillMode FillMode { get; set; }
    }

    public class SamplerState
    {
        public static readonly SamplerState AnisotropicWrap = new SamplerState();
        public static readonly SamplerState PointClamp = new SamplerState();
        public static readonly SamplerState PointWrap = new SamplerState();
    }
}

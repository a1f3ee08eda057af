// Stand-in for XNA 4.0: the adapter and device keep the states, textures and render target they are given
// and draw nothing; Clear fills the bound render target; Viewport.Unproject is real math.
using System;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum GraphicsProfile
    {
        Reach,
        HiDef
    }

    public enum DepthFormat
    {
        Depth16,
        Depth24Stencil8
    }

    [Flags]
    public enum ClearOptions
    {
        Target = 1,
        DepthBuffer = 2,
        Stencil = 4
    }

    public enum PrimitiveType
    {
        TriangleList,
        TriangleStrip,
        LineList,
        LineStrip
    }

    public sealed class GraphicsAdapter
    {
        private GraphicsAdapter() { }

        public static GraphicsAdapter DefaultAdapter { get; } = new GraphicsAdapter();

        /// <summary>
        /// Every profile is reported as supported; XNA checks the adapter's capabilities and can
        /// turn HiDef down.
        /// </summary>
        public bool IsProfileSupported(GraphicsProfile graphicsProfile) { return true; }
    }

    public class PresentationParameters
    {
        public DepthFormat DepthStencilFormat { get; set; }
        public IntPtr DeviceWindowHandle { get; set; }
        public bool IsFullScreen { get; set; }
    }

    public class DeviceLostException : Exception
    {
    }

    public struct Viewport
    {
        private readonly int width, height;

        internal Viewport(int width, int height) { this.width = width; this.height = height; }

        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix m = Matrix.Invert(world * view * projection);
            var v = new Vector4(source.X / width * 2f - 1f, 1f - source.Y / height * 2f, source.Z, 1f);
            v = BoundingFrustum.Transform(v, m);
            return new Vector3(v.X, v.Y, v.Z) / v.W;
        }
    }

    public sealed class SamplerStateCollection
    {
        private readonly SamplerState[] states = new SamplerState[16];

        public SamplerState this[int index] { get { return states[index]; } set { states[index] = value; } }
    }

    public sealed class TextureCollection
    {
        private readonly Texture[] textures = new Texture[16];

        public Texture this[int index] { get { return textures[index]; } set { textures[index] = value; } }
    }

    public class GraphicsDevice : IDisposable
    {
        private PresentationParameters parameters;
        private RenderTarget2D target;

        public GraphicsDevice(GraphicsAdapter adapter, GraphicsProfile graphicsProfile, PresentationParameters presentationParameters)
        {
            parameters = presentationParameters;
        }

        /// <summary>
        /// These start null here; XNA starts a device with opaque blending, the default depth state
        /// and counterclockwise culling.
        /// </summary>
        public BlendState BlendState { get; set; }
        public DepthStencilState DepthStencilState { get; set; }
        public RasterizerState RasterizerState { get; set; }
        public IndexBuffer Indices { get; set; }
        public SamplerStateCollection SamplerStates { get; } = new SamplerStateCollection();
        public TextureCollection Textures { get; } = new TextureCollection();

        public Viewport Viewport
        {
            get
            {
                if (target != null)
                    return new Viewport(target.Width, target.Height);
                Control window = parameters.DeviceWindowHandle == IntPtr.Zero ? null : Control.FromHandle(parameters.DeviceWindowHandle);
                return window != null ? new Viewport(window.ClientSize.Width, window.ClientSize.Height) : new Viewport(800, 480);
            }
        }

        public void Reset() { }
        public void Reset(PresentationParameters presentationParameters) { parameters = presentationParameters; }
        public void Present() { }
        public void Dispose() { }

        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
            // Only the colour of a bound render target is written; depth, stencil and the back
            // buffer are left alone, whereas XNA clears each buffer named in options.
            if (target != null && (options & ClearOptions.Target) != 0)
                for (int i = 0; i < target.Pixels.Length; i++)
                    target.Pixels[i] = color.PackedValue;
        }

        public void SetRenderTarget(RenderTarget2D renderTarget) { target = renderTarget; }
        public void SetVertexBuffer(VertexBuffer vertexBuffer) { }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct { }
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount, VertexDeclaration vertexDeclaration) where T : struct { }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, short[] indexData, int indexOffset, int primitiveCount) where T : struct { }
        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, short[] indexData, int indexOffset, int primitiveCount, VertexDeclaration vertexDeclaration) where T : struct { }
        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, int[] indexData, int indexOffset, int primitiveCount, VertexDeclaration vertexDeclaration) where T : struct { }
    }
}

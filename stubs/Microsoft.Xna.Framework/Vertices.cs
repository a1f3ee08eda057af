// Stand-in for XNA 4.0: vertex formats are plain data; buffers and declarations keep nothing and feed no GPU.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum BufferUsage
    {
        None,
        WriteOnly
    }

    public enum VertexElementFormat
    {
        Vector3
    }

    public enum VertexElementUsage
    {
        Position,
        Normal
    }

    public struct VertexElement
    {
        public VertexElement(int offset, VertexElementFormat elementFormat, VertexElementUsage elementUsage, int usageIndex) { }
    }

    public class VertexDeclaration : GraphicsResource
    {
        public VertexDeclaration(params VertexElement[] elements) { }
    }

    public class VertexBuffer : GraphicsResource
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int vertexCount, BufferUsage usage) { }
        public VertexBuffer(GraphicsDevice graphicsDevice, VertexDeclaration vertexDeclaration, int vertexCount, BufferUsage usage) { }

        public void SetData<T>(T[] data) where T : struct { }
    }

    public class IndexBuffer : GraphicsResource
    {
        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int indexCount, BufferUsage usage) { }

        public void SetData<T>(T[] data) where T : struct { }
    }

    /// <summary>
    /// Unlike XNA's, these structs have no VertexDeclaration property and don't implement
    /// IVertexType.
    /// </summary>
    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public VertexPositionColor(Vector3 position, Color color) { Position = position; Color = color; }
    }

    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate) { Position = position; TextureCoordinate = textureCoordinate; }
    }

    public struct VertexPositionColorTexture
    {
        public Vector3 Position;
        public Color Color;
        public Vector2 TextureCoordinate;

        public VertexPositionColorTexture(Vector3 position, Color color, Vector2 textureCoordinate)
        {
            Position = position;
            Color = color;
            TextureCoordinate = textureCoordinate;
        }
    }

    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;

        public VertexPositionNormalTexture(Vector3 position, Vector3 normal, Vector2 textureCoordinate)
        {
            Position = position;
            Normal = normal;
            TextureCoordinate = textureCoordinate;
        }
    }
}

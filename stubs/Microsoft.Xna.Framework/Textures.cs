// Stand-in for XNA 4.0: textures keep their size, format and the pixels given to SetData (as packed Color,
// R in the low byte; other formats are kept byte for byte, not converted); nothing is uploaded or sampled.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat
    {
        Color,
        Bgra4444,
        Alpha8
    }

    public abstract class GraphicsResource : IDisposable
    {
        public void Dispose() { }
    }

    public abstract class Texture : GraphicsResource
    {
        public SurfaceFormat Format { get; protected set; }
    }

    public class Texture2D : Texture
    {
        internal readonly uint[] Pixels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height) : this(graphicsDevice, width, height, false, SurfaceFormat.Color) { }

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format)
        {
            Width = width;
            Height = height;
            Format = format;
            Pixels = new uint[width * height];
        }

        public int Width { get; }
        public int Height { get; }

        public void SetData<T>(T[] data) where T : struct
        {
            // An array that is too short leaves the remaining pixels untouched, and one that is
            // too long is cut to fit; XNA throws when the data size does not match the texture.
            int size = Math.Min(data.Length * Marshal.SizeOf(typeof(T)), Pixels.Length * 4);
            byte[] bytes = new byte[size];
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                Marshal.Copy(handle.AddrOfPinnedObject(), bytes, 0, size);
            }
            finally
            {
                handle.Free();
            }
            Buffer.BlockCopy(bytes, 0, Pixels, 0, size);
        }

        public void SaveAsPng(Stream stream, int width, int height)
        {
            int[] argb = new int[Pixels.Length];
            for (int i = 0; i < argb.Length; i++)
            {
                uint p = Pixels[i];
                argb[i] = (int)(p & 0xff00ff00 | (p & 0xff) << 16 | (p >> 16) & 0xff);
            }
            using (var bitmap = new Bitmap(Width, Height, PixelFormat.Format32bppArgb))
            {
                BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < Height; y++)
                    Marshal.Copy(argb, y * Width, bits.Scan0 + y * bits.Stride, Width);
                bitmap.UnlockBits(bits);
                using (var scaled = new Bitmap(bitmap, width, height))
                    scaled.Save(stream, ImageFormat.Png);
            }
        }
    }

    public class RenderTarget2D : Texture2D
    {
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat)
            : base(graphicsDevice, width, height, mipMap, preferredFormat)
        {
        }
    }
}

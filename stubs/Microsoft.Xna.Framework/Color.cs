// Stand-in for XNA 4.0: Color (packed R in the low byte), Point and Rectangle; only the members the code calls,
// no design-time type converters.
using System;

namespace Microsoft.Xna.Framework
{
    public struct Color
    {
        private uint packedValue;

        public Color(int r, int g, int b) : this(r, g, b, 255) { }

        public Color(int r, int g, int b, int a)
        {
            packedValue = Clamp(r) | Clamp(g) << 8 | Clamp(b) << 16 | Clamp(a) << 24;
        }

        public Color(Vector3 vector) : this(Round(vector.X), Round(vector.Y), Round(vector.Z), 255) { }
        public Color(Vector4 vector) : this(Round(vector.X), Round(vector.Y), Round(vector.Z), Round(vector.W)) { }

        private static uint Clamp(int v) { return (uint)Math.Max(0, Math.Min(255, v)); }
        private static int Round(float v) { return (int)Math.Round(Math.Max(0f, Math.Min(1f, v)) * 255f); }

        public uint PackedValue => packedValue;

        private uint Channel(int i) { return packedValue >> (i * 8) & 0xff; }

        public Vector3 ToVector3() { return new Vector3(Channel(0) / 255f, Channel(1) / 255f, Channel(2) / 255f); }
        public Vector4 ToVector4() { return new Vector4(Channel(0) / 255f, Channel(1) / 255f, Channel(2) / 255f, Channel(3) / 255f); }

        public static Color operator *(Color value, float scale)
        {
            float s = scale * 65536f;
            uint f = s < 0f ? 0 : s > 16777215f ? 16777215 : (uint)s;
            Color c = new Color();
            for (int i = 0; i < 4; i++)
                c.packedValue |= Math.Min(255u, value.Channel(i) * f >> 16) << (i * 8);
            return c;
        }

        public static Color Aqua => new Color(0, 255, 255);
        public static Color Blue => new Color(0, 0, 255);
        public static Color DarkBlue => new Color(0, 0, 139);
        public static Color DarkGreen => new Color(0, 100, 0);
        public static Color Gray => new Color(128, 128, 128);
        public static Color Green => new Color(0, 128, 0);
        public static Color LightBlue => new Color(173, 216, 230);
        public static Color LightGreen => new Color(144, 238, 144);
        public static Color LightSkyBlue => new Color(135, 206, 250);
        public static Color Orange => new Color(255, 165, 0);
        public static Color Pink => new Color(255, 192, 203);
        public static Color Purple => new Color(128, 0, 128);
        public static Color Red => new Color(255, 0, 0);
        public static Color Silver => new Color(192, 192, 192);
        public static Color White => new Color(255, 255, 255);
        public static Color Yellow => new Color(255, 255, 0);

        public override string ToString() { return "{R:" + Channel(0) + " G:" + Channel(1) + " B:" + Channel(2) + " A:" + Channel(3) + "}"; }
    }

    public struct Point
    {
        public int X, Y;

        public Point(int x, int y) { X = x; Y = y; }

        public override string ToString() { return "{X:" + X + " Y:" + Y + "}"; }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;

        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }

        public int Left => X;
        public int Top => Y;
        public int Right => X + Width;
        public int Bottom => Y + Height;

        public override string ToString() { return "{X:" + X + " Y:" + Y + " Width:" + Width + " Height:" + Height + "}"; }
    }
}

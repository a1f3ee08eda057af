// Stand-in for XNA 4.0: Vector2/3/4 and MathHelper with real math; only the members the code calls,
// no design-time type converters.
using System;
using System.Globalization;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float TwoPi = (float)(Math.PI * 2.0);

        public static float ToRadians(float degrees) { return degrees * 0.01745329f; }
        public static float ToDegrees(float radians) { return radians * 57.29578f; }

        internal static string S(float f) { return f.ToString(CultureInfo.CurrentCulture); }
    }

    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public static Vector2 Zero => new Vector2();
        public static Vector2 One => new Vector2(1, 1);
        public static Vector2 UnitX => new Vector2(1, 0);
        public static Vector2 UnitY => new Vector2(0, 1);

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }

        public override string ToString() { return "{X:" + MathHelper.S(X) + " Y:" + MathHelper.S(Y) + "}"; }
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float value) { X = Y = Z = value; }
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        internal Vector3(SN.Vector3 v) { X = v.X; Y = v.Y; Z = v.Z; }
        internal SN.Vector3 N => new SN.Vector3(X, Y, Z);

        public static Vector3 Zero => new Vector3();
        public static Vector3 One => new Vector3(1);
        public static Vector3 UnitX => new Vector3(1, 0, 0);
        public static Vector3 UnitY => new Vector3(0, 1, 0);
        public static Vector3 UnitZ => new Vector3(0, 0, 1);
        public static Vector3 Up => new Vector3(0, 1, 0);
        public static Vector3 Down => new Vector3(0, -1, 0);
        public static Vector3 Right => new Vector3(1, 0, 0);
        public static Vector3 Backward => new Vector3(0, 0, 1);

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        public void Normalize() { this = this / Length(); }

        public static Vector3 Normalize(Vector3 v) { v.Normalize(); return v; }
        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(SN.Vector3.Cross(a.N, b.N)); }
        public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z)); }
        public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z)); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float amount) { return a + (b - a) * amount; }

        public static Vector3 Transform(Vector3 value, Quaternion rotation) { return new Vector3(SN.Vector3.Transform(value.N, rotation.N)); }
        public static Vector3 TransformNormal(Vector3 normal, Matrix matrix) { return new Vector3(SN.Vector3.TransformNormal(normal.N, matrix.N)); }

        public static void Transform(Vector3[] sourceArray, ref Matrix matrix, Vector3[] destinationArray)
        {
            SN.Matrix4x4 m = matrix.N;
            for (int i = 0; i < sourceArray.Length; i++)
                destinationArray[i] = new Vector3(SN.Vector3.Transform(sourceArray[i].N, m));
        }

        public static Vector3 operator -(Vector3 v) { return new Vector3(-v.X, -v.Y, -v.Z); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.X * f, v.Y * f, v.Z * f); }
        public static Vector3 operator *(float f, Vector3 v) { return v * f; }
        public static Vector3 operator /(Vector3 v, float f) { return v * (1f / f); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
        public override int GetHashCode() { return X.GetHashCode() + Y.GetHashCode() + Z.GetHashCode(); }

        public override string ToString() { return "{X:" + MathHelper.S(X) + " Y:" + MathHelper.S(Y) + " Z:" + MathHelper.S(Z) + "}"; }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        public override string ToString() { return "{X:" + MathHelper.S(X) + " Y:" + MathHelper.S(Y) + " Z:" + MathHelper.S(Z) + " W:" + MathHelper.S(W) + "}"; }
    }
}

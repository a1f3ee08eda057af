// Stand-in for XNA 4.0: Matrix and Quaternion with real math (through System.Numerics, same conventions);
// only the members the code calls.
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14; M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34; M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        internal Matrix(SN.Matrix4x4 m) : this(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
            m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44) { }

        internal SN.Matrix4x4 N => new SN.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);

        public static Matrix Identity => new Matrix(SN.Matrix4x4.Identity);

        public Vector3 Translation
        {
            get { return new Vector3(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }

        internal static Matrix Invert(Matrix m)
        {
            SN.Matrix4x4 r;
            SN.Matrix4x4.Invert(m.N, out r);
            return new Matrix(r);
        }

        public static Matrix CreateFromQuaternion(Quaternion quaternion) { return new Matrix(SN.Matrix4x4.CreateFromQuaternion(quaternion.N)); }
        public static Matrix CreateTranslation(Vector3 position) { return new Matrix(SN.Matrix4x4.CreateTranslation(position.N)); }
        public static Matrix CreateTranslation(float xPosition, float yPosition, float zPosition) { return CreateTranslation(new Vector3(xPosition, yPosition, zPosition)); }
        public static Matrix CreateScale(float scale) { return new Matrix(SN.Matrix4x4.CreateScale(scale)); }
        public static Matrix CreateScale(Vector3 scales) { return new Matrix(SN.Matrix4x4.CreateScale(scales.N)); }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return new Matrix(SN.Matrix4x4.CreateLookAt(cameraPosition.N, cameraTarget.N, cameraUpVector.N));
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            return new Matrix(SN.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        }

        public static Matrix CreateOrthographicOffCenter(float left, float right, float bottom, float top, float zNearPlane, float zFarPlane)
        {
            return new Matrix(SN.Matrix4x4.CreateOrthographicOffCenter(left, right, bottom, top, zNearPlane, zFarPlane));
        }

        public static Matrix operator *(Matrix a, Matrix b) { return new Matrix(a.N * b.N); }

        public override string ToString()
        {
            return "{ {M11:" + S(M11) + " M12:" + S(M12) + " M13:" + S(M13) + " M14:" + S(M14) + "} {M21:" + S(M21) + " M22:" + S(M22) + " M23:" + S(M23) + " M24:" + S(M24)
                + "} {M31:" + S(M31) + " M32:" + S(M32) + " M33:" + S(M33) + " M34:" + S(M34) + "} {M41:" + S(M41) + " M42:" + S(M42) + " M43:" + S(M43) + " M44:" + S(M44) + "} }";
        }

        private static string S(float f) { return MathHelper.S(f); }
    }

    public struct Quaternion
    {
        public float X, Y, Z, W;

        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        internal Quaternion(SN.Quaternion q) { X = q.X; Y = q.Y; Z = q.Z; W = q.W; }
        internal SN.Quaternion N => new SN.Quaternion(X, Y, Z, W);

        public static Quaternion Identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle) { return new Quaternion(SN.Quaternion.CreateFromAxisAngle(axis.N, angle)); }
        public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll) { return new Quaternion(SN.Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll)); }
        public static Quaternion Lerp(Quaternion quaternion1, Quaternion quaternion2, float amount) { return new Quaternion(SN.Quaternion.Lerp(quaternion1.N, quaternion2.N, amount)); }

        public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.N * b.N); }

        public override string ToString() { return "{X:" + MathHelper.S(X) + " Y:" + MathHelper.S(Y) + " Z:" + MathHelper.S(Z) + " W:" + MathHelper.S(W) + "}"; }
    }
}

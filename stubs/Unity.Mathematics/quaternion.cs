// Stand-in for Unity.Mathematics.quaternion and RotationOrder (Unity.Mathematics package): radians; Euler default order ZXY as Unity's.
#pragma warning disable CS8981 // lower-case type names, as in Unity.Mathematics
using System;

namespace Unity.Mathematics
{
    public enum RotationOrder : byte
    {
        XYZ,
        XZY,
        YXZ,
        YZX,
        ZXY,
        ZYX,
        Default = ZXY,
    }

    [Serializable]
    public struct quaternion : IEquatable<quaternion>, IFormattable
    {
        public float4 value;

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        public quaternion(float x, float y, float z, float w)
        {
            value = new float4(x, y, z, w);
        }

        public quaternion(float4 value)
        {
            this.value = value;
        }

        // From an orthonormal rotation matrix.
        public quaternion(float3x3 m)
        {
            UnityEngine.Quaternion q = UnityEngine.Quaternion.FromBasis(m.c0, m.c1, m.c2);
            value = new float4(q.x, q.y, q.z, q.w);
        }

        public quaternion(float4x4 m) : this(new float3x3(m))
        {
        }

        static quaternion Axis(int axis, float angle)
        {
            float s = math.sin(0.5f * angle), c = math.cos(0.5f * angle);
            return axis == 0 ? new quaternion(s, 0f, 0f, c) : axis == 1 ? new quaternion(0f, s, 0f, c) : new quaternion(0f, 0f, s, c);
        }

        public static quaternion RotateX(float angle) => Axis(0, angle);
        public static quaternion RotateY(float angle) => Axis(1, angle);
        public static quaternion RotateZ(float angle) => Axis(2, angle);

        // Named by the order in which the rotations apply: EulerZXY turns about Z first, then X, then Y.
        public static quaternion EulerXYZ(float3 xyz) => math.mul(RotateZ(xyz.z), math.mul(RotateY(xyz.y), RotateX(xyz.x)));
        public static quaternion EulerXZY(float3 xyz) => math.mul(RotateY(xyz.y), math.mul(RotateZ(xyz.z), RotateX(xyz.x)));
        public static quaternion EulerYXZ(float3 xyz) => math.mul(RotateZ(xyz.z), math.mul(RotateX(xyz.x), RotateY(xyz.y)));
        public static quaternion EulerYZX(float3 xyz) => math.mul(RotateX(xyz.x), math.mul(RotateZ(xyz.z), RotateY(xyz.y)));
        public static quaternion EulerZXY(float3 xyz) => math.mul(RotateY(xyz.y), math.mul(RotateX(xyz.x), RotateZ(xyz.z)));
        public static quaternion EulerZYX(float3 xyz) => math.mul(RotateX(xyz.x), math.mul(RotateY(xyz.y), RotateZ(xyz.z)));

        public static quaternion Euler(float3 xyz, RotationOrder order = RotationOrder.ZXY)
        {
            switch (order)
            {
                case RotationOrder.XYZ: return EulerXYZ(xyz);
                case RotationOrder.XZY: return EulerXZY(xyz);
                case RotationOrder.YXZ: return EulerYXZ(xyz);
                case RotationOrder.YZX: return EulerYZX(xyz);
                case RotationOrder.ZYX: return EulerZYX(xyz);
                // An order value outside the enum falls through to EulerZXY here, while Unity's
                // switch returns quaternion.identity for it.
                default: return EulerZXY(xyz);
            }
        }

        public static quaternion Euler(float x, float y, float z, RotationOrder order = RotationOrder.ZXY) => Euler(new float3(x, y, z), order);

        // forward and up need not be orthogonal but must not be parallel; forward must be unit length.
        public static quaternion LookRotation(float3 forward, float3 up)
        {
            float3 t = math.normalize(math.cross(up, forward));
            return new quaternion(new float3x3(t, math.cross(forward, t), forward));
        }

        public static implicit operator UnityEngine.Quaternion(quaternion q) => new UnityEngine.Quaternion(q.value.x, q.value.y, q.value.z, q.value.w);

        public bool Equals(quaternion x) => value.Equals(x.value);
        public override bool Equals(object x) => x is quaternion q && Equals(q);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "quaternion({0}f, {1}f, {2}f, {3}f)", value.x, value.y, value.z, value.w);
        public string ToString(string format, IFormatProvider formatProvider) => "quaternion(" + value.x.ToString(format, formatProvider) + "f, " + value.y.ToString(format, formatProvider) + "f, " + value.z.ToString(format, formatProvider) + "f, " + value.w.ToString(format, formatProvider) + "f)";
    }
}

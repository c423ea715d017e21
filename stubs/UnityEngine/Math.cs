// Stand-in for the Unity engine's math types (Vector3, Quaternion, Mathf, Random), written from the
// game's scripts; rotations hand on to System.Numerics.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(System.Numerics.Vector3 v) : this(v.X, v.Y, v.Z)
        {
        }

        internal System.Numerics.Vector3 numerics => new System.Numerics.Vector3(x, y, z);
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public float magnitude => numerics.Length();
        /// <summary>
        /// Only an exact zero length gives zero here; Unity also returns zero for lengths under
        /// 1e-5.
        /// </summary>
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.numerics + b.numerics);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.numerics - b.numerics);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.numerics * d);
        /// <summary>
        /// Exact comparison, unlike Unity, whose == treats vectors closer than about 1e-5 as equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.numerics == b.numerics;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
        public override string ToString() => FormattableString.Invariant($"({x:0.00}, {y:0.00}, {z:0.00})");
    }

    public struct Quaternion
    {
        internal System.Numerics.Quaternion numerics;

        Quaternion(System.Numerics.Quaternion q)
        {
            numerics = q;
        }

        public static Quaternion identity => new Quaternion(System.Numerics.Quaternion.Identity);

        // Rotation about z, then x, then y, in degrees.
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion(System.Numerics.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            return Euler(-MathF.Asin(f.y) * Mathf.Rad2Deg, Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
            new Quaternion(System.Numerics.Quaternion.Slerp(a.numerics, b.numerics, Mathf.Clamp(t, 0, 1)));

        internal static Quaternion Inverse(Quaternion q) => new Quaternion(System.Numerics.Quaternion.Inverse(q.numerics));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.numerics * b.numerics);
        public static Vector3 operator *(Quaternion q, Vector3 v) => new Vector3(System.Numerics.Vector3.Transform(v.numerics, q.numerics));

        // Read back from where the rotation takes forward, up and right, each angle 0 to 360.
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward, u = this * Vector3.up, r = this * new Vector3(1, 0, 0);
                return new Vector3(Degrees(-MathF.Asin(Mathf.Clamp(f.y, -1, 1))), Degrees(Mathf.Atan2(f.x, f.z)), Degrees(Mathf.Atan2(r.y, u.y)));
            }
        }

        static float Degrees(float radians) => (radians * Mathf.Rad2Deg + 360) % 360;
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public const float Rad2Deg = 180 / MathF.PI;
        public const float Deg2Rad = MathF.PI / 180;

        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Min(float a, float b) => MathF.Min(a, b);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);

        // Critically damped spring toward target over Time.deltaTime, turning the shortest way round.
        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
        {
            // No maxSpeed and no overshoot guard, both of which Unity's SmoothDampAngle has, so a
            // large step can carry past the target.
            target = current + ((target - current) % 360 + 540) % 360 - 180;
            float omega = 2 / smoothTime;
            float x = omega * Time.deltaTime;
            float decay = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target;
            float pull = (currentVelocity + omega * change) * Time.deltaTime;
            currentVelocity = (currentVelocity - omega * pull) * decay;
            return target + (change + pull) * decay;
        }
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        // Both ends can come out.
        public static float Range(float min, float max) => min + (max - min) * generator.Next(16777217) / 16777216f;

        public static int Range(int min, int max) => generator.Next(min, max);
    }
}

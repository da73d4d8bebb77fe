// Stand-in for the Unity engine's vector value types (UnityEngine.Vector2, UnityEngine.Vector3): plain structs with public fields.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }
        public static Vector2 up { get { return new Vector2(0f, 1f); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }

        // As in the engine, vectors closer than 1e-5 count as equal.
        public static bool operator ==(Vector2 a, Vector2 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y;
            return dx * dx + dy * dy < 1e-10f;
        }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public override bool Equals(object other) { return other is Vector2 v && x.Equals(v.x) && y.Equals(v.y); }
        /// <summary>
        /// HashCode.Combine gives different values from Unity's hash formula, and its seed changes
        /// per process, so hashes differ between runs.
        /// </summary>
        public override int GetHashCode() { return HashCode.Combine(x, y); }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; this.z = 0f; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        // As in the engine, vectors closer than 1e-5 count as equal.
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return dx * dx + dy * dy + dz * dz < 1e-10f;
        }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object other) { return other is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }

        // Component-wise product.
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        // Turns the direction of a toward b along the arc between them and moves the length in a
        // straight line; t is held to 0..1.
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            double la = Length(a), lb = Length(b);
            if (la < 1e-6 || lb < 1e-6)
                return a + (b - a) * t;
            Vector3 ua = a / (float)la, ub = b / (float)lb;
            double dot = Math.Clamp((double)ua.x * ub.x + (double)ua.y * ub.y + (double)ua.z * ub.z, -1.0, 1.0);
            double angle = Math.Acos(dot);
            double length = la + (lb - la) * t;
            Vector3 dir;
            if (angle < 1e-5)
            {
                dir = ua + (ub - ua) * t;
            }
            else if (Math.PI - angle < 1e-5)
            {
                // Opposite directions: any perpendicular axis will do; turn around it.
                Vector3 axis = Math.Abs(ua.x) < 0.9f ? new Vector3(1f, 0f, 0f) : new Vector3(0f, 1f, 0f);
                Vector3 perp = axis - ua * (ua.x * axis.x + ua.y * axis.y + ua.z * axis.z);
                perp = perp / (float)Length(perp);
                double turn = Math.PI * t;
                dir = ua * (float)Math.Cos(turn) + perp * (float)Math.Sin(turn);
            }
            else
            {
                double s = Math.Sin(angle);
                dir = ua * (float)(Math.Sin((1 - t) * angle) / s) + ub * (float)(Math.Sin(t * angle) / s);
            }
            double ld = Length(dir);
            if (ld > 1e-9) dir = dir / (float)ld;
            return dir * (float)length;
        }

        private static double Length(Vector3 v) { return Math.Sqrt((double)v.x * v.x + (double)v.y * v.y + (double)v.z * v.z); }
    }
}

// Stand-in for the Unity engine's geometry value types (UnityEngine.Quaternion, Rect, Bounds, Ray): plain structs.
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        /// <summary>
        /// Private here, so any quaternion other than identity comes only from Euler; Unity's
        /// constructor is public.
        /// </summary>
        private Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        // Angles in degrees; the engine turns about z first, then x, then y.
        public static Quaternion Euler(Vector3 euler)
        {
            double hx = euler.x * Math.PI / 360.0, hy = euler.y * Math.PI / 360.0, hz = euler.z * Math.PI / 360.0;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            return new Quaternion(
                (float)(sx * cy * cz + cx * sy * sz),
                (float)(cx * sy * cz - sx * cy * sz),
                (float)(cx * cy * sz - sx * sy * cz),
                (float)(cx * cy * cz + sx * sy * sz));
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }
        public float yMin { get { return y; } }
        public float yMax { get { return y + height; } }
    }

    public struct Bounds
    {
        private Vector3 m_center;
        private Vector3 m_size;

        public Bounds(Vector3 center, Vector3 size) { m_center = center; m_size = size; }

        public Vector3 center { get { return m_center; } }
        public Vector3 size { get { return m_size; } }

        // True when the point is inside the box or on its faces.
        public bool Contains(Vector3 point)
        {
            return Within(point.x, m_center.x, m_size.x) && Within(point.y, m_center.y, m_size.y) && Within(point.z, m_center.z, m_size.z);
        }

        private static bool Within(float p, float c, float s)
        {
            float half = Math.Abs(s) / 2f;
            return p >= c - half && p <= c + half;
        }
    }

    public struct Ray
    {
        private Vector3 m_origin;
        private Vector3 m_direction;

        // The direction is kept at length 1, as in the engine.
        public Ray(Vector3 origin, Vector3 direction)
        {
            m_origin = origin;
            double len = Math.Sqrt((double)direction.x * direction.x + (double)direction.y * direction.y + (double)direction.z * direction.z);
            m_direction = len > 1e-9 ? direction / (float)len : Vector3.zero;
        }

        public Vector3 origin { get { return m_origin; } }
        public Vector3 direction { get { return m_direction; } }
    }
}

// Stand-in for the Unity engine's float maths helpers (UnityEngine.Mathf).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Log10(float f) { return (float)Math.Log10(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

        public static float Min(float a, float b) { return a < b ? a : b; }

        // The smallest of the values; 0 when there are none.
        public static int Min(params int[] values)
        {
            if (values == null || values.Length == 0) return 0;
            int m = values[0];
            for (int i = 1; i < values.Length; i++)
                if (values[i] < m) m = values[i];
            return m;
        }

        public static float Max(float a, float b) { return a > b ? a : b; }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        // t is held to 0..1.
        public static float Lerp(float a, float b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return a + (b - a) * t;
        }

        // Like Lerp for angles in degrees: goes the short way round (at most 180 degrees).
        public static float LerpAngle(float a, float b, float t)
        {
            float delta = (b - a) % 360f;
            if (delta < 0f) delta += 360f;
            if (delta > 180f) delta -= 360f;
            return a + delta * Math.Clamp(t, 0f, 1f);
        }
    }
}

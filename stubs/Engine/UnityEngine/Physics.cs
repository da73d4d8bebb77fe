// Stand-in for the Unity engine's Physics queries, colliders and cameras: colliders' bounds come from
// the transform's position and scale and the collider's size; rays and sphere casts test those boxes;
// an orthographic camera maps screen points to world points.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public abstract class Collider : Component
    {
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Unlike Unity, whose collider bounds enclose the rotated box, this ignores rotation: only
        /// the transform's position and scale place and size the box.
        /// </summary>
        public override Bounds bounds {
            get {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        public override Bounds bounds {
            get {
                Vector3 s = transform.lossyScale;
                float d = 2f * radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
            }
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
            // Unity's default mask: every layer but Ignore Raycast (2).
            RaycastHit[] hits = Cast(ray.origin, 0f, ray.direction, maxDistance, ~(1 << 2));
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) {
            return Cast(origin, radius, direction, maxDistance, layerMask);
        }

        /// <summary>
        /// Every collider is tested as its axis-aligned bounds box, spheres included, where Unity
        /// tests the collider's real shape. A ray that starts inside a box hits it at distance 0,
        /// where Unity's Raycast misses it.
        /// </summary>
        private static RaycastHit[] Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Engine.ActiveComponents<Collider>()) {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float distance;
                if (Intersect(origin, direction, b.center, b.size / 2f + new Vector3(radius, radius, radius), out distance) && distance <= maxDistance) {
                    hits.Add(new RaycastHit { collider = c, distance = distance, point = origin + direction * distance });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Slab test of a ray against an axis-aligned box.
        private static bool Intersect(Vector3 origin, Vector3 dir, Vector3 center, Vector3 half, out float distance) {
            float tMin = 0f, tMax = float.PositiveInfinity;
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
            float[] lo = { center.x - half.x, center.y - half.y, center.z - half.z };
            float[] hi = { center.x + half.x, center.y + half.y, center.z + half.z };
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(d[i]) < 1e-9f) {
                    if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            distance = tMin;
            return tMin <= tMax;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>Half the height of the view in world units, as an orthographic camera's.</summary>
        public float orthographicSize = 5f;

        /// <summary>
        /// The camera is always orthographic and its rotation is ignored, unlike Unity's Camera,
        /// which follows its projection mode and rotation.
        /// </summary>
        private float WorldPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / WorldPerPixel + Screen.width / 2f, (position.y - c.y) / WorldPerPixel + Screen.height / 2f, position.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            Vector3 c = transform.position;
            return new Vector3((position.x - Screen.width / 2f) * WorldPerPixel + c.x, (position.y - Screen.height / 2f) * WorldPerPixel + c.y, position.z + c.z);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The rect is taken as centred on its position with no rotation, where Unity uses the
        /// pivot and rotation.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) {
            Vector3 p = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            Vector3 c = rect.position, s = rect.lossyScale;
            float halfW = Math.Abs(rect.sizeDelta.x * s.x) / 2f, halfH = Math.Abs(rect.sizeDelta.y * s.y) / 2f;
            return p.x >= c.x - halfW && p.x <= c.x + halfW && p.y >= c.y - halfH && p.y <= c.y + halfH;
        }
    }
}

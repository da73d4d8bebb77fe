// Stand-in for the Unity engine's Transform and RectTransform: a parent/child tree with local and
// world position, scale and rotation (world position ignores the parents' rotation: nothing is drawn).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPos = Vector3.zero;
        private Vector3 localScl = Vector3.one;
        private Vector3 localEuler = Vector3.zero;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }

        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 lossyScale {
            get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
        }

        public Vector3 position {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 point) { return position + Vector3.Scale(lossyScale, point); }

        internal Vector3 InverseTransformPoint(Vector3 point) {
            Vector3 s = lossyScale, d = point - position;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public Vector3 localEulerAngles { get { return localEuler; } set { localEuler = value; } }

        public Vector3 eulerAngles {
            // World angles are the parent's and local Euler angles added together, where Unity
            // composes the rotations as quaternions; the two agree only for turns about one axis.
            get { return parentTransform == null ? localEuler : parentTransform.eulerAngles + localEuler; }
            set { localEuler = parentTransform == null ? value : value - parentTransform.eulerAngles; }
        }

        public Quaternion localRotation { get { return Quaternion.Euler(localEuler); } set { localEuler = ToEuler(value); } }

        public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = ToEuler(value); } }

        /// <summary>
        /// This adds Euler angles, unlike Unity's Rotate, which composes rotations; the results
        /// match only when all turns are about one axis.
        /// </summary>
        public void Rotate(Vector3 eulers) { localEuler = localEuler + eulers; }

        private static Vector3 ToEuler(Quaternion q) {
            const float deg = 57.29578f;
            double sinX = 2.0 * (q.w * q.x - q.y * q.z);
            float x = (float)(Math.Abs(sinX) >= 1 ? Math.PI / 2 * Math.Sign(sinX) : Math.Asin(sinX));
            float y = (float)Math.Atan2(2.0 * (q.w * q.y + q.x * q.z), 1 - 2.0 * (q.x * q.x + q.y * q.y));
            float z = (float)Math.Atan2(2.0 * (q.w * q.z + q.x * q.y), 1 - 2.0 * (q.x * q.x + q.z * q.z));
            return new Vector3(Wrap(x * deg), Wrap(y * deg), Wrap(z * deg));
        }

        private static float Wrap(float angle) { return angle < 0 ? angle + 360f : angle; }

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }

        public void SetParent(Transform parent, bool worldPositionStays = true) {
            if (parent == parentTransform) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 world = position, worldScale = lossyScale;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = parent;
            if (parent != null) parent.children.Add(this);
            // Only position and scale are kept here. Unity's worldPositionStays also keeps the
            // world rotation, while this keeps the local angles, so the world rotation changes
            // with the new parent.
            if (worldPositionStays) {
                position = world;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                localScl = new Vector3(ps.x == 0 ? 0 : worldScale.x / ps.x, ps.y == 0 ? 0 : worldScale.y / ps.y, ps.z == 0 ? 0 : worldScale.z / ps.z);
            }
            if (gameObject.activeInHierarchy != wasActive) Engine.ActivationChanged(gameObject, !wasActive);
        }

        public void SetAsFirstSibling() { MoveSibling(0); }

        public void SetAsLastSibling() { MoveSibling(-1); }

        private void MoveSibling(int index) {
            // A root transform is left as it is, where Unity reorders root objects in the scene.
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            if (index < 0) parentTransform.children.Add(this); else parentTransform.children.Insert(index, this);
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta = Vector2.zero;

        /// <summary>
        /// Anchors and pivot are treated as centred, so this is just the local x and y.
        /// </summary>
        public Vector2 anchoredPosition {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }

        public Vector2 offsetMin {
            get { return new Vector2(localPosition.x - sizeDelta.x / 2f, localPosition.y - sizeDelta.y / 2f); }
            set {
                float maxX = localPosition.x + sizeDelta.x / 2f, maxY = localPosition.y + sizeDelta.y / 2f;
                sizeDelta = new Vector2(maxX - value.x, maxY - value.y);
                anchoredPosition = new Vector2((maxX + value.x) / 2f, (maxY + value.y) / 2f);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size) {
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size);
        }
    }
}

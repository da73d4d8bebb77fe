// Stand-in for the Unity engine's GameObject: components, a Transform tree, activation in Unity's order.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool selfActive = true;
        internal bool isAsset;
        /// <summary>
        /// A plain field with no range check in this stub, unlike Unity's layer property, which
        /// only accepts layers 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components) {
            this.name = name;
            isAsset = Engine.buildingAsset;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Transform t = rect ? new RectTransform() : new Transform();
            AttachComponent(t);
            Engine.Register(this);
            foreach (Type type in components) {
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy {
            get {
                for (Transform t = transform; t != null; t = t.parentTransform) {
                    if (!t.gameObject.selfActive) return false;
                }
                return !destroyed;
            }
        }

        public void SetActive(bool value) {
            if (selfActive == value) return;
            bool before = activeInHierarchy;
            selfActive = value;
            if (activeInHierarchy != before) Engine.ActivationChanged(this, !before);
        }

        internal void AttachComponent(Component c) {
            c.owner = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType) {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            c.OnAttached();
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) {
            foreach (Component c in components) {
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            List<T> found = new List<T>();
            foreach (Component c in ComponentsInChildren(typeof(T), includeInactive)) found.Add((T)(object)c);
            return found.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) {
            return ComponentsInChildren(type, includeInactive).ToArray();
        }

        internal List<Component> ComponentsInChildren(Type type, bool includeInactive) {
            List<Component> found = new List<Component>();
            Collect(this, type, includeInactive, found);
            return found;
        }

        private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found) {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components) {
                if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            }
            foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, type, includeInactive, found);
        }

        public T GetComponentInParent<T>() {
            for (Transform t = transform; t != null; t = t.parentTransform) {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        /// <summary>
        /// Names are compared whole here, so a name containing '/' matches only an object literally
        /// named that way; Unity's Find treats '/' as a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) {
            foreach (GameObject go in Engine.LiveObjects()) {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }
    }
}

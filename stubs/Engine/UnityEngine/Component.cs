// Stand-in for the Unity engine's Component and Behaviour: the link to the GameObject, component
// look-ups, and the enabled flag that calls OnEnable/OnDisable.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner == null ? null : owner.transform; } }

        /// <summary>
        /// A component with no owner keeps a name of its own here; in Unity every component belongs
        /// to a GameObject and always shares its name.
        /// </summary>
        internal override string GetName() { return owner == null ? base.GetName() : owner.name; }

        internal override void SetName(string value) {
            if (owner == null) base.SetName(value); else owner.name = value;
        }

        protected internal virtual void OnAttached() { }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) {
            return owner.GetComponentsInChildren(type, includeInactive);
        }

        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled {
            get { return isEnabled; }
            set {
                if (isEnabled == value) return;
                isEnabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && owner != null && owner.activeInHierarchy; } }
    }
}

// Not Unity API: the frame driver that the host (and the tests through it) use to play the part of the
// Unity player. It keeps the live objects, calls the MonoBehaviour messages in Unity's order, runs
// coroutines, invokes and end-of-frame destruction, builds the scenes and prefabs that the host registers,
// and clones hierarchies for Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> liveObjects = new List<GameObject>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        private static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static readonly List<Component> built = new List<Component>();
        private static int buildDepth;
        internal static bool buildingAsset;
        private static string pendingScene;
        private static int frame;

        /// <summary>Raised once a frame after every Update and before every LateUpdate (tweens, timers).</summary>
        public static event Action FrameUpdate;

        /// <summary>Raised by Reset so that stand-ins with static state clear it.</summary>
        public static event Action Resetting;

        public static void RegisterScene(string name, Action builder) { sceneBuilders[name] = builder; }

        public static void RegisterPrefab(string path, Func<GameObject> builder) { prefabBuilders[path] = builder; }

        /// <summary>Runs a function on the game thread at the start of the next frame (thread-safe).</summary>
        public static void Post(Action action) { posted.Enqueue(action); }

        private static int workInFlight;

        /// <summary>Work that runs off the game thread (a request) has started; EndWork posts its result.</summary>
        internal static void BeginWork() { Interlocked.Increment(ref workInFlight); }

        internal static void EndWork(Action result) {
            Post(result);
            Interlocked.Decrement(ref workInFlight);
        }

        /// <summary>Waits, in real time and at most timeout, until the work sent off the game thread has come back.</summary>
        public static void WaitForWork(TimeSpan timeout) {
            Stopwatch watch = Stopwatch.StartNew();
            while (Volatile.Read(ref workInFlight) > 0 && watch.Elapsed < timeout) Thread.Sleep(1);
        }

        /// <summary>All live objects of the scene, in creation order.</summary>
        public static IEnumerable<GameObject> LiveObjects() { return liveObjects.Where(go => !go.destroyed).ToArray(); }

        /// <summary>Loads a scene now: the current scene's objects are destroyed, then its builder runs.</summary>
        public static void LoadScene(string name) {
            Action builder;
            if (!sceneBuilders.TryGetValue(name, out builder)) throw new ArgumentException("No scene registered under " + name);
            foreach (GameObject go in LiveObjects()) {
                if (go.transform.parentTransform == null) DestroyNow(go);
            }
            Build(builder, false, true);
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void RunFrame(float dt) {
            frame++;
            Action action;
            while (posted.TryDequeue(out action)) Guard(action);
            Time.Advance(dt);
            Input.BeginFrame();
            foreach (MonoBehaviour mb in Behaviours()) {
                if (mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                object result = Call(mb, "Start");
                if (result is IEnumerator routine) StartCoroutine(mb, routine, null);
            }
            // FixedUpdate is sent exactly once a frame, before Update, however long the frame is.
            // Unity sends it on a fixed timestep, so it can run zero or several times in one
            // frame.
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "FixedUpdate");
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "Update");
            RunInvokes();
            RunCoroutines();
            Guard(() => { if (FrameUpdate != null) FrameUpdate(); });
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            foreach (KeyValuePair<Object, float> item in destroyQueue.ToArray()) {
                if (item.Value > Time.time) continue;
                destroyQueue.Remove(item);
                DestroyNow(item.Key);
            }
            Input.EndFrame();
            if (pendingScene != null) {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>Tells every live MonoBehaviour that the application pauses or resumes.</summary>
        public static void Pause(bool paused) {
            foreach (MonoBehaviour mb in Behaviours()) if (mb.awoken) Call(mb, "OnApplicationPause", paused);
        }

        /// <summary>Sets a touch for the next frame only.</summary>
        public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase) {
            Input.Queue(new Touch { fingerId = fingerId, position = position, phase = phase });
        }

        /// <summary>Destroys everything and clears every registry and clock, for a fresh start.</summary>
        public static void Reset() {
            foreach (GameObject go in liveObjects.ToArray()) MarkDestroyed(go);
            foreach (GameObject go in prefabs.Values) MarkDestroyed(go);
            liveObjects.Clear();
            sceneBuilders.Clear();
            prefabBuilders.Clear();
            prefabs.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            Action ignored;
            while (posted.TryDequeue(out ignored)) { }
            built.Clear();
            buildDepth = 0;
            buildingAsset = false;
            pendingScene = null;
            Time.Reset();
            Input.EndFrame();
            if (Resetting != null) Resetting();
        }

        private static void MarkDestroyed(GameObject go) {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        /// <summary>
        /// Behaviours are visited in the creation order of their GameObjects, then in component
        /// order on each object. Unity sets no such order between scripts unless an execution order
        /// is configured. The list is taken before the pass starts, so a behaviour added during a
        /// pass waits for the next one.
        /// </summary>
        private static IEnumerable<MonoBehaviour> Behaviours() {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in liveObjects.ToArray()) {
                if (go.destroyed) continue;
                foreach (Component c in go.components.ToArray()) {
                    if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
                }
            }
            foreach (MonoBehaviour mb in list) if (!mb.destroyed) yield return mb;
        }

        internal static IEnumerable<T> ActiveComponents<T>() where T : Component {
            foreach (GameObject go in LiveObjects()) {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray()) if (c is T t && !c.destroyed) yield return t;
            }
        }

        internal static void Register(GameObject go) {
            if (!go.isAsset) liveObjects.Add(go);
        }

        // ---- building scenes, prefabs and clones ----

        internal static GameObject LoadPrefab(string path) {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab) && !prefab.destroyed) return prefab;
            Func<GameObject> builder;
            if (!prefabBuilders.TryGetValue(path, out builder)) return null;
            Build(() => { prefab = builder(); }, true, true);
            prefab.name = path.Substring(path.LastIndexOf('/') + 1);
            prefabs[path] = prefab;
            return prefab;
        }

        private static void Build(Action builder, bool asset, bool fillPlaceholders) {
            bool wasAsset = buildingAsset;
            buildDepth++;
            buildingAsset = asset || wasAsset;
            List<Component> mine;
            try {
                int start = built.Count;
                builder();
                if (fillPlaceholders) {
                    for (int i = start; i < built.Count; i++) FillPlaceholders(built[i]);
                }
            } finally {
                buildDepth--;
                buildingAsset = wasAsset;
                mine = buildDepth == 0 ? built.ToList() : null;
                if (buildDepth == 0) built.Clear();
            }
            if (mine == null) return;
            foreach (Component c in mine) {
                if (c is MonoBehaviour mb && !mb.gameObject.isAsset) Awaken(mb);
            }
        }

        internal static void ComponentAdded(Component c) {
            // Inside a build, Awake and OnEnable wait until the outermost build ends. This way
            // every object, child and copied field of a scene, prefab or clone is in place before
            // any script wakes.
            if (buildDepth > 0) { built.Add(c); return; }
            if (c is MonoBehaviour mb && !c.gameObject.isAsset) Awaken(mb);
        }

        private static void Awaken(MonoBehaviour mb) {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy) {
                mb.enableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive) {
            if (buildDepth > 0 || go.isAsset) return;
            foreach (GameObject each in Hierarchy(go)) {
                if (each.activeInHierarchy != nowActive) continue;
                foreach (Component c in each.components.ToArray()) {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (nowActive) Awaken(mb);
                    else {
                        if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
                        StopCoroutines(mb, co => true);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b) {
            if (!(b is MonoBehaviour mb) || buildDepth > 0 || b.gameObject == null || b.gameObject.isAsset) return;
            if (!mb.awoken || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && !mb.enableCalled) { mb.enableCalled = true; Call(mb, "OnEnable"); }
            else if (!b.enabled && mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
        }

        private static List<GameObject> Hierarchy(GameObject root) {
            List<GameObject> all = new List<GameObject> { root };
            for (int i = 0; i < all.Count; i++) {
                foreach (Transform child in all[i].transform.children) all.Add(child.gameObject);
            }
            return all;
        }

        /// <summary>
        /// A null serialized field of an engine type gets a blank child object named after the field, as a
        /// prefab would give it; null serialized strings, arrays and lists become empty, as Unity deserializes them.
        /// </summary>
        private static void FillPlaceholders(Component c) {
            if (!(c is MonoBehaviour) || c.GetType().Assembly == typeof(Engine).Assembly) return;
            foreach (FieldInfo f in SerializedFields(c.GetType())) {
                if (f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
                else if (t.Assembly == typeof(Engine).Assembly && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) && !t.IsAbstract) {
                    bool rect = t == typeof(RectTransform) || c.transform is RectTransform;
                    GameObject child = rect ? new GameObject(f.Name, typeof(RectTransform)) : new GameObject(f.Name);
                    child.transform.SetParent(c.transform, false);
                    if (t == typeof(GameObject)) f.SetValue(c, child);
                    else if (typeof(Transform).IsAssignableFrom(t)) f.SetValue(c, child.transform);
                    else f.SetValue(c, child.AddComponent(t));
                }
            }
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type) {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
            }
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("The Object to instantiate is null or not a GameObject or Component.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = null;
            Build(() => {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map) {
                    if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
                }
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }, false, false);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.SetActive(source.activeSelf);
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1)) {
                if (c.destroyed) continue;
                Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachComponent(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children) {
                if (child.destroyed) continue;
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            // Components are reported after the whole tree exists, so their OnAttached sees the children.
            foreach (Component c in copy.components.Skip(1)) { c.OnAttached(); ComponentAdded(c); }
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
            bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType) {
                if (t == typeof(MonoBehaviour) || t == typeof(Behaviour)) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (t == typeof(Transform) && (f.Name == "parentTransform" || f.Name == "children")) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool serialized = !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
                    if (!engineType && !serialized) continue;
                    if (f.IsInitOnly && !engineType) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        private static object Remap(object value, Dictionary<Object, Object> map) {
            if (value is Object o) {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            // A UnityEvent on a clone starts with no listeners. Unity copies an event's persistent
            // listeners on Instantiate and leaves out only the listeners added at run time.
            if (value is UnityEventBase) return Activator.CreateInstance(value.GetType());
            if (value is Array array) {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Other values are copied as they are, so an instance of a plain serializable class is
            // shared by the original and the clone. Unity gives the clone its own copy of it.
            return value;
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t) {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
        }

        private static void DestroyNow(Object obj) {
            if (obj.destroyed) return;
            if (obj is GameObject go) {
                List<GameObject> all = Hierarchy(go);
                foreach (GameObject each in all) {
                    foreach (Component c in each.components.ToArray()) {
                        if (c is MonoBehaviour mb && mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
                    }
                }
                foreach (GameObject each in all) {
                    foreach (Component c in each.components.ToArray()) {
                        if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                    }
                }
                foreach (GameObject each in all) {
                    foreach (Component c in each.components) Forget(c);
                    each.destroyed = true;
                    liveObjects.Remove(each);
                }
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
            } else if (obj is Component comp) {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
                if (comp is MonoBehaviour mb) {
                    if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                Forget(comp);
                if (comp.gameObject != null) comp.gameObject.components.Remove(comp);
            } else {
                obj.destroyed = true;
            }
        }

        private static void Forget(Component c) {
            c.destroyed = true;
            if (c is MonoBehaviour mb) {
                StopCoroutines(mb, co => true);
                CancelInvokes(mb, null);
            }
        }

        // ---- messages ----

        private static MethodInfo FindMessage(Type type, string name, Type[] parameters) {
            string key = type.FullName + ":" + name + ":" + parameters.Length;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        internal static MethodInfo FindMethod(Type type, string name) {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name == name) return m;
                }
            }
            return null;
        }

        private static object Call(MonoBehaviour mb, string name, params object[] args) {
            Type[] types = args.Select(a => a.GetType()).ToArray();
            MethodInfo m = FindMessage(mb.GetType(), name, types);
            if (m == null) return null;
            return Invoke(m, mb, args.Length == 0 ? null : args);
        }

        private static object Invoke(MethodInfo m, object target, object[] args) {
            try {
                return m.Invoke(target, args);
            } catch (TargetInvocationException e) {
                LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static void Guard(Action action) {
            try { action(); } catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e) { Debug.LogError(e.ToString()); }

        // ---- invokes ----

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate) {
            invokes.Add(new InvokeCall { owner = owner, methodName = methodName, dueTime = Time.time + time, repeatRate = repeatRate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string methodName) {
            foreach (InvokeCall call in invokes.ToArray()) {
                if (call.owner == (object)owner && (methodName == null || call.methodName == methodName)) {
                    call.cancelled = true;
                    invokes.Remove(call);
                }
            }
        }

        private static void RunInvokes() {
            foreach (InvokeCall call in invokes.OrderBy(c => c.dueTime).ToArray()) {
                if (call.cancelled || call.dueTime > Time.time) continue;
                if (call.owner.destroyed) { invokes.Remove(call); continue; }
                if (call.repeatRate > 0f) call.dueTime += call.repeatRate; else invokes.Remove(call);
                MethodInfo m = FindMethod(call.owner.GetType(), call.methodName);
                if (m == null || m.GetParameters().Length > 0) {
                    Debug.LogError("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.methodName + " couldn't be called.");
                } else {
                    Invoke(m, call.owner, new object[0]);
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which) {
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.owner == (object)owner && which(co)) {
                    co.finished = true;
                    coroutines.Remove(co);
                }
            }
        }

        private static void RunCoroutines() {
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.finished) continue;
                if (co.waitingFor != null && !co.waitingFor.finished) continue;
                if (co.resumeFrame > frame || co.resumeAt > Time.time) continue;
                co.waitingFor = null;
                Advance(co);
            }
        }

        private static void Advance(Coroutine co) {
            while (!co.finished) {
                IEnumerator top = co.routines.Peek();
                bool moved;
                try {
                    moved = top.MoveNext();
                } catch (Exception e) {
                    LogException(e);
                    moved = false;
                    co.routines.Clear();
                }
                if (!moved) {
                    if (co.routines.Count > 0) co.routines.Pop();
                    if (co.routines.Count == 0) { co.finished = true; coroutines.Remove(co); }
                    continue;
                }
                object current = top.Current;
                // Any yielded value not handled below, null included, resumes in the coroutine
                // pass of the next frame, after Update. An end-of-frame wait, which Unity resumes
                // later in the same frame, therefore lasts until the next frame here.
                co.resumeFrame = frame + 1;
                co.resumeAt = 0f;
                if (current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
                else if (current is Coroutine other) { if (!other.finished) co.waitingFor = other; else continue; }
                else if (current is IEnumerator nested) { co.routines.Push(nested); continue; }
                return;
            }
        }
    }
}

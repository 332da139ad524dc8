// Stand-in for the Unity engine: Object (null semantics, Destroy, Instantiate), GameObject, Component, Behaviour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int lastId;
        [NonSerialized] internal string objName = "";
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private int id = --lastId;

        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;
        public override string ToString() => (object)this == null ? "null" : $"{name} ({GetType().FullName})";

        internal static bool Alive(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = !Alive(x), yn = !Alive(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);

        // Deferred to the end of the frame step, as the engine does.
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            if (t > 0f) EngineLoop.After(t, () => Destroy(obj));
            else if (!EngineLoop.pendingDestroy.Contains(obj)) EngineLoop.pendingDestroy.Add(obj);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so any live object is destroyed, whereas
        /// Unity refuses to destroy assets unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!Alive(obj)) return;
            switch (obj)
            {
                case GameObject go: go.DestroyNow(); break;
                case Transform: break; // a transform goes with its object only
                case Component c: c.DestroyNow(); break;
                default: obj.destroyed = true; break;
            }
        }
        /// <summary>
        /// Empty body in this stub, while Unity marks the object so that it survives the next scene
        /// load.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldSpace) where T : Object => Cloner.Instantiate(original, parent, worldSpace, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Instantiate(original, null, true, position, rotation);

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            GameObject.all.ToArray().Where(g => Alive(g) && (includeInactive || g.activeInHierarchy))
                .SelectMany(g => g.comps.Cast<Object>().Prepend(g)).OfType<T>().Where(Alive).ToArray();
    }

    public sealed class GameObject : Object
    {
        // Every live game object, in creation order: the frame step and the finders walk this.
        internal static readonly List<GameObject> all = new();
        [NonSerialized] internal readonly List<Component> comps = new();
        [NonSerialized] internal bool selfActive = true;
        [NonSerialized] private int layerIndex;
        [NonSerialized] private string tagName = "Untagged";

        public GameObject(string name) : this(name, null, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components) : this(name, null, components) { }
        internal GameObject(string name, Transform parent, Type[] components)
        {
            objName = name;
            bool rect = components != null && components.Contains(typeof(RectTransform));
            Attach(rect ? new RectTransform() : new Transform());
            all.Add(this);
            if (parent != null) transform.SetParent(parent, false);
            if (components != null)
                foreach (Type t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => comps.Count > 0 ? (Transform)comps[0] : null;
        /// <summary>
        /// Any int is stored here, unlike Unity, which accepts only layers 0 to 31.
        /// </summary>
        public int layer { get => layerIndex; set => layerIndex = value; }
        /// <summary>
        /// Any string is stored as the tag here, unlike Unity, which throws for a tag that is not
        /// defined.
        /// </summary>
        public string tag { get => tagName; set => tagName = value ?? "Untagged"; }
        public bool activeSelf => selfActive;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentT)
                    if (!t.go.selfActive || t.go.destroyed) return false;
                return !destroyed;
            }
        }
        public void SetActive(bool value)
        {
            if (selfActive == value || destroyed) return;
            selfActive = value;
            Lifecycle.Refresh(this);
        }

        internal void Attach(Component c) { c.go = this; comps.Add(c); }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.BecomeRect();
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Lifecycle.Refresh(this, false);
            return c;
        }

        public Component GetComponent(Type type) => comps.FirstOrDefault(c => type.IsInstanceOfType(c) && Alive(c));
        public T GetComponent<T>() { foreach (var c in comps) if (c is T t && Alive(c)) return t; return default; }
        public T[] GetComponents<T>() => comps.Where(Alive).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => Walk(includeInactive).SelectMany(g => g.comps).Where(Alive).OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Walk(includeInactive).SelectMany(g => g.comps).Where(Alive).OfType<T>().ToArray();

        // Depth first, this object first; inactive branches are skipped unless asked for.
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (destroyed || !includeInactive && !activeInHierarchy) yield break;
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                yield return g;
                var kids = g.transform.children;
                for (int i = kids.Count - 1; i >= 0; i--)
                    if (includeInactive || kids[i].go.selfActive) stack.Push(kids[i].go);
            }
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (GameObject g in Walk(true).Reverse().ToList())
            {
                bool active = g.activeInHierarchy;
                foreach (Component c in g.comps.ToList()) c.Teardown(active);
            }
            foreach (GameObject g in Walk(true).ToList())
            {
                g.destroyed = true;
                foreach (Component c in g.comps) c.destroyed = true;
                all.Remove(g);
            }
            transform.SetParent(null, false);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : objName; set { if (go != null) go.name = value; else objName = value; } }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        internal void DestroyNow()
        {
            Teardown(go != null && go.activeInHierarchy);
            go?.comps.Remove(this);
            destroyed = true;
        }
        // OnDisable/OnDestroy for scripts that were woken, as the engine does.
        internal void Teardown(bool active)
        {
            if (!(this is MonoBehaviour mb) || mb.destroyed) return;
            if (mb.enabledState) { mb.enabledState = false; Lifecycle.Call(mb, "OnDisable"); }
            if (mb.awoken) Lifecycle.Call(mb, "OnDestroy");
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (go != null && this is MonoBehaviour) Lifecycle.Refresh(go, false); }
        }
        public bool isActiveAndEnabled => m_Enabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, enabledState, started;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Only Awake is called here, while Unity also calls OnEnable on a newly created
            // ScriptableObject.
            Lifecycle.Call(so, "Awake");
            return so;
        }
    }
}

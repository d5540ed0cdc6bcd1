// Stand-in for the Unity engine (not Unity's code): objects, game objects and components, with
// Unity's "destroyed object equals null", deferred Destroy, Instantiate and scene content made on demand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Takes a single type only; Unity's attribute also has constructors for two and three
        /// types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class Object
    {
        string m_Name = "";
        internal bool destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            if (IsNull(x) || IsNull(y)) return IsNull(x) && IsNull(y);
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        /// <summary>Takes effect at the end of the frame, as Unity's does.</summary>
        public static void Destroy(Object obj) { if (!IsNull(obj)) Runtime.destroyQueue.Add(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            // A child object marks its root here, so its whole tree survives scene loads; Unity
            // warns and accepts only root objects.
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        /// <summary>Clones the original's whole tree; references inside the tree point at the copies.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Anything other than a GameObject or a component fails this cast, while Unity also
            // clones assets such as ScriptableObjects.
            GameObject src = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            Runtime.hold++;
            try
            {
                copy = CloneTree(src, map);
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform))
                        CopySerialized(from, (Component)pair.Value, map);
                copy.name = src.name + "(Clone)";
                copy.transform.SetParent(parent, false);
            }
            finally { Runtime.hold--; }
            Runtime.RefreshActive(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.m_active = src.m_active;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localEulerAngles = st.localEulerAngles;
            t.localScale = st.localScale;
            ((RectTransform)t).sizeDelta = ((RectTransform)st).sizeDelta;
            foreach (var comp in src.components)
            {
                if (comp is Transform) continue;
                var clone = (Component)Activator.CreateInstance(comp.GetType(), true);
                clone.m_gameObject = go;
                go.components.Add(clone);
                Runtime.Register(clone);
                map[comp] = clone;
            }
            foreach (Transform child in st)
                CloneTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        yield return f;
        }

        static void CopySerialized(Component from, Component to, Dictionary<Object, Object> map)
        {
            Func<object, object> remap = v => v is Object o && map.TryGetValue(o, out var n) ? n : v;
            foreach (var f in SerializedFields(from.GetType()))
            {
                // A nested serializable class or an array of non-Object elements is assigned by
                // reference, so clone and original share it; Unity gives the copy its own
                // instance.
                object v = f.GetValue(from);
                if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                {
                    var na = (Array)a.Clone();
                    for (int i = 0; i < na.Length; i++) na.SetValue(remap(na.GetValue(i)), i);
                    v = na;
                }
                else if (v is IList list && f.FieldType.IsGenericType)
                {
                    var nl = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (var item in list) nl.Add(remap(item));
                    v = nl;
                }
                f.SetValue(to, remap(v));
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_active = true;
        internal bool dontDestroy;
        readonly Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new RectTransform();
            m_Transform.m_gameObject = this;
            components.Add(m_Transform);
            Runtime.roots.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy { get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            Runtime.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds what [RequireComponent] names, then fills every null serialized field of a
        /// GameObject, Transform or component type with a new child named after the field.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (Find(req.m_Type0) == null) AddComponent(req.m_Type0);
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.m_gameObject = this;
            components.Add(comp);
            Runtime.Register(comp);
            // Unity leaves these fields null; the filling set stops the recursion when a type's
            // field needs that same type again.
            if (!filling.Contains(type))
            {
                filling.Add(type);
                try { FillFields(comp); } finally { filling.Remove(type); }
            }
            Runtime.RefreshActive(this);
            return comp;
        }

        static readonly HashSet<Type> filling = new HashSet<Type>();

        void FillFields(Component comp)
        {
            foreach (var f in SerializedFields(comp.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(comp) is Object o && o) continue;
                if (filling.Contains(t)) continue;
                if (t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform))
                {
                    var child = new GameObject(f.Name);
                    child.transform.SetParent(transform, false);
                    f.SetValue(comp, t == typeof(GameObject) ? (object)child : child.transform);
                }
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    var child = new GameObject(f.Name);
                    child.transform.SetParent(transform, false);
                    f.SetValue(comp, child.AddComponent(t));
                }
            }
        }

        internal Component Find(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>A missing component of a concrete type is made, as the scene would hold it.</summary>
        public Component GetComponent(Type type)
        {
            Component c = Find(type);
            // Unity returns null for a missing component and never adds one; in this stub null
            // comes only for abstract, interface or non-component types.
            if (c == null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                c = AddComponent(type);
            return c;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public bool TryGetComponent<T>(out T component) { component = (T)(object)Find(typeof(T)); return component != null; }
        public T[] GetComponents<T>() { return components.FindAll(c => !c.destroyed && c is T).ConvertAll(c => (T)(object)c).ToArray(); }

        /// <summary>Active objects only, searched by name (or a path "a/b") through every scene root.</summary>
        public static GameObject Find(string name)
        {
            foreach (var root in Runtime.roots.ToArray())
            {
                var go = FindActive(root, name);
                if (go != null) return go;
            }
            return null;
        }

        static GameObject FindActive(GameObject go, string name)
        {
            if (!go.activeInHierarchy || go.destroyed) return null;
            if (go.name == name) return go;
            if (name.Contains("/") && go.transform.FindExisting(name) is Transform t && t.gameObject.activeInHierarchy) return t.gameObject;
            foreach (Transform child in go.transform)
            {
                var found = FindActive(child.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        /// <summary>This object's and its active children's components of type T, depth first.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>(gameObject.GetComponents<T>());
            foreach (Transform child in transform)
                if (child.gameObject.activeInHierarchy) found.AddRange(child.GetComponentsInChildren<T>());
            return found.ToArray();
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; Runtime.RefreshActive(gameObject); }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine); }
        public void StopAllCoroutines() { Runtime.StopCoroutines(this); }
    }
}

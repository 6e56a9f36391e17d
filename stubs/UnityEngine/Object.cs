// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Mimics Unity's object model: Object's == and bool conversion treat destroyed objects as
    /// null, and GameObjects own components and a Transform. Instantiation, destruction,
    /// activation, component adding and messages are handed to World.
    /// </summary>
    public class Object
    {
        static int _nextId;
        internal int id = ++_nextId;
        internal bool destroyed;
        string _name = "";

        public string name
        {
            get { return this is Component c && (object)c.gameObject != null ? c.gameObject.name : _name; }
            set { if (this is Component c && (object)c.gameObject != null) c.gameObject.name = value; else _name = value; }
        }

        internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !Alive(a), bNull = !Alive(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return World.Instantiate(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return World.Instantiate(original, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)World.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)World.Instantiate(original, parent); }
        public static void Destroy(Object obj) { World.Destroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of the object's hierarchy; Unity applies DontDestroyOnLoad only to
            // root objects and warns otherwise.
            if (go != null) go.transform.Root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in World.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is T t && !c.destroyed) return t;
            }
            return null;
        }

        internal Object ShallowClone()
        {
            var o = (Object)MemberwiseClone();
            o.id = ++_nextId;
            return o;
        }
    }

    public enum PrimitiveType { Sphere = 0 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool isPrefab;
        internal bool dontDestroy, dying;

        public GameObject(string name)
        {
            this.name = name;
            isPrefab = World.prefabDepth > 0;
            _transform = new Transform();
            World.Attach(this, _transform);
            World.Register(this);
        }

        public Transform transform { get { return _transform; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy { get { return !isPrefab && !destroyed && activeChain; } }

        internal bool activeChain
        {
            get
            {
                for (var t = _transform; t != null; t = t._parent)
                    if (!t.gameObject._activeSelf || t.gameObject.dying) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            World.Sync(this);
        }

        public T AddComponent<T>() where T : Component { return (T)World.AddComponent(this, typeof(T)); }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(_transform, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            var go = t.gameObject;
            if (!includeInactive && !go.activeChain) return;
            foreach (var c in go.components)
                if (c is T x) list.Add(x);
            foreach (var child in t._children)
                Collect(child, includeInactive, list);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in World.objects)
                if (!go.destroyed && go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // Gets no MeshFilter, unlike Unity's primitives, which also carry one.
            go.AddComponent<SphereCollider>();
            go.AddComponent<MeshRenderer>().materials = new[] { new Material() };
            return go;
        }

        // Calls the named method on every script of this object, with the value when it takes one.
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                var m = World.FindMethod(mb.GetType(), methodName);
                if (m == null) continue;
                received = true;
                World.Invoke(mb, m, value);
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject?._transform; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool awoken, onEnableSent, started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                World.SyncBehaviour(this);
            }
        }

        /// <summary>
        /// Internal here, while Unity's isActiveAndEnabled is public.
        /// </summary>
        internal bool isActiveAndEnabled { get { return onEnableSent && !destroyed; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine); }
        public void StopCoroutine(IEnumerator routine) { World.StopCoroutine(this, routine); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute { }

    /// <summary>
    /// The header, tooltip and range arguments are dropped here; Unity's attributes keep them in
    /// public fields.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }

    /// <summary>
    /// Takes one type here; Unity's RequireComponent also has constructors for two and three types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

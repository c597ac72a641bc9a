// Stand-in for UnityEngine.GameObject: a named, layered, tagged holder of components with a Transform,
// active or not; Find by name or path; SendMessage/BroadcastMessage by reflection.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab, keep, _active = true;
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and reports an error for
        /// others.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string can be set here, while Unity throws when the tag is not defined in its tag
        /// manager.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            Engine.all.Add(this);
            if (withTransform) Attach(new Transform());
        }

        internal void Attach(Component c)
        {
            if (c is Transform t)
            {
                if (transform != null) { t.TakeOver(transform); components[0] = t; }
                else components.Insert(0, t);
                transform = t;
            }
            else components.Add(c);
            c.gameObject = this;
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>Adds a component (a Transform subtype replaces the Transform), first the ones it requires; Awake/OnEnable run if active.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is MonoBehaviour) Cloner.Defaults(c, type, 0);
            Attach(c);
            if (c is MonoBehaviour mb) Engine.Sync(mb);
            return c;
        }

        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (_active == value) return;
            _active = value;
            Engine.SyncTree(this);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;
        public T[] GetComponents<T>() => Collect<T>(false, false, true).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var l = Collect<T>(true, includeInactive, false);
            return l.Count > 0 ? l[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(true, includeInactive, true).ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent(typeof(T)) is T t ? t : default;
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.GetComponent(type) is Component c) return c;
            return null;
        }
        List<T> Collect<T>(bool children, bool includeInactive, bool all, List<T> into = null)
        {
            into ??= new List<T>();
            if (!children || includeInactive || activeInHierarchy)
                foreach (var c in components) if (c is T t) { into.Add(t); if (!all) return into; }
            if (children)
                foreach (var ch in transform.children)
                {
                    ch.gameObject.Collect(true, includeInactive, all, into);
                    if (!all && into.Count > 0) break;
                }
            return into;
        }

        /// <summary>The first active scene object with this name; "a/b" matches by path, a leading '/' from a root.</summary>
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = name.TrimStart('/').Split('/');
            foreach (var go in Engine.Objects())
            {
                if (!go.activeInHierarchy) continue;
                var t = go.transform;
                int i = parts.Length - 1;
                for (; i >= 0 && t != null && t.gameObject.name == parts[i]; i--) t = t.parent;
                if (i < 0 && (!rooted || t == null)) return go;
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Message(methodName, value, options, false);
        public void SendMessage(string methodName, SendMessageOptions options) => Message(methodName, null, options, false);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Message(methodName, value, options, true);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => Message(methodName, null, options, true);
        void Message(string method, object value, SendMessageOptions options, bool broadcast)
        {
            bool got = false;
            foreach (var mb in Collect<MonoBehaviour>(broadcast, false, true))
                if (mb.gameObject.activeInHierarchy) got |= Engine.Send(mb, method, value, value == null ? 0 : 1);
            if (!got && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver!");
        }
    }
}

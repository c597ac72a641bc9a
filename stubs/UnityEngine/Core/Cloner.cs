// Object.Instantiate of the engine stand-in: clones a GameObject tree with its components' field values
// (a script's public fields as Unity serializes them; every field of an engine holder), references to
// objects inside the tree pointing at the clones, then Awake/OnEnable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
namespace UnityEngine
{
    static class Cloner
    {
        static readonly HashSet<Type> core = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = Tree(src, map);
            foreach (var kv in map)
                if (kv.Key is Component c) Copy(c, (Component)kv.Value, map);
            var t = root.transform;
            t.localPosition = position ?? src.transform.position;
            t.localRotation = position.HasValue ? rotation : src.transform.rotation;
            root.name = src.name + "(Clone)";
            Engine.SyncTree(root);
            return map[original];
        }

        static GameObject Tree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { layer = src.layer, tag = src.tag, _active = src._active };
            map[src] = go;
            foreach (var c in src.components)
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
            }
            foreach (var ch in src.transform.children) Tree(ch.gameObject, map).transform.SetParentRaw(go.transform);
            return go;
        }

        static void Copy(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Transform ft) ((Transform)to).CopyLocal(ft);
            if (from is Behaviour fb) ((Behaviour)to)._enabled = fb._enabled;
            for (var t = from.GetType(); !core.Contains(t); t = t.BaseType) Fields(t, from, to, map, 0);
        }

        static void Fields(Type t, object from, object to, Dictionary<Object, Object> map, int depth)
        {
            bool engine = t.Assembly == typeof(Object).Assembly;
            // Only public fields of script classes are copied here, so a private field marked
            // [SerializeField] keeps its initial value in the clone, unlike Unity, whose
            // Instantiate copies such fields too.
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (engine || f.IsPublic) && Value(f.GetValue(from), map, engine, depth, out var v))
                    f.SetValue(to, v);
        }

        /// <summary>What a scene load gives a script's serialized fields that are left null: empty strings, arrays and lists, new events, curves and [Serializable] objects.</summary>
        internal static void Defaults(object o, Type t, int depth)
        {
            for (; t != null && t != typeof(object) && !core.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && f.GetValue(o) == null && Blank(f.FieldType, depth) is object v)
                        f.SetValue(o, v);
        }

        static object Blank(Type type, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || depth >= 8 || type.GetConstructor(Type.EmptyTypes) == null) return null;
            bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            if (!list && !typeof(UnityEvent).IsAssignableFrom(type) && type != typeof(AnimationCurve)
                && !(type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace?.StartsWith("System") != true)) return null;
            var n = Activator.CreateInstance(type);
            if (!list) Defaults(n, type, depth + 1);
            return n;
        }

        /// <summary>The clone's value for a field value; false leaves the clone's own initial value.</summary>
        static bool Value(object v, Dictionary<Object, Object> map, bool engine, int depth, out object r)
        {
            r = v;
            // Every value-type field is copied as it stands, including a custom struct without
            // [Serializable], which Unity does not serialize and so leaves at its initial value in
            // the clone.
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) r = m; return true; }
            var type = v.GetType();
            if (v is UnityEvent e)
            {
                var n = (UnityEvent)Activator.CreateInstance(type);
                foreach (var d in e.calls)
                    n.calls.Add(d.Target is Object target && map.TryGetValue(target, out var to) ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), to, d.Method) : d);
                r = n;
                return true;
            }
            if (v is Array a && a.Rank == 1)
            {
                if (type.GetElementType().IsValueType) { r = a.Clone(); return true; }
                var n = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (Value(a.GetValue(i), map, engine, depth, out var x)) n.SetValue(x, i);
                r = n;
                return true;
            }
            if (v is IList l && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(type);
                foreach (var item in l) n.Add(Value(item, map, engine, depth, out var x) ? x : null);
                r = n;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && type.Namespace?.StartsWith("System") != true && depth < 8)
            {
                var n = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                for (var bt = type; bt != typeof(object); bt = bt.BaseType) Fields(bt, v, n, map, depth + 1);
                r = n;
                return true;
            }
            return engine;
        }
    }
}

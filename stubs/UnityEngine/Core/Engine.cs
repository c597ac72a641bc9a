// The engine runtime of the stand-in (not a Unity type): the frame loop, messages by reflection in Unity's
// order, coroutines, end-of-frame destruction, scene loading, prefab templates. Used by the host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, float t)> pendingDestroy = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<string> levels = new List<string>();
        static readonly Dictionary<(Type, string, int), (MethodInfo, int)> methods = new Dictionary<(Type, string, int), (MethodInfo, int)>();
        static int holding;
        internal static string pendingScene;

        /// <summary>Builds the named scene's objects; called when a scene load takes effect.</summary>
        public static Action<string> SceneBuilder;
        public static Action<string> Log = Console.WriteLine;
        public static string sceneName = "";
        public static bool quitRequested;

        /// <summary>The live scene objects (not prefab templates), active or not, in creation order.</summary>
        public static IEnumerable<GameObject> Objects()
        {
            for (int i = 0; i < all.Count; i++)
                if (!all[i].destroyed && !all[i].prefab) yield return all[i];
        }

        /// <summary>Runs one frame: scene load, Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, destruction, input.</summary>
        public static void Frame()
        {
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadScene(s); }
            Time.Advance();
            for (bool again = true; again;)
            {
                again = false;
                for (int i = 0; i < behaviours.Count; i++)
                {
                    var mb = behaviours[i];
                    if (!mb.live || mb.started) continue;
                    mb.started = again = true;
                    Call(mb, "Start", null, 0, out var r);
                    if (r is IEnumerator e) StartCoroutine(mb, e, "Start");
                }
            }
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixed = true;
                Pass("FixedUpdate");
                Physics.Simulate();
                Time.inFixed = false;
            }
            Pass("Update");
            RunCoroutines(false);
            Pass("LateUpdate");
            RunCoroutines(true);
            for (var due = pendingDestroy.FindAll(p => p.t <= Time.time); due.Count > 0; due = pendingDestroy.FindAll(p => p.t <= Time.time))
            {
                pendingDestroy.RemoveAll(p => p.t <= Time.time);
                foreach (var p in due) DestroyNow(p.obj);
            }
            Cleanup();
            Input.Advance();
        }

        static readonly List<MonoBehaviour> passing = new List<MonoBehaviour>();
        /// <summary>Sends the message to the behaviours live when the pass begins: one enabled during it joins from the next pass.</summary>
        static void Pass(string message)
        {
            passing.Clear();
            foreach (var mb in behaviours) if (mb.live && mb.started) passing.Add(mb);
            foreach (var mb in passing) if (mb.live) Send(mb, message);
        }

        /// <summary>Runs build with Awake/OnEnable held back, then sends them to the held components in creation order.</summary>
        public static void Build(Action build)
        {
            holding++;
            try { build(); }
            finally { holding--; }
            if (holding == 0)
                for (int i = 0; i < behaviours.Count; i++) Sync(behaviours[i]);
        }

        /// <summary>Makes a GameObject tree an asset template: out of the scene, silent, kept through scene loads.</summary>
        public static void MakePrefab(GameObject go)
        {
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.prefab = true;
                foreach (var mb in t.GetComponents<MonoBehaviour>()) { mb.live = false; StopCoroutines(mb, null); }
            }
            go.transform.SetParent(null);
        }

        /// <summary>Destroys the scene (all but DontDestroyOnLoad objects), builds the named one, sends OnLevelWasLoaded.</summary>
        public static void LoadScene(string name)
        {
            Log("Loading scene " + name);
            foreach (var go in new List<GameObject>(Objects()))
                if (go.transform.parent == null && !go.keep) DestroyNow(go);
            Cleanup();
            sceneName = name;
            Time.levelStart = Time.now;
            if (!levels.Contains(name)) levels.Add(name);
            Build(() => SceneBuilder?.Invoke(name));
            for (int i = 0; i < behaviours.Count; i++)
            {
                var mb = behaviours[i];
                // The argument here is the scene's place in the order of first loads (the first
                // scene ever loaded gives 0), unlike Unity, which passes the scene's build index.
                if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnLevelWasLoaded", levels.IndexOf(name), 1);
            }
        }

        /// <summary>Destroys everything (prefabs too) and resets time, input, resources, preferences cache and the scene.</summary>
        public static void Reset()
        {
            foreach (var go in all.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            all.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroy.Clear(); levels.Clear();
            holding = 0; pendingScene = null; sceneName = ""; quitRequested = false;
            Time.Reset(); Input.Reset(); Resources.Reset(); PlayerPrefs.Reset();
        }

        static void Cleanup()
        {
            all.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is Transform) { Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject."); return; }
            var go = o as GameObject;
            var list = go != null ? go.GetComponentsInChildren<MonoBehaviour>(true) : o is MonoBehaviour m ? new[] { m } : new MonoBehaviour[0];
            foreach (var mb in list) if (mb.live) { mb.live = false; Send(mb, "OnDisable"); }
            foreach (var mb in list) if (mb.awoken) Send(mb, "OnDestroy");
            if (go == null)
            {
                o.destroyed = true;
                if (o is Component c) c.gameObject.components.Remove(c);
                return;
            }
            go.transform.SetParentRaw(null);
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.destroyed = true;
                foreach (var c in t.gameObject.components) c.destroyed = true;
            }
        }

        /// <summary>Brings a MonoBehaviour's state in line with its object: Awake once active, OnEnable/OnDisable as it goes live or not.</summary>
        internal static void Sync(MonoBehaviour mb)
        {
            if (holding > 0 || mb.destroyed || mb.gameObject.prefab) return;
            bool active = mb.gameObject.activeInHierarchy;
            if (!active) StopCoroutines(mb, null);
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                active = !mb.destroyed && mb.gameObject.activeInHierarchy;
            }
            bool on = active && mb.enabled;
            if (on == mb.live) return;
            mb.live = on;
            Send(mb, on ? "OnEnable" : "OnDisable");
        }
        internal static void SyncTree(GameObject go)
        {
            if (holding > 0) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) Sync(mb);
            foreach (var ch in go.transform.children.ToArray()) SyncTree(ch.gameObject);
        }

        internal static bool Send(MonoBehaviour mb, string name, object arg = null, int argc = 0) => Call(mb, name, arg, argc, out _);
        /// <summary>Calls the named method of the script (any access; one taking argc parameters, else none); exceptions are logged.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg, int argc, out object result)
        {
            result = null;
            var key = (mb.GetType(), name, argc);
            if (!methods.TryGetValue(key, out var m)) methods[key] = m = FindMethod(key.Item1, name, argc);
            if (m.Item1 == null) return false;
            try { result = m.Item1.Invoke(mb, m.Item2 == 0 ? null : new[] { arg }); }
            catch (Exception e) { Debug.LogError((e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).ToString()); }
            return true;
        }
        static (MethodInfo, int) FindMethod(Type t, string name, int argc)
        {
            MethodInfo none = null;
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethod) continue;
                    int n = m.GetParameters().Length;
                    if (n == argc) return (m, n);
                    if (n == 0) none ??= m;
                }
            return (none, 0);
        }

        internal static bool CanRunCoroutine(MonoBehaviour mb)
        {
            if (mb.gameObject.activeInHierarchy) return true;
            Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
            return false;
        }
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null || !CanRunCoroutine(mb)) return null;
            var co = new Coroutine { owner = mb, routine = routine, method = method };
            coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (var co in coroutines)
                if (ReferenceEquals(co.owner, mb) && (which == null || which(co))) co.done = true;
        }
        /// <summary>Advances a coroutine to its next yield and records what it waits for.</summary>
        static void Step(Coroutine co)
        {
            object cur;
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; if (co.waiter != null && !co.waiter.done) Step(co.waiter); return; }
                cur = co.routine.Current;
            }
            catch (Exception e) { Debug.LogError(e.ToString()); co.done = true; return; }
            co.frame = Time.frameCount;
            if (cur is IEnumerator nested) cur = StartCoroutine(co.owner, nested, null);
            if (cur is WaitForSeconds w) co.resumeAt = Time.now + w.seconds;
            if (cur is Coroutine c) { if (c.done) cur = null; else c.waiter = co; }
            co.wait = cur;
        }
        static void RunCoroutines(bool endOfFrame)
        {
            for (int i = 0; i < coroutines.Count; i++)
            {
                var co = coroutines[i];
                if (co.done) continue;
                if (!co.owner) { co.done = true; continue; }
                bool ready = co.wait switch
                {
                    WaitForEndOfFrame => endOfFrame,
                    Coroutine => false,
                    WaitForSeconds => !endOfFrame && co.frame < Time.frameCount && Time.now >= co.resumeAt - 1e-6,
                    _ => !endOfFrame && co.frame < Time.frameCount,
                };
                if (ready) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }
}

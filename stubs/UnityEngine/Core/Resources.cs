// Stand-in for UnityEngine.Resources and TextAsset: text assets are the files under
// <AppContext.BaseDirectory>/Resources (any extension); the host registers templates by path; other asset
// types load as blank placeholders of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }
        public byte[] bytes { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> blanks = new Dictionary<(string, Type), Object>();
        static Dictionary<string, string> files;

        static string Key(string path) => path.Replace('\\', '/').Trim('/').ToLowerInvariant();
        /// <summary>Resource paths (lower case, no extension) to the files under the Resources folder.</summary>
        static Dictionary<string, string> Files
        {
            get
            {
                if (files != null) return files;
                files = new Dictionary<string, string>();
                var root = Path.Combine(AppContext.BaseDirectory, "Resources");
                if (Directory.Exists(root))
                    foreach (var f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                    {
                        var rel = Path.GetRelativePath(root, f).Replace('\\', '/');
                        int dot = rel.LastIndexOf('.');
                        files.TryAdd(Key(dot > rel.LastIndexOf('/') ? rel.Substring(0, dot) : rel), f);
                    }
                return files;
            }
        }

        public static void Register(string path, Object asset) => assets[Key(path)] = asset;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            var key = Key(path);
            if (assets.TryGetValue(key, out var a) && type.IsInstanceOfType(a)) return a;
            // Any file under the Resources folder loads as a TextAsset here, whatever its
            // extension, while Unity turns only its text and binary formats into TextAssets.
            if (type.IsAssignableFrom(typeof(TextAsset)) && Files.TryGetValue(key, out var f))
                return assets[key] = new TextAsset { name = Path.GetFileName(key), bytes = File.ReadAllBytes(f) };
            if (type.IsAbstract || type == typeof(Object) || type == typeof(TextAsset) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
            // Where Unity gives null for a path with no asset, this stub makes and caches a blank
            // instance of the asked type for any concrete non-component type it can construct,
            // named after the last path segment.
            if (!blanks.TryGetValue((key, type), out var b))
                try { blanks[(key, type)] = b = (Object)Activator.CreateInstance(type, true); b.name = Path.GetFileName(key); }
                catch (MissingMethodException) { }
            return b;
        }
        /// <summary>The assets of the type at the path or in the folder (and its subfolders), in path order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var key = Key(path);
            var keys = new SortedSet<string>(StringComparer.Ordinal);
            foreach (var k in assets.Keys) if (Under(k, key)) keys.Add(k);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset))) foreach (var k in Files.Keys) if (Under(k, key)) keys.Add(k);
            var found = new List<T>();
            foreach (var k in keys) if (Load(k, typeof(T)) is T t) found.Add(t);
            return found.ToArray();
        }
        static bool Under(string k, string folder) => folder == "" || k == folder || k.StartsWith(folder + "/");
        internal static void Reset() { assets.Clear(); blanks.Clear(); }
    }
}

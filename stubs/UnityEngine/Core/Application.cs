// Stand-ins for UnityEngine's Application, SceneManager and PlayerPrefs. Data lives under the folder named by
// the environment variable GAME_DATA_PATH (else <LocalApplicationData>/voxel-game): saves/ and prefs.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// This stub always returns false, whereas Unity returns true when running inside the
        /// editor.
        /// </summary>
        public static bool isEditor => false;
        public static bool isWebPlayer => false;
        internal static string dataRoot => Environment.GetEnvironmentVariable("GAME_DATA_PATH") is string s && s != ""
            ? s : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "voxel-game");
        /// <summary>
        /// This stub returns a saves folder under dataRoot and creates it whenever the property is
        /// read. Unity's persistentDataPath is a per-platform folder.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(dataRoot, "saves")).FullName;
        /// <summary>Loads the scene after the current frame.</summary>
        public static void LoadLevel(string name) => Engine.pendingScene = name;
        public static void Quit() { Engine.quitRequested = true; PlayerPrefs.Save(); }
    }

    /// <summary>Preferences kept in memory, written to prefs.txt (JSON) on Save and on quit.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedFrom;
        static string file => Path.Combine(Application.dataRoot, "prefs.txt");
        static Dictionary<string, object> P
        {
            get
            {
                if (prefs != null && loadedFrom == file) return prefs;
                prefs = new Dictionary<string, object>();
                loadedFrom = file;
                if (File.Exists(file))
                    foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                        prefs[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? kv.Value.GetInt32() : kv.Value.GetString();
                return prefs;
            }
        }
        public static int GetInt(string key, int defaultValue = 0) => P.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => P[key] = value;
        public static string GetString(string key, string defaultValue = "") => P.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => P[key] = value;
        public static bool HasKey(string key) => P.ContainsKey(key);
        public static void DeleteAll() => P.Clear();
        public static void Save()
        {
            var p = P;
            Directory.CreateDirectory(Application.dataRoot);
            File.WriteAllText(file, JsonSerializer.Serialize(p));
        }
        internal static void Reset() => prefs = null;
    }
}
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Application.LoadLevel(sceneName);
    }
}

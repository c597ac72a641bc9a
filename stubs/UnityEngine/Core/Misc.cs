// Stand-ins for small UnityEngine types: Debug (prints through Engine.Log, thread-safe; drawing does nothing),
// Screen, Resolution, Cursor, QualitySettings, inspector attributes, UnityException, UnityEvent.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    public static class Debug
    {
        static readonly object sync = new object();
        static void Print(string line) { lock (sync) Engine.Log?.Invoke(line); }
        public static void Log(object message) => Print(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Print("Warning: " + message);
        public static void LogError(object message) => Print("Error: " + message);
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which shows the ray in the Scene view while
        /// gizmos are on.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public struct Resolution { public int width, height; }
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// In this stub this always matches width and height, while Unity reports the display's
        /// resolution, which can differ from the window's size.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        /// <summary>
        /// Always these two fixed modes here, unlike Unity, which lists the modes the monitor
        /// supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }
    public static class QualitySettings { public static int vSyncCount { get; set; } }

    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public class HideInInspector : Attribute { }
    public class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    /// <summary>AddComponent adds the required component first when it is missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public readonly Type type; public RequireComponent(Type type) { this.type = type; } }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }
}
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    /// <summary>Listeners added in code (the host adds the scene's persistent ones the same way) run on Invoke.</summary>
    public class UnityEvent
    {
        internal List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }
}

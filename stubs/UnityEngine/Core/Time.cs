// Stand-in for UnityEngine.Time: each frame advances scaled time by 0.02 s x timeScale and unscaled time by
// 0.02 s (deterministic); fixed steps of fixedDeltaTime are owed by scaled time. Safe to read from any thread.
namespace UnityEngine
{
    public static class Time
    {
        const float FrameStep = 0.02f;
        internal static double now, unscaledNow, fixedNow, levelStart;
        internal static bool inFixed;
        static float delta;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float time => (float)now;
        /// <summary>The scaled step of this frame (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float smoothDeltaTime => deltaTime;
        public static float unscaledDeltaTime => FrameStep;
        public static float unscaledTime => (float)unscaledNow;
        public static float realtimeSinceStartup => (float)unscaledNow;
        public static float timeSinceLevelLoad => (float)(now - levelStart);
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            delta = FrameStep * timeScale;
            now += delta;
            unscaledNow += FrameStep;
            frameCount++;
        }
        internal static void Reset()
        {
            now = unscaledNow = fixedNow = levelStart = 0;
            delta = 0; inFixed = false; timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }
}

// Stand-in for UnityEngine's AnimationCurve and Keyframe: keys joined by cubic Hermite segments, clamped outside.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    /// <summary>One key of a curve: time, value and the slopes in and out.</summary>
    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>Curve of keys sorted by time.</summary>
    [Serializable]
    public class AnimationCurve
    {
        readonly List<Keyframe> k = new List<Keyframe>();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { foreach (var key in keys) Insert(key); }

        public int length => k.Count;

        int Insert(Keyframe key)
        {
            int i = 0;
            while (i < k.Count && k[i].time < key.time) i++;
            if (i < k.Count && k[i].time == key.time) return -1;
            k.Insert(i, key);
            return i;
        }

        /// Adds a key with smooth slopes (its own and its neighbours'); -1 if a key already has that time.
        public int AddKey(float time, float value)
        {
            int i = Insert(new Keyframe(time, value));
            if (i < 0) return -1;
            for (int j = Math.Max(0, i - 1); j <= Math.Min(k.Count - 1, i + 1); j++) Smooth(j);
            return i;
        }

        // Slope through the neighbours; flat at the first and last key.
        void Smooth(int i)
        {
            Keyframe key = k[i];
            float s = 0f;
            if (i > 0 && i < k.Count - 1) s = (k[i + 1].value - k[i - 1].value) / (k[i + 1].time - k[i - 1].time);
            key.inTangent = key.outTangent = s;
            k[i] = key;
        }

        /// Value at time t; the end values hold before the first key and after the last.
        public float Evaluate(float t)
        {
            int n = k.Count;
            if (n == 0) return 0f;
            if (t <= k[0].time) return k[0].value;
            if (t >= k[n - 1].time) return k[n - 1].value;
            int i = 0;
            while (k[i + 1].time < t) i++;
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time, u = (t - a.time) / dt, u2 = u * u, u3 = u2 * u;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            return (2f * u3 - 3f * u2 + 1f) * a.value + (u3 - 2f * u2 + u) * dt * a.outTangent
                 + (-2f * u3 + 3f * u2) * b.value + (u3 - u2) * dt * b.inTangent;
        }
    }
}

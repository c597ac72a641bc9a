// Stand-in for UnityEngine's Random: one global xorshift128 generator with a settable seed, locked for worker threads.
using System;
namespace UnityEngine
{
    /// <summary>Global seeded random numbers.</summary>
    public static class Random
    {
        static readonly object gate = new object();
        static int seedValue;
        static uint s0, s1, s2, s3;
        static Random() { seed = Environment.TickCount; }

        /// Setting it restarts the sequence; the same seed gives the same numbers.
        public static int seed
        {
            get { lock (gate) return seedValue; }
            set
            {
                lock (gate)
                {
                    seedValue = value;
                    ulong z = (uint)value;
                    s0 = Mix(ref z); s1 = Mix(ref z); s2 = Mix(ref z); s3 = Mix(ref z);
                    if ((s0 | s1 | s2 | s3) == 0) s0 = 1;
                }
            }
        }
        static uint Mix(ref ulong z)
        {
            z += 0x9E3779B97F4A7C15UL;
            ulong x = z;
            x = (x ^ (x >> 30)) * 0xBF58476D1CE4E5B9UL;
            x = (x ^ (x >> 27)) * 0x94D049BB133111EBUL;
            return (uint)((x ^ (x >> 31)) >> 16);
        }
        static uint Next()
        {
            lock (gate)
            {
                uint t = s0 ^ (s0 << 11);
                s0 = s1; s1 = s2; s2 = s3;
                s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
                return s3;
            }
        }

        /// 0..1, both ends included.
        public static float value => (float)(Next() / (double)uint.MaxValue);
        /// min..max, both ends included.
        public static float Range(float min, float max) => min + (max - min) * value;
        /// min..max-1; min when max equals min.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long span = (long)max - min;
            return span > 0 ? (int)(min + Next() % span) : (int)(min - Next() % -span);
        }
        /// A point inside the sphere of radius 1.
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }
    }
}

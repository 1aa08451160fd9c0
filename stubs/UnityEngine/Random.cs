// Stand-in for UnityEngine.Random (Unity engine): a seedable xorshift128 generator; its State round-trips through Newtonsoft.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static partial class Random
    {
        [Serializable, JsonObject(MemberSerialization.Fields)]
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        private static State _s;

        static Random() { InitState(Environment.TickCount); }

        public static State state { get => _s; set => _s = value; }

        public static void InitState(int seed)
        {
            uint s = (uint)seed;
            _s.s0 = s;
            _s.s1 = s = s * 1812433253u + 1u;
            _s.s2 = s = s * 1812433253u + 1u;
            _s.s3 = s * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = _s.s0 ^ (_s.s0 << 11);
            _s.s0 = _s.s1; _s.s1 = _s.s2; _s.s2 = _s.s3;
            return _s.s3 = _s.s3 ^ (_s.s3 >> 19) ^ t ^ (t >> 8);
        }

        /// <summary>0..1, both ends included.</summary>
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;

        /// <summary>min..max, both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>min included, max excluded; min when they are equal.</summary>
        public static int Range(int min, int max) => unchecked(
            min < max ? min + (int)(Next() % (uint)(max - min)) :
            min > max ? min - (int)(Next() % (uint)(min - max)) : min);

        public static Vector3 insideUnitSphere
        {
            get
            {
                // Direct sampling, no rejection loop: a generator state of all zeros must not hang.
                float z = value * 2f - 1f, a = value * 2f * MathF.PI, r = MathF.Cbrt(value), s = MathF.Sqrt(1f - z * z) * r;
                return new Vector3(s * MathF.Cos(a), s * MathF.Sin(a), z * r);
            }
        }
    }
}

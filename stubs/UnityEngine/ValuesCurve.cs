// Stand-in for the Unity engine: Keyframe and AnimationCurve (cubic Hermite curve through keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
        public int tangentMode;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
            tangentMode = 0;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            foreach (Keyframe k in keys)
            {
                AddKey(k);
            }
        }

        /// <summary>Inserts the key in time order; returns its index, or -1 when a key already has that time.</summary>
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < keys.Count && keys[i].time < key.time)
            {
                i++;
            }
            if (i < keys.Count && keys[i].time == key.time)
            {
                return -1;
            }
            keys.Insert(i, key);
            return i;
        }

        /// <summary>The curve's value at time; held at the first/last key's value outside the keys.</summary>
        public float Evaluate(float time)
        {
            if (keys.Count == 0)
            {
                return 0f;
            }
            // Times outside the keys always clamp here; Unity instead follows the curve's
            // preWrapMode and postWrapMode, which can also loop or ping-pong.
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            Keyframe last = keys[keys.Count - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 1;
            while (keys[i].time < time)
            {
                i++;
            }
            Keyframe k0 = keys[i - 1];
            Keyframe k1 = keys[i];
            float dt = k1.time - k0.time;
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            // Unweighted cubic Hermite between the neighbouring keys; unlike Unity, key weights
            // are not modelled.
            return (2f * t3 - 3f * t2 + 1f) * k0.value
                + (t3 - 2f * t2 + t) * k0.outTangent * dt
                + (-2f * t3 + 3f * t2) * k1.value
                + (t3 - t2) * k1.inTangent * dt;
        }
    }
}

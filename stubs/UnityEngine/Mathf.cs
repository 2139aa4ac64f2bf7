// Plain stand-in of the Unity engine, not Unity's code: Mathf, and AnimationCurve with its Keyframe.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        /// <summary>1 for zero and above, -1 below, as in Unity.</summary>
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Clamp01(float value) { return Math.Clamp(value, 0f, 1f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }

        /// <summary>
        /// Critically damped spring toward target, reaching it in about smoothTime; the speed is held
        /// to maxSpeed and the result never passes the target.
        /// </summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            smoothTime = Math.Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime;
            // Seen from a goal at most maxSpeed * smoothTime away, so the speed stays bounded.
            float maxOffset = maxSpeed * smoothTime;
            float offset = Math.Clamp(current - target, -maxOffset, maxOffset);
            float decay = (float)Math.Exp(-omega * deltaTime);
            float drift = (currentVelocity + omega * offset) * deltaTime;
            float output = current - offset + (offset + drift) * decay;
            currentVelocity = (currentVelocity - omega * drift) * decay;
            if ((current - target) * (output - target) < 0f)
            {
                currentVelocity = 0f;
                return target;
            }
            return output;
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys.OrderBy(key => key.time).ToArray();
        }

        /// <summary>
        /// Cubic Hermite between the neighbouring keys (left key's outTangent, right key's
        /// inTangent); clamped to the end values outside the keys.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0f;
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time > keys[i].time)
                    continue;
                Keyframe k0 = keys[i - 1], k1 = keys[i];
                float dt = k1.time - k0.time;
                float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * dt * k0.outTangent
                    + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}

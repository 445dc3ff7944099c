// Stand-in for Unity's AnimationCurve (not the real engine): keyframes evaluated as cubic Hermite segments.
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] mKeys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return (Keyframe[])mKeys.Clone(); }
			set { mKeys = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(mKeys, (p, q) => p.time.CompareTo(q.time)); }
		}

		public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
		{
			float s = t1 != t0 ? (v1 - v0) / (t1 - t0) : 0f;
			return new AnimationCurve(new Keyframe(t0, v0, s, s), new Keyframe(t1, v1, s, s));
		}

		public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }

		// outside the keys the end values hold
		public float Evaluate(float t)
		{
			if (mKeys.Length == 0) return 0f;
			// There are no wrap modes here, so the ends always clamp, where the real class can
			// also loop or ping-pong past its keys.
			if (t <= mKeys[0].time) return mKeys[0].value;
			int n = mKeys.Length - 1;
			if (t >= mKeys[n].time) return mKeys[n].value;
			int i = 0;
			while (t >= mKeys[i + 1].time) i++;
			Keyframe a = mKeys[i], b = mKeys[i + 1];
			float d = b.time - a.time, s = (t - a.time) / d;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * d + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * d;
		}
	}
}

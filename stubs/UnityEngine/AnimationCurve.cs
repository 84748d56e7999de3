// Stand-in for the Unity engine: Keyframe and AnimationCurve (keys kept sorted; Hermite evaluation, clamped outside the keys).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}
	}

	public class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			for (int i = 0; i < keys.Length; i++)
				AddKey(keys[i]);
		}

		public AnimationCurve() { }

		// Adds a key with a smooth tangent (the slope through its neighbours); -1 if a key already sits at that time.
		public int AddKey(float time, float value)
		{
			int index = AddKey(new Keyframe(time, value));
			if (index < 0) return index;
			int prev = index - 1, next = index + 1;
			float slope = 0f;
			if (prev >= 0 && next < m_Keys.Count)
				slope = (m_Keys[next].value - m_Keys[prev].value) / (m_Keys[next].time - m_Keys[prev].time);
			else if (prev >= 0)
				slope = (value - m_Keys[prev].value) / (time - m_Keys[prev].time);
			else if (next < m_Keys.Count)
				slope = (m_Keys[next].value - value) / (m_Keys[next].time - time);
			Keyframe k = m_Keys[index];
			k.inTangent = slope;
			k.outTangent = slope;
			m_Keys[index] = k;
			return index;
		}

		int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
			if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
			m_Keys.Insert(i, key);
			return i;
		}

		/// <summary>
		/// This stub always clamps outside the keys. Unity's AnimationCurve also honours
		/// preWrapMode and postWrapMode, which this stub lacks.
		/// </summary>
		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			float t = (time - k0.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}

// Stand-in for the Unity engine: Animation, AnimationState, Animator, AudioSource (they keep their state and play nothing).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		// The state of the clip with that name, made when first asked for.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(name, out state))
				{
					state = new AnimationState();
					states[name] = state;
				}
				return state;
			}
		}

		public void Play()
		{
		}

		public void Play(string animation)
		{
		}

		public void Stop()
		{
		}

		public void Sample()
		{
		}
	}

	public sealed class AnimationState
	{
		public float length { get; set; }
		public float time { get; set; }
		public float speed { get; set; }
		public WrapMode wrapMode { get; set; }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public sealed class Animator : Behaviour
	{
		// every trigger set, in order, so a host or test can see them
		public List<string> triggers = new List<string>();

		public void SetTrigger(string name)
		{
			triggers.Add(name);
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}

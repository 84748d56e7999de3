// Stand-in for the Unity engine: Animation, AnimationState, Animator, AudioSource, AudioClip (they keep their state and play nothing).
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
				if (!states.TryGetValue(name, out state) || !object.ReferenceEquals(state.owner, this))
				{
					// new, or shared with the object this one was copied from: this one gets its own
					AnimationState own = new AnimationState(name);
					if (state != null) { own.enabled = state.enabled; own.length = state.length; own.time = state.time; own.speed = state.speed; own.wrapMode = state.wrapMode; }
					own.owner = this;
					states[name] = own;
					state = own;
				}
				return state;
			}
		}

		public bool isPlaying { get; private set; }

		public bool Play()
		{
			isPlaying = true;
			return true;
		}

		public bool Play(string animation)
		{
			foreach (string n in new List<string>(states.Keys)) this[n].enabled = false;
			this[animation].enabled = true;
			isPlaying = true;
			return true;
		}

		public bool IsPlaying(string name)
		{
			return isPlaying && states.ContainsKey(name) && this[name].enabled;
		}

		public void Stop()
		{
			isPlaying = false;
			foreach (string n in new List<string>(states.Keys)) { this[n].enabled = false; this[n].time = 0f; }
		}

		public void Sample()
		{
		}
	}

	public sealed class AnimationState
	{
		internal Animation owner;

		public AnimationState(string name)
		{
			this.name = name;
			speed = 1f;
		}

		public string name { get; set; }
		public bool enabled { get; set; }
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

	public sealed class AudioClip : Object
	{
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool isPlaying { get; private set; }
		// how many times Play/PlayOneShot was called
		public int playCount { get; private set; }

		public void Play() { isPlaying = true; playCount++; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { playCount++; }
	}
}

// Stand-in for the Fabric audio middleware's SoundPack car-engine sound (Fabric.SoundPack.Engine): plays
// nothing; the last values of each event are kept in Engine.Events (no output).
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.SoundPack
{
	public static class Engine
	{
		public class EventState
		{
			public bool playing;
			public float rpm;
			public float load;
			public float volume = 1f;
		}

		// event name -> its last values
		public static Dictionary<string, EventState> Events = new Dictionary<string, EventState>();

		public static void ResetState()
		{
			Events.Clear();
		}

		static EventState Get(string eventName)
		{
			EventState state;
			if (!Events.TryGetValue(eventName, out state))
			{
				state = new EventState();
				Events[eventName] = state;
			}
			return state;
		}

		public static void Start(string eventName, GameObject parentGameObject)
		{
			Get(eventName).playing = true;
		}

		public static void Stop(string eventName, GameObject parentGameObject)
		{
			Get(eventName).playing = false;
		}

		public static void SetRPM(string eventName, float rpm, GameObject parentGameObject)
		{
			Get(eventName).rpm = rpm;
		}

		public static void SetLoad(string eventName, float load, GameObject parentGameObject)
		{
			Get(eventName).load = load;
		}

		public static void SetVolume(string eventName, float volume, GameObject parentGameObject)
		{
			Get(eventName).volume = volume;
		}
	}
}

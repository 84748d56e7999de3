// Stand-in for the Fabric audio middleware's SoundPack car-engine sound (Fabric.SoundPack.Engine): plays
// nothing and keeps nothing.
using UnityEngine;

namespace Fabric.SoundPack
{
	public static class Engine
	{
		public static void Start(string eventName, GameObject parentGameObject)
		{
		}

		public static void Stop(string eventName, GameObject parentGameObject)
		{
		}

		public static void SetRPM(string eventName, float rpm, GameObject parentGameObject)
		{
		}

		public static void SetLoad(string eventName, float load, GameObject parentGameObject)
		{
		}

		public static void SetVolume(string eventName, float volume, GameObject parentGameObject)
		{
		}
	}
}

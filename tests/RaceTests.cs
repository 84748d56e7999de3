using System;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Xunit.Abstractions;
using Object = UnityEngine.Object;

namespace Tests
{
	[Collection("Engine")]
	public class RaceTests
	{
		readonly ITestOutputHelper output;
		public RaceTests(ITestOutputHelper output) { this.output = output; }

		static GameController Gc { get { return GameController.instance; } }
		static PlayerCarControl Car { get { return GameController.instance.playerObj; } }

		static string ToMap()
		{
			string folder = Game.ToMenu();
			Game.Run("tap FirstScreen.Avatar3\ntap FirstScreen.Select\nwait 1");
			return folder;
		}

		static void ToRace(int pin)
		{
			Game.Run("tap Pin" + pin + "\ntap Pin" + pin + "\nwait 1\ntap StageInfo.Race");
			Game.Until(() => Boosts.instance != null, 10f, "the race scene");
		}

		static GameObject Place(string prefab, float ahead, int lane)
		{
			GameObject go = (GameObject)Object.Instantiate(Resources.Load(prefab));
			go.transform.position = new Vector3(Car.transform.position.x + ahead, 0f, Gc.tracks[lane].GetCenter());
			TrafficCar car = go.GetComponent<TrafficCar>();
			if (car != null)
			{
				car.trackIndex = lane;
				TrafficGenerator.instance.AddTrafficCar(car);
			}
			return go;
		}

		void Log(string what)
		{
			output.WriteLine(what + ": v=" + Car.currentSpeed + " g=" + Car.gearIndex + " x=" + Car.transform.position.x + " z=" + Car.transform.position.z
				+ " fuel=" + Gc.gameTime + " over=" + Gc.gameOver + " paused=" + Gc.isPaused + " nm=" + OverTake.instance.overTaked
				+ " stars=" + Gc.stars + " police=" + Gc.policeMode + " crash=" + Gc.crashType);
		}

		[Fact]
		public void Debug()
		{
			ToMap();
			PrefsManager.prefsContainer.steering = 1;
			ToRace(0);
			Global.trafficCarLimit = 0;
			Global.trafficCarLimitMax = 0;
			Engine.Seed(1);
			Game.Run("tap Boosts.Start");
			Game.Until(() => !Gc.starting, 5f, "launch");
			Log("launched");
			for (int i = 0; i < 4; i++) { Game.Run("hold Race.Left 0.02"); Log("left"); }
			for (int i = 0; i < 4; i++) { Game.Run("hold Race.Right 0.05"); Log("right"); }
			for (int i = 0; i < 30; i++) { Engine.Run(1f); Log("t" + i); }
			output.WriteLine("errors " + Engine.Errors.Count); foreach (string e in Engine.Errors.Take(20)) output.WriteLine("E: " + e);
		}
	}
}

using System;
using System.IO;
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

		/// <summary>A first launch carried to the map (an avatar chosen); prepare may first write the save folder's
		/// own copy of a table, which the game prefers to the bundled one.</summary>
		static string ToMap(Action<string> prepare = null)
		{
			Engine.Reachability = NetworkReachability.NotReachable;
			string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			if (prepare != null) prepare(folder);
			Game.Start(folder);
			Game.Run("consent");
			Game.Until(() => Global.loaderDone && Engine.CurrentScene == "NewMainMenu", 30f, "the menu");
			Game.Run("wait 4\ntap FirstScreen.Avatar3\ntap FirstScreen.Select\nwait 1");
			return folder;
		}

		/// <summary>Writes the folder's own copy of a bundled table with one cell changed (row 0 is the header).</summary>
		static void SetCell(string folder, string table, int row, int column, string value)
		{
			string own = Path.Combine(folder, table + ".txt");
			string[] lines = File.ReadAllText(File.Exists(own) ? own : Path.Combine(Engine.ResourcesFolder, "text", table + ".txt")).Split('\n');
			string[] cells = lines[row].Split('\t');
			cells[column] = value;
			lines[row] = string.Join("\t", cells);
			File.WriteAllText(own, string.Join("\n", lines));
		}

		static TextMesh Shown(string name)
		{
			return Engine.Find(name, true).GetComponent<TextMesh>();
		}

		static bool Active(string name)
		{
			return Engine.Find(name, true) != null;
		}

		/// <summary>
		/// A launch on a device that has played before (start done, today's daily reward taken, and the given
		/// progress), carried to the map.
		/// </summary>
		static string Launch(Action<PrefsContainer> progress)
		{
			Engine.Reachability = NetworkReachability.NotReachable;
			string folder = Game.Start();
			PrefsContainer pc = PrefsManager.prefsContainer;
			pc.start = 1;
			pc.dailyReward = DateTime.Now.ToString();
			progress(pc);
			PrefsManager.instance.SavePrefs();
			Commands.Stop();
			Game.Start(folder);
			Game.Run("consent");
			Game.Until(() => Global.loaderDone && Engine.CurrentScene == "NewMainMenu", 30f, "the menu");
			Game.Until(() => MainMap.instance != null && MainMap.instance.pane.activeSelf, 10f, "the map");
			Game.Run("wait 3");
			return folder;
		}

		/// <summary>Taps the pin twice and the pre-race popup's RACE; stage changes (a stage with other settings)
		/// are made to Global on the way, in loader_scene, before the race scene reads it.</summary>
		static void ToRace(int pin, Action stage = null, string race = "StageInfo.Race")
		{
			Game.Run("tap Pin" + pin + "\ntap Pin" + pin + "\nwait 1");
			Vector3 point = Engine.ScreenPointOf(Engine.Find(race, true));
			HostInput.TouchDown(new Vector2(point.x, point.y));
			Game.Run("wait 0.05");
			HostInput.TouchUp();
			Game.Until(() => Engine.CurrentScene == "loader_scene", 2f, "loader_scene");
			if (stage != null) stage();
			Game.Until(() => Boosts.instance != null, 10f, "the race scene");
			Game.Run("wait 0.5");
		}

		/// <summary>Steers with the turn buttons until the car is in the middle of the lane.</summary>
		static void SteerTo(int lane)
		{
			SteerTo(Gc.tracks[lane].GetCenter());
		}

		static void SteerTo(float z)
		{
			for (int i = 0; i < 10; i++)
			{
				float error = z - Car.transform.position.z;
				if (Math.Abs(error) < 0.3f) return;
				float seconds = Math.Max(0.02f, Math.Min(0.15f, Math.Abs(error) / 12f));
				Commands.Tap(error > 0 ? "Race.Left" : "Race.Right", seconds);
			}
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
		public void ARaceLaunchesShiftsSteersUsesNitroBurnsFuelScoresMeetsThePoliceAndCrashes()
		{
			ToMap();
			PrefsManager.prefsContainer.steering = 1;
			// Race 1 with no traffic of its own and a speed radar as soon as the road allows one: the test puts the
			// traffic, the pickups and the road work on the road itself.
			ToRace(0, () => { Global.trafficCarLimit = 0; Global.trafficCarLimitMax = 0; Global.radarChance = 100; });
			Engine.Seed(1);
			int gold = PrefsManager.prefsContainer.premiumBalance;
			Game.Run("tap Boosts.Start");

			// The start car carries the car for 2 s up to the start speed, then first gear takes it on.
			Game.Until(() => !Gc.starting, 3f, "the launch");
			Assert.Equal(0, Car.gearIndex);
			Assert.InRange(Car.currentSpeed, GameParameters.instance.speedOnStart, GameParameters.instance.speedOnStart * 1.05f);
			Game.Run("wait 3");
			Assert.True(Car.gearIndex >= 1 && Car.currentSpeed > Car.gears[0].maxVel);

			SteerTo(1);
			Assert.InRange(Car.transform.position.z, 1.7f, 2.4f);

			Coin star = Place("Race/Star", 40f, 1).GetComponent<Coin>();
			Place("Race/Coin3", 70f, 1);
			Game.Run("wait 1.5");
			Assert.True(star.collected);
			Assert.Equal(gold + 1, PrefsManager.prefsContainer.premiumBalance);

			// A press switches nitro on; it burns until it runs out (or the next press, or the brake).
			Game.Run("tap Race.Nitro");
			Assert.True(Gc.nitro && Car.nitro);
			Game.Until(() => !Gc.nitro, 4f, "the nitro to run out");
			Assert.InRange(Gc.nitroUsedTime, Car.nitroTime - 0.05f, Car.nitroTime + 0.05f);
			Assert.True(Gc.gameTime < Gc.startMaxTime);

			Place("Race/Car1", 50f, 2);
			Game.Until(() => OverTake.instance.overTaked == 1, 5f, "a near miss");
			Assert.Equal(GameParameters.instance.pointsForNearMissCombo, Gc.scoreOverTake);
			Assert.Equal(GameParameters.instance.cashForNearMissCombo, Gc.cashOverTake);

			// The radar is passed above the police start speed; dodging the crosshair and outrunning the
			// helicopter ends the chase with its fuel bonus.
			Game.Until(() => Gc.policeMode, 30f, "the police chase");
			Game.Until(() => PoliceCar.instance.shooting, 10f, "the crosshair");
			SteerTo(3);
			float fuel = Gc.gameTime;
			Game.Until(() => !Gc.policeMode, 15f, "the escape");
			Assert.Equal(1, Gc.policeChaseBonus);
			Assert.True(Gc.gameTime > fuel);

			Place("Race/OneLaneBlockShort", 60f, 3);
			Game.Until(() => Gc.gameOver, 3f, "the crash");
			Assert.Equal("roadwork", Gc.crashType);
			Game.Until(() => Gc.repairPopup.activeSelf, 2f, "the continue popup");
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void BoostsUseTheDailyRewardChargesFirstThenTheirCurrencyAndTheRandomOneIsDrawnByTheBoostsChances()
		{
			// A BOOSTS table whose first random draw never gives the turbo (its first-draw chance is 0).
			ToMap(folder => SetCell(folder, "BOOSTS", 2, 9, "0"));
			PrefsContainer pc = PrefsManager.prefsContainer;
			// The wheel of the daily reward gave a coin magnet; 3 gold and 1000 cash are left.
			DailyRewardData.instance.IncreaseCoinMagnet();
			ShopManager.instance.DebitPremiumBalance(pc.premiumBalance - 3);
			ToRace(0);
			TracksData.StageData stage = TracksData.instance.stage[0];
			Assert.Equal("Free !", Shown("Boosts.MagnetPrice").text);
			Assert.Equal(stage.cashMultiplierPrice.ToString(), Shown("Boosts.CashPrice").text);

			Game.Run("tap Boosts.Magnet");
			Assert.True(Gc.coinMagnetBoost);
			Assert.Equal(0, pc.coinMagnetCount);
			Assert.Equal(3, pc.premiumBalance);

			Game.Run("tap Boosts.Cash");
			Assert.True(Gc.cashMultiplier);
			Assert.Equal(3 - stage.cashMultiplierPrice, pc.premiumBalance);

			// Too little gold for the turbo: the no-gold popup offers a gold pack instead.
			Game.Run("tap Boosts.Turbo");
			Assert.False(Gc.turbo);
			Assert.True(Active("NoCashPopup"));
			Assert.Equal("buyBoostMissing", Global.shopTrigger);
			Game.Run("tap NoCash.Cancel");
			Assert.False(Active("NoCashPopup"));

			// The random boost costs cash; of the two left, the chances can only draw the faster nitro refill.
			int cash = pc.moneyBalance;
			Game.Run("tap Boosts.Random\nwait 3");
			Assert.Equal(cash - stage.randomBoostPrice, pc.moneyBalance);
			Assert.True(Gc.fasterNitroRefill);
			Assert.False(Gc.turbo);
			Assert.Equal(1, pc.firstRandomBoost);
			Assert.True(Active("Boosts.NitroCheck"));

			Game.Run("tap Boosts.Start");
			Assert.Equal(3, GameInterface.instance.boostsUsed);
			Game.Until(() => !Gc.starting, 3f, "the launch");
			Assert.False(Gc.isPaused);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void ACrashAnEmptyTankOrTheArrestOffersAContinueForVideoOrGoldAndTheRaceEndsWhenTheTimeIsUp()
		{
			ToMap();
			PrefsContainer pc = PrefsManager.prefsContainer;
			pc.steering = 1;
			AdManager.FillAdsForTest();
			ToRace(0, () => { Global.trafficCarLimit = 0; Global.trafficCarLimitMax = 0; Global.radarChance = 100; });
			TracksData.StageData stage = TracksData.instance.stage[0];
			int gold = pc.premiumBalance;
			Game.Run("tap Boosts.Start");
			Game.Until(() => !Gc.starting, 3f, "the launch");

			// Between two lanes into two road works at once: the car stops, and a second later it is set back on
			// its lane to wait for the popup.
			SteerTo(0f);
			Place("Race/OneLaneBlockShort", 60f, 1);
			Place("Race/OneLaneBlockShort", 60f, 2);
			Game.Until(() => Gc.gameOver, 3f, "the crash");
			Game.Run("wait 1.2");
			Assert.False(Gc.carResetting);
			Assert.Equal(Gc.tracks[1].GetCenter(), Car.transform.position.z, 3);
			Assert.True(Active("RepairPopup") && Active("Repair.Crash"));
			Assert.Equal(stage.continuePrice.ToString(), Shown("Repair.Price").text);

			// The first continue may be a video (an ad is ready).
			float fuel = Gc.gameTime;
			Game.Run("tap Repair.Video");
			Assert.False(Gc.gameOver);
			Assert.True(Gc.videoContinue);
			Assert.Equal(1, Gc.continueCounter);
			Assert.Equal(1, pc.videoContinueCounter);
			Assert.Equal(Math.Min(Gc.startMaxTime, fuel + Gc.startMaxTime * 0.15f), Gc.gameTime, 1);
			Game.Until(() => !Gc.isPaused, 3f, "the count to end");
			float x = Car.transform.position.x;
			Game.Run("wait 1");
			Assert.True(Car.transform.position.x > x + 20f);

			// Busted: braking in a chase lets the police close in; after the arrest the popup offers gold only,
			// at the price plus one step.
			Game.Until(() => Gc.policeMode, 40f, "the police chase");
			Game.Run("hold Race.Brake 8");
			Game.Until(() => Gc.gameOver, 5f, "the arrest");
			Assert.True(Gc.bustedResult);
			Game.Until(() => Active("RepairPopup"), 3f, "the continue popup");
			Assert.True(Active("Repair.Busted"));
			Assert.False(Active("Repair.Video"));
			Assert.Equal((stage.continuePrice + stage.continuePriceAdd).ToString(), Shown("Repair.Price").text);
			Game.Run("tap Repair.Gold");
			Assert.Equal(gold - stage.continuePrice - stage.continuePriceAdd, pc.premiumBalance);
			Assert.False(Gc.policeMode);
			Assert.Equal(2, Gc.continueCounter);

			// The empty tank: the price is now beyond the gold left, and when the time is up the race ends.
			Game.Until(() => Active("RepairPopup"), Gc.gameTime + 15f, "the tank to run dry");
			Assert.True(Gc.gasFinished);
			Assert.True(Active("Repair.EmptyTank"));
			Game.Run("tap Repair.Gold");
			Assert.True(Active("NoCashPopup"));
			Game.Run("tap NoCash.Cancel");
			Game.Until(() => GameInterface.instance.resultWindow.activeSelf, 10f, "the result window");
			Assert.False(Gc.repairPopup.activeSelf);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void TheResultsPayTheRaceAtTheParametersRatesSaveScoreBestStarsAndExperienceAndTheGarageButtonOpensTheGarage()
		{
			ToMap();
			PrefsContainer pc = PrefsManager.prefsContainer;
			pc.steering = 1;
			ToRace(0, () => { Global.trafficCarLimit = 0; Global.trafficCarLimitMax = 0; });
			int cash = pc.moneyBalance;
			Game.Run("tap Boosts.Start");
			Game.Until(() => !Gc.starting, 3f, "the launch");
			SteerTo(1);
			Game.Until(() => Car.currentSpeed > 110f, 10f, "speed");
			Place("Race/Car1", 50f, 2);
			Game.Until(() => Gc.distanceTravelled >= 1000f, 30f, "1000 m");
			Place("Race/OneLaneBlockShort", 60f, 1);
			Game.Until(() => Gc.repairPopup.activeSelf, 5f, "the continue popup");
			Game.Run("tap Repair.GiveUp");
			Assert.True(GameInterface.instance.resultWindow.activeSelf);

			// Each statistic at its GAME_PARAMETERS rate, rounded, times the stage's and the car's multipliers.
			GameParameters rates = GameParameters.instance;
			int money = Convert.ToInt32((Convert.ToInt32(Gc.distanceTravelled * rates.cashForDistance) + Convert.ToInt32(Gc.cashOverTake)
				+ Convert.ToInt32(OverTake.instance.overTaked * rates.cashForNearMiss) + Convert.ToInt32(Gc.distanceOver100 * rates.cashForEachMeterOver100Kmh)
				+ Convert.ToInt32(Gc.scoreWrongWay * rates.cashForWrongWay) + Convert.ToInt32((Gc.stars + Gc.stars10 * 10) * rates.cashForStar)
				+ Convert.ToInt32(Gc.maxSpeedDistance * rates.cashForEachMeterOnMaxSpeed) + Convert.ToInt32(Gc.policeChaseBonus * rates.cashForEscape))
				* (Global.stageBonus - 1f + Gc.cashModifier));
			int score = Convert.ToInt32((Convert.ToInt32(Gc.scoreOverTake) + Convert.ToInt32(Gc.distanceOver100 * rates.pointsForEachMeterOver100Kmh)
				+ Convert.ToInt32(Gc.distanceTravelled * rates.pointsForDistance) + Convert.ToInt32(Gc.scoreWrongWay * rates.pointsForWrongWay)
				+ Convert.ToInt32(Gc.maxSpeedDistance * rates.pointsForEachMeterOnMaxSpeed)) * (Global.stageBonus - 1f + Gc.pointsModifier));
			Assert.Equal(1, OverTake.instance.overTaked);
			Assert.True(money > 0 && score > 0);
			Assert.Equal(cash + money, pc.moneyBalance);
			Assert.Equal(Global.NumbersDivider(money), Shown("Result.Reward").text);
			Assert.Equal(Global.NumbersDivider(score), Shown("Result.Score").text);
			Assert.Equal(score, pc.best[0]);
			Assert.Equal(score, pc.leaderboard[0]);
			Assert.Equal(Convert.ToInt32(score / rates.pointsToExp), pc.playerExp);
			Assert.Equal(1, pc.levelUp);
			Assert.Equal(1, pc.gamesPlayed);
			// Race 1's second star is 1000 m: its best is saved, and with it the star.
			Assert.Equal((int)Gc.distanceTravelled, pc.bestScore[1]);
			Assert.True(Global.newStar);
			Assert.Empty(Engine.Errors);

			Game.Run("tap Result.Garage");
			Game.Until(() => Engine.CurrentScene == "NewMainMenu", 3f, "the menu");
			Game.Run("wait 4");
			Assert.True(Active("Garage.Pane"));
			Assert.False(Active("Map"));
			Assert.False(Global.garageFirst);
		}

		[Fact]
		public void TheBossPopupStartsTheBossWhoRunsAFullTankToItsEndValueAndBeatingItWinsTheStar()
		{
			// Race 11 is a boss race on near misses (11); the ten before it have their stars, and the player drives
			// the stage's suggested car 2.
			Launch(pc =>
			{
				for (int t = 0; t < 10; t++)
				{
					pc.star[t * 3] = 1;
					pc.trackUnlocked[t] = 1;
				}
				pc.trackUnlocked[10] = 1;
				pc.activeCarNr = 1;
				pc.steering = 1;
			});
			AdManager.FillAdsForTest();
			ToRace(10, () => { Global.trafficCarLimit = 0; Global.trafficCarLimitMax = 0; }, "BossStageInfo.Race");
			Assert.True(Global.isBoss);
			BossRace boss = BossRace.instance;
			Assert.Equal(TracksData.instance.stage[10].scoreToBeat[0], boss.bossEndValue);
			Assert.True(Active("HUD.BossStandings"));
			Game.Run("tap Boosts.Start");
			Game.Until(() => !Gc.starting, 3f, "the launch");
			SteerTo(1);
			Game.Until(() => Car.currentSpeed > 110f, 10f, "speed");

			for (int i = 0; i < 6; i++) PassACar();
			// The boss gains evenly over one full tank of the player's car, on the race's clock.
			Assert.Equal(boss.bossEndValue * Gc.totalTime / Gc.startMaxTime, boss.currentBossValue, 1);
			Assert.True(boss.playerFirst);
			Assert.Equal("1.", Shown("HUD.BossPlace1").text);
			Assert.Equal("6", Shown("HUD.BossScore1").text);

			// A crash: the boss's continue popup; a watched video continues the boss race.
			Place("Race/OneLaneBlockShort", 60f, 1);
			Game.Until(() => Gc.bossRepairPopup.activeSelf, 5f, "the boss's continue popup");
			Assert.False(Gc.repairPopup.activeSelf);
			Game.Run("tap BossRepair.Video");
			Assert.False(Gc.gameOver);
			Assert.True(Gc.videoContinue);
			Assert.Equal(1, Gc.continueCounter);
			Game.Until(() => !Gc.isPaused, 3f, "the count to end");
			Game.Until(() => Car.currentSpeed > 110f, 10f, "speed");

			for (int i = 0; i < 6; i++) PassACar();
			Place("Race/OneLaneBlockShort", 60f, 1);
			Game.Until(() => Gc.bossRepairPopup.activeSelf, 5f, "the boss's continue popup");
			// Resigning lets the boss finish its run, then the race ends; 12 near misses beat its 11.
			Game.Run("tap BossRepair.Resign");
			Game.Until(() => GameInterface.instance.resultWindow.activeSelf, 8f, "the result window");
			Game.Run("wait 1");
			PrefsContainer saved = PrefsManager.prefsContainer;
			Assert.Equal(12, saved.bestScore[30]);
			Assert.Equal(boss.bossEndValue, saved.scoreReq[30]);
			Assert.True(Global.newStar);
			Assert.True(Active("Result.Boss"));
			Assert.Empty(Engine.Errors);
		}

		/// <summary>A car ahead in the next lane to the right, passed close at speed: one near miss.</summary>
		void PassACar()
		{
			int count = OverTake.instance.overTaked;
			Place("Race/Car1", 50f, 2);
			Game.Until(() => OverTake.instance.overTaked == count + 1, 5f, "a near miss");
		}

		[Fact]
		public void Debug()
		{
			ToMap();
			PrefsManager.prefsContainer.steering = 1;
			ToRace(0, () => { Global.trafficCarLimit = 0; Global.trafficCarLimitMax = 0; Global.radarChance = 100; });
			Engine.Seed(1);
			Game.Run("tap Boosts.Start");
			Game.Until(() => !Gc.starting, 5f, "launch");
			Log("launched");
			SteerTo(1);
			Log("lane1");
			for (int i = 0; i < 80; i++) { Engine.Run(0.5f); Log("t" + i + " pc=" + PoliceCar.instance.escape + " sh=" + PoliceCar.instance.shooting + " follow=" + PoliceCar.instance.followPlayer + " esc=" + PoliceCar.instance.canEscape + " emp=" + Car.empHit + " chases=" + Gc.policeChaseBonus + " rad=" + Gc.isRadarOnTrack); }
			output.WriteLine("errors " + Engine.Errors.Count); foreach (string e in Engine.Errors.Take(20)) output.WriteLine("E: " + e);
		}
	}
}

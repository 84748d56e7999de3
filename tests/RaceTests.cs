// The race's jobs: the race, the pre-race boosts, continuing after a crash, an empty tank or an arrest,
// the results, the boss race, the daily race, the tutorial race and the pause; each driven from the start through
// the host's scenes and commands as a player would, asserting what the game computed. The races are given a
// stage without traffic of its own where a test needs a known road: the test then puts the traffic, the
// pickups and the road works there itself (as TrafficGenerator would), and the game meets them through the
// engine stand-in's overlap messages.
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	[Collection("Engine")]
	public class RaceTests
	{
		static GameController Gc { get { return GameController.instance; } }
		static PlayerCarControl Car { get { return GameController.instance.playerObj; } }

		/// <summary>Races 1 to 10 won with a star each and race 11 (a boss race on near misses) open; the player drives
		/// the stage's suggested car 2 with the buttons.</summary>
		static void TenRacesWon(PrefsContainer pc)
		{
			for (int t = 0; t < 10; t++)
			{
				pc.star[t * 3] = 1;
				pc.trackUnlocked[t] = 1;
			}
			pc.trackUnlocked[10] = 1;
			pc.activeCarNr = 1;
			pc.steering = 1;
		}

		/// <summary>Taps the pin twice and the pre-race popup's RACE; stage changes (a stage with other settings)
		/// are made to Global on the way, in loader_scene, before the race scene reads it.</summary>
		static void ToRace(int pin, Action stage = null, string race = "StageInfo.Race")
		{
			Game.Run("tap Pin" + pin + "\ntap Pin" + pin + "\nwait 1");
			Race(stage, race);
		}

		/// <summary>Taps the pre-race popup's RACE (see ToRace).</summary>
		static void Race(Action stage = null, string race = "StageInfo.Race")
		{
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

		/// <summary>The stage without traffic of its own (its traffic limit 0): nothing is on the road that the test does
		/// not put there.</summary>
		static void NoTraffic()
		{
			Global.trafficCarLimit = 0;
			Global.trafficCarLimitMax = 0;
		}

		/// <summary>Puts a prefab of the race on a lane ahead of the car; a traffic car is registered for near misses
		/// as TrafficGenerator registers the cars it places.</summary>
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

		[Fact]
		public void ARaceLaunchesShiftsSteersUsesNitroBurnsFuelScoresMeetsThePoliceAndCrashes()
		{
			Game.ToMap();
			PrefsManager.prefsContainer.steering = 1;
			// Race 1 with no traffic of its own and a speed radar as soon as the road allows one: the test puts the
			// traffic, the pickups and the road work on the road itself.
			ToRace(0, () => { NoTraffic(); Global.radarChance = 100; });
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
			string folder = Game.NewFolder();
			Game.SetCell(folder, "BOOSTS", 2, 9, "0");
			Game.ToMap(folder);
			PrefsContainer pc = PrefsManager.prefsContainer;
			// The wheel of the daily reward gave a coin magnet; 3 gold and 1000 cash are left.
			DailyRewardData.instance.IncreaseCoinMagnet();
			ShopManager.instance.DebitPremiumBalance(pc.premiumBalance - 3);
			ToRace(0);
			TracksData.StageData stage = TracksData.instance.stage[0];
			Assert.Equal("Free !", Game.Text("Boosts.MagnetPrice"));
			Assert.Equal(stage.cashMultiplierPrice.ToString(), Game.Text("Boosts.CashPrice"));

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
			Assert.True(Game.Active("NoCashPopup"));
			Assert.Equal("buyBoostMissing", Global.shopTrigger);
			Game.Run("tap NoCash.Cancel");
			Assert.False(Game.Active("NoCashPopup"));

			// The random boost costs gold; of the two left, the chances can only draw the faster nitro refill.
			ShopManager.instance.CreditPremiumBalance(stage.randomBoostPrice);
			Game.Run("tap Boosts.Random\nwait 3");
			Assert.Equal(0, pc.premiumBalance);
			Assert.True(Gc.fasterNitroRefill);
			Assert.False(Gc.turbo);
			Assert.Equal(1, pc.firstRandomBoost);
			Assert.True(Game.Active("Boosts.NitroCheck"));

			Game.Run("tap Boosts.Start");
			Assert.Equal(3, GameInterface.instance.boostsUsed);
			Game.Until(() => !Gc.starting, 3f, "the launch");
			Assert.False(Gc.isPaused);

			// The magnet pulls in a star whose collider it turned off (as GameController places stars) and counts it.
			int stars = Gc.stars;
			Coin magnetStar = Place("Race/Star", 20f, 0).GetComponent<Coin>();
			magnetStar.collider.enabled = false;
			Game.Run("wait 2");
			Assert.True(magnetStar.collected);
			Assert.Equal(stars + 1, Gc.stars);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void ACrashAnEmptyTankOrTheArrestOffersAContinueForVideoOrGoldAndTheRaceEndsWhenTheTimeIsUp()
		{
			Game.ToMap();
			PrefsContainer pc = PrefsManager.prefsContainer;
			pc.steering = 1;
			AdManager.FillAdsForTest();
			ToRace(0, () => { NoTraffic(); Global.radarChance = 100; });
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
			Assert.True(Game.Active("RepairPopup") && Game.Active("Repair.Crash"));
			Assert.Equal(stage.continuePrice.ToString(), Game.Text("Repair.Price"));
			Assert.Equal(GameParameters.instance.cotinueTime.ToString(), Game.Text("Repair.Time"));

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
			Game.Until(() => Game.Active("RepairPopup"), 3f, "the continue popup");
			Assert.True(Game.Active("Repair.Busted"));
			Assert.False(Game.Active("Repair.Video"));
			Assert.Equal((stage.continuePrice + stage.continuePriceAdd).ToString(), Game.Text("Repair.Price"));
			Game.Run("tap Repair.Gold");
			Assert.Equal(gold - stage.continuePrice - stage.continuePriceAdd, pc.premiumBalance);
			Assert.False(Gc.policeMode);
			Assert.Equal(2, Gc.continueCounter);

			// The empty tank: the price is now beyond the gold left, and when the time is up the race ends.
			Game.Until(() => Game.Active("RepairPopup"), Gc.gameTime + 15f, "the tank to run dry");
			Assert.True(Gc.gasFinished);
			Assert.True(Game.Active("Repair.EmptyTank"));
			Game.Run("tap Repair.Gold");
			Assert.True(Game.Active("NoCashPopup"));
			Game.Run("tap NoCash.Cancel");
			Game.Until(() => GameInterface.instance.resultWindow.activeSelf, 10f, "the result window");
			Assert.False(Gc.repairPopup.activeSelf);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void TheResultsPayTheRaceAtTheParametersRatesSaveScoreBestStarsAndExperienceAndTheGarageButtonOpensTheGarage()
		{
			Game.ToMap();
			PrefsContainer pc = PrefsManager.prefsContainer;
			pc.steering = 1;
			ToRace(0, NoTraffic);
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
			Assert.Equal(Global.NumbersDivider(money), Game.Text("Result.Reward"));
			Assert.Equal(Global.NumbersDivider(score), Game.Text("Result.Score"));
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
			Assert.True(Game.Active("Garage.Pane"));
			Assert.False(Game.Active("Map"));
			Assert.False(Global.garageFirst);
		}

		[Fact]
		public void TheBossPopupStartsTheBossWhoRunsAFullTankToItsEndValueAndBeatingItWinsTheStar()
		{
			Game.Launch(TenRacesWon);
			Game.UntilMap();
			AdManager.FillAdsForTest();
			TracksData.StageData stage = TracksData.instance.stage[10];
			Assert.True(stage.bossRace);
			Assert.True(MainMap.instance.track[10].isBossRace);
			Assert.Equal(10, MainMap.instance.activePin);

			// The boss pin opens BossStageInfo, not StageInfo; the stage's suggested car is driven, so it offers the race.
			Game.Run("tap Pin10");
			Assert.True(Game.Active("BossStageInfo"));
			Assert.False(Game.Active("StageInfo"));
			Assert.True(Game.Active("BossStageInfo.HaveCar"));
			Assert.False(Game.Active("BossStageInfo.NoCar"));
			Race(NoTraffic, "BossStageInfo.Race");
			Assert.True(Global.isBoss);
			Assert.Equal(10f, Global.currentMode);
			Assert.Equal(stage.scoreToBeat[0], Global.scoreToBeat);
			BossRace boss = BossRace.instance;
			Assert.Equal(stage.scoreToBeat[0], boss.bossEndValue);
			Assert.True(Game.Active("HUD.BossStandings"));
			Game.Run("tap Boosts.Start");
			Game.Until(() => !Gc.starting, 3f, "the launch");
			SteerTo(1);
			Game.Until(() => Car.currentSpeed > 110f, 10f, "speed");

			for (int i = 0; i < 6; i++) PassACar();
			// The goals are counted once a second.
			Game.Run("wait 1");
			// The boss gains evenly over one full tank of the player's car, on the race's clock.
			Assert.Equal(boss.bossEndValue * Gc.totalTime / Gc.startMaxTime, boss.currentBossValue, 1);
			Assert.True(boss.playerFirst);
			Assert.Equal("1.", Game.Text("HUD.BossPlace1"));
			Assert.Equal("6", Game.Text("HUD.BossScore1"));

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
			Assert.True(Game.Active("Result.Boss"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void DoubleCashBoughtFromABossRacesContinuePopupIsAnnouncedAndKept()
		{
			Game.Launch(TenRacesWon);
			Game.UntilMap();
			ToRace(10, NoTraffic, "BossStageInfo.Race");
			Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Game.Run("tap Boosts.Start");
			Game.Until(() => !Gc.starting, 3f, "the launch");
			SteerTo(1);
			Place("Race/OneLaneBlockShort", 60f, 1);
			Game.Until(() => Gc.bossRepairPopup.activeSelf, 5f, "the boss's continue popup");

			// No gold for the continue: the no-gold popup leads to the shop, where double cash is bought.
			Game.Run("tap BossRepair.Gold\ntap NoCash.Shop");
			Assert.True(Game.Active("RaceShop"));
			Game.Run("tap Shop.Buy1");
			Unibiller.CompletePurchaseForTest("com.syrivex.and.fast_car_racing.iap.cashx2");
			Game.Run("wait 0.5");
			PrefsContainer saved = PrefsManager.prefsContainer;
			Assert.Equal(1, saved.doubleMoney);
			Assert.Equal(1, saved.MoPubAdsEnabled);
			Assert.Equal("Double cash activated!", Game.Text("OneButton.Headline"));
			Assert.Empty(Engine.Errors);
		}

		/// <summary>A car ahead in the next lane to the right, passed close at speed: one near miss.</summary>
		static void PassACar()
		{
			int count = OverTake.instance.overTaked;
			Place("Race/Car1", 50f, 2);
			Game.Until(() => OverTake.instance.overTaked == count + 1, 5f, "a near miss");
		}

		[Fact]
		public void TheDailyRaceRunsCar10WithThePoliceFromTheStartPaysGoldWhenWonAndIsLockedUntilTheNextDay()
		{
			// A DAILY_RACE whose every race is the first one: 2000 m for 5 gold.
			string folder = Game.NewFolder();
			File.WriteAllText(Path.Combine(folder, "DAILY_RACE.txt"), DailyRaces(105));
			Game.ToMap(folder);
			PrefsContainer pc = PrefsManager.prefsContainer;
			pc.steering = 1;
			int gold = pc.premiumBalance;
			Assert.Equal("GO NOW", Game.Text("DailyRace.Text"));
			// Each new day picks a stage of the current tier's block of 15, the last tier's too.
			Global.tier7Unlocked = true;
			for (int day = 0; day < 80; day++)
			{
				pc.lastDaily = "";
				DailyRaceController.instance.TryStartDaily();
				Assert.InRange(pc.currentDailyRace, 90, 104);
			}
			Global.tier7Unlocked = false;
			Game.Run("key Back");
			Game.Run("tap DailyRace.Go");
			Assert.Equal("DAILY RACE", Game.Text("StageInfo.Stage"));
			Race(NoTraffic);
			Assert.Equal(Global.PlayModeType.bonus, Global.playModeType);
			Game.Run("tap Boosts.Start");
			Assert.Equal("Car_44(Clone)", Car.name);
			Assert.Equal(CarsData.instance.cars[10].gears[3].maxVel, Car.maxSpeed);
			Game.Until(() => !Gc.starting, 3f, "the launch");
			// The chase starts with the race; it is never escaped.
			Assert.True(Gc.policeMode && PoliceCar.instance.trackActive);

			Game.Until(() => Gc.distanceTravelled >= 2000f, 40f, "2000 m");
			Assert.True(Gc.policeMode);
			SteerTo(1);
			Place("Race/OneLaneBlockShort", 60f, 1);
			Game.Until(() => Gc.repairPopup.activeSelf, 5f, "the continue popup");
			Assert.Equal(DailyRaceData.instance.stage[0].continuePrice.ToString(), Game.Text("Repair.Price"));
			Game.Run("tap Repair.GiveUp\nwait 1");
			Assert.Equal(1, pc.dailyCompleted);
			Assert.Equal(1, pc.dailyPlayed);
			Assert.Equal(gold + DailyRaceData.instance.stage[0].reward, pc.premiumBalance);
			Assert.Equal(DailyRaceData.instance.stage[0].reward.ToString(), Game.Text("Result.Score"));
			Assert.Empty(Engine.Errors);

			// Done for today: the map's button says so and starts nothing; a new day opens it again.
			Game.Run("tap Result.Map");
			Game.Until(() => MainMap.instance != null && MainMap.instance.pane.activeSelf, 8f, "the map");
			Game.Run("wait 1");
			Assert.Equal("COMPLETED", Game.Text("DailyRace.Text"));
			Game.Run("tap DailyRace.Go");
			Assert.False(Game.Active("StageInfo"));
			pc.lastDaily = DateTime.Now.AddDays(-1).ToString();
			Game.Run("wait 0.1");
			Assert.Equal("GO NOW", Game.Text("DailyRace.Text"));
		}

		/// <summary>A DAILY_RACE table of n copies of its first race.</summary>
		static string DailyRaces(int n)
		{
			string[] lines = File.ReadAllText(Path.Combine(Engine.ResourcesFolder, "text", "DAILY_RACE.txt")).Split('\n');
			return lines[0] + "\n" + string.Join("\n", Enumerable.Repeat(lines[1].TrimEnd('\r'), n));
		}

		[Fact]
		public void AFirstRunStartsWithTheTutorialRaceWhoseStepsForgiveACrashThenTheRaceGoesOnAsRaceOne()
		{
			// GAME_PARAMETERS' tutorialGameplay on: a first run goes from the Loader straight to the tutorial race.
			string folder = Game.NewFolder();
			Game.SetParameter(folder, 70, "True");
			Game.Start(folder);
			Game.Run("consent");
			Game.Until(() => Game.Active("Tutorial.SteeringPopup"), 20f, "the steering choice");
			TutorialController tutorial = TutorialController.instance;
			Assert.Equal("Postapo_day_export", Engine.CurrentScene);
			Assert.True(Global.tutorial);
			Assert.True(Global.firstSession);
			Assert.Equal(0f, Time.timeScale);
			// Back asks whether to quit; a second Back, or CANCEL, closes the question.
			Game.Run("key Back");
			Assert.Equal("QUIT", Game.Text("TwoButtons.Headline"));
			Game.Run("key Back");
			Assert.False(Game.Active("TwoButtonsPopup"));
			Game.Run("key Back\ntap TwoButtons.Left");
			Assert.False(Game.Active("TwoButtonsPopup"));
			Assert.True(Game.Active("Tutorial.SteeringPopup"));
			Game.Run("tap Tutorial.Tilt\ntap Tutorial.Go");
			Assert.Equal(0, PrefsManager.prefsContainer.steering);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(1, tutorial.step);

			// Not steering around the block: the crash is forgiven and the lesson starts again.
			Game.Until(() => Gc.gameOver, 10f, "the crash");
			Game.Until(() => !Gc.gameOver && !Gc.isPaused && Car.currentSpeed > 0f, 3f, "the car back on the road");
			Assert.True(Global.tutorial);
			Assert.Equal(1, tutorial.step);

			// Tilting into lane 1 passes the block; overtaking the slow car there ends the acceleration lesson.
			TiltTo(Gc.tracks[1].GetCenter());
			Game.Until(() => tutorial.step == 3, 10f, "the acceleration lesson");
			Game.Until(() => tutorial.step == 4, 15f, "the brake lesson");
			DriveTheBrakeLesson();
			Game.Until(() => tutorial.step == 6, 5f, "the end of the tutorial");
			Game.Until(() => !Global.tutorial, 5f, "the race");

			// The race goes on as race 1: fuel burns and traffic comes.
			Assert.Equal(0f, Global.currentMode);
			float fuel = Gc.gameTime;
			Game.Run("wait 2");
			Assert.True(Gc.gameTime < fuel);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void PauseStopsTheRaceAndShowsItsGoalsResumeGoesOnOptionsOpenFromItAndAPadIsOfferedAndMissed()
		{
			Game.ToMap();
			// Tilt with manual acceleration: no gas, no speed gained.
			PrefsManager.prefsContainer.acceleration = 1;
			ToRace(0, NoTraffic);
			Game.Run("tap Boosts.Start");
			Game.Until(() => !Gc.starting, 3f, "the launch");
			float speed = Car.currentSpeed;
			Game.Run("wait 1\ntap Race.Pause");
			Assert.True(Car.currentSpeed <= speed);
			Assert.True(Gc.isPaused);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal("Score 2 000 points or more!", Game.Text("Pause.Goal1"));
			Assert.EndsWith(" / 2 000", Game.Text("Pause.Progress1"));
			float x = Car.transform.position.x;
			Game.Run("wait 1");
			Assert.Equal(x, Car.transform.position.x);

			Game.Run("tap Pause.Options");
			Assert.True(Game.Active("Options.Pane") && Game.Active("PauseWindow"));
			Game.Run("tap Options.Close");
			Assert.False(Game.Active("Options.Pane"));
			Game.Run("tap Pause.Resume");
			Assert.False(Gc.isPaused);
			Assert.Equal(1f, Time.timeScale);
			Game.Run("wait 0.5");
			Assert.True(Car.transform.position.x > x);

			// A pad plugged in: the race stops and asks; steering with it, the stick steers.
			Game.Run("pad on\nwait 0.1");
			Assert.True(Gc.isPaused && Game.Active("Pause.PadConnected"));
			Game.Run("tap Pause.UsePad");
			Assert.Equal(2, PrefsManager.prefsContainer.steering);
			Game.Run("tap Pause.Resume");
			float z = Car.transform.position.z;
			Game.Run("axis Horizontal -1\nwait 0.2\naxis Horizontal 0");
			Assert.True(Car.transform.position.z > z + 0.5f);

			// The pad gone: the race stops and says so; its button opens the steering options.
			Game.Run("pad off\nwait 0.1");
			Assert.True(Gc.isPaused && Game.Active("Pause.PadDisconnected") && Game.Active("Pause.PadLost"));
			Game.Run("tap Pause.PadSettings");
			Assert.True(Game.Active("Options.Pane"));
			Assert.False(Game.Active("Pause.PadDisconnected"));
			Assert.Empty(Engine.Errors);
		}

		// ---- rules the jobs rest on ----

		[Fact]
		public void HittingACarBelow60IsABumpThatTakesItAwayAndAbove80ACrash()
		{
			Game.ToMap();
			PrefsManager.prefsContainer.steering = 1;
			ToRace(0, NoTraffic);
			Game.Run("tap Boosts.Start");
			Game.Until(() => !Gc.starting, 3f, "the launch");
			SteerTo(1);
			Game.Run("hold Race.Brake 2");
			TrafficCar slow = Place("Race/Car1", 14f, 1).GetComponent<TrafficCar>();
			slow.maxSpeed = slow.currentSpeed = 5f;
			Game.Until(() => Car.removingTrafficCar, 2f, "the bump");
			Assert.True(Car.currentSpeed < 60f);
			Game.Run("wait 2");
			Assert.True(slow == null);
			Assert.False(Gc.gameOver || Gc.carResetting);

			Game.Until(() => Car.currentSpeed > 85f, 10f, "speed");
			slow = Place("Race/Car1", 40f, 1).GetComponent<TrafficCar>();
			slow.maxSpeed = slow.currentSpeed = 5f;
			Game.Until(() => Gc.gameOver, 3f, "the crash");
			Assert.Equal("traffic", Gc.crashType);
			Assert.Equal(1, PlayerPrefs.GetInt("deadCount"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void ACanisterRefuelsUpToTheFullTankAndLettersFillTheWord()
		{
			Game.ToMap();
			PrefsManager.prefsContainer.steering = 1;
			// A stage whose goal is a 3-letter word, with star groups of one size and no radar; its own letters come too
			// far apart to reach in this test.
			ToRace(0, () => { NoTraffic(); Global.wordSize = 3; Global.coin4Type = 0; Global.coin4Distance = 100000; Global.radarChance = 0; Global.maxStarsInGroup = Global.minStarsInGroup; });
			Game.Run("tap Boosts.Start");
			Game.Until(() => !Gc.starting, 3f, "the launch");
			Assert.Equal(3, WordProgress.instance.word.Length);
			SteerTo(1);
			Game.Until(() => Gc.gameTime < Gc.startMaxTime - Gc.canisterCapacity - 2f, 15f, "some fuel burnt");

			float fuel = Gc.gameTime, time = Gc.totalTime;
			Place("Race/Canister", 40f, 1);
			Place("Race/Canister", 80f, 1);
			Game.Until(() => Gc.gameTime > fuel, 3f, "the first canister");
			Assert.Equal(fuel + Gc.canisterCapacity, Gc.gameTime + (Gc.totalTime - time), 2);
			Game.Run("wait 1.5");
			Assert.True(Gc.gameTime > Gc.startMaxTime - 1.5f);

			for (int i = 0; i < 3; i++) Place("Race/Letter", 40f + 30f * i, 1);
			Game.Run("wait 3");
			Assert.Equal(3, Gc.coin4Collected);

			// A star group cut short where the road is blocked (what lies on layer 17) hands the stars it left to the
			// next group alone: the one after it is whole again.
			int whole = StarGroup();
			float lastStar = Object.FindObjectsOfType<Coin>().Where(c => c.tag == "Coin").Max(c => c.transform.position.x);
			float blockFrom = lastStar + GameParameters.instance.minDistToNextStarGroup + GameParameters.instance.distanceBetweenCarAndNextStarGroup + 1.5f * GameParameters.instance.distanceBetweenStarsInGroup;
			GameObject block = new GameObject("Block");
			block.layer = 17;
			BoxCollider box = block.AddComponent<BoxCollider>();
			box.center = new Vector3(blockFrom + 500f, 7f, Gc.tracks[0].GetCenter());
			box.size = new Vector3(1000f, 1f, 100f);
			int cut = StarGroup();
			Assert.InRange(cut, 1, whole - 1);
			Object.Destroy(block);
			Assert.Equal(whole + whole - cut, StarGroup());
			Assert.Equal(whole, StarGroup());
			Assert.Empty(Engine.Errors);
		}

		/// <summary>Runs until the race spawns its next star group; returns how many stars it placed.</summary>
		static int StarGroup()
		{
			int before = Gc.coinsGenerated;
			Game.Until(() => Gc.coinsGenerated != before, 15f, "a star group");
			return Gc.coinsGenerated - before;
		}

		[Fact]
		public void OnlineTheResultsOfferDoubleCashAndAWatchedVideoPaysTheRaceAgain()
		{
			Game.ToMap();
			PrefsContainer pc = PrefsManager.prefsContainer;
			pc.steering = 1;
			ToRace(0, NoTraffic);
			Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			AdManager.FillAdsForTest();
			Game.Run("tap Boosts.Start");
			Game.Until(() => !Gc.starting, 3f, "the launch");
			SteerTo(1);
			Game.Run("wait 5");
			Place("Race/OneLaneBlockShort", 60f, 1);
			Game.Until(() => Gc.repairPopup.activeSelf, 5f, "the continue popup");
			int cash = pc.moneyBalance;
			Game.Run("tap Repair.GiveUp\nwait 2");
			int money = pc.moneyBalance - cash;
			Assert.True(money > 0);
			Assert.True(Game.Active("Result.PurchaseWindow") && Game.Active("Result.VideoWindow"));
			Assert.Equal(ShopManager.instance.GetPrice(ShopManager.PurchaseType.doubleMoney), Game.Text("Result.DoublePrice"));

			Game.Run("tap Result.Video\nwait 0.5");
			Assert.Equal(cash + 2 * money, pc.moneyBalance);
			Assert.True(Game.Active("Result.Doubled"));
			Assert.Equal(Global.NumbersDivider(2 * money), Game.Text("Result.Reward"));
			Assert.False(Game.Active("Result.VideoWindow"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void ACarsBonusLifeForgivesTheFirstCrashAndRestartRunsTheSameRaceAgain()
		{
			// Car 10, whose skill is an extra life.
			Game.Launch(pc =>
			{
				pc.activeCarNr = 9;
				pc.steering = 1;
			});
			Game.UntilMap();
			Assert.Equal(1, CarsData.instance.cars[9].bonusLife);
			Game.Run("tap Pin0");
			MenuController2.instance.ShowStageInfo();
			Race(NoTraffic);
			Game.Run("tap Boosts.Start");
			Game.Until(() => !Gc.starting, 3f, "the launch");
			SteerTo(1);
			Place("Race/OneLaneBlockShort", 60f, 1);
			Game.Until(() => Gc.gameOver, 3f, "the crash");
			Game.Until(() => !Gc.gameOver, 1f, "the extra life");
			Assert.Equal(0, Gc.bonusLife);
			Assert.Equal(0, Gc.continueCounter);
			Game.Run("wait 2");
			Assert.False(Gc.repairPopup.activeSelf || Gc.isPaused);

			Game.Until(() => Car.currentSpeed > 60f, 5f, "speed");
			Place("Race/OneLaneBlockShort", 60f, 1);
			Game.Until(() => Gc.repairPopup.activeSelf, 5f, "the continue popup");
			Game.Run("tap Repair.GiveUp\ntap Result.Restart");
			Game.Until(() => Engine.CurrentScene == "Postapo_day_export" && Boosts.instance != null && !GameController.instance.gameOver, 5f, "the same race again");
			Assert.Equal(0f, Global.currentMode);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void TrafficComesOnTheLanesFarAheadOfTheCar()
		{
			Game.ToMap();
			ToRace(0);
			Game.Run("tap Boosts.Start");
			Game.Until(() => !Gc.starting, 3f, "the launch");
			Game.Until(() => Gc.carsGenerated > 0, 20f, "a traffic car");
			TrafficCar car = Object.FindObjectsOfType<TrafficCar>().OrderBy(c => c.transform.position.x).Last();
			float[] lanes = Gc.tracks.Select(t => t.GetCenter()).ToArray();
			Assert.Contains(lanes, lane => Math.Abs(lane - car.transform.position.z) < 0.01f);
			Assert.True(car.transform.position.x - Car.transform.position.x >= 180f);
			Assert.True(OverTake.instance.trafficDict.ContainsValue(car));
		}

		/// <summary>Tilts the device (steering by tilt) until the car is at z.</summary>
		static void TiltTo(float z)
		{
			for (int i = 0; i < 120 && Math.Abs(z - Car.transform.position.z) > 0.15f; i++)
			{
				HostInput.SetAcceleration(new Vector3(z > Car.transform.position.z ? -0.2f : 0.2f, -1f, 0f));
				Engine.Step();
			}
			HostInput.SetAcceleration(new Vector3(0f, -1f, 0f));
		}

		/// <summary>
		/// The brake lesson as its hints tell it: brake behind the four cars until the marks turn green (the car in
		/// lane 2 has pulled ahead), then into lane 2, through the row, into lane 1 in front of it and past the car.
		/// </summary>
		static void DriveTheBrakeLesson()
		{
			TutorialController tutorial = TutorialController.instance;
			Vector3 point = Engine.ScreenPointOf(Engine.Find("Race.Brake", true));
			for (int frame = 0; frame < 60 * 30 && tutorial.step == 4; frame++)
			{
				TrafficCar[] cars = Object.FindObjectsOfType<TrafficCar>();
				TrafficCar fast = cars.Where(c => c.trackIndex == 2).OrderBy(c => c.transform.position.x).LastOrDefault();
				float rowFront = cars.Where(c => c.trackIndex != 2).Select(c => c.transform.position.x + 4f).DefaultIfEmpty(0f).Max();
				float x = Car.transform.position.x;
				bool brake;
				float z;
				if (tutorial.brakeStep < 2)
				{
					brake = true;
					z = Car.transform.position.z;
				}
				else if (fast != null && x - 4f < rowFront + 0.5f)
				{
					// Into lane 2 well behind the row, then through it a little faster than the row.
					z = Gc.tracks[2].GetCenter();
					bool near = x + 4f > rowFront - 8f - 15f;
					brake = near && (Math.Abs(Car.transform.position.z - z) > 0.3f || Car.currentSpeed > 50f);
				}
				else
				{
					// In front of the row: into lane 1, not closer to the lane 2 car until clear of it.
					z = Gc.tracks[1].GetCenter();
					brake = Math.Abs(Car.transform.position.z - z) > 0.5f && Car.currentSpeed > 40f;
				}
				if (brake) HostInput.AddTouch(1, new Vector2(point.x, point.y));
				else HostInput.RemoveTouch(1);
				float error = z - Car.transform.position.z;
				HostInput.SetAcceleration(new Vector3(Math.Abs(error) < 0.15f ? 0f : error > 0 ? -0.2f : 0.2f, -1f, 0f));
				Engine.Step();
			}
			HostInput.RemoveTouch(1);
			HostInput.SetAcceleration(new Vector3(0f, -1f, 0f));
		}
	}
}

// The menu's core jobs (issue 8 jobs 1, 6, 7): the map and the pre-race popups, the daily reward wheel and the
// level-up popup; each driven through NewMainMenu as the host builds it, asserting what the game computed.
using System;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class MenuMapTests
	{
		/// <summary>
		/// A launch on a device that has played before: a first start writes the progress (start = 1, today's daily
		/// reward taken unless changed, plus the test's own values) and the game is started again on that save,
		/// carried through consent into NewMainMenu. Returns the save folder.
		/// </summary>
		static string Launch(Action<PrefsContainer> progress)
		{
			// This machine is offline (an earlier test may have turned the network on).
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
			Game.Until(() => Global.loaderDone && Engine.CurrentScene == "NewMainMenu", 30f, "the loader done in NewMainMenu");
			return folder;
		}

		static bool MapOpen()
		{
			return MainMap.instance != null && MainMap.instance.pane.activeSelf && MainMap.instance.track[104] != null;
		}

		/// <summary>The map open with its pins, and their first animations over.</summary>
		static void UntilMap()
		{
			Game.Until(MapOpen, 10f, "the map with its pins");
			Game.Run("wait 3");
		}

		static string Text(string name)
		{
			GameObject go = Engine.Find(name, true);
			Assert.True(go != null, "no active " + name);
			return go.GetComponent<TextMesh>().text;
		}

		static bool Active(string name)
		{
			return Engine.Find(name, true) != null;
		}

		static T Private<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		static TracksData.StageData Stage(int nr)
		{
			return TracksData.instance.stage[nr];
		}

		// ---- job 1: map and pre-race ----

		[Fact]
		public void MapShowsTheSavedStarsAndLocksAndAPinLeadsThroughStageInfoToTheRace()
		{
			Launch(pc =>
			{
				// Track 1: all three goals beaten and their stars already shown; track 2: its first goal beaten in
				// the last race, its star not yet saved.
				for (int i = 0; i < 3; i++)
				{
					pc.bestScore[i] = 100000;
					pc.star[i] = 1;
				}
				pc.bestScore[3] = 100000;
				pc.trackUnlocked[0] = 1;
				pc.trackUnlocked[1] = 1;
			});
			UntilMap();
			PrefsContainer saved = PrefsManager.prefsContainer;
			TrackPin[] pins = MainMap.instance.track;

			Assert.Equal(3, pins[0].starsCollected);
			Assert.True(pins[0].star.All(s => s.activeSelf));
			Assert.Equal(1, pins[1].starsCollected);
			Assert.Equal(1, saved.star[3]);
			Assert.Equal(0, saved.star[4]);
			Assert.Equal(4, Global.starsCollected);
			// A pin opens when the one before it has a star: track 3 does, track 4 stays locked.
			Assert.False(pins[2].locked);
			Assert.True(pins[3].locked);
			Assert.True(pins[3].trackLock.activeSelf);
			Assert.False(pins[1].trackLock.activeSelf);
			Assert.Equal("TRACKS: 3/15", Text("Tier1.Tracks"));
			Assert.Equal("4", Text("UpperBelt.Stars"));
			// The highest open track is selected on entry, and its unlock saved.
			Assert.Equal(2, MainMap.instance.activePin);
			Assert.Equal(1, saved.trackUnlocked[2]);

			// A locked pin does nothing; the first tap on an open one selects it, the second opens StageInfo.
			Game.Run("tap Pin3");
			Assert.Equal(2, MainMap.instance.activePin);
			Game.Run("tap Pin1");
			Assert.Equal(1, MainMap.instance.activePin);
			Assert.True(pins[1].selected);
			Assert.False(pins[2].selected);
			Assert.False(Active("StageInfo"));
			Game.Run("tap Pin1");
			Assert.True(Active("StageInfo"));
			Assert.Equal("RACE 2", Text("StageInfo.Stage"));

			Assert.Empty(Engine.Errors);

			Game.Run("tap StageInfo.Race");
			TracksData.StageData stage = Stage(1);
			string[] scenes = { "Postapo_day_export", "Snow_bis", "beach", "Postapo_night_export_A", "desert1_A", "tokyo_lights_04", "las_vegas_modules" };
			Assert.Equal(1f, Global.currentMode);
			Assert.False(Global.isBoss);
			Assert.Equal(stage.mode, Global.playModeType);
			Assert.Equal(stage.scoreToBeat[0], Global.scoreToBeat);
			Assert.Equal(stage.scoreToBeat[1], Global.scoreToBeat2);
			Assert.Equal(stage.scoreToBeat[2], Global.scoreToBeat3);
			Assert.Equal(stage.trafficCarLimit, Global.trafficCarLimit);
			Assert.Equal(scenes[stage.mapNr - 1], Global.sceneToLoad);
			Game.Until(() => Engine.CurrentScene == "loader_scene" || Engine.CurrentScene == Global.sceneToLoad, 2f, "loader_scene");
			Game.Until(() => Engine.CurrentScene == Global.sceneToLoad, 5f, "the race scene asked for");
		}

		[Fact]
		public void ABossPinOpensBossStageInfoWhoseRaceStartsABossRace()
		{
			// The first boss race is stage 6 (index 5): the five before it have a star.
			Launch(pc =>
			{
				for (int t = 0; t < 5; t++)
				{
					pc.star[t * 3] = 1;
					pc.trackUnlocked[t] = 1;
				}
				pc.trackUnlocked[5] = 1;
			});
			UntilMap();
			Assert.True(Stage(5).bossRace);
			Assert.True(MainMap.instance.track[5].isBossRace);
			Assert.Equal(5, MainMap.instance.activePin);

			Game.Run("tap Pin5");
			Assert.True(Active("BossStageInfo"));
			Assert.False(Active("StageInfo"));
			// The starting car (0) is enough when the stage suggests the first car; otherwise the garage is offered.
			bool haveCar = PrefsManager.prefsContainer.activeCarNr >= Stage(5).suggestedCar - 1;
			Assert.Equal(haveCar, Active("BossStageInfo.HaveCar"));
			Assert.Equal(!haveCar, Active("BossStageInfo.NoCar"));
			if (haveCar)
			{
				Game.Run("tap BossStageInfo.Race");
				Assert.True(Global.isBoss);
				Assert.Equal(5f, Global.currentMode);
				Assert.Equal(Stage(5).scoreToBeat[0], Global.scoreToBeat);
			}
		}

		[Fact]
		public void APinOfATierTheActiveCarDoesNotFitOpensTheNoCarPopup()
		{
			// Every track of tier 1 has a star (25 stars: tier 2 needs 20 and a star on track 15), so tier 2 opens.
			Launch(pc =>
			{
				for (int t = 0; t < 15; t++)
				{
					pc.star[t * 3] = 1;
					if (t < 5)
					{
						pc.star[t * 3 + 1] = 1;
						pc.star[t * 3 + 2] = 1;
					}
					pc.trackUnlocked[t] = 1;
				}
				pc.trackUnlocked[15] = 1;
				pc.tierUnlocked[1] = 1;
			});
			UntilMap();
			Assert.True(Global.TierUnlocked(2));
			Assert.False(MainMap.instance.track[15].locked);
			Assert.Equal(15, MainMap.instance.activePin);
			Assert.Equal(new[] { 1 }, CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].tier);

			Game.Run("tap Pin15");
			Assert.False(Active("StageInfo"));
			Assert.True(Active("TwoButtonsPopup"));
			Assert.Equal("CHANGE CAR", Text("TwoButtons.Headline"));
			Assert.Equal("GO TO GARAGE", Text("TwoButtons.Right"));
			Assert.Equal(Stage(15).suggestedCar - 1, MenuController2.instance.recommendetCar);

			Game.Run("tap TwoButtons.Left");
			Assert.False(Active("TwoButtonsPopup"));
			Assert.True(MapOpen());
			Assert.Empty(Engine.Errors);
		}

		// ---- job 6: daily reward wheel ----

		[Fact]
		public void OnANewDayTheWheelOpensItsFreeSpinGrantsOneRewardAndTheDayAdvances()
		{
			Launch(pc =>
			{
				pc.dailyReward = DateTime.Now.AddDays(-1).ToString();
				pc.dailyDay = 2;
				pc.premiumBalance = 30;
			});
			Game.Until(() => DailyRewardPane.instance != null && DailyRewardPane.instance.pane.activeSelf, 5f, "the daily reward wheel");
			Game.Run("wait 0.5");
			DailyRewardData.DailyReward day = DailyRewardData.instance.daily[2];
			Assert.Equal("DAY 3", Text("Daily.Day3"));
			Assert.True(Active("Daily.DayToday3"));
			Assert.False(MainMap.instance.pane.activeSelf);
			Assert.False(MenuController2.instance.upperBelt.activeSelf);

			// Closing needs a spin: neither Back nor a continue button lets the wheel go before one.
			Assert.False(Active("Daily.Continue"));
			Game.Run("key Back");
			Assert.True(DailyRewardPane.instance.pane.activeSelf);

			PrefsContainer pc2 = PrefsManager.prefsContainer;
			int money = pc2.moneyBalance, gold = pc2.premiumBalance;
			int[] boosts = { pc2.freeUpgradeCount, pc2.coinMagnetCount, pc2.turboCount, pc2.fasterNitroRefillCount, pc2.cashMultiplierCount };
			Game.Run("tap Daily.Spin\nwait 10");
			int slot = Private<int>(DailyRewardPane.instance, "rewardNum");
			Assert.True(day.rewardChance[slot] > 0);

			// Exactly the won slot's reward is credited.
			DailyRewardData.RewardType type = day.rewardType[slot];
			int value = day.rewardValue[slot];
			bool cash = type == DailyRewardData.RewardType.coins || type == DailyRewardData.RewardType.coinsBag;
			bool premium = type == DailyRewardData.RewardType.premium || type == DailyRewardData.RewardType.premiumBag;
			Assert.Equal(money + (cash ? value : 0), pc2.moneyBalance);
			Assert.Equal(gold + (premium ? value : 0), pc2.premiumBalance);
			Assert.Equal(boosts[0] + (type == DailyRewardData.RewardType.freeUpgrade ? 1 : 0), pc2.freeUpgradeCount);
			Assert.Equal(boosts[1] + (type == DailyRewardData.RewardType.coinMagnet ? 1 : 0), pc2.coinMagnetCount);
			Assert.Equal(boosts[2] + (type == DailyRewardData.RewardType.turbo ? 1 : 0), pc2.turboCount);
			Assert.Equal(boosts[3] + (type == DailyRewardData.RewardType.fasterNitroRefill ? 1 : 0), pc2.fasterNitroRefillCount);
			Assert.Equal(boosts[4] + (type == DailyRewardData.RewardType.cashMultiplier ? 1 : 0), pc2.cashMultiplierCount);

			// The day advances and is stamped today.
			Assert.Equal(3, pc2.dailyDay);
			Assert.Equal(DateTime.Now.Date, DateTime.Parse(pc2.dailyReward).Date);

			// A paid spin costs the day's second-spin price in gold.
			Assert.Equal(day.SpinPrice2 + " for SPIN", Text("Daily.BuySpinText"));
			int beforePaid = pc2.premiumBalance;
			Game.Run("tap Daily.BuySpin");
			Assert.Equal(beforePaid - day.SpinPrice2, pc2.premiumBalance);
			Game.Run("wait 10");

			// After a spin the continue button closes the wheel onto the map.
			Game.Run("tap Daily.Continue");
			Assert.False(DailyRewardPane.instance.pane.activeSelf);
			Assert.True(MapOpen());
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void APaidSpinWithoutEnoughGoldOffersGoldInsteadOfSpinning()
		{
			Launch(pc =>
			{
				pc.dailyReward = DateTime.Now.AddDays(-1).ToString();
				pc.premiumBalance = 0;
			});
			Game.Until(() => DailyRewardPane.instance != null && DailyRewardPane.instance.pane.activeSelf, 5f, "the daily reward wheel");
			Game.Run("wait 0.5\ntap Daily.Spin\nwait 10");
			// Whatever the free spin gave, the balance is now short of the paid spin's price.
			PrefsManager.prefsContainer.premiumBalance = 0;
			int spins = Private<int>(DailyRewardPane.instance, "spinCount");

			Game.Run("tap Daily.BuySpin");
			Assert.Equal(0, PrefsManager.prefsContainer.premiumBalance);
			Assert.Equal(spins, Private<int>(DailyRewardPane.instance, "spinCount"));
			Assert.True(Active("TwoButtonsPopup"));
			Assert.Equal("You can't afford it!", Text("TwoButtons.Headline"));
		}

		[Fact]
		public void AMissedDayStartsTheRewardDaysAgain()
		{
			Launch(pc =>
			{
				pc.dailyReward = DateTime.Now.AddDays(-3).ToString();
				pc.dailyDay = 4;
			});
			Game.Until(() => DailyRewardPane.instance != null && DailyRewardPane.instance.pane.activeSelf, 5f, "the daily reward wheel");
			Assert.Equal(0, PrefsManager.prefsContainer.dailyDay);
			Game.Run("wait 0.5");
			Assert.True(Active("Daily.DayToday1"));
		}

		[Fact]
		public void TheWheelPicksEachRewardByItsChance()
		{
			Launch(pc => pc.dailyReward = DateTime.Now.AddDays(-1).ToString());
			Game.Until(() => DailyRewardPane.instance != null && DailyRewardPane.instance.pane.activeSelf, 5f, "the daily reward wheel");
			int[] chance = DailyRewardData.instance.daily[0].rewardChance;
			Assert.Equal(100, chance.Sum());

			Engine.Seed(7);
			int draws = 20000;
			int[] won = new int[6];
			for (int i = 0; i < draws; i++) won[DailyRewardPane.instance.GetReward()]++;
			for (int s = 0; s < 6; s++)
			{
				Assert.InRange(won[s] * 100.0 / draws, chance[s] - 1.5, chance[s] + 1.5);
			}
		}

		// ---- job 7: level-up ----

		[Fact]
		public void AfterEnoughExperienceTheMenuOpensTheLevelUpPopupAndCollectCreditsItsGold()
		{
			string folder = Launch(pc => { });
			UntilMap();
			Assert.Equal(1, Global.playerLevel);
			Assert.Equal("1", Text("UpperBelt.Level"));
			Assert.False(Active("LevelUpPopup"));

			// What a race does: StartGame keeps the level it started on, the result adds the experience and marks
			// the level-up, and the game goes back to the menu through loader_scene.
			PlayerLevelController.instance.SaveCurrentLevel();
			int[] locks = PlayerLevelController.instance.levelLock;
			PlayerLevelController.instance.AddExp(locks[2]);
			PrefsManager.prefsContainer.levelUp = 1;
			Assert.Equal(3, Global.playerLevel);
			Global.sceneToLoad = "NewMainMenu";
			Application.LoadLevel("loader_scene");
			Game.Until(() => Engine.CurrentScene == "NewMainMenu" && MenuController2.instance != null, 5f, "back in the menu");
			Game.Until(() => Active("LevelUpPopup"), 5f, "the level-up popup");
			Assert.True(MapOpen());

			int[] coins = PlayerLevelController.instance.premiumCoins;
			int reward = coins[1] + coins[2];
			Assert.Equal(reward.ToString(), Text("LevelUp.Reward"));
			Assert.Equal("3\n2\n1", Text("LevelUp.Levels"));
			int gold = PrefsManager.prefsContainer.premiumBalance;
			Game.Run("wait 2\ntap LevelUp.Collect");
			Assert.Equal(gold + reward, PrefsManager.prefsContainer.premiumBalance);
			Assert.False(Active("LevelUpPopup"));
			Assert.True(MapOpen());
			Assert.Empty(Engine.Errors);

			// The next launch has nothing to collect.
			Commands.Stop();
			Game.Start(folder);
			Game.Run("consent");
			Game.Until(() => Global.loaderDone && Engine.CurrentScene == "NewMainMenu", 30f, "the loader done in NewMainMenu");
			UntilMap();
			Assert.Equal(3, Global.playerLevel);
			Assert.False(Active("LevelUpPopup"));
			Assert.Equal(gold + reward, PrefsManager.prefsContainer.premiumBalance);
		}
	}
}

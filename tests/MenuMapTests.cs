// The menu's core jobs: the map and the pre-race popups, the daily reward wheel and the
// level-up popup; each driven through NewMainMenu as the host builds it, asserting what the game computed.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class MenuMapTests
	{
		static T Private<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		static void UntilWheel()
		{
			Game.Until(() => DailyRewardPane.instance != null && DailyRewardPane.instance.pane.activeSelf, 5f, "the daily reward wheel");
		}

		static TracksData.StageData Stage(int nr)
		{
			return TracksData.instance.stage[nr];
		}

		// ---- map and pre-race ----

		[Fact]
		public void MapShowsTheSavedStarsAndLocksAndAPinLeadsThroughStageInfoToTheRace()
		{
			Game.Launch(pc =>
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
			Game.UntilMap();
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
			Assert.Equal("TRACKS: 3/15", Game.Text("Tier1.Tracks"));
			Assert.Equal("4", Game.Text("UpperBelt.Stars"));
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
			Assert.False(Game.Active("StageInfo"));
			Game.Run("tap Pin1");
			Assert.True(Game.Active("StageInfo"));
			Assert.Equal("RACE 2", Game.Text("StageInfo.Stage"));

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
		public void APinOfATierTheActiveCarDoesNotFitOpensTheNoCarPopup()
		{
			// Every track of tier 1 has a star (25 stars: tier 2 needs 20 and a star on track 15), so tier 2 opens.
			Game.Launch(pc =>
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
			Game.UntilMap();
			Assert.True(Global.TierUnlocked(2));
			Assert.False(MainMap.instance.track[15].locked);
			Assert.Equal(15, MainMap.instance.activePin);
			Assert.Equal(new[] { 1 }, CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].tier);

			Game.Run("tap Pin15");
			Assert.False(Game.Active("StageInfo"));
			Assert.True(Game.Active("TwoButtonsPopup"));
			Assert.Equal("CHANGE CAR", Game.Text("TwoButtons.Headline"));
			Assert.Equal("GO TO GARAGE", Game.Text("TwoButtons.Right"));
			Assert.Equal(Stage(15).suggestedCar - 1, MenuController2.instance.recommendetCar);

			Game.Run("tap TwoButtons.Left");
			Assert.False(Game.Active("TwoButtonsPopup"));
			Assert.True(Game.MapOpen());
			Assert.Empty(Engine.Errors);
		}

		// ---- daily reward wheel ----

		[Fact]
		public void OnANewDayTheWheelOpensItsFreeSpinGrantsOneRewardAndTheDayAdvances()
		{
			// Online, with a DAILY_REWARD table whose third day holds only cash: the free spin's reward is a currency the
			// game reports to Swrve.
			string folder = Game.NewFolder();
			for (int j = 0; j < 6; j++) Game.SetCell(folder, "DAILY_REWARD", 3, j * 3 + 1, "Coins");
			Game.Launch(pc =>
			{
				pc.dailyReward = DateTime.Now.AddDays(-1).ToString();
				pc.dailyDay = 2;
				pc.premiumBalance = 30;
			}, folder, true);
			UntilWheel();
			Game.Run("wait 0.5");
			DailyRewardData.DailyReward day = DailyRewardData.instance.daily[2];
			Assert.Equal("DAY 3", Game.Text("Daily.Day3"));
			Assert.True(Game.Active("Daily.DayToday3"));
			Assert.False(MainMap.instance.pane.activeSelf);
			Assert.False(MenuController2.instance.upperBelt.activeSelf);

			// Closing needs a spin: neither Back nor a continue button lets the wheel go before one.
			Assert.False(Game.Active("Daily.Continue"));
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

			// The currency given is reported, and the queue sent.
			int given = pc2.moneyBalance - money;
			Assert.True(given > 0, "the spin paid cash");
			Assert.Contains("[swrve] currency_given {\"currency\":\"soft\",\"amount\":" + given + "}", SwrveSDK.Log);
			Assert.Contains("[swrve] currency_given {\"currency\":\"soft+Video\",\"amount\":" + given + "}", SwrveSDK.Log);
			Assert.Contains(SwrveSDK.Log, l => l.StartsWith("[swrve] send_queued "));

			// The day advances and is stamped today.
			Assert.Equal(3, pc2.dailyDay);
			Assert.Equal(DateTime.Now.Date, DateTime.Parse(pc2.dailyReward).Date);

			// A paid spin costs the day's second-spin price in gold: a purchase, sent at once; its cash is not reported
			// as given (only the free spin's is).
			Assert.Equal(day.SpinPrice2 + " for SPIN", Game.Text("Daily.BuySpinText"));
			int beforePaid = pc2.premiumBalance;
			Game.Run("tap Daily.BuySpin");
			Assert.Equal(beforePaid - day.SpinPrice2, pc2.premiumBalance);
			Game.Run("wait 10");
			string purchase = Assert.Single(Game.Swrve("purchase"));
			Assert.Matches("^\\[swrve\\] purchase \\{\"item\":\"Spin\\(\\d\\)\",\"currency\":\"premium\",\"cost\":" + day.SpinPrice2 + ",\"quantity\":1\\}$", purchase);
			Assert.StartsWith("[swrve] send_queued ", SwrveSDK.Log[SwrveSDK.Log.IndexOf(purchase) + 1]);
			Assert.Single(Game.Swrve("currency_given"), l => l.Contains("\"soft\""));

			// After a spin the continue button closes the wheel onto the map.
			Game.Run("tap Daily.Continue");
			Assert.False(DailyRewardPane.instance.pane.activeSelf);
			Assert.True(Game.MapOpen());
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void APaidSpinWithoutEnoughGoldOffersGoldInsteadOfSpinning()
		{
			Game.Launch(pc =>
			{
				pc.dailyReward = DateTime.Now.AddDays(-1).ToString();
				pc.premiumBalance = 0;
			});
			UntilWheel();
			Game.Run("wait 0.5\ntap Daily.Spin\nwait 10");
			// Whatever the free spin gave, the balance is now short of the paid spin's price.
			PrefsManager.prefsContainer.premiumBalance = 0;
			int spins = Private<int>(DailyRewardPane.instance, "spinCount");

			Game.Run("tap Daily.BuySpin");
			Assert.Equal(0, PrefsManager.prefsContainer.premiumBalance);
			Assert.Equal(spins, Private<int>(DailyRewardPane.instance, "spinCount"));
			Assert.True(Game.Active("TwoButtonsPopup"));
			Assert.Equal("You can't afford it!", Game.Text("TwoButtons.Headline"));
		}

		[Fact]
		public void AMissedDayStartsTheRewardDaysAgain()
		{
			Game.Launch(pc =>
			{
				pc.dailyReward = DateTime.Now.AddDays(-3).ToString();
				pc.dailyDay = 4;
			});
			UntilWheel();
			Assert.Equal(0, PrefsManager.prefsContainer.dailyDay);
			Game.Run("wait 0.5");
			Assert.True(Game.Active("Daily.DayToday1"));
		}

		[Fact]
		public void TheWheelPicksEachRewardByItsChance()
		{
			Game.Launch(pc => pc.dailyReward = DateTime.Now.AddDays(-1).ToString());
			UntilWheel();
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

		// ---- level-up ----

		[Fact]
		public void AfterEnoughExperienceTheMenuOpensTheLevelUpPopupAndCollectCreditsItsGold()
		{
			string folder = Game.Launch(pc => { });
			Game.UntilMap();
			Assert.Equal(1, Global.playerLevel);
			Assert.Equal("1", Game.Text("UpperBelt.Level"));
			Assert.False(Game.Active("LevelUpPopup"));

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
			Game.Until(() => Game.Active("LevelUpPopup"), 5f, "the level-up popup");
			Assert.True(Game.MapOpen());

			int[] coins = PlayerLevelController.instance.premiumCoins;
			int reward = coins[1] + coins[2];
			Assert.Equal(reward.ToString(), Game.Text("LevelUp.Reward"));
			Assert.Equal("3\n2\n1", Game.Text("LevelUp.Levels"));
			int gold = PrefsManager.prefsContainer.premiumBalance;
			Game.Run("wait 2\ntap LevelUp.Collect");
			Assert.Equal(gold + reward, PrefsManager.prefsContainer.premiumBalance);
			Assert.False(Game.Active("LevelUpPopup"));
			Assert.True(Game.MapOpen());
			Assert.Empty(Engine.Errors);

			// The next launch has nothing to collect.
			Game.Relaunch(folder);
			Game.UntilMap();
			Assert.Equal(3, Global.playerLevel);
			Assert.False(Game.Active("LevelUpPopup"));
			Assert.Equal(gold + reward, PrefsManager.prefsContainer.premiumBalance);
		}
	}
}

// The game's data files: the bundled tables, texts and plugin parameters, read by the game's own loaders
// as the host starts it, hold every row and column the code goes on to index, in the shapes the code expects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using MIVEFEN.ProjectPluginParameters;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class DataTests
	{
		/// <summary>The loaders that say so have finished; the others run in the same frames (and log if they throw).</summary>
		static bool Loaded()
		{
			return TracksData.instance != null && TracksData.instance.initialized && GameParameters.instance != null && GameParameters.instance.initialized
				&& StoreData.instance != null && StoreData.instance.initialized && TiersData.instance != null && TiersData.instance.initialized
				&& SwrveBuckets.instance != null && SwrveBuckets.instance.initialized
				&& PlayerLevelController.instance != null && PlayerLevelController.instance.levelLock != null;
		}

		static void Rising(IList<int> values, string what)
		{
			for (int i = 1; i < values.Count; i++) Assert.True(values[i] > values[i - 1], what + " not rising at " + i);
		}

		[Fact]
		public void EveryTableLoadsWithTheRowsAndColumnsTheGameReads()
		{
			Game.ToMenu();
			Game.Until(Loaded, 10f, "every table loader to finish");
			Game.Run("wait 1");
			Assert.Empty(Engine.Errors); // no loader threw on a short row, a bad number or a trailing newline

			// CARS + CAR_SKILLS + CARS_UPGRADES: car 10 is the daily race's car; the last row has no garage slot.
			CarsData.CarData[] cars = CarsData.instance.cars;
			int n = cars.Length;
			Assert.InRange(n, 11, 26);
			Assert.True(cars[0].price == 0 && cars[0].premium == 0, "car 0 (the saved default) must be free");
			string[] skills = { "Reduced_Slow_Down", "Cash_Multiplier", "Points_Multiplier", "More_Coins", "More_Stars", "Head_Start", "Easy_Near_Miss", "Easy_Combo", "Extra_Life", "None" };
			for (int c = 0; c < n; c++)
			{
				CarsData.CarData car = cars[c];
				string at = "car " + c + ": ";
				Assert.True(car.swrveId == c + 1, at + "swrveId is its 1-based row (stages' suggestedCar is compared with it)");
				Assert.InRange(car.gears.Length, 1, 6);
				foreach (PlayerCarControl.Gear gear in car.gears)
					Assert.True(gear.maxVel > gear.minVel && gear.timeToMax > 0f && gear.maxRPM > gear.minRPM, at + "gear");
				Assert.True(car.brakeController.maxVel > 0f && car.turnSpeed > 0f && car.nitroTime > 0f && car.tankCapacity > 0, at + "brake/steer/nitro/tank");
				Assert.InRange(car.tier.Length, 1, 2);
				Assert.All(car.tier, t => Assert.InRange(t, 1, 7));
				Assert.InRange(car.starsLock, 0, 45);
				Assert.InRange(car.startColor, 1, CarsData.instance.colors.Length);
				Assert.False(string.IsNullOrEmpty(car.garageName), at + "garageName");
				Assert.NotNull(Resources.Load<GameObject>("Prefabs/PlayerCars2/" + car.name).GetComponent<PlayerCarControl>());
				Assert.Contains(car.specialType, skills);
				if (c < n - 1)
				{
					Assert.True(car.upgradeCounts >= 3, at + "a garage car needs 3 upgrade rows");
					for (int u = 0; u < 3; u++)
						Assert.True(car.upgradeSpeedPrice[u] > 0 && car.upgradeNitroPrice[u] > 0 && car.upgradeTankPrice[u] > 0, at + "upgrade " + u + " price");
				}
			}

			// STAGES: 7 tiers x 15; boss stages (5, 10, 20, ...) have one goal, the others three.
			TracksData.StageData[] stages = TracksData.instance.stage;
			Assert.Equal(7 * 15, stages.Length);
			Dictionary<int, string[]> words = new Dictionary<int, string[]> {
				{ 3, LettersData.instance.words3 }, { 4, LettersData.instance.words4 }, { 5, LettersData.instance.words5 },
				{ 6, LettersData.instance.words6 }, { 7, LettersData.instance.words7 } };
			for (int s = 0; s < stages.Length; s++)
			{
				TracksData.StageData stage = stages[s];
				string at = "stage " + s + ": ";
				Assert.True(stage.mode == Global.PlayModeType.oneWay || stage.mode == Global.PlayModeType.twoWay, at + "mode");
				Assert.InRange(stage.mapNr, 1, 7);
				Assert.InRange(stage.suggestedCar, 1, n - 1);
				Assert.True(stage.multiplier > 0f && stage.trafficCarsSpeedModMin > 0f && stage.trafficCarsSpeedModMax >= stage.trafficCarsSpeedModMin, at + "multipliers");
				Assert.Equal(stage.bossRace ? 1 : 3, stage.scoreToBeat.Count(v => v > 0));
				Assert.True(stage.scoreToBeat[0] > 0, at + "first goal");
				if (stage.wordSize != 0)
					Assert.True(words[stage.wordSize].Length > 0, at + "no MISSION_WORDS of " + stage.wordSize + " letters");
			}

			// MISSION_WORDS: each list's words are exactly its length, in the nine letters GameController.SetWord maps.
			foreach (KeyValuePair<int, string[]> list in words)
				Assert.All(list.Value, w => Assert.Matches("^[ACEGINRWD]{" + list.Key + "}$", w));

			// DAILY_RACE: one block of stages per tier.
			DailyRaceData.StageData[] daily = DailyRaceData.instance.stage;
			Assert.True(daily.Length >= 7 && daily.Length % 7 == 0 && daily.Length <= 105, "DAILY_RACE rows " + daily.Length);
			Assert.All(daily, d => Assert.True(d.mapNr >= 1 && d.mapNr <= 7 && d.scoreToBeat > 0 && d.reward > 0 && d.trafficCarsSpeedModMin > 0f, "daily race row"));

			// DAILY_REWARD: GetReward rolls 0..99 against the running sum of the six chances.
			Assert.NotEmpty(DailyRewardData.instance.daily);
			for (int d = 0; d < DailyRewardData.instance.daily.Length; d++)
			{
				DailyRewardData.DailyReward reward = DailyRewardData.instance.daily[d];
				Assert.Equal(d + 1, reward.day);
				Assert.All(reward.rewardChance, p => Assert.True(p >= 0));
				Assert.Equal(100, reward.rewardChance.Sum());
				Assert.All(reward.rewardValue, v => Assert.True(v > 0));
				Assert.True(reward.SpinPrice2 > 0 && reward.SpinPrice3 > 0, "spin prices");
			}

			// BOOSTS: the random boost draws by these weights (normal and first draw).
			BoostsData boosts = BoostsData.instance;
			foreach (BoostsData.Boost b in new[] { boosts.coinMagnet, boosts.turbo, boosts.fasterNitroRefill, boosts.cashMultiplier })
				Assert.True(b.boostChance > 0f && b.boostChanceFirst > 0f, "boost chances");
			Assert.True(boosts.magnetRadius > 0f && boosts.turboTimeToMax > 0f && boosts.turboMaxSpeed > 0f && boosts.nitroRefillAuto > 0f && boosts.cashMultiplierValue > 1f);

			// DECAL_SKILLS: all 12 rows; cashModifier adds value-1.
			Assert.All(DecalsData.instance.swrveId, id => Assert.True(id != 0));
			Assert.All(DecalsData.instance.cashModifier, m => Assert.True(m > 0f));

			// GAME_PARAMETERS: all 82 rows read (the last is a bool), a few values the game divides by or counts on.
			GameParameters p = GameParameters.instance;
			Assert.False(string.IsNullOrEmpty(p.version));
			Assert.Equal(1000, p.softStartAmount);
			Assert.True(p.hardStartAmount > 0 && p.premiumToSoft > 0 && p.pointsForNearMissCombo > 0f && p.pointsToExp > 0f && p.checkNewContent > 0, "parameters");
			Assert.InRange(p.freeCarID, 1, n - 1);
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, p.avatarsOrder.OrderBy(a => a));
			Assert.All(p.softVideo.Concat(p.premiumVideo), v => Assert.True(v > 0));
			Assert.Equal(new TimeSpan(p.dailyRaceWaitingTime, 0, 0), Global.retryTime);
			Assert.True(p.dailyRaceWaitingTime > 0);

			// PLAYER_LEVEL: 101 rows, thresholds from 0 rising (levels 1..100 and levelLock[100]).
			Assert.Equal(101, PlayerLevelController.instance.levelLock.Length);
			Assert.Equal(0, PlayerLevelController.instance.levelLock[0]);
			Rising(PlayerLevelController.instance.levelLock, "PLAYER_LEVEL thresholds");
			Assert.All(PlayerLevelController.instance.premiumCoins, v => Assert.True(v >= 0));

			// ACHIEVEMENTS: 66 rows (the saved arrays and AchievementsManager's ids 0..65).
			AchievementsData a = AchievementsData.instance;
			Assert.Equal(66, a.achievName.Length);
			for (int i = 0; i < 66; i++)
				Assert.True(a.achievName[i].Length > 0 && a.description[i].Length > 0 && a.maxValue[i] >= 1 && a.prize[i] >= 0, "achievement " + i);

			// STORE: 0 double cash, 1..6 gold packs rising, 8..13 cash packs bought with gold.
			StoreData.StorePurchase[] store = StoreData.instance.storePurchase;
			Assert.True(store.Length >= 14, "STORE rows " + store.Length);
			Assert.Equal(0, store[0].currency_amount);
			Rising(store.Skip(1).Take(6).Select(x => x.currency_amount).ToList(), "gold packs");
			Assert.True(store[1].currency_amount > 0);
			for (int i = 8; i <= 13; i++) Assert.True(store[i].hard_cost > 0 && store[i].currency_amount > 0, "cash pack " + i);
			int[] ids = store.Take(14).Where((x, i) => i != 7).Select(x => x.swrve_id).ToArray();
			Assert.True(ids.All(id => id != 0) && ids.Distinct().Count() == ids.Length, "STORE swrve ids");

			// TIERS: 7 rows, stars to open tiers 2..7 rising and reachable (15 stages x 3 stars), opaque colours.
			TiersData tiers = TiersData.instance;
			Assert.Equal(7, tiers.starsLock.Length);
			Rising(tiers.starsLock.Skip(1).ToList(), "TIERS starsLock");
			Assert.All(tiers.starsLock, l => Assert.InRange(l, 0, 45));
			Assert.All(tiers.colors, col => Assert.True(col.r >= 0f && col.r <= 1f && col.g >= 0f && col.g <= 1f && col.b >= 0f && col.b <= 1f && col.a == 1f));

			// BUCKETS: GetBucket(4, ...) reads row 4; each row is lo;hi pairs, rising.
			SwrveBuckets.Bucket[] buckets = SwrveBuckets.instance.buckets;
			Assert.True(buckets.Length >= 4);
			foreach (SwrveBuckets.Bucket bucket in buckets)
			{
				Assert.True(bucket.bucketValues.Length >= 2 && bucket.bucketValues.Length % 2 == 0, "bucket pairs");
				for (int i = 0; i + 1 < bucket.bucketValues.Length; i++) Assert.True(bucket.bucketValues[i + 1] >= bucket.bucketValues[i]);
			}
			Assert.NotEmpty(SwrveBuckets.instance.GetBucket(4, buckets[3].bucketValues[0]));
		}

		/// <summary>Values the tables write with a decimal point, one from each table that has them.</summary>
		static float[] Decimals()
		{
			CarsData.CarData car = CarsData.instance.cars[0];
			return new[] { car.specialValue, car.upgradeSpeedAdd[0], GameParameters.instance.timeToChangeGear, TracksData.instance.stage[0].multiplier,
				DailyRaceData.instance.stage[0].multiplier, DecalsData.instance.cashModifier[1], BoostsData.instance.turboTimeToMax, TiersData.instance.colors[0].g };
		}

		[Fact]
		public void TablesEndingInALineBreakLoadAlikeOnADeviceThatWritesDecimalCommas()
		{
			Game.ToMenu();
			Game.Until(Loaded, 10f, "every table loader to finish");
			Game.Run("wait 1");
			float[] shipped = Decimals();
			Commands.Stop();

			// The save folder's copies of the tables (as a content update leaves them) each end in a line break.
			string folder = Game.NewFolder();
			foreach (string table in Directory.GetFiles(Path.Combine(Engine.ResourcesFolder, "text"), "*.txt"))
				File.WriteAllText(Path.Combine(folder, Path.GetFileName(table)), File.ReadAllText(table) + "\n");
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Game.ToMenu(folder);
				Game.Until(Loaded, 10f, "every table loader to finish");
				Game.Run("wait 1");
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
			Assert.Empty(Engine.Errors);
			Assert.Equal(shipped, Decimals());
		}

		[Fact]
		public void TheTextsAndPluginParametersHoldWhatTheCodeAsksFor()
		{
			Game.Start();
			Game.Run("wait 1");

			// lang.en.xml: every text the game shows is there and non-empty.
			Lang lang = Lang.instance;
			foreach (FieldInfo field in typeof(Lang).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.FieldType == typeof(string)))
				Assert.False(string.IsNullOrWhiteSpace((string)field.GetValue(lang)), "Lang." + field.Name);

			// project-plugin-params-current names the config; every key the code reads with the throwing getter is set.
			string[] keys = { "ads_mopub_fs_entry", "ads_mopub_fs_ingame", "ads_mopub_fs_video", "analytics_ga_app_id", "analytics_ga_app_name",
				"game_bundle", "game_version", "apprater_config_id", "apprater_trigger", "apprater_config_url", "apprater_enabled", "apprater_link" };
			foreach (string key in keys)
				Assert.False(string.IsNullOrEmpty(ParameterManager.Instance.Get(key)), key);
			Dictionary<string, string> rater = ParameterManager.Instance.GetAll(k => k.StartsWith("apprater_"));
			Assert.Contains(rater.Keys, k => k.Contains("_cond_"));
			Assert.Empty(Engine.Errors);
		}
	}
}

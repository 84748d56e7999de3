// The jobs that run beside the screens: content update, analytics, ads, deep links and notifications, each
// driven from the start through the game's code and the SDK stand-ins.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using MIVEFEN.ProjectPluginParameters;
using Swrve.Messaging;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
	[Collection("Engine")]
	public class SideJobTests : IDisposable
	{
		// GAME_PARAMETERS data rows (0-based after the header, as GameParameters indexes them).
		const int DailyVideoLimitRow = 63;
		const int CheckNewContentRow = 66;
		const int SoftStartAmountRow = 79;

		// The tables SwrveController downloads.
		static readonly string[] Tables = { "ACHIEVEMENTS", "BOOSTS", "CAR_SKILLS", "CARS", "CARS_UPGRADES", "DAILY_RACE", "DAILY_REWARD", "DECAL_SKILLS", "GAME_PARAMETERS", "MISSION_WORDS", "PLAYER_LEVEL", "STAGES", "STORE", "TIERS" };

		const string Premium1 = "com.syrivex.and.fast_car_racing.iap.premium1";
		const string Premium2 = "com.syrivex.and.fast_car_racing.iap.premium2";

		readonly ITestOutputHelper output;
		readonly TextWriter console;
		readonly StringWriter printed = new StringWriter();

		// The stand-ins' Android plugin and ad lines go to standard output only: each test reads what was printed.
		public SideJobTests(ITestOutputHelper output)
		{
			this.output = output;
			console = Console.Out;
			Console.SetOut(printed);
		}

		// The Swrve resources file is a process-wide host setting (a start does not clear it): a test leaves none.
		public void Dispose()
		{
			Console.SetOut(console);
			SwrveSDK.ResourcesFile = null;
			output.WriteLine(string.Join("\n", printed.ToString().Split('\n').Where(l => !l.StartsWith("[android]"))));
			foreach (string error in Engine.Errors) output.WriteLine("ERROR " + error);
		}

		// ---- helpers ----

		static PrefsContainer Prefs { get { return PrefsManager.prefsContainer; } }

		/// <summary>A folder of the 14 tables on this machine (the bundled ones with the given GAME_PARAMETERS rows
		/// changed) and its file:// URL, as a content server would hold them.</summary>
		static string ContentFolder(out string url, params int[] rowsAndValues)
		{
			string folder = Game.NewFolder();
			foreach (string table in Tables) File.Copy(Bundled(table), Path.Combine(folder, table + ".txt"));
			for (int i = 0; i + 1 < rowsAndValues.Length; i += 2) Game.SetParameter(folder, rowsAndValues[i], rowsAndValues[i + 1].ToString(CultureInfo.InvariantCulture));
			url = new Uri(folder + "/").AbsoluteUri;
			return folder;
		}

		static string Bundled(string table)
		{
			return Path.Combine(Engine.ResourcesFolder, "text", table + ".txt");
		}

		/// <summary>The Swrve campaign's remote resources: ALL.ContentURL names where the tables are.</summary>
		static void ContentUrl(string url)
		{
			string file = Path.Combine(Game.NewFolder(), "resources.json");
			File.WriteAllText(file, "{\"ALL\":{\"ContentURL\":\"" + url + "\"}}");
			Game.Run("swrve-resources " + file);
		}

		static void AssertSameTables(string expectedFolder, string folder)
		{
			foreach (string table in Tables)
			{
				Assert.True(File.Exists(Path.Combine(folder, table + ".txt")), table + " is in place");
				Assert.Equal(File.ReadAllText(Path.Combine(expectedFolder, table + ".txt")), File.ReadAllText(Path.Combine(folder, table + ".txt")));
			}
		}

		static string[] Temp(string folder)
		{
			return Directory.GetFiles(Path.Combine(folder, "temp"));
		}

		string Printed()
		{
			return printed.ToString();
		}

		// ---- content update ----

		[Fact]
		public void ContentUpdateDownloadsTheTablesAndTheLoadersReadTheNewCopies()
		{
			// A first launch online: the Swrve resources name a folder of tables that start the player with 1234
			// cash and check for new content when the menu first opens (MenuController2 counts returns to the menu
			// from -1, so a checkNewContent of 0 means the first visit).
			string url1;
			string content1 = ContentFolder(out url1, CheckNewContentRow, 0, SoftStartAmountRow, 1234);
			ContentUrl(url1);
			string folder = Game.ToMenu(online: true);

			// The 14 tables came through persistentDataPath/temp into place, the URL is remembered, and the
			// loaders read the new copies.
			AssertSameTables(content1, folder);
			Assert.Empty(Temp(folder));
			Assert.Equal(url1, PlayerPrefs.GetString("contentUrl"));
			Assert.Equal(0, GameParameters.instance.checkNewContent);
			Assert.Equal(1234, Prefs.moneyBalance);

			// The next launch: the URL is unchanged, so nothing is downloaded. During the session the campaign
			// moves the content to a new folder; the menu's check finds it and downloads it for the next start.
			string url2;
			string content2 = ContentFolder(out url2, CheckNewContentRow, 0, SoftStartAmountRow, 1234, DailyVideoLimitRow, 9);
			Commands.Stop();
			Game.Start(folder);
			Game.Run("net on");
			Game.Until(SwrveController.IsReady, 2f, "the content check at start");
			Assert.Empty(Temp(folder));
			ContentUrl(url2);
			Game.Until(Game.InMenu, 30f, "the loader done in NewMainMenu");
			Game.Run("wait 4");
			Assert.Equal(14, Temp(folder).Length);
			Assert.Equal(1, PlayerPrefs.GetInt("replaceContent"));
			Assert.Equal(url2, PlayerPrefs.GetString("contentUrl"));
			AssertSameTables(content1, folder);
			Assert.Equal(5, GameParameters.instance.dailyVideoLimit);

			// The launch after: replaceContent moves them into place first, and the loaders read them.
			Game.Relaunch(folder, true);
			AssertSameTables(content2, folder);
			Assert.Empty(Temp(folder));
			Assert.Equal(0, PlayerPrefs.GetInt("replaceContent"));
			Assert.Equal(9, GameParameters.instance.dailyVideoLimit);
		}

		[Fact]
		public void AFailedDownloadKeepsTheTablesAndTheLoaderGoesOn()
		{
			string url1;
			string content1 = ContentFolder(out url1, SoftStartAmountRow, 1234);
			ContentUrl(url1);
			string folder = Game.ToMenu(online: true);
			AssertSameTables(content1, folder);

			// The campaign names a folder where the tenth table is missing: its download fails.
			string url2;
			string content2 = ContentFolder(out url2, SoftStartAmountRow, 4321);
			File.Delete(Path.Combine(content2, "MISSION_WORDS.txt"));
			ContentUrl(url2);
			Game.Relaunch(folder, true);

			// The Loader still opened the menu; the tables and the remembered URL are the old ones.
			Assert.True(Global.loaderDone);
			AssertSameTables(content1, folder);
			Assert.Equal(url1, PlayerPrefs.GetString("contentUrl"));
			Assert.Equal(0, PlayerPrefs.GetInt("replaceContent"));
			Assert.Equal(1234, GameParameters.instance.softStartAmount);

			// A launch online on which the Swrve SDK never initialises: after its wait the Loader goes on all the same.
			Commands.Stop();
			Game.Start(folder);
			Game.Run("net on");
			SwrveComponent.Instance.enabled = false;
			Game.Run("consent");
			Game.Until(Game.InMenu, 30f, "the loader done in NewMainMenu");
			Assert.False(SwrveComponent.Instance.SDK.Initialised);
			AssertSameTables(content1, folder);
		}

		// ---- analytics ----

		[Fact]
		public void AnalyticsReportEventsUserPropertiesAndPurchasesToSwrveAndTheScreenToGoogleAnalytics()
		{
			Game.ToMenu(online: true);
			Game.Run("tap FirstScreen.Avatar2\ntap FirstScreen.Select\nwait 1");

			// Google Analytics logs the Loader screen.
			Assert.Contains("Loader", GoogleAnalyticsV3.Screens);

			// Events with their payloads, as the first screen sends them.
			Assert.Contains("[swrve] event navigation.choose_avatar.show {}", SwrveSDK.Log);
			Assert.Contains("[swrve] event navigation.choose_avatar.selected {\"selectedAvatarId\":\"2\"}", SwrveSDK.Log);
			Assert.Contains("[swrve] event navigation.choose_avatar.accepted {\"chosenAvatarId\":\"2\",\"selectCount\":\"1\"}", SwrveSDK.Log);

			// User updates: balances, the chosen avatar, and the player level under its own name (it was once
			// sent as "Level", which took id 0, the soft balance's slot), each cached under its id.
			Assert.Contains("[swrve] user {\"chosen_avatar\":\"2\"}", SwrveSDK.Log);
			Assert.Contains("[swrve] user {\"player_level\":\"1\"}", SwrveSDK.Log);
			Assert.DoesNotContain(SwrveSDK.Log, l => l.Contains("\"Level\""));
			Assert.Equal(1f, PlayerPrefs.GetFloat("userPropertie7"));
			Assert.Contains("[swrve] user {\"monetization_soft_balance\":\"1000\"}", SwrveSDK.Log);
			Assert.Equal(1000f, PlayerPrefs.GetFloat("userPropertie0"));

			// A pack bought in the store: the purchase report (Google Play form) and the shop's event with payload.
			int premium = Prefs.premiumBalance;
			Unibiller.CompletePurchaseForTest(Premium1);
			Game.Run("wait 1");
			int amount = StoreData.instance.storePurchase[1].currency_amount;
			Assert.Equal(premium + amount, Prefs.premiumBalance);
			string iap = Assert.Single(Game.Swrve("iap_google_play"));
			Assert.Contains("\"product_id\":\"H_PACK(" + StoreData.instance.storePurchase[1].swrve_id + ")\"", iap);
			Assert.Contains("\"price\":0.99", iap);
			Assert.Single(Game.Swrve("event navigation.shop.premium.bought" + StoreData.instance.storePurchase[1].swrve_id),
				l => l.Contains("\"premiumBalance\":\"" + premium + "\""));
		}

		[Fact]
		public void OfflineNothingIsReported()
		{
			Game.ToMap();
			Assert.Empty(SwrveSDK.Log);
			Assert.Contains("Loader", GoogleAnalyticsV3.Screens);
		}

		[Fact]
		public void EventsWithoutPayloadWaitForTheSdkAndGoOutInOrder()
		{
			Game.ToMap(online: true);
			SwrveSDK sdk = SwrveComponent.Instance.SDK;
			int before = SwrveSDK.Log.Count;

			// The SDK is not initialised yet: the no-payload events queue; an event with a payload goes at once.
			sdk.Initialised = false;
			SwrveEvents.instance.SendEvent("first");
			SwrveEvents.instance.SendEvent("second");
			SwrveEvents.instance.SendEvent("with.payload", "key", 1);
			Game.Run("wait 1");
			Assert.Equal(new[] { "[swrve] event with.payload {\"key\":\"1\"}" }, SwrveSDK.Log.Skip(before).ToArray());

			sdk.Initialised = true;
			Game.Run("wait 1");
			Assert.Equal(new[] { "[swrve] event first {}", "[swrve] event second {}" }, SwrveSDK.Log.Skip(before + 1).ToArray());
		}

		// ---- ads ----

		[Fact]
		public void AdsInitialiseWithTheParameterIdsAndTheLoaderDoesNotWaitForAnAdThatDoesNotFill()
		{
			Game.Start();
			Game.Run("consent");
			Game.Until(() => Engine.CurrentScene == "NewMainMenu", 30f, "NewMainMenu loaded");
			int menuFrame = Engine.FrameCount;
			Game.Until(() => Global.loaderDone, 30f, "the loader done");

			// AdManager asked for the three ad units the parameters name (each one is requested only with an id).
			Assert.True(AdManager.Instance.Initialized);
			Assert.Equal("mopub-fullscreen-entry", ParameterManager.Instance.Get("ads_mopub_fs_entry"));
			Assert.Equal("mopub-fullscreen-ingame", ParameterManager.Instance.Get("ads_mopub_fs_ingame"));
			Assert.Equal("mopub-fullscreen-video", ParameterManager.Instance.Get("ads_mopub_fs_video"));
			Assert.Contains("[mopub] entry interstitial: no fill", Printed());
			Assert.Contains("[mopub] in-game interstitial: no fill", Printed());
			Assert.Contains("[mopub] rewarded video: no fill", Printed());

			// Nothing filled: the Loader went on within adLoadTimeout (5 s) of the menu loading, and showed no ad.
			Assert.True(Engine.FrameCount - menuFrame <= 5 * 60, "loader done " + (Engine.FrameCount - menuFrame) + " frames after the menu loaded");
			Assert.DoesNotContain("interstitial shown", Printed());
		}

		[Fact]
		public void AFilledEntryAdIsShownAndItsDismissalLetsTheLoaderGoOn()
		{
			Game.Start();
			Game.Until(() => AdManager.Instance.Initialized, 2f, "AdManager initialised");
			AdManager.FillAdsForTest();
			Game.Run("consent");
			Game.Until(() => Printed().Contains("[mopub] entry interstitial shown"), 30f, "the entry interstitial shown");
			Assert.False(Global.loaderDone, "the loader waits while the ad is on screen");
			Game.Until(() => Global.loaderDone, 2f, "the loader done");
			Assert.Contains("[mopub] entry interstitial dismissed", Printed());
			Assert.Equal("NewMainMenu", Engine.CurrentScene);
		}

		[Fact]
		public void ABoughtPackTurnsAdsOff()
		{
			string folder = Game.ToMap();
			Assert.True(AdManager.Instance.AdsEnabled);
			Unibiller.CompletePurchaseForTest(Premium2);
			Game.Run("wait 1");
			Assert.False(AdManager.Instance.AdsEnabled);
			Assert.Equal(1, Prefs.MoPubAdsEnabled);

			// The next launch: an entry ad fills, but none is shown.
			Commands.Stop();
			Game.Start(folder);
			Game.Until(() => AdManager.Instance.Initialized, 2f, "AdManager initialised");
			AdManager.FillAdsForTest();
			Game.Until(() => Global.loaderDone, 30f, "the loader done");
			Assert.DoesNotContain("interstitial shown", Printed());
		}

		// ---- deep links ----

		/// <summary>Records whether the buttons were enabled while the message's button action ran.</summary>
		sealed class ActionWatch : ISwrveCustomButtonListener
		{
			readonly ISwrveCustomButtonListener game;
			public List<bool> enabledDuringAction = new List<bool>();

			public ActionWatch(ISwrveCustomButtonListener game)
			{
				this.game = game;
			}

			public void OnAction(string customAction)
			{
				enabledDuringAction.Add(ButtonController.instance.btnEnabled);
				game.OnAction(customAction);
			}
		}

		static CarInfo Car(int index)
		{
			return CarInfo.Load(CarsData.instance.cars[index]);
		}

		[Fact]
		public void DeepLinksGrantSendAndBuyWhileTheMessageLocksTheButtons()
		{
			Game.ToMap(online: true);
			SwrveSDK sdk = SwrveComponent.Instance.SDK;
			ActionWatch watch = new ActionWatch(sdk.GlobalCustomButtonListener);
			sdk.GlobalCustomButtonListener = watch;
			string activeCar = Prefs.carsInfo[Prefs.activeCarNr];

			// Currency gifts.
			int money = Prefs.moneyBalance;
			int premium = Prefs.premiumBalance;
			Game.Run("swrve-action swrve://deeplink?gift_currency_hard=25&gift_currency_soft=500");
			Assert.Equal(money + 500, Prefs.moneyBalance);
			Assert.Equal(premium + 25, Prefs.premiumBalance);

			// A gifted car, and gifted upgrades of another car: saved into those cars' own slots.
			Game.Run("swrve-action swrve://deeplink?gift_item=car&item_parameters=4&item_amount=1");
			Assert.True(Car(3).available);
			Game.Run("swrve-action swrve://deeplink?gift_item=upgrade&item_parameters=3;S&item_amount=2");
			Assert.Equal(2, Car(2).speed);
			Assert.Equal(activeCar, Prefs.carsInfo[Prefs.activeCarNr]);

			// A campaign's event.
			Game.Run("swrve-action swrve://deeplink?event=campaign.weekend");
			Assert.Contains("[swrve] event campaign.weekend {}", SwrveSDK.Log);

			// A store purchase goes to billing, which is not paid: nothing is granted.
			money = Prefs.moneyBalance;
			premium = Prefs.premiumBalance;
			Game.Run("swrve-action swrve://deeplink?purchase_id=" + Premium2 + "&gift_currency_hard=100&gift_currency_soft=100");
			Assert.Contains("[unibill] purchase " + Premium2 + " failed: not paid", Printed());
			Assert.False(DeepLinkController.purchaseLock);
			Assert.Equal(money, Prefs.moneyBalance);
			Assert.Equal(premium, Prefs.premiumBalance);

			// The message locked the buttons while its action ran and unlocked them when dismissed.
			Assert.Equal(5, watch.enabledDuringAction.Count);
			Assert.All(watch.enabledDuringAction, enabled => Assert.False(enabled));
			Assert.True(ButtonController.instance.btnEnabled);
			Assert.False(ButtonController.instance.trackPinLock);
		}

		[Fact]
		public void ADeepLinkUpgradePurchaseUpgradesThatCarForItsPrice()
		{
			// "upgrade" once made the car available and the upgrade switch sat under "decal", and the
			// upgrades were saved into the garage's active car.
			Game.ToMap(online: true);
			string activeCar = Prefs.carsInfo[Prefs.activeCarNr];
			int money = Prefs.moneyBalance;
			Game.Run("swrve-action swrve://deeplink?purchase_item=upgrade&item_parameters=3;N&item_amount=1&currency_soft=100&currency_hard=0&no_currency_event=x");
			Assert.Equal(money - 100, Prefs.moneyBalance);
			Assert.Equal(1, Car(2).nitro);
			Assert.False(Car(2).available);
			Assert.Equal(activeCar, Prefs.carsInfo[Prefs.activeCarNr]);

			// Without the price in hand nothing is bought, and the campaign's event says so.
			Game.Run("swrve-action swrve://deeplink?purchase_item=upgrade&item_parameters=3;N&item_amount=1&currency_soft=0&currency_hard=100000&no_currency_event=campaign.no_cash");
			Assert.Equal(1, Car(2).nitro);
			Assert.Contains("[swrve] event campaign.no_cash {}", SwrveSDK.Log);
		}

		[Fact]
		public void DeepLinkGotoOpensTheScreen()
		{
			Game.ToMap(online: true);
			MenuController2 menu = MenuController2.instance;

			Game.Run("swrve-action swrve://deeplink?goto=soft_shop");
			Assert.True(menu.shop.activeSelf, "shop");
			Assert.True(ShopPaneController.instance.MoneyPane.activeSelf, "cash pane");
			Game.Run("key Back");

			Game.Run("swrve-action swrve://deeplink?goto=garage");
			Assert.True(GaragePane.instance.pane.activeSelf, "garage");

			Game.Run("swrve-action swrve://deeplink?goto=customize");
			Assert.True(GaragePane.instance.customize.activeSelf, "customize");

			Game.Run("swrve-action swrve://deeplink?goto=options");
			Assert.True(OptionsPane.instance.pane.activeSelf, "options");
			Assert.False(OptionsPane.instance.steeringType.activeSelf);

			Game.Run("swrve-action swrve://deeplink?goto=choose_steerings");
			Assert.True(OptionsPane.instance.pane.activeSelf, "options");
			Assert.True(OptionsPane.instance.steeringType.activeSelf, "steering chooser");

			Game.Run("swrve-action swrve://deeplink?goto=premium_shop");
			Assert.True(menu.shop.activeSelf, "shop");
			Assert.True(ShopPaneController.instance.PremiumPane.activeSelf, "premium pane");
			Game.Run("key Back");

			Game.Run("swrve-action swrve://deeplink?goto=highest_unlocked");
			Assert.True(MainMap.instance.pane.activeSelf, "map");
			Assert.True(MainMap.instance.track[Prefs.highestLevel].selected, "highest unlocked track selected");
			Assert.True(menu.stageInfo.activeSelf, "stage info");
			Game.Run("key Back");

			Game.Run("swrve-action swrve://deeplink?goto=leaderboards");
			Assert.True(MainMap.instance.pane.activeSelf, "map");
			Assert.Contains("[playgames] authenticate", Printed().Substring(Printed().IndexOf("> swrve-action swrve://deeplink?goto=leaderboards")));
		}

		// ---- notifications ----

		[Fact]
		public void TheStartSchedulesTheWeeklyNotificationsAndAnOpenedPushSendsItsEvent()
		{
			DateTime now = DateTime.Now;
			Game.ToMap(online: true);

			// The Android plugin: cleared, then Friday, Saturday, Sunday and Wednesday at 17:00, weekly, each at
			// least four hours ahead.
			string[] android = Printed().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("[android] com.tb.notification.NotificationUnityPlugin.")).ToArray();
			Assert.Equal("[android] com.tb.notification.NotificationUnityPlugin._init()", android[0]);
			Assert.Equal("[android] com.tb.notification.NotificationUnityPlugin._clearAll(True)", android[1]);
			DayOfWeek[] days = { DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday, DayOfWeek.Wednesday };
			Assert.Equal(6, android.Length);
			for (int id = 0; id < 4; id++)
			{
				Match m = Regex.Match(android[2 + id], @"_scheduleRepeatingNotification\((\d+), (\d+), (\d+), Highways Await!, (.*), Become Racing Legend\)$");
				Assert.True(m.Success, android[2 + id]);
				Assert.Equal(id, int.Parse(m.Groups[1].Value));
				DateTime at = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(m.Groups[2].Value)).ToLocalTime().DateTime;
				at = new DateTime(at.Year, at.Month, at.Day, at.Hour, at.Minute, 0).AddMinutes(at.Second >= 30 ? 1 : 0);
				Assert.Equal(days[id], at.DayOfWeek);
				Assert.Equal(17, at.Hour);
				Assert.Equal(0, at.Minute);
				Assert.InRange((at - now).TotalHours, 4 - 0.1, 7 * 24 + 4);
				Assert.Equal(7L * 24 * 3600 * 1000, long.Parse(m.Groups[3].Value));
				Assert.Contains(m.Groups[4].Value, new[] { "Are you bored? Hit the road!", "The race is on!" });
			}

			// A push opened: the game's listener sends the payload's event (once a session).
			Game.Run("push push.weekly.opened");
			Assert.Contains("[swrve] event push.weekly.opened {}", SwrveSDK.Log);
			Game.Run("push push.other.opened");
			Assert.DoesNotContain("[swrve] event push.other.opened {}", SwrveSDK.Log);
		}
	}
}

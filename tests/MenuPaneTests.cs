// The menu's panes, driven from the start with the host's commands: garage, upgrades, customize, shop, achievements,
// free car and promo keys, options, the garage and customize tutorials, the rater popup and the video slider.
using System;
using System.IO;
using System.Xml.Serialization;
using MIVEFEN.ExtendedInput;
using MIVEFEN.Rater.Controller;
using MIVEFEN.Rater.Example;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The shared "Engine" collection makes xUnit run these tests one after another, never in
	/// parallel. Each test starts the game afresh. It then reads results from the live
	/// PrefsManager.prefsContainer or from the saved XML through Saved().
	/// </summary>
	[Collection("Engine")]
	public class MenuPaneTests
	{
		// ---- garage ----

		[Theory]
		[InlineData("Garage.Buy", "Buy.Confirm", false)]
		[InlineData("Garage.BuyGold", "Buy2.Confirm", true)]
		public void GarageBuysAnUnlockedCarItsBalanceCovers(string buy, string confirm, bool gold)
		{
			// Six stars in tier 1 unlock car 2 (4000 cash or 40 gold); the first launch adds 1000 cash and 10 gold.
			Game.ToMap(setup: pc => { StarsInTier1(pc, 6); pc.moneyBalance = 3000; pc.premiumBalance = 30; });
			// Next moves from car 1 to car 2, which activeCarNr reports as index 1.
			Game.Run("tap Map.Garage\ntap Garage.Next");
			Assert.Equal(1, GaragePane.instance.activeCarNr);

			// Cash purchases confirm in the Buy popup and gold purchases in Buy2.
			Game.Run("tap " + buy + "\ntap " + confirm);

			PrefsContainer saved = Saved();
			// Setup 3000 plus the launch's 1000 gives 4000 cash, and 30 plus 10 gives 40 gold.
			// Buying with cash leaves 0 cash and 40 gold. Buying with gold leaves 4000 cash and 0
			// gold.
			Assert.Equal(gold ? 4000 : 0, saved.moneyBalance);
			Assert.Equal(gold ? 0 : 40, saved.premiumBalance);
			// Field 7 of the dot-separated car record reads "1" once the car is owned.
			Assert.Equal("1", saved.carsInfo[1].Split('.')[7]);
			Assert.Equal(1, saved.activeCarNr);
			// Buying also selects the car, so the Selected mark shows and both buy buttons hide.
			Assert.True(Game.Active("Garage.Selected"));
			Assert.False(Game.Active("Garage.Buy") || Game.Active("Garage.BuyGold"));
		}

		[Fact]
		public void GarageShortOfCashOrGoldOpensTheNoMoneyOrNoGoldPopup()
		{
			// 2000 plus the launch's 1000 is 3000 cash, 1000 short of 4000. Gold stays at the
			// launch's 10, short of 40.
			Game.ToMap(setup: pc => { StarsInTier1(pc, 6); pc.moneyBalance = 2000; });
			Game.Run("tap Map.Garage\ntap Garage.Next\ntap Garage.Buy");
			Assert.True(MenuController2.instance.popupTwoButtons.gameObject.activeSelf);
			// The 1000 cash for 10 gold offer matches the rate of 100 cash a gold used in the
			// no-money test below.
			Assert.Equal("You need more Cash. Do you want to buy 1000 for 10 Gold?", MenuController2.instance.popupTwoButtons.text.text);

			// Left declines the conversion. The gold button then finds 10 of 40 gold and opens the
			// no-gold popup instead.
			Game.Run("tap TwoButtons.Left\ntap Garage.BuyGold");
			Assert.True(MenuController2.instance.popupNoCash.gameObject.activeSelf);
			Assert.True(Game.Active("NoCash.Buy2"));

			PrefsContainer pc = PrefsManager.prefsContainer;
			// Neither refusal spends anything, and the car stays unavailable.
			Assert.Equal(3000, pc.moneyBalance);
			Assert.Equal(10, pc.premiumBalance);
			Assert.False(CarInfo.Load(CarsData.instance.cars[1]).available);
		}

		[Fact]
		public void TheGarageOpensRightAfterTheLoader()
		{
			// Tapped before the pane's late start has read the cars' saves (3 s after the loader).
			Game.Launch(pc => { });
			// The tap lands one second after launch, before the pane's delayed start.
			Game.Run("tap UpperBelt.Garage\nwait 1");
			Assert.Empty(Engine.Errors);
			// No errors and car 1's speed stat show that the pane filled itself without that
			// start.
			Assert.Equal("81", Game.Text("Garage.Speed"));
		}

		[Fact]
		public void GarageKeepsALockedCarFromSale()
		{
			// Five stars is one short of the six that unlock car 2. 9000 cash shows that money
			// alone does not open the sale.
			Game.ToMap(setup: pc => { StarsInTier1(pc, 5); pc.moneyBalance = 9000; });
			Game.Run("tap Map.Garage\ntap Garage.Next");
			Assert.False(Game.Active("Garage.Buy"));
			Assert.False(Game.Active("Garage.BuyGold"));
			Assert.Equal("COLLECT 6 STARS\nIN TIER 1 TO UNLOCK", Game.Text("Garage.LockText"));
		}

		// ---- upgrades ----

		[Fact]
		public void UpgradesDebitTheirPriceUpToTheCarsCountAndUseAFreeUpgradeFirst()
		{
			// 9000 plus the launch's 1000 makes the 10000 asserted below.
			Game.ToMap(setup: pc => pc.moneyBalance = 9000);
			// Grants one free upgrade charge before the upgrades pane opens.
			DailyRewardData.instance.IncreaseFreeUpgrade();
			Game.Run("tap Map.Garage\ntap Garage.Upgrade");

			// The daily reward's free upgrade goes first: no popup, no debit.
			Game.Run("tap Upgrades.Nitro");
			Assert.False(MenuController2.instance.popupBuy.gameObject.activeSelf);
			Assert.Equal(10000, PrefsManager.prefsContainer.moneyBalance);
			Assert.Equal(0, PrefsManager.prefsContainer.freeUpgradeCount);

			// Car 1's speed: 500, 1200, 2500 (CARS_UPGRADES), three levels.
			for (int i = 0; i < 3; i++) Game.Run("tap Upgrades.Speed\ntap Buy.Confirm\nwait 1");
			// A fourth speed tap after the three levels buys nothing. The balance below debits
			// speed only three times.
			Game.Run("tap Upgrades.Speed");
			// The tank's first level costs 500.
			Game.Run("tap Upgrades.Tank\ntap Buy.Confirm\nwait 1");

			string[] car = Saved().carsInfo[0].Split('.');
			// Field 4 holds the three speed levels. Fields 5 and 6 read 1 each for the free nitro
			// and the bought tank level.
			Assert.Equal(new[] { "3", "1", "1" }, new[] { car[4], car[5], car[6] });
			// 10000 - 500 - 1200 - 2500 - 500 = 5300 cash.
			Assert.Equal(10000 - 500 - 1200 - 2500 - 500, Saved().moneyBalance);
			// The speed button hides once its last level is bought.
			Assert.False(Game.Active("Upgrades.Speed"));
		}

		// ---- customize (and the decal bonus text of a decal without one) ----

		[Fact]
		public void CustomizeEquipsColoursAndBuysDecalsWithTheirCurrency()
		{
			// A fresh data folder lets the table edit below apply to this test only.
			string folder = Game.NewFolder();
			// Decal 1 without a bonus (no extra time, cash x1): its bonus text must not read "+0% cash".
			Game.SetCell(folder, "DECAL_SKILLS", 1, 2, "0");
			Game.ToMap(folder);

			Game.Run("tap Map.Customize\ntap Customize.NextColor\ntap Customize.NextColor\ntap Customize.EquipColor");
			// Two Next presses from the car's 1-based start colour, saved 0-based. A startColor of
			// 3 saves "4".
			int color = CarsData.instance.cars[0].startColor - 1 + 2;
			Assert.Equal(color.ToString(), Saved().carsInfo[0].Split('.')[0]);

			// Decal 1 costs car 1 500 cash; decal 9 (gold) 5 gold.
			Game.Run("tap Customize.NextDecal\ntap Customize.BuyDecal\ntap Buy.Confirm");
			// With no bonus, the decal text falls back to the buy prompt.
			Assert.Equal("BUY DECAL FOR CAR\nTO UNLOCK BONUS", Game.Text("Customize.DecalSkillText"));
			// Eight more presses move from decal 1 to decal 9.
			for (int i = 0; i < 8; i++) Game.Run("tap Customize.NextDecal");
			Game.Run("tap Customize.BuyDecalGold\ntap Buy2.Confirm");

			string[] car = Saved().carsInfo[0].Split('.');
			// Field 2 is the equipped decal, 0-based, so decal 9 saves "8".
			Assert.Equal("8", car[2]);
			// Decal ownership flags start at field 8 + 8 + 13 = 29. Decal 1 is field 29 and decal
			// 9 is field 37.
			Assert.Equal("1", car[8 + 8 + 13 + 0]);
			Assert.Equal("1", car[8 + 8 + 13 + 8]);
			// 1000 - 500 = 500 cash and 10 - 5 = 5 gold.
			Assert.Equal(500, Saved().moneyBalance);
			Assert.Equal(5, Saved().premiumBalance);
			Assert.True(Game.Active("Customize.DecalEquipped"));

			// Back in the garage with decal 1 on: no bonus to show.
			Game.Run("tap Customize.PrevDecal\ntap Customize.PrevDecal\ntap Customize.PrevDecal\ntap Customize.PrevDecal");
			Game.Run("tap Customize.PrevDecal\ntap Customize.PrevDecal\ntap Customize.PrevDecal\ntap Customize.PrevDecal\ntap Customize.EquipDecal");
			Assert.Equal("0", Saved().carsInfo[0].Split('.')[2]);
			Game.Run("key Back\ntap Map.Garage");
			// The garage shows the same fallback text for the equipped bonus-less decal.
			Assert.Equal("BUY DECAL FOR CAR\nTO UNLOCK BONUS", Game.Text("Garage.DecalSkillText"));
		}

		// ---- shop ----

		[Fact]
		public void ShopPurchasesFailUnpaidAndGoldBuysCashAtTheStoresRate()
		{
			Game.ToMap();
			// With the network on, both real-money taps log their shop events but are never paid.
			// The balances stay at the launch's 10 gold with no double cash or ad flag.
			Game.Run("net on\ntap UpperBelt.Shop\ntap Shop.Gold1\ntap Shop.DoubleCash");
			Assert.Contains(SwrveSDK.Log, l => l.Contains("] event navigation.shop.premium.buy101 "));
			Assert.Contains(SwrveSDK.Log, l => l.Contains("] event navigation.shop.premium.buy100 "));
			Assert.Equal(10, PrefsManager.prefsContainer.premiumBalance);
			Assert.Equal(0, PrefsManager.prefsContainer.doubleMoney);
			Assert.Equal(0, PrefsManager.prefsContainer.MoPubAdsEnabled);

			// STORE row 8: 10 gold for 1000 cash.
			Game.Run("tap Shop.CashTab\ntap Shop.Cash1\ntap Buy2.Confirm");
			// The gold-to-cash pack is paid from the balance: 10 - 10 = 0 gold and 1000 + 1000 =
			// 2000 cash.
			Assert.Equal(0, Saved().premiumBalance);
			Assert.Equal(2000, Saved().moneyBalance);

			// Restore finds nothing.
			Game.Run("key Back\ntap UpperBelt.Options\ntap Options.Restore");
			// Restore logs its event but changes no balance.
			Assert.Contains(SwrveSDK.Log, l => l.Contains("] event restore_purchases "));
			Assert.Equal(0, PrefsManager.prefsContainer.doubleMoney);
			Assert.Equal(2000, PrefsManager.prefsContainer.moneyBalance);
		}

		[Fact]
		public void ShopNeedsTheNetworkForRealMoney()
		{
			Game.ToMap();
			// The network is off unless a test runs "net on". The purchase stops at the popup
			// before any buy event is logged.
			Game.Run("tap UpperBelt.Shop\ntap Shop.Gold1");
			Assert.True(MenuController2.instance.popupOneButton.gameObject.activeSelf);
			Assert.Equal("No internet connection", MenuController2.instance.popupOneButton.headline.text);
			Assert.DoesNotContain(SwrveSDK.Log, l => l.Contains("] event navigation.shop.premium.buy"));
		}

		[Fact]
		public void NoMoneyPopupConvertsTheShortfallIntoWholeGold()
		{
			Game.ToMap();
			// 1000 - 700 leaves 300 cash.
			ShopManager.instance.DebitBalance(700);
			// Speed costs 500 with 300 in hand: 200 short, 2 gold at 100 cash a gold.
			Game.Run("tap Map.Garage\ntap Garage.Upgrade\ntap Upgrades.Speed\ntap TwoButtons.Right");
			// Accepting credits 200 cash for 2 gold: 300 + 200 = 500 cash and 10 - 2 = 8 gold. The
			// saved 500 shows the same tap does not also buy the speed level.
			Assert.Equal(500, Saved().moneyBalance);
			Assert.Equal(8, Saved().premiumBalance);
		}

		[Fact]
		public void GoldToCashPackShortOfGoldOpensTheNoGoldPopup()
		{
			Game.ToMap();
			Game.Run("tap UpperBelt.Shop\ntap Shop.CashTab\ntap Shop.Cash2");
			Assert.True(MenuController2.instance.popupNoCash.gameObject.activeSelf);
			// The pack's gold price is beyond the launch's 10, so the no-gold popup opens and the
			// balances are untouched.
			Assert.Equal(1000, PrefsManager.prefsContainer.moneyBalance);
			Assert.Equal(10, PrefsManager.prefsContainer.premiumBalance);
		}

		// ---- achievements and leaderboards ----

		[Fact]
		public void AchievementsListTheTableWithProgressAndPayACompletedOneOnce()
		{
			// The 1500 cash is counted before the menu opens, so the indicator already shows.
			Game.ToMap(setup: pc => AchievementsManager.instance.AddCash(1500));
			Assert.True(Game.Active("Map.AchievementsIndicator"));
			Game.Run("tap Map.Achievements");

			// One box per achievement in the data table.
			Assert.Equal(AchievementsData.instance.achievName.Length, AchievementsPane.instance.achievementBox.Length);
			Assert.Equal("Cash Earner I", Game.Text("Achievements.Name0"));
			// Progress is capped at the goal, 1000 of 1000, while the next tier counts the full
			// 1500. Thousands are grouped with a space.
			Assert.Equal("1 000 / 1 000", Game.Text("Achievements.Progress0"));
			Assert.Equal("1 500 / 10 000", Game.Text("Achievements.Progress1"));
			Assert.False(Game.Active("Achievements.Claim1"));

			Game.Run("tap Achievements.Claim0");
			// The claim pays 1 gold: 10 + 1 = 11.
			Assert.Equal(11, Saved().premiumBalance);
			Assert.Equal(1, Saved().achievementClaimed[0]);
			Assert.False(Game.Active("Achievements.Claim0"));
			Assert.True(Game.Active("Achievements.Claimed0"));
			Assert.False(AchievementsManager.instance.newAchiev);

			// The claimed box went to the bottom; nothing is left to claim.
			Assert.Equal(568f - 150f * 65, AchievementsPane.instance.achievementBox[0].transform.localPosition.y, 1);
			// A second claim on the same box pays nothing.
			Game.Run("tap Achievements.Claim0");
			Assert.Equal(11, PrefsManager.prefsContainer.premiumBalance);
		}

		[Fact]
		public void LeaderboardsAskASignedOutPlayerToSignIn()
		{
			Game.ToMap();
			// Printed returns the output of the run. The sign-in request appears there and the
			// leaderboard entry event is never logged.
			Assert.Contains("[playgames] authenticate", Game.Printed("net on\ntap Map.Leaderboards"));
			Assert.DoesNotContain(SwrveSDK.Log, l => l.Contains("] event navigation.leaderboards.enter"));
		}

		// ---- free car and promo keys ----

		// Keys whose codes (two digits a character, 0-9 then a-z) divide by 1031.
		const string Key1 = "baaed", Key2 = "baddc", Key3 = "bagcb";

		[Fact]
		public void PromoKeysGiveTheFreeCarOnTheThird()
		{
			Game.ToMap();
			// The own key is generated here. Its stored code divides by 1031, the same rule the
			// friend keys follow.
			Game.Run("tap Map.FreeCar\ntap FreeCar.GenerateKey");
			string own = PlayerPrefs.GetString("playerPublicKey");
			Assert.Equal(5, own.Length);
			Assert.Equal(own, Game.Text("FreeCar.OwnKeyText"));
			Assert.Equal(0, long.Parse(PlayerPrefs.GetString("playerCodeLong")) % 1031);

			// Rejected keys do not count toward the three. Each accepted key lowers the remaining
			// count by one.
			Assert.Equal("Wrong key. Please check the key or use another one.", EnterKey("abcde"));
			Assert.Equal("You cannot use your own key. Please use another one.", EnterKey(own));
			Assert.Equal("2 more and you will receive free car.", EnterKey(Key1));
			Assert.Equal("Key already used. Please use another one.", EnterKey(Key1));
			Assert.Equal("1 more and you will receive free car.", EnterKey(Key2));
			Assert.Equal("You received free car.", EnterKey(Key3));

			PrefsContainer saved = Saved();
			// freeCarID is 1-based and carsInfo is 0-based.
			int car = GameParameters.instance.freeCarID - 1;
			Assert.Equal("1", saved.carsInfo[car].Split('.')[7]);
			Assert.Equal(3, saved.usedKeys);
			Assert.True(saved.keysPrizeCar);
			// The cash balance is still the launch's 1000, so the car replaced the cash prize.
			Assert.Equal(1000, saved.moneyBalance);

			// Coming back, the pane shows the car it gave (not the cash for an owned car) and the keys used.
			Game.Run("key Back\ntap Map.FreeCar");
			// carOwned stays false for a car won by keys, so the pane shows the car rather than
			// the cash prize.
			Assert.False(FreeCarPane.instance.carOwned);
			Assert.False(Game.Active("FreeCar.Cash"));
			Assert.True(Game.Active("FreeCar.AllKeysUsed"));
			Assert.False(Game.Active("FreeCar.EnterKey"));
		}

		[Fact]
		public void PromoKeysGiveTheCashPrizeWhenTheFreeCarIsOwned()
		{
			// A record whose field 7 is "1" makes the free car owned before the menu starts.
			Game.ToMap(setup: pc => pc.carsInfo[GameParameters.instance.freeCarID - 1] = "0.0.-1.0.0.0.0.1");
			Game.Run("tap Map.FreeCar");
			Assert.True(FreeCarPane.instance.carOwned);
			EnterKey(Key1);
			EnterKey(Key2);
			Assert.Equal("You received additional cash.", EnterKey(Key3));
			// With the car already owned, the third key pays freeCarAlternativePrize on top of the
			// launch's 1000.
			Assert.Equal(1000 + GameParameters.instance.freeCarAlternativePrize, Saved().moneyBalance);
			Assert.False(Saved().keysPrizeCar);
		}

		// ---- options ----

		[Fact]
		public void OptionsSaveSteeringAccelerationSlidersAndPadBindings()
		{
			Game.ToMap();
			Game.Run("net on\ntap UpperBelt.Options\ntap Options.ChooseSteering\ntap Options.SteeringTilt");
			// Tilt saves steering 0 and acceleration 1. Auto buttons save 1 and 0. The pad saves 2
			// and 1.
			Assert.Equal(new[] { 0, 1 }, new[] { Saved().steering, Saved().acceleration });
			Game.Run("tap Options.SteeringButtonsAuto");
			Assert.Equal(new[] { 1, 0 }, new[] { Saved().steering, Saved().acceleration });
			// The rebind button shows only when steering by pad.
			Assert.False(Game.Active("Options.Rebind"));
			Game.Run("tap Options.SteeringPad\ntap Options.SteeringClose");
			Assert.Equal(new[] { 2, 1 }, new[] { Saved().steering, Saved().acceleration });

			// The sliders run 300 px: full volume to half, music off, sensitivity 0.5 to 0.3.
			Game.Run("drag Options.Sound -150\ndrag Options.Music -300\ndrag Options.Sensitivity -60");
			PrefsContainer saved = Saved();
			// Over 300 px, a 150 px drag halves the sound and 300 px mutes the music. 60 px is 0.2
			// of the sensitivity's range, so 0.5 becomes 0.3.
			Assert.Equal(0.5f, saved.soundValue, 3);
			Assert.Equal(0f, saved.musicValue, 3);
			Assert.Equal(0.3f, saved.sensitivity, 3);
			// The global tilt sensitivity follows the saved value at once.
			Assert.Equal(0.3f, Global.tiltSensitivity, 3);

			// Pad steering shows the binding window; Accept is bound to the next key pressed.
			Game.Run("tap Options.Rebind");
			Assert.True(Game.Active("Options.BindingWindow"));
			Game.Run("tap Binding.Accept\nkey J");
			// The joystick button stays bound and J is added beside it.
			Assert.Equal("{ JoystickButton0, J }", GameInput.GetBindingString(GameKey.Accept));
			Assert.Contains("J", PlayerPrefs.GetString("GameInputBindings"));

			Game.Run("key Back\nkey Back");
			// The volume change is logged at 50 after backing out to the map.
			Assert.Contains(SwrveSDK.Log, l => l.Contains("] event navigation.settings.changedSoundVolume ") && l.Contains("50"));
			Assert.True(MainMap.instance.pane.activeSelf);
		}

		// ---- garage and customize tutorials ----

		[Fact]
		public void GarageAndCustomizeTutorialsRunOnTheFirstVisitWhenTurnedOn()
		{
			string folder = Game.NewFolder();
			// Parameter rows 71 and 72 set to True turn both tutorials on.
			Game.SetParameter(folder, 71, "True");
			Game.SetParameter(folder, 72, "True");
			Game.ToMap(folder);

			Game.Run("tap Map.Garage");
			Assert.True(GarageTutorial.instance.isGarageTutorial);
			Assert.True(Game.Active("Garage.TutorialHint"));
			Game.Run("tap UpperBelt.Shop");
			// The shop stays closed while the garage tutorial runs.
			Assert.False(MenuController2.instance.shop.activeSelf);
			Game.Run("tap Garage.Skill1");
			Assert.Equal(2, GarageTutorial.instance.step);
			Game.Run("tap Garage.TutorialContinue\ntap Garage.TutorialContinue\ntap Garage.Next");
			// Two Continue taps and the Next tap advance from step 2 to step 5.
			Assert.Equal(5, GarageTutorial.instance.step);
			Game.Run("tap Garage.TutorialContinue\ntap Garage.TutorialContinue\ntap Garage.TutorialContinue");
			Assert.False(GarageTutorial.instance.isGarageTutorial);
			// Finishing the tutorial saves it as done.
			Assert.Equal(1, Saved().garageTutorial);

			Game.Run("key Back\ntap Map.Customize");
			Assert.True(GarageTutorial.instance.isCustomizeTutorial);
			// The customize tutorial continues the step count at 8.
			Assert.Equal(8, GarageTutorial.instance.step);
			Game.Run("tap Garage.TutorialContinue\ntap Customize.NextColor\ntap Garage.TutorialContinue\ntap Customize.NextDecal\ntap Customize.NextDecalColor");
			Assert.Equal(13, GarageTutorial.instance.step);
			// During the tutorial the decal is free. The saved decal 0 and the untouched 1000 cash
			// below confirm it.
			Assert.Equal("FREE", Game.Text("Customize.DecalPrice"));
			Game.Run("tap Garage.TutorialContinue\ntap Customize.BuyDecal\ntap Garage.TutorialContinue");
			Assert.False(GarageTutorial.instance.isCustomizeTutorial);
			PrefsContainer saved = Saved();
			Assert.Equal(1, saved.customizeTutorial);
			Assert.Equal("0", saved.carsInfo[0].Split('.')[2]);
			Assert.Equal(1000, saved.moneyBalance);
		}

		[Fact]
		public void TutorialsTurnedOffAreMarkedDoneOnTheFirstVisit()
		{
			Game.ToMap();
			Game.Run("tap Map.Garage");
			// With the tutorials off, the first visit saves both as done without showing either.
			Assert.False(GarageTutorial.instance.isGarageTutorial);
			Assert.False(Game.Active("Garage.TutorialHint"));
			Assert.Equal(1, Saved().garageTutorial);
			Assert.Equal(1, Saved().customizeTutorial);
		}

		// ---- rate-the-app popup ----

		[Fact]
		public void RaterOpensAfterItsConditionsAndLaterResumesTheGarage()
		{
			// Starts with a rater config whose conditions are one session and one game.
			StartWithRaterConfig();
			// No game played yet: the garage opens at once.
			Game.Run("tap Map.Garage");
			Assert.True(GaragePane.instance.pane.activeSelf);
			Assert.False(Rater.instance.raterWindow.activeSelf);
			Game.Run("key Back");

			// Adds the game the config's counter needs.
			Rater.instance.AddGameWin();
			Game.Run("tap Map.Garage");
			Assert.True(Rater.instance.raterWindow.activeSelf);
			Assert.False(GaragePane.instance.pane.activeSelf);

			Game.Run("tap Rater.Later");
			Assert.False(Rater.instance.raterWindow.activeSelf);
			// Later is remembered, and the garage the rater interrupted opens.
			Assert.Equal(1, PlayerPrefs.GetInt("RaterLater"));
			Assert.True(GaragePane.instance.pane.activeSelf);
		}

		/// <summary>
		/// Online, Low saves result 2 and High saves 3. Offline, High saves 0.
		/// </summary>
		[Theory]
		[InlineData("Low", true, 2)]
		[InlineData("High", true, 3)]
		[InlineData("High", false, 0)]
		public void RaterAnswersAreKeptAndTheGarageResumes(string answer, bool online, int result)
		{
			StartWithRaterConfig();
			Rater.instance.AddGameWin();
			Game.Run((online ? "net on\n" : "") + "tap Map.Garage\ntap Rater." + answer);
			Assert.False(Rater.instance.raterWindow.activeSelf);
			Assert.Equal(result, PlayerPrefs.GetInt("AppRaterResult", 0));
			// Offline, High only says so: the garage waits.
			Assert.Equal(online, GaragePane.instance.pane.activeSelf);
			// Offline, a one-button popup replaces the garage.
			Assert.Equal(!online, MenuController2.instance.popupOneButton.gameObject.activeSelf);
		}

		// ---- video slider ----

		[Fact]
		public void VideoSliderStaysHiddenWithoutAnAdAndCreditsAWatchedOne()
		{
			Game.ToMap();
			Assert.True(InstantVideo.instance.canShow);
			Assert.False(InstantVideo.instance.hasAd);
			// The slider may show but stays hidden until an ad is ready.
			Assert.False(InstantVideo.instance.shown);

			Game.Run("net on\nwait 0.5");
			// Ads are filled only after the network has been on for half a second.
			AdManager.FillAdsForTest();
			Game.Run("wait 1");
			Assert.True(InstantVideo.instance.shown);

			bool premium = InstantVideo.instance.isPremium;
			int money = PrefsManager.prefsContainer.moneyBalance, gold = PrefsManager.prefsContainer.premiumBalance;
			Game.Run("tap VideoSlider.Play\nwait 1");
			// Tier 1: softVideo1 200 cash or premiumVideo1 1 gold (GAME_PARAMETERS).
			Assert.Equal(premium ? money : money + 200, Saved().moneyBalance);
			// Whichever reward the slider offered is paid: 200 cash, or 1 gold when premium.
			Assert.Equal(premium ? gold + 1 : gold, Saved().premiumBalance);
			Assert.Equal("CONGRATULATIONS", MenuController2.instance.popupOneButton.headline.text);
			// The watched ad is used up.
			Assert.False(InstantVideo.instance.hasAd);
		}

		// ---- helpers ----

		/// <summary>The rater's own config (as its download would bring it): the menu garage's trigger, a session and
		/// a game played.</summary>
		static void StartWithRaterConfig()
		{
			string folder = Game.NewFolder();
			string config = Path.Combine(folder, "apprater-config.json");
			// The trigger names the menu garage. Session and game counters are 1, with no balance
			// or win-streak minimum.
			File.WriteAllText(config, "{\"apprater_config_id\":\"test\",\"apprater_enabled\":\"true\",\"apprater_trigger\":\"show_apprater_2\"," +
				"\"apprater_config_url\":\"file\",\"apprater_link\":\"market://details?id=test\",\"apprater_cond_gamesession\":\"1\"," +
				"\"apprater_cond_game_counter\":\"1\",\"apprater_cond_minimum_game_balance\":\"0\",\"apprater_cond_minimum_win_in_row\":\"0\"}");
			Game.Start(folder);
			// Points the rater at the local file instead of a download.
			AppRaterController.SetConfigUrlOverride(config);
			Game.Run("consent");
			// Waits up to 30 seconds for the loader to reach the menu.
			Game.Until(Game.InMenu, 30f, "loader done in NewMainMenu");
			// Picks an avatar on the first screen so the map opens.
			Game.Run("wait 4\ntap FirstScreen.Avatar1\ntap FirstScreen.Select\nwait 1");
			// Fails early if the config was never read, since the rater tests depend on it.
			Assert.True(AppRaterController.ConfigReceived == true, "the rater config was read");
		}

		static void StarsInTier1(PrefsContainer pc, int stars)
		{
			// Marks the first `stars` star entries. Entries come three per race, so 6 covers races
			// 1 and 2.
			for (int i = 0; i < stars; i++) pc.star[i] = 1;
		}

		/// <summary>The game as saved (PrefsManager's XML in PlayerPrefs).</summary>
		static PrefsContainer Saved()
		{
			// Deserializes the saved XML into a new object. Changes to the live container do not
			// show here until saved.
			using (StringReader reader = new StringReader(PlayerPrefs.GetString(PrefsManager.PREFS_KEY)))
			{
				return (PrefsContainer)new XmlSerializer(typeof(PrefsContainer)).Deserialize(reader);
			}
		}

		/// <summary>Types a friend's key into the free car pane's key popup; returns the message it answers with and
		/// closes it.</summary>
		static string EnterKey(string key)
		{
			// Opens the key popup only if it is not already open.
			if (!FreeCarPane.instance.newKeyPopup.activeSelf) Game.Run("tap FreeCar.EnterKey");
			Game.Run("tap FreeCar.KeyField\ntype " + key);
			// Reads the popup's answer before OK closes it, so the next key starts from a closed
			// popup.
			string message = Game.Text("FreeCar.ErrorText");
			Game.Run("tap FreeCar.ErrorOk");
			return message;
		}
	}
}

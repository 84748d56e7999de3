// NewMainMenu's panes, built in code under the menu's root: the garage (GaragePane with its cars, GarageSkillsHints,
// GarageTutorial, GarageSlider), upgrades (UpgradesController), customize (CustomizeController), the shop
// (ShopPaneController, MenuController2.shop), achievements (AchievementsPane and one AchievementBox a row), the free
// car and promo keys (FreeCarPane, PromoKeyPopup, PromoKeyController) and the options (OptionsPane with its steering
// chooser, the sound / music / sensitivity sliders and the pad binding window). The rater window and the video
// slider persist from the first scene (SceneFirst.cs); the popups MenuController2 opens are SceneMenu.cs's.
using UnityEngine;
using MIVEFEN.ExtendedInput;

namespace Host
{
	public static partial class Scenes
	{
		// Names for `tap` (and tests):
		// Garage.Prev, Garage.Next, Garage.Buy, Garage.BuyGold, Garage.Select, Garage.Upgrade, Garage.UpgradeMax,
		// Garage.Skill1..4, Garage.UpgradeSkill, Garage.DecalSkill, Garage.TutorialContinue;
		// Upgrades.Speed, Upgrades.Nitro, Upgrades.Tank;
		// Customize.PrevColor, Customize.NextColor, Customize.EquipColor, Customize.PrevDecal, Customize.NextDecal,
		// Customize.PrevDecalColor, Customize.NextDecalColor, Customize.BuyDecal, Customize.BuyDecalGold,
		// Customize.EquipDecal;
		// Shop.GoldTab, Shop.CashTab, Shop.DoubleCash (gold tab), Shop.DoubleCash2 (cash tab), Shop.Gold1..6
		// (real-money packs), Shop.Cash1..6 (gold-to-cash packs, STORE rows 8..13);
		// Achievements.Claim0..65 (by ACHIEVEMENTS row);
		// FreeCar.GenerateKey, FreeCar.EnterKey, FreeCar.KeyField (opens the keyboard: `type KEY`), FreeCar.SubmitKey,
		// FreeCar.ErrorOk;
		// Options.ChooseSteering, Options.SteeringButtons, Options.SteeringButtonsAuto, Options.SteeringTilt,
		// Options.SteeringTiltAuto, Options.SteeringPad, Options.SteeringPadAuto, Options.SteeringClose,
		// Options.Sound, Options.Music, Options.Sensitivity (slider handles: `drag NAME PIXELS`), Options.Rebind
		// (pad steering only), Options.Restore; Binding.Accept, Binding.Back, Binding.MenuLeft, Binding.MenuRight,
		// Binding.Close.
		// Texts for `show`: Garage.CarName, Garage.Price, Garage.Gold, Garage.LockText, Garage.DecalSkillText,
		// Upgrades.SpeedPrice ..., Customize.DecalPrice, FreeCar.OwnKeyText, FreeCar.ErrorTitle, FreeCar.ErrorText ...

		/// <summary>Pane buttons sit at the default MenuButton depth (-30), behind the menu's popup buttons (-40);
		/// popups a pane opens itself sit in front of both.</summary>
		const float PaneZ = -30f;
		const float PanePopupZ = -45f;
		const float PaneErrorZ = -50f;

		// The scene's fixed counts (the tables may still be loading when the menu is built): the garage shows
		// the CARS rows but the last (the daily race car), decals as CarInfo keeps flags for, one box an
		// ACHIEVEMENTS row (as PrefsContainer keeps them).
		const int GarageCarCount = 10, DecalCount = 12, AchievementCount = 66;

		static void BuildMenuPanes(Transform menuRoot, Camera interfaceCamera)
		{
			MenuController2 mc = menuRoot.GetComponent<MenuController2>();

			// The options sliders are Multitouchables (GameSliderButton): the menu's interface camera routes
			// them as the race's does.
			interfaceCamera.gameObject.AddComponent<MultiTouchManager>();

			GarageSkillsHints hints = BuildGarageSkillsHints(menuRoot);
			GarageTutorial tutorial = BuildGarageTutorial(menuRoot);
			BuildGaragePane(menuRoot, hints);
			Build.Fill(tutorial);
			mc.shop = BuildMenuShop(menuRoot, interfaceCamera);
			BuildAchievementsPane(menuRoot, interfaceCamera);
			BuildFreeCarPane(menuRoot, mc);
			BuildOptionsPane(menuRoot);
		}

		// ---- garage ----

		static void BuildGaragePane(Transform root, GarageSkillsHints hints)
		{
			GaragePane garage = Build.Object("Garage", root).AddComponent<GaragePane>();
			garage.pane = Node("Garage.Pane", garage.transform, 0f, 0f);
			Transform p = garage.pane.transform;

			// The car and its turntable: dragging the free area turns the garage camera.
			garage.cars = new GameObject[GarageCarCount];
			garage.pagination = new SpriteRenderer[garage.cars.Length];
			for (int i = 0; i < garage.cars.Length; i++)
			{
				GameObject car = Node("Garage.Car" + i, p, 0f, 0f);
				GarageCar garageCar = car.AddComponent<GarageCar>();
				garageCar.carRenderer = car.AddComponent<MeshRenderer>();
				car.SetActive(false);
				garage.cars[i] = car;
				garage.pagination[i] = PaneSprite("Garage.Page" + i, p, -225f + 50f * i, -330f);
			}
			GarageSlider slider = Node("Garage.Slider", p, 0f, 0f, 0f).AddComponent<GarageSlider>();
			slider.gameObject.layer = MenuLayer;
			slider.gameObject.AddComponent<BoxCollider>().size = new Vector3(400f, 250f, 1f);
			RotateGarageCam rotate = slider.gameObject.AddComponent<RotateGarageCam>();
			rotate.cameraRotator = Node("Garage.CameraRotator", p, 0f, 0f);
			rotate.garageSlider = slider;
			slider.rotateGarageCam = rotate;

			// Car switching and buying: hidden while upgrades or customize are open.
			garage.changeCar = Node("Garage.ChangeCar", p, 0f, 0f);
			Transform c = garage.changeCar.transform;
			garage.lArrow = MenuButton("Garage.Prev", c, garage, "PreviousCar", -560f, 0f).gameObject;
			garage.rArrow = MenuButton("Garage.Next", c, garage, "NextCar", 560f, 0f).gameObject;
			garage.upgradeBtn = MenuButton("Garage.Upgrade", c, garage, "OpenUpgrades", -400f, -260f).gameObject;
			garage.upgradeMaxBtn = MenuButton("Garage.UpgradeMax", c, garage, "OpenUpgrades", -400f, -260f).gameObject;
			garage.selectBtn = MenuButton("Garage.Select", c, garage, "SelectCar", 0f, -260f).gameObject;
			garage.selectedBtn = Node("Garage.Selected", c, 0f, -260f);
			garage.buyBtn = MenuButton("Garage.Buy", c, garage, "TryBuyCar", 250f, -260f).gameObject;
			garage.price = Build.Text("Garage.Price", garage.buyBtn.transform);
			garage.buyPremiumBtn = MenuButton("Garage.BuyGold", c, garage, "TryBuyCarPremium", 450f, -260f).gameObject;
			garage.premium = Build.Text("Garage.Gold", garage.buyPremiumBtn.transform);
			garage.lockBelt = Node("Garage.LockBelt", c, 250f, -260f);
			garage.lockBeltText = Build.Text("Garage.LockText", garage.lockBelt.transform);
			garage.indicator = Node("Garage.NewCarIndicator", garage.transform, -500f, -240f, PaneZ, false);

			// The car's name, tier and skills (the icons open their hints).
			garage.carInfo = Node("Garage.CarInfo", p, 0f, 0f);
			Transform info = garage.carInfo.transform;
			garage.carName = Build.Text("Garage.CarName", info);
			garage.carTier = Build.Text("Garage.CarTier", info);
			garage.tierShort = Build.Text("Garage.TierShort", info);
			garage.carTierSprite = PaneSprite("Garage.TierSprite", info, 400f, 200f);
			garage.carSkill = new SpriteRenderer[4];
			for (int i = 0; i < 4; i++)
			{
				garage.carSkill[i] = MenuButton("Garage.Skill" + (i + 1), info, hints, "ShowCarHint" + (i + 1), -560f + 100f * i, 200f).gameObject.AddComponent<SpriteRenderer>();
			}
			garage.upgradeSkill = MenuButton("Garage.UpgradeSkill", info, hints, "ShowUpgradeHint", -160f, 200f).gameObject.AddComponent<SpriteRenderer>();
			garage.decalSkill = MenuButton("Garage.DecalSkill", info, hints, "ShowDecalHint", -60f, 200f).gameObject.AddComponent<SpriteRenderer>();
			garage.decalSkillText = Build.Text("Garage.DecalSkillText", garage.decalSkill.transform);

			// Stats: hidden in upgrades and customize.
			garage.stats = Node("Garage.Stats", p, 0f, 0f);
			Transform s = garage.stats.transform;
			garage.speedText = Build.Text("Garage.Speed", s);
			garage.nitroText = Build.Text("Garage.Nitro", s);
			garage.tankText = Build.Text("Garage.Tank", s);
			garage.speedBar = Node("Garage.SpeedBar", s, 300f, 150f);
			garage.nitroBar = Node("Garage.NitroBar", s, 300f, 100f);
			garage.tankBar = Node("Garage.TankBar", s, 300f, 50f);

			garage.upgrades = BuildUpgradesPane(p);
			garage.customize = BuildCustomizePane(p);

			Build.Fill(garage, "paginationSprite", 4);
			garage.pane.SetActive(false);
		}

		static GarageSkillsHints BuildGarageSkillsHints(Transform root)
		{
			GarageSkillsHints hints = Build.Object("GarageSkillsHints", root).AddComponent<GarageSkillsHints>();
			Transform t = hints.transform;
			hints.carHint = new GameObject[4];
			hints.carHintText = new TextMesh[4];
			for (int i = 0; i < 4; i++)
			{
				hints.carHint[i] = Node("Garage.SkillHint" + (i + 1), t, -560f + 100f * i, 120f, PaneZ, false);
				hints.carHintText[i] = Build.Text("Garage.SkillHintText" + (i + 1), hints.carHint[i].transform);
			}
			hints.upgradeHint = Node("Garage.UpgradeSkillHint", t, -160f, 120f, PaneZ, false);
			hints.upgradeHintText = Build.Text("Garage.UpgradeSkillHintText", hints.upgradeHint.transform);
			hints.decalHint = Node("Garage.DecalSkillHint", t, -60f, 120f, PaneZ, false);
			hints.decalHintText = Build.Text("Garage.DecalSkillHintText", hints.decalHint.transform);
			return Build.Fill(hints);
		}

		/// <summary>The garage and customize tutorials: a hint, the arrows pointing at what to tap, and a screen-wide
		/// "tap to continue" area in front of everything while a step waits for a tap.</summary>
		static GarageTutorial BuildGarageTutorial(Transform root)
		{
			GarageTutorial tutorial = Build.Object("GarageTutorial", root).AddComponent<GarageTutorial>();
			Transform t = tutorial.transform;
			tutorial.hint = Node("Garage.TutorialHint", t, 0f, 100f, PaneZ, false);
			tutorial.hintText = Build.Text("Garage.TutorialText", tutorial.hint.transform);
			Button next = MenuButton("Garage.TutorialContinue", t, tutorial, "Continue", 0f, 0f, PaneErrorZ);
			next.GetComponent<BoxCollider>().size = new Vector3(1200f, 540f, 1f);
			tutorial.tutorialCollider = next.gameObject;
			tutorial.tutorialCollider.SetActive(false);
			tutorial.tutorialArrow = new GameObject[10];
			for (int i = 0; i < 10; i++) tutorial.tutorialArrow[i] = Node("Garage.TutorialArrow" + (i + 1), t, 0f, 0f, PaneZ, false);
			return tutorial;
		}

		/// <summary>The upgrade screen: one buy button a stat (it is part of the stat's "can upgrade" group, so a
		/// maxed stat hides it), four level sprites and three stars a stat.</summary>
		static GameObject BuildUpgradesPane(Transform pane)
		{
			UpgradesController up = Build.Inactive<UpgradesController>("Garage.Upgrades", pane);
			Transform t = up.transform;
			up.speedText = Build.Text("Upgrades.SpeedValue", t);
			up.nitroText = Build.Text("Upgrades.NitroValue", t);
			up.tankText = Build.Text("Upgrades.TankValue", t);
			up.speedUpgrade = Build.Text("Upgrades.SpeedGain", t);
			up.nitroUpgrade = Build.Text("Upgrades.NitroGain", t);
			up.tankUpgrade = Build.Text("Upgrades.TankGain", t);
			up.speedWithUpgrade = Build.Text("Upgrades.SpeedWithUpgrade", t);
			up.nitroWithUpgrade = Build.Text("Upgrades.NitroWithUpgrade", t);
			up.tankWithUpgrade = Build.Text("Upgrades.TankWithUpgrade", t);
			up.speedBar = Node("Upgrades.SpeedBar", t, -300f, 100f);
			up.nitroBar = Node("Upgrades.NitroBar", t, 0f, 100f);
			up.tankBar = Node("Upgrades.TankBar", t, 300f, 100f);

			up.buySpeedBtn = MenuButton("Upgrades.Speed", t, up, "TryUpgradeSpeed", -300f, -260f).gameObject;
			up.buyNitroBtn = MenuButton("Upgrades.Nitro", t, up, "TryUpgradeNitro", 0f, -260f).gameObject;
			up.buyTankBtn = MenuButton("Upgrades.Tank", t, up, "TryUpgradeTank", 300f, -260f).gameObject;
			up.speedUpgradePrice = Build.Text("Upgrades.SpeedPrice", up.buySpeedBtn.transform);
			up.nitroUpgradePrice = Build.Text("Upgrades.NitroPrice", up.buyNitroBtn.transform);
			up.tankUpgradePrice = Build.Text("Upgrades.TankPrice", up.buyTankBtn.transform);
			up.btnCashIcon = new GameObject[]
			{
				PaneSprite("Upgrades.SpeedCash", up.buySpeedBtn.transform, -300f, -260f).gameObject,
				PaneSprite("Upgrades.NitroCash", up.buyNitroBtn.transform, 0f, -260f).gameObject,
				PaneSprite("Upgrades.TankCash", up.buyTankBtn.transform, 300f, -260f).gameObject
			};

			up.speedUIUpgrade = new GameObject[] { up.buySpeedBtn };
			up.nitroUIUpgrade = new GameObject[] { up.buyNitroBtn };
			up.tankUIUpgrade = new GameObject[] { up.buyTankBtn };
			up.speedUIUpgraded = new GameObject[] { Node("Upgrades.SpeedMaxed", t, -300f, -260f, PaneZ, false) };
			up.nitroUIUpgraded = new GameObject[] { Node("Upgrades.NitroMaxed", t, 0f, -260f, PaneZ, false) };
			up.tankUIUpgraded = new GameObject[] { Node("Upgrades.TankMaxed", t, 300f, -260f, PaneZ, false) };

			up.speedSprites = UpgradeLevelSprites("Upgrades.SpeedLevel", t, -300f);
			up.nitroSprites = UpgradeLevelSprites("Upgrades.NitroLevel", t, 0f);
			up.tankSprites = UpgradeLevelSprites("Upgrades.TankLevel", t, 300f);
			up.speedStar = UpgradeStars("Upgrades.SpeedStar", t, -300f);
			up.nitroStar = UpgradeStars("Upgrades.NitroStar", t, 0f);
			up.tankStar = UpgradeStars("Upgrades.TankStar", t, 300f);

			up.decalSkill = PaneSprite("Upgrades.DecalSkill", t, -60f, 0f);
			up.upgradeSkill = PaneSprite("Upgrades.UpgradeSkill", t, -160f, 0f);
			up.carSkill = new SpriteRenderer[4];
			for (int i = 0; i < 4; i++) up.carSkill[i] = PaneSprite("Upgrades.Skill" + (i + 1), t, -560f + 100f * i, 0f);
			Build.Fill(up);
			return up.gameObject;
		}

		static GameObject[] UpgradeLevelSprites(string name, Transform parent, float x)
		{
			GameObject[] sprites = new GameObject[4];
			for (int i = 0; i < 4; i++) sprites[i] = PaneSprite(name + i, parent, x, -60f).gameObject;
			return sprites;
		}

		static GameObject[] UpgradeStars(string name, Transform parent, float x)
		{
			GameObject[] stars = new GameObject[3];
			for (int i = 0; i < 3; i++) stars[i] = Node(name + (i + 1), parent, x - 40f + 40f * i, -160f, PaneZ, false);
			return stars;
		}

		/// <summary>The customize screen: paint, decal and decal colour arrows, the decal's buy and equip buttons, one
		/// pagination dot for "no decal" and one a decal.</summary>
		static GameObject BuildCustomizePane(Transform pane)
		{
			CustomizeController cust = Build.Inactive<CustomizeController>("Garage.Customize", pane);
			Transform t = cust.transform;
			cust.lArrowColor = MenuButton("Customize.PrevColor", t, cust, "PreviousColor", -560f, 80f).gameObject;
			cust.colorBall = Node("Customize.ColorBall", t, -460f, 140f);
			cust.colorBall.AddComponent<MeshRenderer>();
			MenuButton("Customize.EquipColor", t, cust, "EquipColor", -460f, 80f);
			cust.rArrowColor = MenuButton("Customize.NextColor", t, cust, "NextColor", -360f, 80f).gameObject;

			cust.lArrowDecal = MenuButton("Customize.PrevDecal", t, cust, "PreviousDecal", -560f, -40f).gameObject;
			cust.rArrowDecal = MenuButton("Customize.NextDecal", t, cust, "NextDecal", -360f, -40f).gameObject;

			cust.lArrowDecalColor = MenuButton("Customize.PrevDecalColor", t, cust, "PreviousDecalColor", -560f, -150f).gameObject;
			cust.decalColorBall = PaneSprite("Customize.DecalColorBall", t, -460f, -150f).gameObject;
			cust.rArrowDecalColor = MenuButton("Customize.NextDecalColor", t, cust, "NextDecalColor", -360f, -150f).gameObject;

			cust.selectBtn = MenuButton("Customize.EquipDecal", t, cust, "EquipDecal", 100f, -260f).gameObject;
			cust.selectedBtn = Node("Customize.DecalEquipped", t, 100f, -260f);
			cust.buyDecal = MenuButton("Customize.BuyDecal", t, cust, "TryBuyDecal", 300f, -260f).gameObject;
			cust.BuyDecalBtnPrice = Build.Text("Customize.DecalPrice", cust.buyDecal.transform);
			cust.buyPremiumDecal = MenuButton("Customize.BuyDecalGold", t, cust, "TryBuyDecal", 500f, -260f).gameObject;
			cust.BuyDecalPremiumBtnPrice = Build.Text("Customize.DecalGoldPrice", cust.buyPremiumDecal.transform);

			cust.decalSkill = PaneSprite("Customize.DecalSkill", t, 300f, 100f);
			cust.decalSkillText = Build.Text("Customize.DecalSkillText", cust.decalSkill.transform);
			cust.pagination = new SpriteRenderer[DecalCount + 1];
			for (int i = 0; i < cust.pagination.Length; i++) cust.pagination[i] = PaneSprite("Customize.Page" + i, t, -300f + 50f * i, -330f);
			Build.Fill(cust);
			return cust.gameObject;
		}

		// ---- shop ----

		/// <summary>MenuController2.shop: the gold tab (double cash and the six real-money gold packs) and the cash
		/// tab (double cash and the six gold-to-cash packs); the same pack buttons' methods act by the open tab.</summary>
		static GameObject BuildMenuShop(Transform root, Camera cam)
		{
			ShopPaneController shop = Build.Inactive<ShopPaneController>("Shop", root);
			Transform t = shop.transform;
			MenuButton("Shop.GoldTab", t, shop, "ShowPremiumPane", -150f, 200f);
			MenuButton("Shop.CashTab", t, shop, "ShowMoneyPane", 150f, 200f);

			ShopSwipe swipe = Node("Shop.Strip", t, 0f, 0f).AddComponent<ShopSwipe>();
			swipe.swipeCamera = cam;
			swipe.lm = 1 << MenuLayer;
			swipe.lMinBorder = Node("Shop.StripMin", t, -600f, 0f);
			swipe.rMaxBorder = Node("Shop.StripMax", t, 600f, 0f);
			shop.swipe = Build.Fill(swipe);

			shop.price = new TextMesh[8];
			shop.doubleCashBtnGold = new GameObject[2];
			shop.doubleCashBtnDark = new GameObject[2];
			shop.PremiumPane = MenuShopTab(shop, "Shop.GoldPane", "Shop.DoubleCash", "Shop.Gold", 0);
			shop.MoneyPane = MenuShopTab(shop, "Shop.CashPane", "Shop.DoubleCash2", "Shop.Cash", 1);
			shop.MoneyPane.SetActive(false);
			Build.Fill(shop);
			return shop.gameObject;
		}

		static GameObject MenuShopTab(ShopPaneController shop, string name, string doubleCash, string pack, int tab)
		{
			GameObject pane = Node(name, shop.transform, 0f, 0f);
			Transform t = pane.transform;
			shop.doubleCashBtnGold[tab] = MenuButton(doubleCash, t, shop, "TryBuy1", -500f, 50f).gameObject;
			shop.doubleCashBtnDark[tab] = Node(doubleCash + "Owned", t, -500f, 50f, PaneZ, false);
			shop.price[tab] = Build.Text(doubleCash + "Price", shop.doubleCashBtnGold[tab].transform);
			for (int i = 0; i < 6; i++)
			{
				Button button = MenuButton(pack + (i + 1), t, shop, "TryBuy" + (i + 2), -250f + 250f * (i % 3), i < 3 ? 50f : -150f);
				// Slots 2..7 show the gold packs' store prices.
				if (tab == 0) shop.price[i + 2] = Build.Text(pack + (i + 1) + "Price", button.transform);
				else Build.Text(pack + (i + 1) + "Price", button.transform);
			}
			return pane;
		}

		// ---- achievements ----

		/// <summary>One box a row of ACHIEVEMENTS; AchievementsPane.SortBoxes stacks them from local y 568 down in
		/// steps of 150 (claimable first) on a list that puts the first box at y 200 on screen.</summary>
		static void BuildAchievementsPane(Transform root, Camera cam)
		{
			AchievementsPane pane = Build.Object("Achievements", root).AddComponent<AchievementsPane>();
			pane.pane = Node("Achievements.Pane", pane.transform, 0f, 0f);
			SwipeVertical list = Node("Achievements.List", pane.pane.transform, 0f, -368f).AddComponent<SwipeVertical>();
			list.swipeCamera = cam;
			list.lm = 1 << MenuLayer;
			list.uMinBorder = Node("Achievements.ListTop", pane.pane.transform, 0f, -368f);
			list.dMaxBorder = Node("Achievements.ListBottom", pane.pane.transform, 0f, 9000f);
			pane.swipe = Build.Fill(list);

			pane.achievementBox = new AchievementBox[AchievementCount];
			for (int i = 0; i < AchievementCount; i++)
			{
				float y = -368f + 568f - 150f * i;
				AchievementBox box = Node("Achievements.Box" + i, list.transform, 0f, y).AddComponent<AchievementBox>();
				Transform b = box.transform;
				box.achievName = Build.Text("Achievements.Name" + i, b);
				box.description = Build.Text("Achievements.Description" + i, b);
				box.barValue = Build.Text("Achievements.Progress" + i, b);
				box.rewardText = Build.Text("Achievements.Reward" + i, b);
				box.progressBar = Node("Achievements.Bar" + i, b, 0f, y);
				box.rewardButton = Build.Button<AchievClaimButton>("Achievements.Claim" + i, b, box, "ClaimReward", new Vector3(400f, y, PaneZ), 80f, MenuLayer).gameObject;
				box.rewardButtonUnactive = Node("Achievements.ClaimLater" + i, b, 400f, y);
				box.checkIcon = Node("Achievements.Claimed" + i, b, 400f, y, PaneZ, false);
				pane.achievementBox[i] = Build.Fill(box);
			}
			Build.Fill(pane);
			pane.pane.SetActive(false);
		}

		// ---- free car and promo keys ----

		/// <summary>The free car pane (the garage shows the prize car behind it), the player's own key or the button
		/// that makes it, the enter-key popup (its field opens the keyboard) and the message popup.</summary>
		static void BuildFreeCarPane(Transform root, MenuController2 mc)
		{
			FreeCarPane free = Build.Object("FreeCar", root).AddComponent<FreeCarPane>();
			free.pane = Node("FreeCar.Pane", free.transform, 0f, 0f);
			Transform p = free.pane.transform;
			free.car = Node("FreeCar.Car", p, 0f, 150f);
			free.cash = Node("FreeCar.Cash", p, 0f, 150f);
			free.cashText = Build.Text("FreeCar.CashText", free.cash.transform);
			free.cashText2 = Build.Text("FreeCar.CashAmount", free.cash.transform);
			free.howToGet = Build.Text("FreeCar.HowToGet", p);
			free.rays = Node("FreeCar.Rays", p, 0f, 150f).transform;
			free.rays2 = Node("FreeCar.Rays2", p, 0f, 150f).transform;

			// The popup is always active, so its Start runs before the pane first opens (FreeCarPane.Open refreshes
			// it); the key controller is on the pane, so its Start (which reads CarsData) waits for the first opening.
			PromoKeyPopup popup = Node("PromoKey", free.transform, 0f, 0f).AddComponent<PromoKeyPopup>();
			popup.promoKeyController = free.pane.AddComponent<PromoKeyController>();
			popup.noKeyItems = new GameObject[] { MenuButton("FreeCar.GenerateKey", p, popup, "GeneratePlayerKey", -400f, -150f).gameObject };
			GameObject ownKey = Node("FreeCar.OwnKey", p, -400f, -150f);
			popup.playerPublicKeyText = Build.Text("FreeCar.OwnKeyText", ownKey.transform);
			popup.keyItems = new GameObject[] { ownKey };
			popup.keyLock = new GameObject[3];
			for (int i = 0; i < 3; i++) popup.keyLock[i] = Node("FreeCar.KeyUsed" + (i + 1), p, 250f + 100f * i, -50f, PaneZ, false);
			free.enterKeyObj = new GameObject[] { MenuButton("FreeCar.EnterKey", p, free, "ShowNewKeyPopup", 400f, -150f).gameObject };
			free.allKeysObj = new GameObject[] { Node("FreeCar.AllKeysUsed", p, 400f, -150f, PaneZ, false) };

			free.newKeyPopup = Node("FreeCar.NewKeyPopup", p, 0f, 0f, PanePopupZ);
			Transform n = free.newKeyPopup.transform;
			Button field = MenuButton("FreeCar.KeyField", n, popup, "EnterNewKey", 0f, 50f, PanePopupZ);
			popup.newKeyText = Build.Text("FreeCar.KeyText", field.transform);
			popup.newKeyText.text = "TAP TO ENTER";
			MenuButton("FreeCar.SubmitKey", n, popup, "SubmitNewKey", 0f, -100f, PanePopupZ);

			free.errorPopup = Node("FreeCar.ErrorPopup", p, 0f, 0f, PaneErrorZ);
			Transform e = free.errorPopup.transform;
			popup.errorTitle = Build.Text("FreeCar.ErrorTitle", e);
			popup.errorText = Build.Text("FreeCar.ErrorText", e);
			MenuButton("FreeCar.ErrorOk", e, mc, "Back", 0f, -250f, PaneErrorZ);

			Build.Fill(popup.promoKeyController);
			Build.Fill(popup);
			Build.Fill(free);
			free.newKeyPopup.SetActive(false);
			free.errorPopup.SetActive(false);
			free.pane.SetActive(false);
		}

		// ---- options ----

		/// <summary>The options pane: the steering chooser (six modes), the sound, music and tilt sensitivity sliders,
		/// the pad binding group and window, and restore purchases.</summary>
		static void BuildOptionsPane(Transform root)
		{
			OptionsPane options = Build.Object("Options", root).AddComponent<OptionsPane>();
			options.pane = Node("Options.Pane", options.transform, 0f, 0f);
			Transform p = options.pane.transform;
			MenuButton("Options.ChooseSteering", p, options, "ChooseSteering", -450f, 200f);
			options.currentSteering = PaneSprite("Options.CurrentSteering", p, -300f, 200f);
			options.steeringTitle = Build.Text("Options.SteeringTitle", p);
			options.steeringDescription = Build.Text("Options.SteeringDescription", p);

			options.steeringType = Node("Options.SteeringChooser", p, 0f, 0f, PanePopupZ);
			Transform s = options.steeringType.transform;
			string[] modes = { "Buttons", "ButtonsAuto", "Tilt", "TiltAuto", "Pad", "PadAuto" };
			options.selectBtn = new GameObject[6];
			options.selectedBtn = new GameObject[6];
			for (int i = 0; i < 6; i++)
			{
				float x = -300f + 300f * (i % 3), y = i < 3 ? -200f : -300f;
				options.selectBtn[i] = MenuButton("Options.Steering" + modes[i], s, options, "SetSteering" + (i + 1), x, y, PanePopupZ).gameObject;
				options.selectedBtn[i] = Node("Options.Steering" + modes[i] + "Selected", s, x, y, PanePopupZ, false);
			}
			MenuButton("Options.SteeringClose", s, options, "BackButtonAction", 500f, -250f, PanePopupZ);
			options.steeringType.SetActive(false);

			OptionsSlider("Options.Sound", p, SliderVert.SliderType.sound, 200f);
			OptionsSlider("Options.Music", p, SliderVert.SliderType.music, 100f);
			OptionsSlider("Options.Sensitivity", p, SliderVert.SliderType.sensitivity, 0f);

			options.inputBindingGroup = Node("Options.PadBinding", p, -450f, 50f);
			MenuButton("Options.Rebind", options.inputBindingGroup.transform, options, "RebindAction", -450f, 50f);
			options.inputNoControllerLabel = Build.Text("Options.NoController", options.inputBindingGroup.transform).gameObject;

			InputBindingWindow window = Build.Inactive<InputBindingWindow>("Options.BindingWindow", p);
			Transform w = window.transform;
			window.bindingLabels = new TextMesh[4];
			string[] keys = { "Accept", "Back", "MenuLeft", "MenuRight" };
			for (int i = 0; i < 4; i++)
			{
				Button detect = MenuButton("Binding." + keys[i], w, window, "Detect" + keys[i], -450f + 300f * i, -200f, PanePopupZ);
				window.bindingLabels[(int)System.Enum.Parse(typeof(GameKey), keys[i])] = Build.Text("Binding." + keys[i] + "Keys", detect.transform);
			}
			MenuButton("Binding.Close", w, options, "BackButtonAction", -500f, -300f, PanePopupZ);
			options.inputBindingWindow = Build.Fill(window);

			MenuButton("Options.Restore", p, options, "Restore", -450f, -100f);
			Build.Fill(options, "steeringSprite", 5);
			options.pane.SetActive(false);
		}

		/// <summary>A SliderVert whose handle (a GameSliderButton, hit by the interface camera's MultiTouchManager)
		/// runs 300 units, from x 150 (0) to x 450 (1).</summary>
		static void OptionsSlider(string name, Transform pane, SliderVert.SliderType type, float y)
		{
			SliderVert slider = Build.Inactive<SliderVert>(name + "Slider", pane);
			slider.transform.position = new Vector3(300f, y, PaneZ);
			slider.type = type;
			slider.minX = -150f;
			slider.maxX = 150f;
			slider.bar = Node(name + "Bar", slider.transform, 150f, y).transform;
			GameObject handle = Node(name, slider.transform, 450f, y);
			Build.Box(handle, 60f, MenuLayer);
			handle.AddComponent<GameSliderButton>().slider = slider;
			slider.handle = handle.transform;
			slider.gameObject.SetActive(true);
		}

		// ---- small pieces ----

		static SpriteRenderer PaneSprite(string name, Transform parent, float x, float y)
		{
			return Node(name, parent, x, y).AddComponent<SpriteRenderer>();
		}
	}
}

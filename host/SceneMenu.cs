// NewMainMenu: the menu scene built in code (MenuController2, the interface camera, UpperBelt, FirstScreen,
// MainMap with its tiers and pins, the pre-race popups, the daily reward wheel, level-up and the menu's popups).
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The interface camera's layer: every touchable menu button is on it.</summary>
		public const int MenuLayer = 5;

		/// <summary>The map pins' layer: TierSwipe's tap raycast looks for a TrackPin on it.</summary>
		public const int PinLayer = 8;

		/// <summary>The map's drag surface's layer: seen by the interface camera (OnMouseDown), not by TouchManager or the pin raycast.</summary>
		public const int SwipeLayer = 11;

		/// <summary>The prefab MainMap.SetPins instantiates 105 times.</summary>
		public const string PinPrefab = "TrackPin";

		// Names for `tap` (and tests): FirstScreen.Avatar1..5, FirstScreen.Select; the pins are named by the
		// game itself, Pin0 .. Pin104 (a tap lands on the map's drag surface, TierSwipe, whose short-tap raycast finds
		// the pin under it: the first tap selects an open pin, the second opens its pre-race popup); StageInfo.Race,
		// StageInfo.Close; BossStageInfo.Race, BossStageInfo.RaceAgain, BossStageInfo.Garage, BossStageInfo.Close;
		// TwoButtons.Left / TwoButtons.Right (the two-button popup: quit popup QUIT / CANCEL, no-car popup
		// CANCEL / GO TO GARAGE, no-money popup CANCEL / BUY); OneButton.Ok; Buy.Confirm, Buy.Cancel,
		// Buy2.Confirm, Buy2.Cancel; NoCash.Cancel, NoCash.Shop, NoCash.Buy1..6; UpperBelt.Back,
		// UpperBelt.Options, UpperBelt.Profile, UpperBelt.Garage, UpperBelt.Shop; Map.Garage, Map.Customize,
		// Map.Achievements, Map.Leaderboards, Map.FreeCar, DailyRace.Go; Daily.Spin, Daily.BuySpin,
		// Daily.Continue; LevelUp.Collect; Profile.Close.
		// Texts for `show`: UpperBelt.Money, UpperBelt.Gold, UpperBelt.Level, UpperBelt.Stars, UpperBelt.Car ...

		/// <summary>
		/// NewMainMenu: MenuController2 on the root, the interface camera with TouchManager, UpperBelt,
		/// FirstScreen, MainMap (tiers, swipe, pins from the pin prefab), the pre-race popups, MenuController2's
		/// popups, the daily reward wheel, the daily race button, level-up and profile; then the panes
		/// (BuildMenuPanes). Everything is built under an inactive root, so no Awake runs before the fields
		/// are set.
		/// </summary>
		static void BuildMenu()
		{
			GameObject rootGo = new GameObject("MenuController2");
			rootGo.SetActive(false);
			Transform root = rootGo.transform;
			MenuController2 mc = rootGo.AddComponent<MenuController2>();

			GameObject camGo = Build.Object("InterfaceCamera", root);
			camGo.layer = MenuLayer;
			camGo.transform.position = new Vector3(0f, 0f, -100f);
			Camera cam = camGo.AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 360f;
			cam.cullingMask = (1 << MenuLayer) | (1 << PinLayer) | (1 << SwipeLayer);
			camGo.AddComponent<TouchManager>();

			BuildUpperBelt(root, mc);
			BuildFirstScreen(root);
			BuildMap(root, mc, cam);
			BuildStageInfo(root, mc);
			BuildBossStageInfo(root, mc);
			BuildMenuPopups(root, mc);
			BuildDailyReward(root, mc);
			BuildLevelUp(root, mc);

			GameObject profile = Node("Profile", root, 0f, 0f, -20f, false);
			MenuButton("Profile.Close", profile.transform, mc, "Back", 560f, 250f, -40f);
			mc.profile = profile;

			BuildMenuPanes(root, cam);

			Build.Fill(mc, "playerAvatar", 5, "playerSmallAvatar", 5, "bossAvatar", 7, "bossSmallAvatar", 7);
			rootGo.SetActive(true);
		}

		static partial void RegisterMenuPrefabs()
		{
			Engine.RegisterPrefab(PinPrefab, BuildPin);
		}

		static void BuildUpperBelt(Transform root, MenuController2 mc)
		{
			UpperBelt belt = Build.Object("UpperBelt", root).AddComponent<UpperBelt>();
			Transform t = belt.transform;
			belt.transform.position = new Vector3(0f, 310f, -10f);
			belt.backBtn = MenuButton("UpperBelt.Back", t, mc, "Back", -580f, 310f).gameObject;
			belt.optionsBtn = MenuButton("UpperBelt.Options", t, mc, "ShowOptions", -580f, 310f).gameObject;
			belt.optionsBtn.SetActive(false);
			Button profile = MenuButton("UpperBelt.Profile", t, mc, "ShowProfile", -470f, 310f);
			mc.avatar = profile.gameObject.AddComponent<SpriteRenderer>();
			Button garage = MenuButton("UpperBelt.Garage", t, mc, "ShowGarageFromBelt", -250f, 310f, -30f, 120f);
			belt.tierSprite = garage.gameObject.AddComponent<SpriteRenderer>();
			belt.carsName = Text("UpperBelt.Car", garage.transform);
			belt.tierText = Text("UpperBelt.Tier", garage.transform);
			belt.tierShort = Text("UpperBelt.TierShort", garage.transform);
			belt.levelNr = Text("UpperBelt.Level", t);
			belt.levelBar = Node("UpperBelt.LevelBar", t, -60f, 290f, -10f);
			belt.ScaleProgressPattern = belt.levelBar.AddComponent<SpriteRenderer>();
			belt.allStars = Text("UpperBelt.Stars", t);
			belt.money = Text("UpperBelt.Money", t);
			belt.premium = Text("UpperBelt.Gold", t);
			Button shop = MenuButton("UpperBelt.Shop", t, mc, "ShowShop", 570f, 310f);
			shop.gameObject.AddComponent<SpriteRenderer>();
			belt.shopButton = shop.gameObject;
			Build.Fill(belt);
			mc.upperBelt = belt.gameObject;
		}

		static void BuildFirstScreen(Transform root)
		{
			FirstScreen first = Build.Object("FirstScreen", root).AddComponent<FirstScreen>();
			first.pane = Node("FirstScreen.Pane", first.transform, 0f, 0f, -20f, false);
			Transform pane = first.pane.transform;
			first.avatarObj = new GameObject[5];
			first.selectCircle = new GameObject[5];
			for (int i = 0; i < 5; i++)
			{
				// Open places them at x -359 .. 371 by GameParameters.avatarsOrder.
				Button avatar = MenuButton("FirstScreen.Avatar" + (i + 1), pane, first, "SelectAvatar" + (i + 1), -359f + 180f * i, 0f, -30f, 150f);
				avatar.gameObject.AddComponent<SpriteRenderer>();
				first.avatarObj[i] = avatar.gameObject;
				first.selectCircle[i] = Node("SelectCircle", avatar.transform, -359f + 180f * i, 0f, -25f);
				first.selectCircle[i].transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			}
			first.buttonOK = MenuButton("FirstScreen.Select", pane, first, "SelectBtn", 0f, -250f).gameObject;
			first.buttonOK.SetActive(false);
			first.buttonDisabled = Node("FirstScreen.SelectDisabled", pane, 0f, -250f, -30f);
			first.avatarText = Text("FirstScreen.Bio", pane);
			Build.Fill(first);
		}

		static void BuildMap(Transform root, MenuController2 mc, Camera cam)
		{
			MainMap map = Build.Object("MainMap", root).AddComponent<MainMap>();
			GameObject pane = Node("Map", map.transform, 0f, 0f, 0f, false);
			map.pane = pane;
			Transform p = pane.transform;

			// The map that moves: the pins and tier panels are laid out on it by MainMap.SetPins, in the
			// game's own units (pins 295 apart, tiers 4810 apart).
			TierSwipe swipe = Build.Object("Map.Swipe", p).AddComponent<TierSwipe>();
			swipe.transform.position = new Vector3(0f, -50f, 0f);
			map.swipeable = swipe.gameObject;
			map.tierSwipe = swipe;
			swipe.swipeCamera = cam;
			swipe.lm = 1 << PinLayer;
			// The drag surface: in front of the pins (z 139), wide enough to stay under the screen wherever the map
			// is moved; a short tap on it raycasts for the pin under the finger.
			swipe.gameObject.layer = SwipeLayer;
			BoxCollider surface = swipe.gameObject.AddComponent<BoxCollider>();
			surface.center = new Vector3(16290f, 100f, 130f);
			surface.size = new Vector3(80000f, 300f, 1f);
			// The swipe's bounds: the last pin (local x 32785) and the first (local x -205) at the centre.
			swipe.lMinBorder = Node("Map.MinBorder", p, -32785f, 0f, 0f);
			swipe.rMaxBorder = Node("Map.MaxBorder", p, 205f, 0f, 0f);
			swipe.lCameraBorder = Node("Map.LeftEdge", p, -640f, 0f, 0f);
			swipe.rCameraBorder = Node("Map.RightEdge", p, 640f, 0f, 0f);
			swipe.mapCamera = Node("Map.BackCamera", p, 0f, 0f, 0f).transform;
			swipe.playerTracking = Node("Map.PlayerTracking", p, -560f, 0f, -5f);
			swipe.playerTracking.AddComponent<SpriteRenderer>();
			Build.Fill(swipe);

			map.tierLockObj = new GameObject[7];
			map.tierLock = new TierLock[7];
			map.tierLockAnims = new TierLockAnims[7];
			map.clouds_anims = new Clouds_anims[7];
			for (int i = 0; i < 7; i++)
			{
				GameObject tier = Node("Tier" + (i + 1), swipe.transform, 0f, -50f, 100f);
				map.tierLockObj[i] = tier;
				map.tierLock[i] = BuildTierLock(tier, i);
				map.tierLockAnims[i] = BuildTierLockAnims(tier);
				map.clouds_anims[i] = BuildClouds(tier);
			}

			map.pinPrefab = (GameObject)Resources.Load(PinPrefab);

			GameObject achievements = MenuButton("Map.Achievements", p, mc, "ShowAchievements", -100f, -280f).gameObject;
			map.achievIndicator = Node("Map.AchievementsIndicator", achievements.transform, -70f, -250f, -35f, false);
			MenuButton("Map.Garage", p, mc, "ShowGarage", -500f, -280f);
			MenuButton("Map.Customize", p, mc, "ShowCustomize", -300f, -280f);
			MenuButton("Map.Leaderboards", p, mc, "ShowLeaderboards", 100f, -280f);
			// MainMap.Open moves it (local to the map) to (420, -207).
			mc.freeCar = MenuButton("Map.FreeCar", p, mc, "ShowFreeCar", 420f, -207f, -17.7f).gameObject;

			DailyRaceController daily = Build.Inactive<DailyRaceController>("DailyRace", p);
			Button go = MenuButton("DailyRace.Go", daily.transform, daily, "TryStartDaily", 280f, -280f);
			daily.dailyRacePinPlate = go.gameObject;
			daily.dailyRaceTextRend = go.gameObject.AddComponent<SpriteRenderer>();
			daily.dailyText = Text("DailyRace.Text", go.transform);
			daily.indicator = Node("DailyRace.Indicator", go.transform, 310f, -250f, -35f, false);
			Build.Fill(daily);
			daily.gameObject.SetActive(true);

			Build.Fill(map, "trackSprite", 8);
		}

		static TierLock BuildTierLock(GameObject tier, int nr)
		{
			TierLock tierLock = tier.AddComponent<TierLock>();
			Transform t = tier.transform;
			string n = "Tier" + (nr + 1) + ".";
			tierLock.tierNr = nr;
			tierLock.tierLockedText = Text(n + "Locked", t).gameObject;
			tierLock.tierNrText = Text(n + "Name", t).gameObject;
			tierLock.detailsText = Text(n + "Details", t).gameObject;
			tierLock.infoText = Text(n + "Info", t).gameObject;
			tierLock.infoText2 = Text(n + "Info2", t).gameObject;
			tierLock.starsCollectedText = Text(n + "Stars", t);
			tierLock.starsNeed = Text(n + "StarsNeed", t);
			tierLock.tierPercent = Text(n + "Percent", t);
			tierLock.tierTracks = Text(n + "Tracks", t);
			tierLock.previousTracks = Text(n + "PreviousTracks", t);
			tierLock.star = Sprite(n + "Star", t);
			tierLock.lockObj = Sprite(n + "Lock", t);
			tierLock.starsCheck = Sprite(n + "StarsCheck", t);
			tierLock.starsCheckEmpty = Sprite(n + "StarsCheckEmpty", t);
			tierLock.completePreviousCheck = Sprite(n + "PreviousCheck", t);
			tierLock.completePreviousCheckEmpty = Sprite(n + "PreviousCheckEmpty", t);
			return Build.Fill(tierLock);
		}

		static TierLockAnims BuildTierLockAnims(GameObject tier)
		{
			TierLockAnims anims = tier.AddComponent<TierLockAnims>();
			Transform t = tier.transform;
			anims.tierEmblem = Sprite("Emblem", t);
			anims.lock_group = Node("LockGroup", t, 0f, 0f, 0f);
			anims.lockSmall = Sprite("LockSmall", anims.lock_group.transform);
			anims.lockSmallOpen = Sprite("LockSmallOpen", anims.lock_group.transform);
			anims.lockSmallOpen.SetActive(false);
			anims.particleUnlock = Particles("ParticleUnlock", t);
			anims.tierStar = Sprite("TierStar", t);
			anims.tierLockedTexts = new GameObject[] { Text("LockedText1", t).gameObject, Text("LockedText2", t).gameObject };
			anims.tierUnlockedTexts = new GameObject[] { Text("UnlockedText1", t).gameObject, Text("UnlockedText2", t).gameObject };
			anims.tier = tier;
			return Build.Fill(anims);
		}

		static Clouds_anims BuildClouds(GameObject tier)
		{
			Clouds_anims clouds = tier.AddComponent<Clouds_anims>();
			Transform t = tier.transform;
			clouds.cloudA = Sprite("CloudA", t);
			clouds.cloudB = Sprite("CloudB", t);
			clouds.cloudC = Sprite("CloudC", t);
			clouds.cloudD = Sprite("CloudD", t);
			clouds.cloudsParticle = Particles("CloudsParticle", t);
			return Build.Fill(clouds);
		}

		/// <summary>The map pin: TrackPin with its art and a collider on the pins' layer for TierSwipe's tap raycast.</summary>
		static GameObject BuildPin()
		{
			GameObject go = new GameObject("TrackPin");
			go.layer = PinLayer;
			TrackPin pin = go.AddComponent<TrackPin>();
			Transform t = go.transform;
			pin.pin = Local("Body", t);
			Transform body = pin.pin.transform;
			pin.trackNrText = Text("Pin.Nr", body);
			pin.avatar = Local("Avatar", body);
			pin.avatar.transform.localPosition = new Vector3(0f, 90f, -5f);
			pin.avatar.transform.localScale = Vector3.zero;
			pin.avatarSprite = pin.avatar.AddComponent<SpriteRenderer>();
			pin.star = new GameObject[3];
			pin.starsEmpty = Local("StarsEmpty", body);
			pin.starsEmpty.SetActive(false);
			pin.starEmpty1 = LocalSprite("StarEmpty1", pin.starsEmpty.transform, false);
			pin.starEmpty2 = LocalSprite("StarEmpty2", pin.starsEmpty.transform, false);
			pin.starEmpty3 = LocalSprite("StarEmpty3", pin.starsEmpty.transform, false);
			pin.starParticle = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				pin.star[i] = LocalSprite("Star" + (i + 1), body, false);
				pin.starParticle[i] = Particles("StarParticle" + (i + 1), body);
			}
			pin.trackLock = Local("Lock", body);
			pin.lock_g = Local("LockGroup", pin.trackLock.transform);
			pin.lockSmall = LocalSprite("LockSmall", pin.lock_g.transform, true);
			pin.lockSmallOpen = LocalSprite("LockSmallOpen", pin.lock_g.transform, false);
			pin.pinPlate = LocalSprite("Plate", body, true);
			GameObject screen = LocalSprite("Screen", body, true);
			pin.trackScreen = screen.GetComponent<SpriteRenderer>();
			pin.pinPlateBoss = LocalSprite("BossPlate", body, false);
			GameObject bossScreen = LocalSprite("BossScreen", body, false);
			GameObject bossPortrait = LocalSprite("BossPortrait", body, false);
			pin.trackObjects = new GameObject[] { pin.pinPlate, screen };
			pin.bossObjects = new GameObject[] { pin.pinPlateBoss, bossScreen, bossPortrait };
			pin.bossSprites = new SpriteRenderer[] { pin.pinPlateBoss.GetComponent<SpriteRenderer>(), bossScreen.GetComponent<SpriteRenderer>(), bossPortrait.GetComponent<SpriteRenderer>() };
			pin.seletCircle = LocalSprite("SelectCircle", body, true);
			pin.raceBtn = LocalSprite("RaceBtn", body, false);
			pin.raceBtn.transform.localPosition = new Vector3(0f, -90f, -5f);
			pin.particleUnlock = Particles("ParticleUnlock", body);
			Build.Fill(pin);
			go.AddComponent<BoxCollider>().size = new Vector3(120f, 120f, 1f);
			return go;
		}

		static void BuildStageInfo(Transform root, MenuController2 mc)
		{
			StageInfo info = Build.Inactive<StageInfo>("StageInfo", root);
			Transform t = info.transform;
			info.transform.position = new Vector3(0f, 0f, -20f);
			info.stageText = new TextMesh[] { Text("StageInfo.Stage", t) };
			info.modeText = new TextMesh[] { Text("StageInfo.Mode", t) };
			info.goalText = new TextMesh[3];
			info.goalStar = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				info.goalText[i] = Text("StageInfo.Goal" + (i + 1), t);
				info.goalStar[i] = Sprite("StageInfo.Star" + (i + 1), t);
			}
			info.bestScoreText = new TextMesh[] { Text("StageInfo.Best", t) };
			info.rewardText = new TextMesh[] { Text("StageInfo.Reward", t) };
			info.trackScreen = new SpriteRenderer[] { Sprite("StageInfo.Track", t).GetComponent<SpriteRenderer>() };
			MenuButton("StageInfo.Race", t, info, "Race", 300f, -220f, -40f);
			MenuButton("StageInfo.Close", t, mc, "Back", 480f, 230f, -40f);
			Build.Fill(info);
			mc.stageInfo = info.gameObject;
		}

		static void BuildBossStageInfo(Transform root, MenuController2 mc)
		{
			BossStageInfo info = Build.Inactive<BossStageInfo>("BossStageInfo", root);
			Transform t = info.transform;
			info.transform.position = new Vector3(0f, 0f, -20f);
			info.HaveCarPopup = Node("BossStageInfo.HaveCar", t, 0f, 0f, -20f, false);
			MenuButton("BossStageInfo.Race", info.HaveCarPopup.transform, info, "Race", 300f, -220f, -40f);
			info.NoCarPopup = Node("BossStageInfo.NoCar", t, 0f, 0f, -20f, false);
			MenuButton("BossStageInfo.Garage", info.NoCarPopup.transform, info, "GoToGarage", 300f, -220f, -40f);
			info.CompletedPopup = Node("BossStageInfo.Completed", t, 0f, 0f, -20f, false);
			MenuButton("BossStageInfo.RaceAgain", info.CompletedPopup.transform, info, "Race", 300f, -220f, -40f);
			MenuButton("BossStageInfo.Close", t, mc, "Back", 480f, 230f, -40f);
			info.bossScreen = new SpriteRenderer[] { Sprite("BossStageInfo.Screen", t).GetComponent<SpriteRenderer>() };
			info.bossAvatar = new SpriteRenderer[] { Sprite("BossStageInfo.Boss", t).GetComponent<SpriteRenderer>() };
			info.cloudText = new TextMesh[] { Text("BossStageInfo.Cloud", t) };
			info.description = new TextMesh[] { Text("BossStageInfo.Description", t) };
			info.btnText = new TextMesh[] { Text("BossStageInfo.Button", t) };
			Build.Fill(info);
			mc.bossStageInfo = info.gameObject;
		}

		/// <summary>The popups MenuController2 opens itself: two-button (quit, no car, no money), one-button, buy, buy with gold, no gold.</summary>
		static void BuildMenuPopups(Transform root, MenuController2 mc)
		{
			TwoButtonsPopupController two = Build.Inactive<TwoButtonsPopupController>("TwoButtonsPopup", root);
			two.transform.position = new Vector3(0f, 0f, -20f);
			two.headline = Text("TwoButtons.Headline", two.transform);
			two.text = Text("TwoButtons.Text", two.transform);
			two.left = MenuButton("TwoButtons.Left", two.transform, mc, "TwoButtonPopupLeft", -150f, -150f, -40f).gameObject.AddComponent<TextMesh>();
			two.right = MenuButton("TwoButtons.Right", two.transform, mc, "TwoButtonPopupRight", 150f, -150f, -40f).gameObject.AddComponent<TextMesh>();
			mc.popupTwoButtons = Build.Fill(two);

			OneButtonPopupController one = Build.Inactive<OneButtonPopupController>("OneButtonPopup", root);
			one.transform.position = new Vector3(0f, 0f, -20f);
			one.headline = Text("OneButton.Headline", one.transform);
			one.text = Text("OneButton.Text", one.transform);
			one.button = MenuButton("OneButton.Ok", one.transform, mc, "OneButtonPopupMid", 0f, -150f, -40f).gameObject.AddComponent<TextMesh>();
			mc.popupOneButton = Build.Fill(one);

			mc.popupBuy = BuildBuyPopup("Buy", root, mc, "BuyPopupConfirm", "BuyPopupBack");
			mc.popupBuy2 = BuildBuyPopup("Buy2", root, mc, "BuyPopup2Confirm", "BuyPopup2Back");

			NoCashPopup noCash = Build.Inactive<NoCashPopup>("NoCashPopup", root);
			Transform t = noCash.transform;
			noCash.transform.position = new Vector3(0f, 0f, -20f);
			noCash.headline = Text("NoCash.Headline", t);
			noCash.text = Text("NoCash.Text", t);
			noCash.left = MenuButton("NoCash.Cancel", t, mc, "NoCashButtonPopupLeft", -150f, -200f, -40f).gameObject.AddComponent<TextMesh>();
			noCash.right = MenuButton("NoCash.Shop", t, mc, "NoCashButtonPopupRight", 150f, -200f, -40f).gameObject.AddComponent<TextMesh>();
			noCash.purchasePopup = new GameObject[6];
			noCash.price = new TextMesh[6];
			noCash.amount = new TextMesh[6];
			for (int i = 0; i < 6; i++)
			{
				// ShowPopup shows the one pack that covers the shortfall.
				GameObject pack = MenuButton("NoCash.Buy" + (i + 1), t, noCash, "Buy" + (i + 1), 0f, -20f, -40f, 120f).gameObject;
				pack.SetActive(false);
				noCash.purchasePopup[i] = pack;
				noCash.price[i] = Text("NoCash.Price" + (i + 1), pack.transform);
				noCash.amount[i] = Text("NoCash.Amount" + (i + 1), pack.transform);
			}
			mc.popupNoCash = Build.Fill(noCash);
		}

		static BuyPopupController BuildBuyPopup(string name, Transform root, MenuController2 mc, string confirm, string back)
		{
			BuyPopupController buy = Build.Inactive<BuyPopupController>(name + "Popup", root);
			buy.transform.position = new Vector3(0f, 0f, -20f);
			buy.headlineText = Text(name + ".Headline", buy.transform);
			buy.buyText = Text(name + ".Text", buy.transform);
			buy.priceText = Text(name + ".Price", buy.transform);
			MenuButton(name + ".Cancel", buy.transform, mc, back, -150f, -150f, -40f);
			MenuButton(name + ".Confirm", buy.transform, mc, confirm, 150f, -150f, -40f);
			return Build.Fill(buy);
		}

		static void BuildDailyReward(Transform root, MenuController2 mc)
		{
			DailyRewardPane daily = Build.Object("DailyRewardPane", root).AddComponent<DailyRewardPane>();
			daily.pane = Node("Daily.Pane", daily.transform, 0f, 0f, -10f, false);
			Transform p = daily.pane.transform;
			daily.wheel = Node("Daily.Wheel", p, -250f, 0f, -10f);
			Transform w = daily.wheel.transform;
			daily.divider = new Transform[6];
			daily.rewardTr = new Transform[6];
			daily.rewardSprite = new SpriteRenderer[6];
			daily.rewardText = new TextMesh[6];
			daily.dayRewards = new SpriteRenderer[6];
			for (int i = 0; i < 6; i++)
			{
				daily.divider[i] = Node("Daily.Divider" + (i + 1), w, -250f, 0f, -10f).transform;
				daily.rewardTr[i] = Node("Daily.Slot" + (i + 1), w, -250f, 0f, -10f).transform;
				daily.rewardSprite[i] = Sprite("Daily.Reward" + (i + 1), daily.rewardTr[i]).GetComponent<SpriteRenderer>();
				daily.rewardText[i] = Text("Daily.RewardValue" + (i + 1), daily.rewardTr[i]);
				daily.dayRewards[i] = Sprite("Daily.DayReward" + (i + 1), p).GetComponent<SpriteRenderer>();
			}
			daily.dayOrange = new GameObject[7];
			daily.dayGray = new GameObject[7];
			daily.dayCheck = new GameObject[7];
			daily.dayText = new TextMesh[7];
			for (int i = 0; i < 7; i++)
			{
				daily.dayOrange[i] = Sprite("Daily.DayToday" + (i + 1), p);
				daily.dayGray[i] = Sprite("Daily.DayOther" + (i + 1), p);
				daily.dayCheck[i] = Sprite("Daily.DayCheck" + (i + 1), p);
				daily.dayText[i] = Text("Daily.Day" + (i + 1), p);
			}
			daily.currentReward = Sprite("Daily.CurrentReward", p).GetComponent<SpriteRenderer>();
			daily.currentRewardText = Text("Daily.CurrentRewardText", p);

			// The free spin shows first; the paid spin and continue buttons after a spin.
			daily.freeSpinBtn = MenuButton("Daily.Spin", p, daily, "Spin", 250f, -250f).gameObject;
			Button buy = MenuButton("Daily.BuySpin", p, daily, "TryBuySpin", 250f, -250f);
			daily.buyBtn = buy.gameObject;
			daily.buyBtnText = Text("Daily.BuySpinText", buy.transform);
			daily.buyBtn2Text = Text("Daily.BuySpinText2", buy.transform);
			daily.buyBtn.SetActive(false);
			daily.btnFreeSpinDark = Node("Daily.SpinDark", p, 250f, -250f, -25f, false);
			daily.btnPremiumSpinDark = Node("Daily.BuySpinDark", p, 250f, -250f, -25f, false);
			daily.btnContinue = MenuButton("Daily.Continue", p, mc, "Back", 500f, -250f).gameObject;
			daily.btnContinue.SetActive(false);
			daily.btnContinueDark = Node("Daily.ContinueDark", p, 500f, -250f, -25f);

			WheelOfRewards wheel = Build.Object("Daily.WheelOfRewards", p).AddComponent<WheelOfRewards>();
			wheel.rWheel = daily.wheel;
			wheel.wheelBlur = Sprite("Daily.WheelBlur", wheel.transform);
			wheel.wheelBlurSR = wheel.wheelBlur.GetComponent<SpriteRenderer>();
			wheel.reward = new GameObject[] { Sprite("Daily.WheelReward1", wheel.transform), Sprite("Daily.WheelReward2", wheel.transform) };
			wheel.dividerBlur = new GameObject[] { Sprite("Daily.DividerBlur1", wheel.transform), Sprite("Daily.DividerBlur2", wheel.transform) };
			wheel.led = new GameObject[24];
			for (int i = 0; i < 24; i++) wheel.led[i] = Sprite("Daily.Led" + (i + 1), wheel.transform);
			daily.wheelOfRewards = Build.Fill(wheel);

			Reward_display display = Build.Object("Daily.RewardDisplay", p).AddComponent<Reward_display>();
			Transform d = display.transform;
			display.glowBrush = Sprite("GlowBrush", d);
			display.glowBrush1 = Sprite("GlowBrush1", d);
			display.glowBrush2 = Sprite("GlowBrush2", d);
			display.glowBrushFlare = Sprite("GlowBrushFlare", d);
			display.rewardText = Text("Daily.RewardText", d).gameObject;
			display.particleSpeedStar = Particles("ParticleSpeedStar", d);
			display.particleSlowStar = Particles("ParticleSlowStar", d);
			display.particleCoinRain = Particles("ParticleCoinRain", d);
			display.particleStarBlink = Particles("ParticleStarBlink", d);
			display.select_circle1 = Sprite("SelectCircle1", d);
			display.select_circle2 = Sprite("SelectCircle2", d);
			daily.reward_display = Build.Fill(display);

			Build.Fill(daily);
		}

		static void BuildLevelUp(Transform root, MenuController2 mc)
		{
			LevelUpPopup levelUp = Build.Inactive<LevelUpPopup>("LevelUpPopup", root);
			Transform t = levelUp.transform;
			levelUp.transform.position = new Vector3(0f, 0f, -20f);
			levelUp.levelList = Text("LevelUp.Levels", t);
			levelUp.rewardText = Text("LevelUp.Reward", t);
			levelUp.levels = levelUp.levelList.transform;
			levelUp.downBelt = Node("LevelUp.DownBelt", t, 0f, -40f, -20f).transform;
			levelUp.levelShine = Sprite("LevelUp.Shine", t).GetComponent<SpriteRenderer>();
			levelUp.winCircle = Sprite("LevelUp.WinCircle", t);
			levelUp.selectCircle = Sprite("LevelUp.SelectCircle", t);
			levelUp.particleStar = Particles("LevelUp.ParticleStar", t);
			MenuButton("LevelUp.Collect", t, levelUp, "Collect", 0f, -250f, -40f);
			Build.Fill(levelUp);
			mc.levelUp = levelUp.gameObject;
		}

		// ---- small pieces: an object at a world place, art and text the scripts read ----

		static GameObject Node(string name, Transform parent, float x, float y, float z, bool active = true)
		{
			GameObject go = Build.Object(name, parent);
			go.transform.position = new Vector3(x, y, z);
			go.SetActive(active);
			return go;
		}

		static GameObject Sprite(string name, Transform parent)
		{
			GameObject go = Build.Object(name, parent, typeof(SpriteRenderer));
			go.transform.localPosition = Vector3.zero;
			return go;
		}

		static TextMesh Text(string name, Transform parent)
		{
			GameObject go = Build.Object(name, parent, typeof(MeshRenderer));
			go.transform.localPosition = Vector3.zero;
			return go.AddComponent<TextMesh>();
		}

		/// <summary>A particle system, kept off as the scripts expect until they burst it.</summary>
		static GameObject Particles(string name, Transform parent)
		{
			GameObject go = Build.Object(name, parent, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
			go.transform.localPosition = Vector3.zero;
			go.SetActive(false);
			return go;
		}

		// Inside a prefab: positions are local.
		static GameObject Local(string name, Transform parent)
		{
			GameObject go = Build.Object(name, parent);
			go.transform.localPosition = Vector3.zero;
			return go;
		}

		static GameObject LocalSprite(string name, Transform parent, bool active)
		{
			GameObject go = Sprite(name, parent);
			go.SetActive(active);
			return go;
		}

		/// <summary>
		/// Builds the menu's panes (garage, upgrades, customize, shop, achievements, free car/promo keys,
		/// options, rater popup, video slider) under menuRoot. Called by BuildMenu while MenuController2 is
		/// still inactive (its Start has not run): it sits on menuRoot's own object, reach it with
		/// menuRoot.GetComponent&lt;MenuController2&gt;() and set the pane fields there (shop, profile, freeCar);
		/// BuildMenu then fills what is left (Build.Fill) and activates it. MenuController2's own popups
		/// (popupBuy, popupBuy2, popupTwoButtons, popupOneButton, popupNoCash) are already built by BuildMenu
		/// when this runs: read them from MenuController2, don't build them again.
		/// Units: the interface camera is orthographic with orthographicSize 360 on a 1280x720 screen, so
		/// one unit is one pixel, as the game's own positions assume (FirstScreen's avatars at x -359..371,
		/// pins 295 apart): it sees x in [-640,640], y in [-360,360]; it sits at z=-100 and TouchManager
		/// hits colliders up to 300 units away. Put buttons on layer MenuLayer (5) with MenuButton below
		/// (a Build.Button with an 80-unit box), z between -60 and 0; the map's pins are at z=139, popups
		/// built here at z=-20.
		/// </summary>
		static partial void BuildMenuPanes(Transform menuRoot, Camera interfaceCamera);

		/// <summary>A menu Button on the interface camera's layer, at world (x, y, z), with a box of size units.</summary>
		public static Button MenuButton(string name, Transform parent, MonoBehaviour control, string method, float x, float y, float z = -30f, float size = 80f)
		{
			Button button = Build.Button(name, parent, control, method, new Vector3(x, y, z), MenuLayer);
			button.GetComponent<BoxCollider>().size = new Vector3(size, size, 1f);
			return button;
		}
	}
}

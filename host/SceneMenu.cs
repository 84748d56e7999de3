// NewMainMenu: the menu scene built in code (MenuController2, the interface camera, UpperBelt, FirstScreen,
// MainMap with its tiers and pins, the pre-race popups, the daily reward wheel, level-up and the menu's popups).
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The interface camera's layer: every touchable menu button is on it.</summary>
		const int MenuLayer = 5;

		/// <summary>The map pins' layer: TierSwipe's tap raycast looks for a TrackPin on it.</summary>
		const int PinLayer = 8;

		/// <summary>The map's drag surface's layer: seen by the interface camera (OnMouseDown), not by TouchManager or the pin raycast.</summary>
		const int SwipeLayer = 11;

		/// <summary>The prefab MainMap.SetPins instantiates 105 times.</summary>
		const string PinPrefab = "TrackPin";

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
			// Made with new GameObject and switched off before MenuController2 is added, so its
			// Awake cannot run yet; everything built below hangs under this root, so the whole
			// tree stays inactive in the hierarchy, even objects whose own flag is on, until the
			// final SetActive(true).
			GameObject rootGo = new GameObject("MenuController2");
			rootGo.SetActive(false);
			Transform root = rootGo.transform;
			MenuController2 mc = rootGo.AddComponent<MenuController2>();

			// Orthographic with orthographicSize 360 on the 1280x720 screen: one unit is one pixel, as the game's own
			// positions assume (FirstScreen's avatars at x -359..371, pins 295 apart).
			GameObject camGo = Build.Object("InterfaceCamera", root);
			// The camera object sits on the menu layer itself, 100 units in front of the panes.
			// Panes are at z -20 to -40 and the map at z 0 and above, so everything lies ahead of
			// it along +z.
			camGo.layer = MenuLayer;
			camGo.transform.position = new Vector3(0f, 0f, -100f);
			Camera cam = camGo.AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 360f;
			// The mask is 1<<5 | 1<<8 | 1<<11 = 32 + 256 + 2048 = 2336. Menu buttons, map pins and
			// the map's drag surface are all seen and hit through this camera, but no other layer
			// is.
			cam.cullingMask = (1 << MenuLayer) | (1 << PinLayer) | (1 << SwipeLayer);
			// TouchManager is on the camera object, next to the Camera it works through.
			camGo.AddComponent<TouchManager>();

			// Each builder writes its objects into mc's fields as it goes. mc is filled only at
			// the end, because Build.Fill skips fields that are already set. Filling it earlier
			// would make placeholder children, and these builders would then overwrite them,
			// leaving the placeholders behind.
			BuildUpperBelt(root, mc);
			BuildFirstScreen(root);
			// BuildMap takes the interface camera because the map's TierSwipe drags and raycasts
			// through it.
			BuildMap(root, mc, cam);
			BuildStageInfo(root, mc);
			BuildBossStageInfo(root, mc);
			BuildMenuPopups(root, mc);
			BuildDailyReward(root, mc);
			BuildLevelUp(root, mc);

			// The profile pane starts hidden. Its only button is a close that sends
			// MenuController2 "Back", like the other panes' close buttons.
			GameObject profile = Node("Profile", root, 0f, 0f, -20f, false);
			MenuButton("Profile.Close", profile.transform, mc, "Back", 560f, 250f, -40f);
			mc.profile = profile;

			// The panes get the same inactive root and the same camera, so they too wait for the
			// activation below.
			BuildMenuPanes(root, cam);

			// The sizes give these arrays one placeholder per element, named by the field and its
			// index, e.g. playerAvatar0 .. playerAvatar4 for the five player avatars and
			// bossAvatar0 .. bossAvatar6 for the seven bosses. Fields the builders above already
			// set are left as they are.
			Build.Fill(mc, "playerAvatar", 5, "playerSmallAvatar", 5, "bossAvatar", 7, "bossSmallAvatar", 7);
			// Only now do the Awake and OnEnable calls of the whole menu run, with every field
			// already set.
			rootGo.SetActive(true);
		}

		static void RegisterMenuPrefabs()
		{
			// BuildPin is the factory for the pin prefab's name; MainMap's pinPrefab is fetched
			// with Resources.Load under this same name.
			Engine.RegisterPrefab(PinPrefab, BuildPin);
		}

		static void BuildUpperBelt(Transform root, MenuController2 mc)
		{
			UpperBelt belt = Build.Object("UpperBelt", root).AddComponent<UpperBelt>();
			Transform t = belt.transform;
			// The belt and its buttons all sit at world y 310, near the top edge of the
			// 720-unit-high view (orthographicSize 360 puts that edge at y 360).
			belt.transform.position = new Vector3(0f, 310f, -10f);
			belt.backBtn = MenuButton("UpperBelt.Back", t, mc, "Back", -580f, 310f).gameObject;
			// Options shares Back's place at (-580, 310) and starts hidden, so only one of the two
			// is there to be tapped at a time.
			belt.optionsBtn = MenuButton("UpperBelt.Options", t, mc, "ShowOptions", -580f, 310f).gameObject;
			belt.optionsBtn.SetActive(false);
			Button profile = MenuButton("UpperBelt.Profile", t, mc, "ShowProfile", -470f, 310f);
			// The profile button's own sprite is the avatar MenuController2 draws the player's
			// face into.
			mc.avatar = profile.gameObject.AddComponent<SpriteRenderer>();
			// z -30 and a 120-unit box: the garage button is larger than the default 80. Its
			// sprite and three texts become the belt's tier and car display.
			Button garage = MenuButton("UpperBelt.Garage", t, mc, "ShowGarageFromBelt", -250f, 310f, -30f, 120f);
			belt.tierSprite = garage.gameObject.AddComponent<SpriteRenderer>();
			belt.carsName = Build.Text("UpperBelt.Car", garage.transform);
			belt.tierText = Build.Text("UpperBelt.Tier", garage.transform);
			belt.tierShort = Build.Text("UpperBelt.TierShort", garage.transform);
			belt.levelNr = Build.Text("UpperBelt.Level", t);
			belt.levelBar = Node("UpperBelt.LevelBar", t, -60f, 290f, -10f);
			// The level bar's sprite is the one the belt scales to show progress.
			belt.ScaleProgressPattern = belt.levelBar.AddComponent<SpriteRenderer>();
			belt.allStars = Build.Text("UpperBelt.Stars", t);
			belt.money = Build.Text("UpperBelt.Money", t);
			belt.premium = Build.Text("UpperBelt.Gold", t);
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
			// The arrays are made here with five slots, so Fill finds them set and leaves them
			// alone; the loop fills every slot.
			first.avatarObj = new GameObject[5];
			first.selectCircle = new GameObject[5];
			for (int i = 0; i < 5; i++)
			{
				// Open places them at x -359 .. 371 by GameParameters.avatarsOrder.
				Button avatar = MenuButton("FirstScreen.Avatar" + (i + 1), pane, first, "SelectAvatar" + (i + 1), -359f + 180f * i, 0f, -30f, 150f);
				avatar.gameObject.AddComponent<SpriteRenderer>();
				first.avatarObj[i] = avatar.gameObject;
				// Node sets a world position, so each circle lands on its own avatar's place
				// whatever its parent is, and is then shrunk to a tenth of its size.
				first.selectCircle[i] = Node("SelectCircle", avatar.transform, -359f + 180f * i, 0f, -25f);
				first.selectCircle[i].transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			}
			// The live Select button and its disabled plate share (0, -250). The live one starts
			// hidden, so only the plate shows at first.
			first.buttonOK = MenuButton("FirstScreen.Select", pane, first, "SelectBtn", 0f, -250f).gameObject;
			first.buttonOK.SetActive(false);
			first.buttonDisabled = Node("FirstScreen.SelectDisabled", pane, 0f, -250f, -30f);
			first.avatarText = Build.Text("FirstScreen.Bio", pane);
			Build.Fill(first);
		}

		static void BuildMap(Transform root, MenuController2 mc, Camera cam)
		{
			MainMap map = Build.Object("MainMap", root).AddComponent<MainMap>();
			// The map pane starts hidden; MainMap shows it itself.
			GameObject pane = Node("Map", map.transform, 0f, 0f, 0f, false);
			map.pane = pane;
			Transform p = pane.transform;

			// The map that moves: the pins and tier panels are laid out on it by MainMap.SetPins, in the
			// game's own units (pins 295 apart, tiers 4810 apart).
			TierSwipe swipe = Build.Object("Map.Swipe", p).AddComponent<TierSwipe>();
			// The drag surface's collider centre is given relative to this object, which is 50
			// units below the map's origin.
			swipe.transform.position = new Vector3(0f, -50f, 0f);
			map.swipeable = swipe.gameObject;
			map.tierSwipe = swipe;
			swipe.swipeCamera = cam;
			// The tap raycast mask is 1<<8 = 256: it finds pins only, never the drag surface on
			// layer 11 that it starts from.
			swipe.lm = 1 << PinLayer;
			// The drag surface: in front of the pins (z 139), wide enough to stay under the screen wherever the map
			// is moved; a short tap on it raycasts for the pin under the finger.
			swipe.gameObject.layer = SwipeLayer;
			BoxCollider surface = swipe.gameObject.AddComponent<BoxCollider>();
			// x 16290 is halfway between the first pin (local x -205) and the last (local x
			// 32785), and the 80000-unit width reaches far past both ends. z 130 keeps the surface
			// between the camera and the pins at z 139, so it is hit first.
			surface.center = new Vector3(16290f, 100f, 130f);
			surface.size = new Vector3(80000f, 300f, 1f);
			// The swipe's bounds: the last pin (local x 32785) and the first (local x -205) at the centre.
			swipe.lMinBorder = Node("Map.MinBorder", p, -32785f, 0f, 0f);
			swipe.rMaxBorder = Node("Map.MaxBorder", p, 205f, 0f, 0f);
			// ±640 is half of the 1280-unit-wide view, so these mark the screen's left and right
			// edges at one unit per pixel.
			swipe.lCameraBorder = Node("Map.LeftEdge", p, -640f, 0f, 0f);
			swipe.rCameraBorder = Node("Map.RightEdge", p, 640f, 0f, 0f);
			swipe.mapCamera = Node("Map.BackCamera", p, 0f, 0f, 0f).transform;
			// The player marker starts near the first pin, 5 units nearer the camera than the map.
			swipe.playerTracking = Node("Map.PlayerTracking", p, -560f, 0f, -5f);
			swipe.playerTracking.AddComponent<SpriteRenderer>();
			Build.Fill(swipe);

			// One slot per tier, seven in all. Each tier object carries its lock, its lock
			// animation and its clouds as three components on the same object.
			map.tierLockObj = new GameObject[7];
			map.tierLock = new TierLock[7];
			map.tierLockAnims = new TierLockAnims[7];
			map.clouds_anims = new Clouds_anims[7];
			for (int i = 0; i < 7; i++)
			{
				// Every tier starts at the same place; MainMap.SetPins lays them out along the map
				// later.
				GameObject tier = Node("Tier" + (i + 1), swipe.transform, 0f, -50f, 100f);
				map.tierLockObj[i] = tier;
				map.tierLock[i] = BuildTierLock(tier, i);
				map.tierLockAnims[i] = BuildTierLockAnims(tier);
				map.clouds_anims[i] = BuildClouds(tier);
			}

			// Loaded before MainMap is filled, so Fill does not replace the prefab with a
			// placeholder.
			map.pinPrefab = (GameObject)Resources.Load(PinPrefab);

			GameObject achievements = MenuButton("Map.Achievements", p, mc, "ShowAchievements", -100f, -280f).gameObject;
			// The achievements indicator is a hidden child of its button.
			map.achievIndicator = Node("Map.AchievementsIndicator", achievements.transform, -70f, -250f, -35f, false);
			MenuButton("Map.Garage", p, mc, "ShowGarage", -500f, -280f);
			MenuButton("Map.Customize", p, mc, "ShowCustomize", -300f, -280f);
			MenuButton("Map.Leaderboards", p, mc, "ShowLeaderboards", 100f, -280f);
			// MainMap.Open moves it (local to the map) to (420, -207).
			mc.freeCar = MenuButton("Map.FreeCar", p, mc, "ShowFreeCar", 420f, -207f, -17.7f).gameObject;

			// Built inactive so DailyRaceController's Awake waits while its fields are set, then
			// switched on after Fill. With the map pane and the root still off, it stays inactive
			// in the hierarchy until the root is activated.
			DailyRaceController daily = Build.Inactive<DailyRaceController>("DailyRace", p);
			Button go = MenuButton("DailyRace.Go", daily.transform, daily, "TryStartDaily", 280f, -280f);
			daily.dailyRacePinPlate = go.gameObject;
			// The plate is the Go button itself; its own sprite is the text art the controller
			// swaps.
			daily.dailyRaceTextRend = go.gameObject.AddComponent<SpriteRenderer>();
			daily.dailyText = Build.Text("DailyRace.Text", go.transform);
			daily.indicator = Node("DailyRace.Indicator", go.transform, 310f, -250f, -35f, false);
			Build.Fill(daily);
			daily.gameObject.SetActive(true);

			// trackSprite gets eight placeholder elements, trackSprite0 .. trackSprite7.
			Build.Fill(map, "trackSprite", 8);
		}

		static TierLock BuildTierLock(GameObject tier, int nr)
		{
			TierLock tierLock = tier.AddComponent<TierLock>();
			Transform t = tier.transform;
			// nr is zero-based and the names are one-based: nr 0 gives the prefix "Tier1." and
			// tierNr 0.
			string n = "Tier" + (nr + 1) + ".";
			tierLock.tierNr = nr;
			tierLock.tierLockedText = Build.Text(n + "Locked", t).gameObject;
			tierLock.tierNrText = Build.Text(n + "Name", t).gameObject;
			tierLock.detailsText = Build.Text(n + "Details", t).gameObject;
			tierLock.infoText = Build.Text(n + "Info", t).gameObject;
			tierLock.infoText2 = Build.Text(n + "Info2", t).gameObject;
			tierLock.starsCollectedText = Build.Text(n + "Stars", t);
			tierLock.starsNeed = Build.Text(n + "StarsNeed", t);
			tierLock.tierPercent = Build.Text(n + "Percent", t);
			tierLock.tierTracks = Build.Text(n + "Tracks", t);
			tierLock.previousTracks = Build.Text(n + "PreviousTracks", t);
			tierLock.star = Build.Sprite(n + "Star", t);
			tierLock.lockObj = Build.Sprite(n + "Lock", t);
			tierLock.starsCheck = Build.Sprite(n + "StarsCheck", t);
			tierLock.starsCheckEmpty = Build.Sprite(n + "StarsCheckEmpty", t);
			tierLock.completePreviousCheck = Build.Sprite(n + "PreviousCheck", t);
			tierLock.completePreviousCheckEmpty = Build.Sprite(n + "PreviousCheckEmpty", t);
			// Fill returns the component, so the finished lock goes straight into MainMap's array.
			return Build.Fill(tierLock);
		}

		static TierLockAnims BuildTierLockAnims(GameObject tier)
		{
			TierLockAnims anims = tier.AddComponent<TierLockAnims>();
			Transform t = tier.transform;
			anims.tierEmblem = Build.Sprite("Emblem", t);
			anims.lock_group = Node("LockGroup", t, 0f, 0f, 0f);
			anims.lockSmall = Build.Sprite("LockSmall", anims.lock_group.transform);
			anims.lockSmallOpen = Build.Sprite("LockSmallOpen", anims.lock_group.transform);
			// Only the closed small lock shows at first.
			anims.lockSmallOpen.SetActive(false);
			anims.particleUnlock = Particles("ParticleUnlock", t);
			anims.tierStar = Build.Sprite("TierStar", t);
			// Both text arrays have two entries each, made here, so Fill leaves them as they are.
			anims.tierLockedTexts = new GameObject[] { Build.Text("LockedText1", t).gameObject, Build.Text("LockedText2", t).gameObject };
			anims.tierUnlockedTexts = new GameObject[] { Build.Text("UnlockedText1", t).gameObject, Build.Text("UnlockedText2", t).gameObject };
			anims.tier = tier;
			return Build.Fill(anims);
		}

		static Clouds_anims BuildClouds(GameObject tier)
		{
			Clouds_anims clouds = tier.AddComponent<Clouds_anims>();
			Transform t = tier.transform;
			clouds.cloudA = Build.Sprite("CloudA", t);
			clouds.cloudB = Build.Sprite("CloudB", t);
			clouds.cloudC = Build.Sprite("CloudC", t);
			clouds.cloudD = Build.Sprite("CloudD", t);
			clouds.cloudsParticle = Particles("CloudsParticle", t);
			return Build.Fill(clouds);
		}

		/// <summary>The map pin: TrackPin with its art and a collider on the pins' layer for TierSwipe's tap raycast.</summary>
		static GameObject BuildPin()
		{
			// Made with new GameObject, not Build.Object: the pin prefab has no parent, and each
			// copy is placed by MainMap.SetPins.
			GameObject go = new GameObject("TrackPin");
			go.layer = PinLayer;
			TrackPin pin = go.AddComponent<TrackPin>();
			Transform t = go.transform;
			// The art hangs under a Body child, while the collider and the pin layer stay on the
			// root that the raycast hits.
			pin.pin = Build.Child("Body", t);
			Transform body = pin.pin.transform;
			pin.trackNrText = Build.Text("Pin.Nr", body);
			pin.avatar = Build.Child("Avatar", body, new Vector3(0f, 90f, -5f));
			// The avatar starts at scale zero, so it draws nothing until it is scaled up.
			pin.avatar.transform.localScale = Vector3.zero;
			pin.avatarSprite = pin.avatar.AddComponent<SpriteRenderer>();
			pin.star = new GameObject[3];
			pin.starsEmpty = Build.Child("StarsEmpty", body);
			pin.starsEmpty.SetActive(false);
			// The empty stars sit under a hidden group, so they show only when that group is
			// switched on.
			pin.starEmpty1 = LocalSprite("StarEmpty1", pin.starsEmpty.transform, false);
			pin.starEmpty2 = LocalSprite("StarEmpty2", pin.starsEmpty.transform, false);
			pin.starEmpty3 = LocalSprite("StarEmpty3", pin.starsEmpty.transform, false);
			pin.starParticle = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				// Star i and its particles share an index, 0..2, for the pin's first to third
				// star.
				pin.star[i] = LocalSprite("Star" + (i + 1), body, false);
				pin.starParticle[i] = Particles("StarParticle" + (i + 1), body);
			}
			pin.trackLock = Build.Child("Lock", body);
			pin.lock_g = Build.Child("LockGroup", pin.trackLock.transform);
			pin.lockSmall = LocalSprite("LockSmall", pin.lock_g.transform, true);
			pin.lockSmallOpen = LocalSprite("LockSmallOpen", pin.lock_g.transform, false);
			pin.pinPlate = LocalSprite("Plate", body, true);
			GameObject screen = LocalSprite("Screen", body, true);
			pin.trackScreen = screen.GetComponent<SpriteRenderer>();
			// The boss plate, screen and portrait start hidden; the normal plate and screen start
			// shown.
			pin.pinPlateBoss = LocalSprite("BossPlate", body, false);
			GameObject bossScreen = LocalSprite("BossScreen", body, false);
			GameObject bossPortrait = LocalSprite("BossPortrait", body, false);
			// trackObjects and bossObjects are the two sets the pin switches between. bossSprites
			// lists the same three boss objects' renderers in the same order.
			pin.trackObjects = new GameObject[] { pin.pinPlate, screen };
			pin.bossObjects = new GameObject[] { pin.pinPlateBoss, bossScreen, bossPortrait };
			pin.bossSprites = new SpriteRenderer[] { pin.pinPlateBoss.GetComponent<SpriteRenderer>(), bossScreen.GetComponent<SpriteRenderer>(), bossPortrait.GetComponent<SpriteRenderer>() };
			pin.seletCircle = LocalSprite("SelectCircle", body, true);
			pin.raceBtn = LocalSprite("RaceBtn", body, false);
			// LocalSprite places the button at Body's origin; it is then moved 90 units below it
			// and 5 units nearer the camera.
			pin.raceBtn.transform.localPosition = new Vector3(0f, -90f, -5f);
			pin.particleUnlock = Particles("ParticleUnlock", body);
			Build.Fill(pin);
			// The collider comes last, after Fill, since Fill only touches TrackPin's own fields.
			// Its 120-unit square is 120 pixels across at the menu's one unit per pixel.
			go.AddComponent<BoxCollider>().size = new Vector3(120f, 120f, 1f);
			return go;
		}

		static void BuildStageInfo(Transform root, MenuController2 mc)
		{
			StageInfo info = Build.Inactive<StageInfo>("StageInfo", root);
			Transform t = info.transform;
			info.transform.position = new Vector3(0f, 0f, -20f);
			// Each text and sprite field is an array of one, so Fill keeps these hand-made
			// entries.
			info.stageText = new TextMesh[] { Build.Text("StageInfo.Stage", t) };
			info.modeText = new TextMesh[] { Build.Text("StageInfo.Mode", t) };
			// Three goals, one text and one star each, indexed 0..2.
			info.goalText = new TextMesh[3];
			info.goalStar = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				info.goalText[i] = Build.Text("StageInfo.Goal" + (i + 1), t);
				info.goalStar[i] = Build.Sprite("StageInfo.Star" + (i + 1), t);
			}
			info.bestScoreText = new TextMesh[] { Build.Text("StageInfo.Best", t) };
			info.rewardText = new TextMesh[] { Build.Text("StageInfo.Reward", t) };
			info.trackScreen = new SpriteRenderer[] { Build.Sprite("StageInfo.Track", t).GetComponent<SpriteRenderer>() };
			// Race is sent to StageInfo itself; Close goes to MenuController2's Back.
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
			// The three sub-popups start hidden, and each holds its own action button, so a button
			// can be tapped only while its sub-popup shows.
			info.HaveCarPopup = Node("BossStageInfo.HaveCar", t, 0f, 0f, -20f, false);
			MenuButton("BossStageInfo.Race", info.HaveCarPopup.transform, info, "Race", 300f, -220f, -40f);
			info.NoCarPopup = Node("BossStageInfo.NoCar", t, 0f, 0f, -20f, false);
			MenuButton("BossStageInfo.Garage", info.NoCarPopup.transform, info, "GoToGarage", 300f, -220f, -40f);
			info.CompletedPopup = Node("BossStageInfo.Completed", t, 0f, 0f, -20f, false);
			// RaceAgain calls the same Race method as the have-car popup's button.
			MenuButton("BossStageInfo.RaceAgain", info.CompletedPopup.transform, info, "Race", 300f, -220f, -40f);
			MenuButton("BossStageInfo.Close", t, mc, "Back", 480f, 230f, -40f);
			info.bossAvatar = new SpriteRenderer[] { Build.Sprite("BossStageInfo.Boss", t).GetComponent<SpriteRenderer>() };
			info.cloudText = new TextMesh[] { Build.Text("BossStageInfo.Cloud", t) };
			info.description = new TextMesh[] { Build.Text("BossStageInfo.Description", t) };
			info.btnText = new TextMesh[] { Build.Text("BossStageInfo.Button", t) };
			Build.Fill(info);
			mc.bossStageInfo = info.gameObject;
		}

		/// <summary>The popups MenuController2 opens itself: two-button (quit, no car, no money), one-button, buy, buy with gold, no gold.</summary>
		static void BuildMenuPopups(Transform root, MenuController2 mc)
		{
			// Each popup is built inactive, and unlike the daily race it is never switched back on
			// here; MenuController2 shows it.
			TwoButtonsPopupController two = Build.Inactive<TwoButtonsPopupController>("TwoButtonsPopup", root);
			two.transform.position = new Vector3(0f, 0f, -20f);
			two.headline = Build.Text("TwoButtons.Headline", two.transform);
			two.text = Build.Text("TwoButtons.Text", two.transform);
			// The label TextMesh sits on the button object itself, so the popup's left and right
			// texts are the buttons.
			two.left = MenuButton("TwoButtons.Left", two.transform, mc, "TwoButtonPopupLeft", -150f, -150f, -40f).gameObject.AddComponent<TextMesh>();
			two.right = MenuButton("TwoButtons.Right", two.transform, mc, "TwoButtonPopupRight", 150f, -150f, -40f).gameObject.AddComponent<TextMesh>();
			// Fill returns the popup, so it is filled and stored in one step.
			mc.popupTwoButtons = Build.Fill(two);

			OneButtonPopupController one = Build.Inactive<OneButtonPopupController>("OneButtonPopup", root);
			one.transform.position = new Vector3(0f, 0f, -20f);
			one.headline = Build.Text("OneButton.Headline", one.transform);
			one.text = Build.Text("OneButton.Text", one.transform);
			one.button = MenuButton("OneButton.Ok", one.transform, mc, "OneButtonPopupMid", 0f, -150f, -40f).gameObject.AddComponent<TextMesh>();
			mc.popupOneButton = Build.Fill(one);

			// The two buy popups differ only in the MenuController2 methods their buttons call.
			mc.popupBuy = BuildBuyPopup("Buy", root, mc, "BuyPopupConfirm", "BuyPopupBack");
			mc.popupBuy2 = BuildBuyPopup("Buy2", root, mc, "BuyPopup2Confirm", "BuyPopup2Back");

			NoCashPopup noCash = Build.Inactive<NoCashPopup>("NoCashPopup", root);
			Transform t = noCash.transform;
			noCash.transform.position = new Vector3(0f, 0f, -20f);
			noCash.headline = Build.Text("NoCash.Headline", t);
			noCash.text = Build.Text("NoCash.Text", t);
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
				noCash.price[i] = Build.Text("NoCash.Price" + (i + 1), pack.transform);
				noCash.amount[i] = Build.Text("NoCash.Amount" + (i + 1), pack.transform);
			}
			mc.popupNoCash = Build.Fill(noCash);
		}

		static BuyPopupController BuildBuyPopup(string name, Transform root, MenuController2 mc, string confirm, string back)
		{
			BuyPopupController buy = Build.Inactive<BuyPopupController>(name + "Popup", root);
			buy.transform.position = new Vector3(0f, 0f, -20f);
			buy.headlineText = Build.Text(name + ".Headline", buy.transform);
			buy.buyText = Build.Text(name + ".Text", buy.transform);
			buy.priceText = Build.Text(name + ".Price", buy.transform);
			MenuButton(name + ".Cancel", buy.transform, mc, back, -150f, -150f, -40f);
			MenuButton(name + ".Confirm", buy.transform, mc, confirm, 150f, -150f, -40f);
			return Build.Fill(buy);
		}

		static void BuildDailyReward(Transform root, MenuController2 mc)
		{
			DailyRewardPane daily = Build.Object("DailyRewardPane", root).AddComponent<DailyRewardPane>();
			// The whole reward wheel lives under a pane that starts hidden.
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
				// Dividers and slots all start at the wheel's own place, (-250, 0, -10).
				daily.divider[i] = Node("Daily.Divider" + (i + 1), w, -250f, 0f, -10f).transform;
				daily.rewardTr[i] = Node("Daily.Slot" + (i + 1), w, -250f, 0f, -10f).transform;
				// The six slots are the wheel's rewards; the separate seven-entry arrays below are
				// the week's days.
				daily.rewardSprite[i] = Build.Sprite("Daily.Reward" + (i + 1), daily.rewardTr[i]).GetComponent<SpriteRenderer>();
				daily.rewardText[i] = Build.Text("Daily.RewardValue" + (i + 1), daily.rewardTr[i]);
				daily.dayRewards[i] = Build.Sprite("Daily.DayReward" + (i + 1), p).GetComponent<SpriteRenderer>();
			}
			daily.dayOrange = new GameObject[7];
			daily.dayGray = new GameObject[7];
			daily.dayCheck = new GameObject[7];
			daily.dayText = new TextMesh[7];
			for (int i = 0; i < 7; i++)
			{
				daily.dayOrange[i] = Build.Sprite("Daily.DayToday" + (i + 1), p);
				daily.dayGray[i] = Build.Sprite("Daily.DayOther" + (i + 1), p);
				daily.dayCheck[i] = Build.Sprite("Daily.DayCheck" + (i + 1), p);
				daily.dayText[i] = Build.Text("Daily.Day" + (i + 1), p);
			}
			daily.currentReward = Build.Sprite("Daily.CurrentReward", p).GetComponent<SpriteRenderer>();
			daily.currentRewardText = Build.Text("Daily.CurrentRewardText", p);

			// The free spin shows first; the paid spin and continue buttons after a spin.
			daily.freeSpinBtn = MenuButton("Daily.Spin", p, daily, "Spin", 250f, -250f).gameObject;
			// The paid spin shares the free spin's place, (250, -250), and starts hidden.
			Button buy = MenuButton("Daily.BuySpin", p, daily, "TryBuySpin", 250f, -250f);
			daily.buyBtn = buy.gameObject;
			daily.buyBtnText = Build.Text("Daily.BuySpinText", buy.transform);
			daily.buyBtn2Text = Build.Text("Daily.BuySpinText2", buy.transform);
			daily.buyBtn.SetActive(false);
			// The dark spin covers start hidden, but the dark continue cover starts shown while
			// the real Continue button stays hidden.
			daily.btnFreeSpinDark = Node("Daily.SpinDark", p, 250f, -250f, -25f, false);
			daily.btnPremiumSpinDark = Node("Daily.BuySpinDark", p, 250f, -250f, -25f, false);
			daily.btnContinue = MenuButton("Daily.Continue", p, mc, "Back", 500f, -250f).gameObject;
			daily.btnContinue.SetActive(false);
			daily.btnContinueDark = Node("Daily.ContinueDark", p, 500f, -250f, -25f);

			WheelOfRewards wheel = Build.Object("Daily.WheelOfRewards", p).AddComponent<WheelOfRewards>();
			// The wheel script and the pane refer to the same wheel object, so both work on one
			// transform.
			wheel.rWheel = daily.wheel;
			wheel.wheelBlurSR = Build.Sprite("Daily.WheelBlur", wheel.transform).GetComponent<SpriteRenderer>();
			wheel.reward = new GameObject[] { Build.Sprite("Daily.WheelReward1", wheel.transform), Build.Sprite("Daily.WheelReward2", wheel.transform) };
			wheel.dividerBlur = new GameObject[] { Build.Sprite("Daily.DividerBlur1", wheel.transform), Build.Sprite("Daily.DividerBlur2", wheel.transform) };
			wheel.led = new GameObject[24];
			// 24 LEDs, Daily.Led1 .. Daily.Led24, all under the wheel script's object.
			for (int i = 0; i < 24; i++) wheel.led[i] = Build.Sprite("Daily.Led" + (i + 1), wheel.transform);
			daily.wheelOfRewards = Build.Fill(wheel);

			Reward_display display = Build.Object("Daily.RewardDisplay", p).AddComponent<Reward_display>();
			Transform d = display.transform;
			display.glowBrush = Build.Sprite("GlowBrush", d);
			display.glowBrush1 = Build.Sprite("GlowBrush1", d);
			display.glowBrush2 = Build.Sprite("GlowBrush2", d);
			display.glowBrushFlare = Build.Sprite("GlowBrushFlare", d);
			display.rewardText = Build.Text("Daily.RewardText", d).gameObject;
			display.particleSpeedStar = Particles("ParticleSpeedStar", d);
			display.particleCoinRain = Particles("ParticleCoinRain", d);
			display.particleStarBlink = Particles("ParticleStarBlink", d);
			display.select_circle1 = Build.Sprite("SelectCircle1", d);
			display.select_circle2 = Build.Sprite("SelectCircle2", d);
			daily.reward_display = Build.Fill(display);

			// The pane is filled last, after its wheel script and reward display are assigned, so
			// Fill keeps them.
			Build.Fill(daily);
		}

		static void BuildLevelUp(Transform root, MenuController2 mc)
		{
			LevelUpPopup levelUp = Build.Inactive<LevelUpPopup>("LevelUpPopup", root);
			Transform t = levelUp.transform;
			levelUp.transform.position = new Vector3(0f, 0f, -20f);
			levelUp.levelList = Build.Text("LevelUp.Levels", t);
			levelUp.rewardText = Build.Text("LevelUp.Reward", t);
			// levels is the transform of the levelList text, not a separate object.
			levelUp.levels = levelUp.levelList.transform;
			levelUp.downBelt = Node("LevelUp.DownBelt", t, 0f, -40f, -20f).transform;
			levelUp.levelShine = Build.Sprite("LevelUp.Shine", t).GetComponent<SpriteRenderer>();
			levelUp.winCircle = Build.Sprite("LevelUp.WinCircle", t);
			levelUp.selectCircle = Build.Sprite("LevelUp.SelectCircle", t);
			levelUp.particleStar = Particles("LevelUp.ParticleStar", t);
			// Collect goes to the level-up popup itself, not to MenuController2.
			MenuButton("LevelUp.Collect", t, levelUp, "Collect", 0f, -250f, -40f);
			Build.Fill(levelUp);
			mc.levelUp = levelUp.gameObject;
		}

		// ---- small pieces: an object at a world place, particles, the pin's sprites, buttons ----

		/// <summary>An object at a world place (x, y, z) under parent.</summary>
		static GameObject Node(string name, Transform parent, float x, float y, float z = PaneZ, bool active = true)
		{
			// The place is set after parenting and is a world place, so the parent's position does
			// not shift the object.
			GameObject go = Build.Object(name, parent);
			go.transform.position = new Vector3(x, y, z);
			// Hiding it here also hides its children, whatever their own flags are.
			go.SetActive(active);
			return go;
		}

		/// <summary>A particle system, kept off as the scripts expect until they burst it.</summary>
		static GameObject Particles(string name, Transform parent)
		{
			GameObject go = Build.Child(name, parent);
			go.AddComponent<ParticleSystem>();
			// The renderer is added next to the system so the particles have something to draw
			// with.
			go.AddComponent<ParticleSystemRenderer>();
			go.SetActive(false);
			return go;
		}

		static GameObject LocalSprite(string name, Transform parent, bool active)
		{
			GameObject go = Build.Sprite(name, parent);
			// The sprite stays at its parent's place; callers move it afterwards if needed.
			go.SetActive(active);
			return go;
		}

		/// <summary>A menu Button on the interface camera's layer, at world (x, y, z), with a box of size units.</summary>
		static Button MenuButton(string name, Transform parent, MonoBehaviour control, string method, float x, float y, float z = PaneZ, float size = 80f)
		{
			// Build.Button puts the button at world (x, y, z) with a square box, e.g. size 120
			// gives a box of 120×120×1. It is on the menu layer, the layer the interface camera
			// hits.
			return Build.Button<Button>(name, parent, control, method, new Vector3(x, y, z), size, MenuLayer);
		}
	}
}

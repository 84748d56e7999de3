// The race scenes (the eight race names share this builder) and the prefabs a race instantiates: the road with
// its blocks and speed radars, the player cars, traffic, road works, police traps, pickups; and the race's
// interface (HUD, boosts panel, continue popups, pause, options, results, shop, tutorial) seen through the
// MultiTouchManager camera.
using UnityEngine;
using UnityEngine.Hosting;
using MIVEFEN.ExtendedInput;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The race interface camera's layer (MultiTouchManager): every race button is on it.</summary>
		const int RaceLayer = 8;

		/// <summary>The layer of traffic, road works and the player car: the scripts' raycasts use mask 512.</summary>
		const int TrafficLayer = 9;

		/// <summary>Where the race interface sits in the world, far from the road. Its camera is orthographic with
		/// orthographicSize 360 (one unit a pixel of the 1280x720 screen) at GUI + (0, 0, -100).</summary>
		static readonly Vector3 Gui = new Vector3(-10000f, 0f, 0f);

		/// <summary>Lane edges on the road, from the left (high z) to the right: lane i lies between edge i and i+1.</summary>
		static readonly float[] LaneEdges = { 8.2f, 4.1f, 0f, -4.1f, -8.2f };

		/// <summary>A car's width: two units a metre, in lanes 4.1 wide, so cars in neighbouring lanes pass 0.7 apart,
		/// within the near-miss distance (twice GAME_PARAMETERS overtakeDistance).</summary>
		const float CarWidth = 3.4f;

		/// <summary>The width of a road work on one lane, and on two.</summary>
		const float LaneWidth = 3.8f;
		const float TwoLaneWidth = 7.9f;

		/// <summary>The player car prefabs by CARS name (Prefabs/PlayerCars2/NAME); Car_44 is the daily race's car.</summary>
		static readonly string[] PlayerCars = { "Car_01", "Car_02", "Car_03", "Car_04", "Car_05", "Car_06", "Car_07", "Car_08", "Car_09", "Car_10", "Car_44" };

		// Names for `tap`: Boosts.Start, Boosts.Magnet, Boosts.Cash, Boosts.Turbo, Boosts.Nitro, Boosts.Random,
		// Boosts.Info, Boosts.Skip; Race.Left, Race.Right, Race.Gas, Race.Brake, Race.Nitro (hold them), Race.Pause,
		// Race.Camera; Repair.Gold, Repair.Video, Repair.GiveUp; BossRepair.Gold, BossRepair.Video, BossRepair.Resign;
		// Pause.Resume, Pause.Options, Pause.Exit, Pause.UsePad, Pause.IgnorePad, Pause.PadSettings; Options.Close,
		// Options.Steering, Options.Steering1..6, Options.Sound, Options.Music, Options.Sensitivity; Result.Garage,
		// Result.Map, Result.Restart, Result.Video, Result.BuyDouble; Shop.Close, Shop.Cash, Shop.Gold, Shop.Buy1..7;
		// TwoButtons.Left/Right, OneButton.Ok, NoCash.Cancel/Shop/Buy1..6, Buy.Confirm/Cancel, Buy2.Confirm/Cancel;
		// Tutorial.Buttons, Tutorial.Tilt, Tutorial.Go.
		// Texts for `show`: HUD.Speed, HUD.Combo, HUD.PoliceDistance, Repair.Price, BossRepair.Price, Result.Score,
		// Result.Reward, Boosts.*Price, Tutorial.Hint ...

		static void BuildRace()
		{
			Transform road = BuildRoad();
			Camera mainCamera = BuildRaceCamera();
			GameController gc = BuildGameController(road);
			PoliceCar police = BuildPolice();
			gc.police = police.gameObject;
			BuildTraffic();

			CamTest camTest = Build.Object("CamTest").AddComponent<CamTest>();
			camTest.carCamera = gc.carCamera;

			Transform gui = BuildRaceInterfaceCamera();
			GameInterface hud = BuildHud(gui, gc, camTest);
			GamePopupsController popups = BuildRacePopups(gui, hud);
			BuildBoosts(gui, gc, popups);
			BuildRepairPopups(gui, gc, popups);
			BuildPause(gui, hud);
			BuildRaceOptions(gui, hud);
			BuildResults(gui, hud, popups);
			BuildTutorial(gui);
			BuildPoliceCatch(gc, mainCamera);

			Build.Object("OverTake").AddComponent<OverTake>();
			Build.Object("ConditionsChecker").AddComponent<ConditionsChecker>();

			Build.Fill(gc);
			Build.Fill(hud);
		}

		// ---- the prefabs ----

		/// <summary>The template registered under that path (built once, on its first load).</summary>
		static GameObject Prefab(string path)
		{
			return (GameObject)Resources.Load(path);
		}

		/// <summary>The letters in GameController.SetWord's numbering.</summary>
		static readonly string[] LetterNames = { "A", "C", "E", "G", "I", "N", "R", "W", "D" };

		static void RegisterRacePrefabs()
		{
			foreach (string car in PlayerCars)
			{
				string name = car;
				Engine.RegisterPrefab("Prefabs/PlayerCars2/" + name, () => PlayerCarPrefab(name));
			}
			Engine.RegisterPrefab("Race/Explosion", () => Tagged(Build.Object("Explosion"), "Explosive"));
			Engine.RegisterPrefab("Race/Star", () => CoinPrefab("Star", "Coin", true));
			Engine.RegisterPrefab("Race/Coin2", () => CoinPrefab("Coin2", "Coin2", false));
			Engine.RegisterPrefab("Race/Coin3", () => CoinPrefab("Coin3", "Coin3", false));
			Engine.RegisterPrefab("Race/Canister", () => CoinPrefab("canister", "Fuel", false));
			Engine.RegisterPrefab("Race/Letter", LetterPrefab);
			Engine.RegisterPrefab("Race/Gear", () => Coin4Prefab("Gear"));
			Engine.RegisterPrefab("Race/Logo", () => Coin4Prefab("Logo"));
			foreach (string letter in LetterNames)
			{
				string name = "Word" + letter;
				Engine.RegisterPrefab("Race/" + name, () => Build.Object(name, null, typeof(MeshRenderer)));
			}
			Engine.RegisterPrefab("Race/WordGear", () => Build.Object("WordGear", null, typeof(MeshRenderer)));
			Engine.RegisterPrefab("Race/WordLogo", () => Build.Object("WordLogo", null, typeof(MeshRenderer)));

			// Traffic: the cars, the truck (second to last) and the oil (last), as TrafficGenerator picks them.
			Engine.RegisterPrefab("Race/Car1", () => TrafficCarPrefab("Car1", 8f, 70f));
			Engine.RegisterPrefab("Race/Car2", () => TrafficCarPrefab("Car2", 10f, 60f));
			Engine.RegisterPrefab("Race/Truck", () => TrafficCarPrefab("Truck", 16f, 50f, 3.6f));
			Engine.RegisterPrefab("Race/Oil", OilPrefab);
			// Road works and police traps: one prefab for each list TrafficGenerator draws from.
			Engine.RegisterPrefab("Race/RoadWorksOld", () => RoadTrapPrefab("RoadWorksOld", 8f, LaneWidth, 0f));
			Engine.RegisterPrefab("Race/OneLaneBlockLong", () => RoadTrapPrefab("OneLaneBlockLong", 20f, LaneWidth, 0f));
			Engine.RegisterPrefab("Race/OneLaneBlockLongMidL", () => RoadTrapPrefab("OneLaneBlockLongMidL", 20f, LaneWidth, 0f));
			Engine.RegisterPrefab("Race/OneLaneBlockLongMidR", () => RoadTrapPrefab("OneLaneBlockLongMidR", 20f, LaneWidth, 0f));
			Engine.RegisterPrefab("Race/OneLaneBlockShort", () => RoadTrapPrefab("OneLaneBlockShort", 6f, LaneWidth, 0f));
			// Two-lane objects stand on their lane and the next one (lower z).
			Engine.RegisterPrefab("Race/TwoLanes", () => RoadTrapPrefab("TwoLanes", 12f, TwoLaneWidth, -2.05f));
			Engine.RegisterPrefab("Race/TwoLanesS", () => RoadTrapPrefab("TwoLanesS", 16f, TwoLaneWidth, -2.05f));
			Engine.RegisterPrefab("Race/TwoLanesShort", () => RoadTrapPrefab("TwoLanesShort", 6f, TwoLaneWidth, -2.05f));
			Engine.RegisterPrefab("Race/RoadWorkL", () => RoadTrapPrefab("RoadWorkL", 4f, LaneWidth, 0f));
			Engine.RegisterPrefab("Race/RoadWorkR", () => RoadTrapPrefab("RoadWorkR", 4f, LaneWidth, 0f));
			// The barrier pieces SetBarriers strings behind a side road work: long ones, then the last three short.
			Engine.RegisterPrefab("Race/BarrierLong", () => BarrierPrefab("BarrierLong", 6f));
			Engine.RegisterPrefab("Race/BarrierShort1", () => BarrierPrefab("BarrierShort1", 2f));
			Engine.RegisterPrefab("Race/BarrierShort2", () => BarrierPrefab("BarrierShort2", 2f));
			Engine.RegisterPrefab("Race/BarrierShort3", () => BarrierPrefab("BarrierShort3", 2f));
			Engine.RegisterPrefab("Race/Roller", () => BarrierPrefab("Roller", 3f));
			Engine.RegisterPrefab("Race/PoliceTrap", () => PoliceTrapPrefab("PoliceTrap", 0f));
			Engine.RegisterPrefab("Race/PoliceTrapLongR", () => PoliceTrapPrefab("PoliceTrapLongR", -2.05f));
			Engine.RegisterPrefab("Race/PoliceTrapLongL", () => PoliceTrapPrefab("PoliceTrapLongL", 2.05f));
			// The tutorial's lessons: the block to steer around, the cars to overtake and to brake behind, the marks.
			Engine.RegisterPrefab("Race/TutorialBlock", () => RoadTrapPrefab("TutorialBlock", 6f, LaneWidth, 0f));
			Engine.RegisterPrefab("Race/TutorialCar", () => TrafficCarPrefab("TutorialCar", 8f, 40f));
			Engine.RegisterPrefab("Race/TutorialRedQuad", TutorialRedQuadPrefab);
			Engine.RegisterPrefab("Race/TutorialGreenQuad", () => Build.Object("TutorialGreenQuad", null, typeof(MeshRenderer)));
		}

		static GameObject Tagged(GameObject go, string tag)
		{
			go.tag = tag;
			return go;
		}

		/// <summary>
		/// A player car: PlayerCarControl on a rigidbody with the car's box (3.4 wide, 1.5 high, 8 long: a car at
		/// two units a metre, facing +x as the race turns it), on the traffic layer as traffic sees it;
		/// PlayerCarCollision, PlayerCarColor and EngineSoundController beside it (the car's engine takes over from
		/// the scene's). Under it the body (carAll, with the animation the arrest plays), the renderers the paint
		/// goes on, lights, nitro flames, smoke and the EMP spot.
		/// </summary>
		static GameObject PlayerCarPrefab(string name)
		{
			GameObject go = Build.Object(name);
			go.tag = "Player";
			go.layer = TrafficLayer;
			go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			go.AddComponent<Rigidbody>().useGravity = false;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(CarWidth, 1.5f, 8f);
			box.center = new Vector3(0f, 0.75f, 0f);
			PlayerCarControl car = go.AddComponent<PlayerCarControl>();
			go.AddComponent<PlayerCarCollision>();
			go.AddComponent<PlayerCarColor>();
			go.AddComponent<EngineSoundController>();
			car.carCollider = box;
			// The pause between gears until nitro sets its own (GAME_PARAMETERS timeToChangeGear).
			car.changeGearTime = 0.3f;

			GameObject all = Build.Child(name + ".All", go.transform);
			all.AddComponent<Animation>();
			car.carAll = all.transform;
			GameObject body = Build.Object(name + ".Body", all.transform, typeof(MeshRenderer));
			car.carBody = body;
			car.bodyRenderer = body.GetComponent<MeshRenderer>();
			car.setRotationBody = body.AddComponent<SetRotation>();
			GameObject glass = Build.Object(name + ".Glass", body.transform, typeof(MeshRenderer));
			car.glassRenderer = glass.GetComponent<MeshRenderer>();
			car.setRotationGlass = glass.AddComponent<SetRotation>();
			car.lightsFront = Off(name + ".LightsFront", all.transform);
			car.lightsBack = Off(name + ".LightsBack", all.transform);
			car.nitroFlame = new GameObject[] { Off(name + ".NitroFlame1", all.transform), Off(name + ".NitroFlame2", all.transform) };
			car.smoke = Build.Child(name + ".Smoke", all.transform);
			car.EmpSpot = Build.Child(name + ".EmpSpot", go.transform, new Vector3(0f, 1.6f, 0f)).transform;
			car.explosive = Prefab("Race/Explosion");
			Build.Fill(car);
			// Filling would lend it a traffic car of the scene; the car being pushed aside is set by the game.
			car.removingCar = null;
			return go;
		}

		/// <summary>A traffic car: TrafficCar on a rigidbody with the car's box, tagged TrafficCar on the traffic layer.</summary>
		static GameObject TrafficCarPrefab(string name, float length, float maxSpeed, float width = CarWidth)
		{
			GameObject go = Build.Object(name);
			go.tag = "TrafficCar";
			go.layer = TrafficLayer;
			go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			go.AddComponent<Rigidbody>().useGravity = false;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(width, 1.5f, length);
			box.center = new Vector3(0f, 0.75f, 0f);
			TrafficCar car = go.AddComponent<TrafficCar>();
			car.carCollider = box;
			car.maxSpeed = maxSpeed;
			car.acceleration = 10f;
			car.breakPower = 30f;
			car.turnSpeed = 8f;
			MeshRenderer body = Build.Object(name + ".Body", go.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			car.carBodys = new Renderer[] { body };
			car.bodyMat = body;
			car.glassMat = Build.Object(name + ".Glass", go.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			car.stopLight = Off(name + ".StopLight", go.transform);
			car.backLight = Off(name + ".BackLight", go.transform);
			car.frontLight = Off(name + ".FrontLight", go.transform);
			car.directionLightLeft = new GameObject[] { Off(name + ".LeftSignal", go.transform) };
			car.directionLightRight = new GameObject[] { Off(name + ".RightSignal", go.transform) };
			car.coinSpotF = new Transform[] { Build.Child(name + ".CoinSpotF", go.transform).transform };
			car.coinSpotB = new Transform[] { Build.Child(name + ".CoinSpotB", go.transform).transform };
			return Build.Fill(car).gameObject;
		}

		/// <summary>Oil on the road: a standing TrafficCar that is not a car, tagged Oil, that slows the car once.</summary>
		static GameObject OilPrefab()
		{
			GameObject go = Build.Object("Oil");
			go.tag = "Oil";
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(4f, 0.5f, 3f);
			TrafficCar oil = go.AddComponent<TrafficCar>();
			oil.isCar = false;
			oil.carCollider = box;
			return Build.Fill(oil).gameObject;
		}

		/// <summary>A road work or block: RoadTrap with its box (length along x, width along z, centred off the
		/// lane by zOffset), tagged RoadTrap on the traffic layer; one coin spot before it and one after.</summary>
		static GameObject RoadTrapPrefab(string name, float length, float width, float zOffset)
		{
			GameObject go = Build.Object(name);
			go.tag = "RoadTrap";
			go.layer = TrafficLayer;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(length, 2f, width);
			box.center = new Vector3(0f, 1f, zOffset);
			RoadTrap trap = go.AddComponent<RoadTrap>();
			trap.collider = new Collider[] { box };
			trap.coinSpotF = new Transform[] { Build.Child(name + ".CoinSpotF", go.transform, new Vector3(-length / 2f, 0f, zOffset)).transform };
			trap.coinSpotB = new Transform[] { Build.Child(name + ".CoinSpotB", go.transform, new Vector3(length / 2f, 0f, zOffset)).transform };
			return Build.Fill(trap).gameObject;
		}

		static GameObject BarrierPrefab(string name, float length)
		{
			GameObject go = Build.Object(name);
			go.tag = "RoadTrap";
			go.layer = TrafficLayer;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(length, 2f, LaneWidth);
			box.center = new Vector3(0f, 1f, 0f);
			return go;
		}

		/// <summary>A police road block: RoadTrap on the root, the car that blocks (named Police_car, as the crash
		/// type reads it) under it.</summary>
		static GameObject PoliceTrapPrefab(string name, float zOffset)
		{
			GameObject go = Build.Object(name);
			go.tag = "RoadTrap";
			go.layer = TrafficLayer;
			RoadTrap trap = go.AddComponent<RoadTrap>();
			GameObject car = Build.Child("Police_car", go.transform);
			car.tag = "RoadTrap";
			car.layer = TrafficLayer;
			BoxCollider box = car.AddComponent<BoxCollider>();
			box.size = new Vector3(8f, 1.5f, zOffset == 0f ? LaneWidth : TwoLaneWidth);
			box.center = new Vector3(0f, 0.75f, zOffset);
			trap.collider = new Collider[] { box };
			return Build.Fill(trap).gameObject;
		}

		/// <summary>A pickup the car collects by touching it (stars, x10 stars, gold, fuel): Coin with its box.</summary>
		static GameObject CoinPrefab(string name, string tag, bool magnet)
		{
			GameObject go = Build.Object(name);
			go.tag = tag;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(1.5f, 1.5f, 1.5f);
			box.center = new Vector3(0f, 1f, 0f);
			Coin coin = go.AddComponent<Coin>();
			coin.magnetAvailable = magnet;
			coin.particles = Off(name + ".Particles", go.transform);
			return go;
		}

		/// <summary>The word's letter pickup: FloatingLetter showing one of its nine letters.</summary>
		static GameObject LetterPrefab()
		{
			GameObject go = Build.Object("Coin4");
			go.tag = "Coin4";
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(1.5f, 1.5f, 1.5f);
			box.center = new Vector3(0f, 1f, 0f);
			FloatingLetter letter = go.AddComponent<FloatingLetter>();
			letter.letters = new GameObject[9];
			for (int i = 0; i < 9; i++) letter.letters[i] = Off("Coin4." + LetterNames[i], go.transform);
			return go;
		}

		static GameObject Coin4Prefab(string name)
		{
			GameObject go = Build.Object(name);
			go.tag = "Coin4";
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(1.5f, 1.5f, 1.5f);
			box.center = new Vector3(0f, 1f, 0f);
			go.AddComponent<Coin4>();
			return go;
		}

		static GameObject TutorialRedQuadPrefab()
		{
			GameObject go = Build.Object("TutorialRedQuad", null, typeof(MeshRenderer));
			Build.Object("TutorialRedQuad.Brake", go.transform, typeof(MeshRenderer)).AddComponent<TextMesh>().text = "BRAKE!";
			return go;
		}

		// ---- the world ----

		/// <summary>
		/// The road: RoadGenerator keeping four of its six blocks in a chain (each 100 long, its road renderer as
		/// long, a trigger the car enters to move the chain on, a speed radar kept off until the generator sets
		/// it), and the lane edges the tracks are made of.
		/// </summary>
		static Transform BuildRoad()
		{
			Transform road = Build.Object("Road").transform;
			RoadGenerator generator = road.gameObject.AddComponent<RoadGenerator>();
			generator.roadBlocks = new RoadBlock[6];
			for (int i = 0; i < generator.roadBlocks.Length; i++)
			{
				GameObject go = Build.Object("RoadBlock" + (i + 1), road);
				go.transform.position = new Vector3(-1000f * (i + 1), 0f, 0f);
				BoxCollider trigger = go.AddComponent<BoxCollider>();
				trigger.isTrigger = true;
				trigger.size = new Vector3(100f, 10f, 20f);
				trigger.center = new Vector3(0f, 2f, 0f);
				RoadBlock block = go.AddComponent<RoadBlock>();
				block.roadGenerator = generator;
				GameObject surface = Build.Object("RoadBlock" + (i + 1) + ".Road", go.transform, typeof(MeshRenderer));
				surface.transform.localPosition = Vector3.zero;
				surface.transform.localScale = new Vector3(100f, 0.1f, 16.4f);
				block.road = surface.GetComponent<MeshRenderer>();
				GameObject radar = Off("RoadBlock" + (i + 1) + ".Radar", go.transform);
				BoxCollider radarBox = radar.AddComponent<BoxCollider>();
				radarBox.size = new Vector3(1f, 4f, 17f);
				radarBox.center = new Vector3(0f, 2f, 0f);
				radar.AddComponent<PoliceRadar>();
				block.fotoradar = radar;
				generator.roadBlocks[i] = block;
			}
			for (int i = 0; i < LaneEdges.Length; i++)
			{
				GameObject edge = Build.Object("Road.Edge" + i, road);
				edge.transform.position = new Vector3(0f, 0f, LaneEdges[i]);
			}
			return road;
		}

		static Transform LaneEdge(Transform road, int i)
		{
			return road.Find("Road.Edge" + i);
		}

		/// <summary>The main camera following the car (CarCamera), with the background camera it moves in a chase.</summary>
		static Camera BuildRaceCamera()
		{
			GameObject go = Build.Object("RaceCamera");
			go.tag = "MainCamera";
			go.transform.position = new Vector3(0f, 3f, 0f);
			Camera camera = go.AddComponent<Camera>();
			camera.fieldOfView = 45f;
			camera.cullingMask = ~(1 << RaceLayer);
			CarCamera carCamera = go.AddComponent<CarCamera>();
			carCamera.backgroundCam = Build.Object("RaceCamera.Background", go.transform).transform;
			carCamera.backgroundCam.localPosition = new Vector3(0f, 50f, 0f);
			carCamera.cameraDelta = new Vector3(-7f, 3f, 10f);
			carCamera.cameraDeltaStarting = new Vector3(6f, 2f, 5f);
			carCamera.cameraDelta2 = new Vector3(-9f, 4f, 0f);
			carCamera.camera2Rot = new Vector3(12f, 90f, 0f);
			carCamera.camera3Rot = new Vector3(0f, 90f, 0f);
			carCamera.curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			// Switched on after the race ends; a trigger that touches nothing the scripts answer.
			GameObject boxGo = Build.Object("RaceCamera.Box", go.transform);
			BoxCollider box = boxGo.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.enabled = false;
			carCamera.boxCollider = box;
			Build.Fill(carCamera);
			return camera;
		}

		/// <summary>
		/// GameController with the lanes, the launch car and curve, the pickups it places, the police HUD pieces, and
		/// the engine sound the race starts with (the car brings its own).
		/// </summary>
		static GameController BuildGameController(Transform road)
		{
			GameObject go = Build.Object("GameController");
			GameController gc = go.AddComponent<GameController>();
			go.AddComponent<EngineSoundController>();
			gc.tracks = new GameController.Track[4];
			for (int i = 0; i < 4; i++)
			{
				gc.tracks[i] = new GameController.Track();
				gc.tracks[i].leftLine = LaneEdge(road, i);
				gc.tracks[i].rightLine = LaneEdge(road, i + 1);
			}
			gc.carCamera = Camera.main.GetComponent<CarCamera>();
			// The launch car carries the player car facing +x: the car sits at local z -1.1, 1.1 behind it.
			gc.startCar = Off("StartCar", null);
			gc.startCar.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			// The launch takes 2 s: the curve brings the start car from 0 to the start speed.
			gc.startCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.75f), new Keyframe(1f, 1f));
			gc.coin = Prefab("Race/Star");
			gc.coin4 = Prefab("Race/Letter");
			gc.coin4Gear = Prefab("Race/Gear");
			gc.coin4Tbulls = Prefab("Race/Logo");
			gc.canister = Prefab("Race/Canister");
			gc.nitroParticle = Off("NitroParticle", null);
			return gc;
		}

		/// <summary>The police car that follows a chase, the helicopter above it with its search light and crosshair,
		/// and the EMP rocket resting under the helicopter.</summary>
		static PoliceCar BuildPolice()
		{
			GameObject go = Build.Object("PoliceCar");
			go.transform.position = new Vector3(-200f, 0f, 0f);
			PoliceCar police = go.AddComponent<PoliceCar>();
			// The helicopter's pivot is on the road (the rocket rests 13 above it); its search light moves on the road
			// under it, and the EMP hits when the crosshair is on the car.
			GameObject heli = Build.Object("Helicopter");
			police.helicopter = heli.transform;
			police.helicopterLight = Build.Child("Helicopter.Light", heli.transform).transform;
			police.viewfinder = Off("Helicopter.Crosshair", heli.transform).transform;
			GameObject rocket = Build.Child("Rocket", heli.transform);
			Rocket r = rocket.AddComponent<Rocket>();
			r.particles = Off("Rocket.Particles", rocket.transform);
			r.particles2 = Off("Rocket.Particles2", rocket.transform);
			return Build.Fill(police);
		}

		/// <summary>TrafficGenerator with its lists of prefabs (every list it draws from holds at least one).</summary>
		static void BuildTraffic()
		{
			TrafficGenerator traffic = Build.Object("TrafficGenerator").AddComponent<TrafficGenerator>();
			traffic.trafficCars = new GameObject[] { Prefab("Race/Car1"), Prefab("Race/Car2"), Prefab("Race/Truck"), Prefab("Race/Oil") };
			traffic.policeTraffic = new GameObject[] { Prefab("Race/Car1"), Prefab("Race/Car2"), Prefab("Race/Truck"), Prefab("Race/Oil") };
			traffic.roadWorksOld = new GameObject[] { Prefab("Race/RoadWorksOld") };
			traffic.oneLaneBlockLong = new GameObject[] { Prefab("Race/OneLaneBlockLong") };
			traffic.oneLaneBlockLongMidL = new GameObject[] { Prefab("Race/OneLaneBlockLongMidL") };
			traffic.oneLaneBlockLongMidR = new GameObject[] { Prefab("Race/OneLaneBlockLongMidR") };
			traffic.oneLaneBlockShort = new GameObject[] { Prefab("Race/OneLaneBlockShort") };
			traffic.twoLanes = new GameObject[] { Prefab("Race/TwoLanes") };
			traffic.twoLanesS = new GameObject[] { Prefab("Race/TwoLanesS") };
			traffic.twoLanesShort = new GameObject[] { Prefab("Race/TwoLanesShort") };
			traffic.roadWorkL = new GameObject[] { Prefab("Race/RoadWorkL") };
			traffic.roadWorkR = new GameObject[] { Prefab("Race/RoadWorkR") };
			traffic.roadWorkM = new GameObject[] { Prefab("Race/BarrierLong"), Prefab("Race/BarrierShort1"), Prefab("Race/BarrierShort2"), Prefab("Race/BarrierShort3") };
			traffic.roller = Prefab("Race/Roller");
			traffic.policeTrap = new GameObject[] { Prefab("Race/PoliceTrap") };
			// Index 0 is the right-hand long trap, index 1 the left-hand one.
			traffic.policeTrapLong = new GameObject[] { Prefab("Race/PoliceTrapLongR"), Prefab("Race/PoliceTrapLongL") };
			traffic.coin2 = Prefab("Race/Coin2");
			traffic.coin3 = Prefab("Race/Coin3");
		}

		/// <summary>The arrest cut-scene: the rigs the two cars are put on, its animations, and the cameras it turns
		/// off while it plays.</summary>
		static void BuildPoliceCatch(GameController gc, Camera mainCamera)
		{
			PoliceCatch pc = Build.Object("PoliceCatch").AddComponent<PoliceCatch>();
			pc.anim = Off("PoliceCatch.Scene", pc.transform);
			pc.animation = pc.anim.AddComponent<Animation>();
			pc.playerObj = Build.Child("PoliceCatch.PlayerRig", pc.anim.transform);
			pc.policeObj = Build.Child("PoliceCatch.PoliceRig", pc.anim.transform);
			pc.animationCam = Build.Child("PoliceCatch.Camera", pc.anim.transform).AddComponent<Animation>();
			pc.cams = new Camera[] { mainCamera };
			pc.mr = Build.Object("PoliceCatch.Background", pc.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			gc.policeCatch = pc;
		}

		// ---- the interface ----

		/// <summary>The race interface camera with MultiTouchManager: the root every race button and panel is under.</summary>
		static Transform BuildRaceInterfaceCamera()
		{
			GameObject go = Build.Object("RaceInterface");
			go.transform.position = Gui;
			GameObject camGo = Build.Object("RaceInterface.Camera", go.transform);
			camGo.layer = RaceLayer;
			camGo.transform.position = Gui + new Vector3(0f, 0f, -100f);
			Camera cam = camGo.AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 360f;
			cam.cullingMask = 1 << RaceLayer;
			cam.depth = 10f;
			camGo.AddComponent<MultiTouchManager>();
			return go.transform;
		}

		/// <summary>
		/// GameInterface: the controls (turn buttons, accelerator, brake, nitro, pause, camera), the indicators,
		/// the goals, the boss standings (BossRace's panel), the word (WordProgress) and the police HUD pieces.
		/// </summary>
		static GameInterface BuildHud(Transform gui, GameController gc, CamTest camTest)
		{
			GameInterface hud = Build.Object("HUD", gui).AddComponent<GameInterface>();
			Transform h = hud.transform;
			h.position = Gui;

			// The controls are shown when the race starts (EnableInterface).
			GameObject controls = UI("HUD.Controls", h, 0f, 0f, -30f, false);
			hud.controls = controls;
			Transform c = controls.transform;
			hud.leftTurnBtn = Multi<TurnButton>("Race.Left", c, -520f, -250f);
			hud.leftTurnBtn.turnSide = TurnButton.TurnSide.left;
			hud.rightTurnBtn = Multi<TurnButton>("Race.Right", c, -320f, -250f);
			hud.rightTurnBtn.turnSide = TurnButton.TurnSide.right;
			hud.brakeBtn = Multi<GameBoolButton>("Race.Brake", c, 320f, -250f);
			GameBoolButton nitro = Multi<GameBoolButton>("Race.Nitro", c, 520f, -250f);
			gc.nitroBtn = nitro;
			hud.gasBtn = Multi<GameBoolButton>("Race.Gas", c, 520f, -60f);
			hud.leftArrowSprite = Build.Sprite("HUD.LeftArrow", hud.leftTurnBtn.transform);
			hud.rightArrowSprite = Build.Sprite("HUD.RightArrow", hud.rightTurnBtn.transform);
			hud.rightArrowAutoAccSprite = Build.Sprite("HUD.RightArrowAuto", hud.rightTurnBtn.transform);
			RaceButton("Race.Pause", c, hud, "Pause", -580f, 310f, -30f, 80f, true);
			hud.cameraButton = RaceButton("Race.Camera", c, camTest, "ChangeCam", -470f, 310f, -30f, 80f, true).gameObject;
			hud.camIcon = new GameObject[] { Build.Sprite("HUD.Cam1", hud.cameraButton.transform), Build.Sprite("HUD.Cam2", hud.cameraButton.transform), Build.Sprite("HUD.Cam3", hud.cameraButton.transform) };

			hud.fuelBar = UI("HUD.Fuel", h, 0f, 320f, -20f).transform;
			hud.speedText = Label("HUD.Speed", h, 0f, -300f);
			hud.bestComboText = Label("HUD.Combo", h, 400f, 300f);
			hud.countingText = Label("HUD.Count", h, 0f, 0f);
			hud.floatingCombo = Floating("HUD.FloatingCombo", h, 0f, 100f);
			hud.floatingFuel = Floating("HUD.FloatingFuel", h, 0f, 280f);
			hud.floatingFuel.textMesh.text = "+" + GameParameters.instance.policeGasBonus;
			hud.oil = new GameObject[] { UI("HUD.Oil", h, 0f, 0f, -10f, false) };
			hud.nitroParticle = UI("HUD.NitroParticle", h, 0f, 0f, -10f, false);

			hud.objectives = UI("HUD.Objectives", h, 0f, 150f, -20f, false);
			hud.objectivesText = new TextMesh[3];
			for (int i = 0; i < 3; i++) hud.objectivesText[i] = Label("HUD.Objective" + (i + 1), hud.objectives.transform, 0f, 200f - 40f * i);
			hud.bossObjectives = UI("HUD.BossObjectives", h, 0f, 150f, -20f, false);
			hud.bossObjectivesText = Label("HUD.BossObjective", hud.bossObjectives.transform, 0f, 200f);
			hud.bossCondition = Label("HUD.BossCondition", h, 0f, 250f);
			// Each star has a slot of its own: a daily race hides the second and third slots.
			hud.star = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				GameObject slot = UI("HUD.StarSlot" + (i + 1), h, 450f + 50f * i, 250f, -20f);
				hud.star[i] = Build.Sprite("HUD.Star" + (i + 1), slot.transform);
			}
			hud.objectiveCompleted = UI("HUD.ObjectiveCompleted", h, 0f, 100f, -20f, false);

			// The police chase: light, date and distance to the helicopter.
			gc.policeLight = UI("HUD.PoliceLight", h, 0f, 280f, -20f, false);
			gc.policeDate = Label("HUD.PoliceDate", gc.policeLight.transform, -100f, 280f);
			gc.policeDistance = Label("HUD.PoliceDistance", gc.policeLight.transform, 100f, 280f);

			// The boss standings, shown only in a boss race (BossRace switches it).
			BossRaceInteface standings = UI("HUD.BossStandings", h, -450f, 150f, -20f).AddComponent<BossRaceInteface>();
			Transform s = standings.transform;
			standings.score1 = Label("HUD.BossScore1", s, -450f, 170f);
			standings.score2 = Label("HUD.BossScore2", s, -450f, 130f);
			standings.placeText = new TextMesh[] { Label("HUD.BossPlace1", s, -520f, 170f), Label("HUD.BossPlace2", s, -520f, 130f) };
			standings.stageReqShort = new TextMesh[] { Label("HUD.BossGoal", s, -450f, 210f) };
			standings.avatar1 = Build.Sprite("HUD.BossAvatar1", s).GetComponent<SpriteRenderer>();
			standings.avatar2 = Build.Sprite("HUD.BossAvatar2", s).GetComponent<SpriteRenderer>();
			BossRace boss = Build.Object("BossRace").AddComponent<BossRace>();
			boss.raceInterface = standings;

			// The word: letters collected light up in the row (WordProgress).
			WordProgress word = UI("HUD.Word", h, 0f, 220f, -20f).AddComponent<WordProgress>();
			word.letters = UI("HUD.WordLetters", word.transform, 0f, 220f, -20f);
			word.letterA = Prefab("Race/WordA");
			word.letterC = Prefab("Race/WordC");
			word.letterE = Prefab("Race/WordE");
			word.letterG = Prefab("Race/WordG");
			word.letterI = Prefab("Race/WordI");
			word.letterN = Prefab("Race/WordN");
			word.letterR = Prefab("Race/WordR");
			word.letterW = Prefab("Race/WordW");
			word.letterD = Prefab("Race/WordD");
			word.coin4Gear = Prefab("Race/WordGear");
			word.coin4Tbulls = Prefab("Race/WordLogo");
			word.word = new GameObject[0];

			hud.combo = UI("HUD.ComboPanel", h, 400f, 300f, -20f);
			hud.downBelt = UI("HUD.DownBelt", h, 0f, -330f, -20f);
			hud.highSpeed = UI("HUD.HighSpeed", h, 0f, 200f, -20f, false);
			hud.oppositeDirection = UI("HUD.WrongWay", h, 0f, 180f, -20f, false);
			hud.radarWarning = UI("HUD.RadarWarning", h, 0f, 160f, -20f, false);
			hud.brokenGlass = UI("HUD.BrokenGlass", h, 0f, 0f, -25f, false);
			hud.guiBlend = UI("HUD.Blend", h, 0f, 0f, -95f, false);
			return hud;
		}

		/// <summary>A FloatingText template (inactive): GameInterface floats copies of it.</summary>
		static FloatingText Floating(string name, Transform parent, float x, float y)
		{
			GameObject go = UI(name, parent, x, y, -20f, false);
			FloatingText floating = go.AddComponent<FloatingText>();
			go.AddComponent<MeshRenderer>();
			floating.textMesh = go.AddComponent<TextMesh>();
			floating.speed = 60f;
			floating.timeLife = 1f;
			return floating;
		}
	
		/// <summary>
		/// GamePopupsController with its popups (two buttons, one button, no gold, buy, buy with gold) and the in-race
		/// shop (ShopPaneController) the no-gold popup opens; the popups are in front of everything.
		/// </summary>
		static GamePopupsController BuildRacePopups(Transform gui, GameInterface hud)
		{
			GamePopupsController popups = UI("RacePopups", gui, 0f, 0f, -90f).AddComponent<GamePopupsController>();
			Transform p = popups.transform;

			TwoButtonsPopupController two = UI("TwoButtonsPopup", p, 0f, 0f, -90f, false).AddComponent<TwoButtonsPopupController>();
			two.headline = Label("TwoButtons.Headline", two.transform, 0f, 150f);
			two.text = Label("TwoButtons.Text", two.transform, 0f, 50f);
			two.left = ButtonText(RaceButton("TwoButtons.Left", two.transform, popups, "TwoButtonPopupLeft", -150f, -150f, -90f));
			two.right = ButtonText(RaceButton("TwoButtons.Right", two.transform, popups, "TwoButtonPopupRight", 150f, -150f, -90f));
			popups.popupTwoButtons = Build.Fill(two);

			OneButtonPopupController one = UI("OneButtonPopup", p, 0f, 0f, -90f, false).AddComponent<OneButtonPopupController>();
			one.headline = Label("OneButton.Headline", one.transform, 0f, 150f);
			one.text = Label("OneButton.Text", one.transform, 0f, 50f);
			one.button = ButtonText(RaceButton("OneButton.Ok", one.transform, popups, "OneButtonPopup", 0f, -150f, -90f));
			popups.popupOneButton = Build.Fill(one);

			popups.popupBuy = RaceBuyPopup("Buy", p, popups, "BuyPopupConfirm", "BuyPopupBack");
			popups.popupBuy2 = RaceBuyPopup("Buy2", p, popups, "BuyPopup2Confirm", "BuyPopup2Back");

			NoCashPopup noCash = UI("NoCashPopup", p, 0f, 0f, -90f, false).AddComponent<NoCashPopup>();
			Transform n = noCash.transform;
			noCash.headline = Label("NoCash.Headline", n, 0f, 200f);
			noCash.text = Label("NoCash.Text", n, 0f, 150f);
			noCash.left = ButtonText(RaceButton("NoCash.Cancel", n, popups, "NoCashButtonPopupLeft", -150f, -250f, -90f));
			noCash.right = ButtonText(RaceButton("NoCash.Shop", n, popups, "NoCashButtonPopupRight", 150f, -250f, -90f));
			noCash.purchasePopup = new GameObject[6];
			noCash.price = new TextMesh[6];
			noCash.amount = new TextMesh[6];
			for (int i = 0; i < 6; i++)
			{
				// ShowPopup shows the one pack that covers the shortfall.
				GameObject pack = RaceButton("NoCash.Buy" + (i + 1), n, noCash, "Buy" + (i + 1), 0f, -50f, -90f, 140f).gameObject;
				pack.SetActive(false);
				noCash.purchasePopup[i] = pack;
				noCash.price[i] = Label("NoCash.Price" + (i + 1), pack.transform, 0f, -80f);
				noCash.amount[i] = Label("NoCash.Amount" + (i + 1), pack.transform, 0f, -20f);
			}
			popups.popupNoCash = Build.Fill(noCash);

			// The shop: the gold packs (real money) and the cash packs (for gold) on a strip; the first is double cash.
			ShopPaneController shop = UI("RaceShop", gui, 0f, 0f, -80f, false).AddComponent<ShopPaneController>();
			Transform s = shop.transform;
			shop.MoneyPane = UI("Shop.CashPane", s, 0f, 0f, -80f, false);
			shop.PremiumPane = UI("Shop.GoldPane", s, 0f, 0f, -80f);
			RaceButton("Shop.Close", s, popups, "Back", 580f, 310f, -80f, 80f);
			RaceButton("Shop.Cash", s, shop, "ShowMoneyPane", -200f, 250f, -80f, 80f);
			RaceButton("Shop.Gold", s, shop, "ShowPremiumPane", 200f, 250f, -80f, 80f);
			ShopSwipe strip = UI("Shop.Strip", s, 0f, 0f, -80f).AddComponent<ShopSwipe>();
			strip.swipeCamera = gui.Find("RaceInterface.Camera").GetComponent<Camera>();
			strip.lm = 1 << RaceLayer;
			strip.lMinBorder = UI("Shop.StripMin", s, -600f, 0f, -80f);
			strip.rMaxBorder = UI("Shop.StripMax", s, 0f, 0f, -80f);
			shop.swipe = strip;
			shop.price = new TextMesh[8];
			shop.price[0] = Label("Shop.Price1", s, -450f, 150f);
			for (int i = 0; i < 7; i++)
			{
				GameButton pack = RaceButton("Shop.Buy" + (i + 1), strip.transform, shop, "TryBuy" + (i + 1), -450f + 150f * i, 0f, -80f, 120f);
				shop.price[i + 1] = Label("Shop.Price" + (i + 2), pack.transform, -450f + 150f * i, -80f);
			}
			shop.doubleCashBtnGold = new GameObject[] { UI("Shop.DoubleCash", s, -450f, 100f, -80f) };
			shop.doubleCashBtnDark = new GameObject[] { UI("Shop.DoubleCashOwned", s, -450f, 100f, -80f, false) };
			popups.shopPaneController = shop;
			hud.shop = shop.gameObject;
			return popups;
		}

		static BuyPopupController RaceBuyPopup(string name, Transform parent, GamePopupsController popups, string confirm, string back)
		{
			BuyPopupController buy = UI(name + "Popup", parent, 0f, 0f, -90f, false).AddComponent<BuyPopupController>();
			buy.headlineText = Label(name + ".Headline", buy.transform, 0f, 150f);
			buy.buyText = Label(name + ".Text", buy.transform, 0f, 50f);
			buy.priceText = Label(name + ".Price", buy.transform, 0f, 0f);
			RaceButton(name + ".Cancel", buy.transform, popups, back, -150f, -150f, -90f);
			RaceButton(name + ".Confirm", buy.transform, popups, confirm, 150f, -150f, -90f);
			return Build.Fill(buy);
		}

		/// <summary>
		/// The pre-race boosts panel (Boosts; it pauses the race until Boosts.Start): a buy button for each boost with
		/// its price, the check shown once it is taken, the random draw and its animation (Boost_Pane_Animations).
		/// </summary>
		static void BuildBoosts(Transform gui, GameController gc, GamePopupsController popups)
		{
			Boosts boosts = UI("Boosts", gui, 0f, 0f, -40f).AddComponent<Boosts>();
			Transform b = boosts.transform;
			string[] names = { "Magnet", "Cash", "Turbo", "Nitro" };
			string[] methods = { "TryToBuyMagnet", "TryToBuyCashMultiplier", "TryToBuyTurbo", "TryToBuyFasterNitroRefill" };
			GameObject[] buy = new GameObject[4];
			GameObject[] check = new GameObject[4];
			TextMesh[] price = new TextMesh[4];
			boosts.icons = new SpriteRenderer[4];
			boosts.descriptions = new GameObject[4];
			boosts.cashIcon = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				float x = -450f + 225f * i;
				buy[i] = RaceButton("Boosts." + names[i], b, popups, methods[i], x, 0f, -40f, 150f).gameObject;
				check[i] = UI("Boosts." + names[i] + "Check", b, x, 0f, -40f, false);
				price[i] = Label("Boosts." + names[i] + "Price", buy[i].transform, x, -100f);
				boosts.cashIcon[i] = UI("Boosts." + names[i] + "CashIcon", buy[i].transform, x - 40f, -100f, -40f);
				boosts.icons[i] = Build.Sprite("Boosts." + names[i] + "Icon", buy[i].transform).GetComponent<SpriteRenderer>();
				boosts.descriptions[i] = UI("Boosts." + names[i] + "Description", b, x, 100f, -40f, false);
			}
			boosts.coinMagnetBuy = new GameObject[] { buy[0] };
			boosts.cashMultiplierBuy = new GameObject[] { buy[1] };
			boosts.turboBuy = new GameObject[] { buy[2] };
			boosts.fasterNitroRefillBuy = new GameObject[] { buy[3] };
			boosts.coinMagnetCheck = check[0];
			boosts.cashMultiplierCheck = check[1];
			boosts.turboCheck = check[2];
			boosts.fasterNitroRefillCheck = check[3];
			boosts.coinMagnetPrice = price[0];
			boosts.cashMultiplierPrice = price[1];
			boosts.turboPrice = price[2];
			boosts.fasterNitroRefillPrice = price[3];
			GameObject random = RaceButton("Boosts.Random", b, popups, "TryToBuyRandom", 450f, 0f, -40f, 150f).gameObject;
			boosts.randomBuy = new GameObject[] { random };
			boosts.randomCheck = UI("Boosts.RandomCheck", b, 450f, 0f, -40f, false);
			boosts.randomPrice = Label("Boosts.RandomPrice", random.transform, 450f, -100f);
			boosts.cashMultiDescription = Label("Boosts.CashDescription", b, -225f, 150f);
			RaceButton("Boosts.Start", b, boosts, "Race", 0f, -250f, -40f, 150f);
			RaceButton("Boosts.Info", b, boosts, "InfoButton", -550f, 250f, -40f, 80f);
			popups.animationSkip = RaceButton("Boosts.Skip", b, popups, "SkipAnims", 550f, -250f, -40f, 100f).gameObject;
			popups.animationSkip.SetActive(false);

			// The draw's animation: a circle, the icon and particles for each boost, in the order magnet, cash, turbo,
			// faster refill... as SelectBoost numbers them (1 turbo, 2 magnet, 3 cash, 4 nitro refill).
			Boost_Pane_Animations anims = UI("Boosts.Animations", b, 0f, 0f, -40f).AddComponent<Boost_Pane_Animations>();
			Transform a = anims.transform;
			for (int i = 0; i < 4; i++)
			{
				anims.selectCircle[i] = Build.Sprite("Boosts.SelectCircle" + (i + 1), a);
				anims.boost[i] = Build.Sprite("Boosts.Boost" + (i + 1), a);
				anims.particle[i] = Build.Child("Boosts.Particle" + (i + 1), a);
				anims.particle[i].AddComponent<ParticleSystem>();
				anims.winCircle[i] = Build.Sprite("Boosts.WinCircle" + (i + 1), a);
			}
			anims.randomBtn = random;
			boosts.animations = Build.Fill(anims);
			Build.Fill(boosts);
		}

		/// <summary>
		/// The continue popups: the normal one (ContinueTimer: gold, video, give up when the time runs out) and the
		/// boss race's (ContinueTimer and EndGameBoss: gold, video, resign), each with the crash, empty tank and
		/// busted icons.
		/// </summary>
		static void BuildRepairPopups(Transform gui, GameController gc, GamePopupsController popups)
		{
			GameObject repair = UI("RepairPopup", gui, 0f, 0f, -50f, false);
			ContinueTimer timer = repair.AddComponent<ContinueTimer>();
			Transform r = repair.transform;
			timer.timeText = Label("Repair.Time", r, 0f, 200f);
			timer.premiumContinue = RaceButton("Repair.Gold", r, popups, "TryToBuyContinue", -150f, -150f, -50f, 120f).gameObject;
			gc.continuePrice = Label("Repair.Price", timer.premiumContinue.transform, -150f, -220f);
			timer.videoContinue = RaceButton("Repair.Video", r, gc, "TryShowVideo", 150f, -150f, -50f, 120f).gameObject;
			timer.skipButton = RaceButton("Repair.GiveUp", r, gc, "FinishGame", 0f, -290f, -50f, 80f);
			timer.buttonsColldier = UI("Repair.ButtonsLock", r, 0f, 0f, -50f, false);
			gc.repairPopup = repair;

			GameObject bossRepair = UI("BossRepairPopup", gui, 0f, 0f, -50f, false);
			ContinueTimer bossTimer = bossRepair.AddComponent<ContinueTimer>();
			EndGameBoss end = bossRepair.AddComponent<EndGameBoss>();
			Transform br = bossRepair.transform;
			bossTimer.timeText = Label("BossRepair.Time", br, 0f, 200f);
			bossTimer.premiumContinue = RaceButton("BossRepair.Gold", br, popups, "TryToBuyContinue", -150f, -150f, -50f, 120f).gameObject;
			gc.bossContinuePrice = Label("BossRepair.Price", bossTimer.premiumContinue.transform, -150f, -220f);
			bossTimer.videoContinue = RaceButton("BossRepair.Video", br, gc, "TryShowVideo", 150f, -150f, -50f, 120f).gameObject;
			bossTimer.skipButton = RaceButton("BossRepair.Resign", br, end, "Resign", 0f, -290f, -50f, 80f);
			bossTimer.buttonsColldier = UI("BossRepair.ButtonsLock", br, 0f, 0f, -50f, false);
			end.place1Player = UI("BossRepair.Player", br, -200f, 312f, -50f).transform;
			end.place2Boss = UI("BossRepair.Boss", br, 200f, 200f, -50f).transform;
			end.fuelBar = UI("BossRepair.BossFuel", br, 0f, 100f, -50f).transform;
			end.playerScore = Label("BossRepair.PlayerScore", end.place1Player, -200f, 312f);
			end.bossScore = Label("BossRepair.BossScore", end.place2Boss, 200f, 200f);
			end.condition = new TextMesh[] { Label("BossRepair.Goal", br, 0f, 250f) };
			end.playerAvatar = Build.Sprite("BossRepair.PlayerAvatar", end.place1Player).GetComponent<SpriteRenderer>();
			end.bossAvatar = Build.Sprite("BossRepair.BossAvatar", end.place2Boss).GetComponent<SpriteRenderer>();
			end.colliderLock = UI("BossRepair.Lock", br, 0f, 0f, -50f, false);
			Build.Fill(end);
			gc.bossRepairPopup = bossRepair;

			gc.repairIconCrash = new GameObject[] { UI("Repair.Crash", r, 0f, 100f, -50f), UI("BossRepair.Crash", br, 0f, 100f, -50f) };
			gc.repairIconTimeout = new GameObject[] { UI("Repair.EmptyTank", r, 0f, 100f, -50f, false), UI("BossRepair.EmptyTank", br, 0f, 100f, -50f, false) };
			gc.repairIconBusted = new GameObject[] { UI("Repair.Busted", r, 0f, 100f, -50f, false), UI("BossRepair.Busted", br, 0f, 100f, -50f, false) };
		}

		/// <summary>
		/// The pause window (PauseWindow: the stage, its goals and progress; resume, options, exit), with the popups
		/// a pad's connecting and disconnecting show over it.
		/// </summary>
		static void BuildPause(Transform gui, GameInterface hud)
		{
			PauseWindow pause = UI("PauseWindow", gui, 0f, 0f, -50f, false).AddComponent<PauseWindow>();
			Transform p = pause.transform;
			pause.stageSprite = Build.Sprite("Pause.Stage", p).GetComponent<SpriteRenderer>();
			pause.stageNr = Label("Pause.StageNr", p, 0f, 300f);
			pause.condition = new TextMesh[3];
			pause.currentValue = new TextMesh[3];
			pause.bar = new Transform[3];
			for (int i = 0; i < 3; i++)
			{
				pause.condition[i] = Label("Pause.Goal" + (i + 1), p, -200f, 220f - 50f * i);
				pause.currentValue[i] = Label("Pause.Progress" + (i + 1), p, 200f, 220f - 50f * i);
				pause.bar[i] = UI("Pause.Bar" + (i + 1), p, 350f, 220f - 50f * i, -50f).transform;
			}
			pause.standardRace = UI("Pause.Standard", p, 0f, 0f, -50f);
			pause.bossRace = UI("Pause.Boss", p, 0f, 0f, -50f, false);
			pause.stageElements = new GameObject[] { UI("Pause.StageElements", p, 0f, 0f, -50f) };
			pause.bonusElements = new GameObject[] { UI("Pause.DailyElements", p, 0f, 0f, -50f, false) };
			RaceButton("Pause.Resume", p, hud, "EndPause", 0f, 0f, -50f, 120f);
			pause.optiionsBtnEnabled = RaceButton("Pause.Options", p, hud, "OpenOptions", -200f, -120f, -50f).gameObject;
			pause.optiionsBtnDisabled = UI("Pause.OptionsDisabled", p, -200f, -120f, -50f, false);
			pause.exitBtnEnabled = RaceButton("Pause.Exit", p, hud, "OpenModeSelect", 200f, -120f, -50f).gameObject;
			pause.exitBtnDisabled = UI("Pause.ExitDisabled", p, 200f, -120f, -50f, false);

			pause.controllerConnectedPopup = UI("Pause.PadConnected", p, 0f, 0f, -55f, false);
			RaceButton("Pause.UsePad", pause.controllerConnectedPopup.transform, pause, "SetControllerAction", -150f, -270f, -55f, 80f);
			RaceButton("Pause.IgnorePad", pause.controllerConnectedPopup.transform, pause, "IgnoreControllerAction", 150f, -270f, -55f, 80f);
			pause.controllerDisconnectedPopup = UI("Pause.PadDisconnected", p, 0f, 0f, -55f, false);
			ControllerDisconnectedPopup lost = pause.controllerDisconnectedPopup.AddComponent<ControllerDisconnectedPopup>();
			lost.connectedGroup = UI("Pause.PadBack", lost.transform, 0f, -200f, -55f, false);
			lost.disconnectedGroup = UI("Pause.PadLost", lost.transform, 0f, -200f, -55f);
			RaceButton("Pause.PadSettings", lost.transform, pause, "GoToSteeringSettingsAction", 0f, -270f, -55f, 80f);

			Build.Fill(pause, "tierSprite", 8);
			hud.pauseWindow = pause;
		}

		/// <summary>The options over the pause window (OptionsPane): steering modes, volume and tilt sliders,
		/// pad bindings.</summary>
		static void BuildRaceOptions(Transform gui, GameInterface hud)
		{
			OptionsPane options = UI("RaceOptions", gui, 0f, 0f, -70f).AddComponent<OptionsPane>();
			Transform o = options.transform;
			options.pane = UI("Options.Pane", o, 0f, 0f, -70f, false);
			Transform p = options.pane.transform;
			RaceButton("Options.Close", p, options, "Close", 580f, 310f, -70f, 80f);
			RaceButton("Options.Steering", p, options, "ChooseSteering", 0f, 200f, -70f, 100f);
			options.currentSteering = Build.Sprite("Options.SteeringIcon", p).GetComponent<SpriteRenderer>();
			options.steeringTitle = Label("Options.SteeringTitle", p, 0f, 260f);
			options.steeringDescription = Label("Options.SteeringText", p, 0f, 140f);
			string[] sliders = { "Sound", "Music", "Sensitivity" };
			for (int i = 0; i < 3; i++)
			{
				SliderVert slider = UI("Options." + sliders[i] + "Slider", p, 0f, 50f - 100f * i, -70f).AddComponent<SliderVert>();
				slider.type = (SliderVert.SliderType)i;
				slider.minX = -200f;
				slider.maxX = 200f;
				slider.bar = UI("Options." + sliders[i] + "Bar", slider.transform, 0f, 50f - 100f * i, -70f).transform;
				GameSliderButton handle = Multi<GameSliderButton>("Options." + sliders[i], slider.transform, 0f, 50f - 100f * i, -71f, 60f);
				handle.slider = slider;
				slider.handle = handle.transform;
			}
			options.steeringType = UI("Options.SteeringModes", p, 0f, 0f, -75f, false);
			Transform modes = options.steeringType.transform;
			options.selectBtn = new GameObject[6];
			options.selectedBtn = new GameObject[6];
			for (int i = 0; i < 6; i++)
			{
				float x = -375f + 150f * i;
				options.selectBtn[i] = RaceButton("Options.Steering" + (i + 1), modes, options, "SetSteering" + (i + 1), x, -250f, -75f, 120f).gameObject;
				options.selectedBtn[i] = UI("Options.Steering" + (i + 1) + "Selected", modes, x, -250f, -75f, false);
			}
			RaceButton("Options.SteeringDone", modes, options, "BackButtonAction", 580f, 220f, -75f, 80f);
			options.inputBindingGroup = UI("Options.PadBindings", p, 0f, -300f, -70f, false);
			options.inputBindingWindow = UI("Options.BindingWindow", p, 0f, 0f, -78f, false).AddComponent<InputBindingWindow>();
			options.inputBindingWindow.bindingLabels = new TextMesh[0];
			options.inputNoControllerLabel = UI("Options.NoPad", options.inputBindingGroup.transform, 0f, -300f, -70f, false);
			Build.Fill(options, "steeringSprite", 6);
			hud.optionsPane = options;
		}

		/// <summary>
		/// The result window (ResultWindow2): the race's rows, score and reward, the stars (SummaryStar), the goals
		/// (ConditionInterface), double cash by video or purchase, the boss standings, and the way out: garage, map,
		/// the same race again.
		/// </summary>
		static void BuildResults(Transform gui, GameInterface hud, GamePopupsController popups)
		{
			ResultWindow2 result = UI("ResultWindow", gui, 0f, 0f, -45f, false).AddComponent<ResultWindow2>();
			Transform r = result.transform;
			string[] rows = { "NearMissCombo", "Over100", "WrongWay", "Stars", "MaxSpeed", "NearMisses", "Distance", "PoliceBonus", "FinishBonus" };
			TextMesh[][] values = new TextMesh[rows.Length][];
			for (int i = 0; i < rows.Length; i++)
			{
				values[i] = new TextMesh[] { Label("Result." + rows[i], r, -100f, 250f - 35f * i), Label("Result." + rows[i] + "Cash", r, 100f, 250f - 35f * i) };
			}
			result.nearMissCombo = values[0];
			result.over100Distance = values[1];
			result.wrongWayDistance = values[2];
			result.coins = values[3];
			result.maxSpeedDistance = values[4];
			result.nearMisses = values[5];
			result.overallDistance = values[6];
			result.policeChaseBonus = values[7];
			result.raceFinishBonus = values[8];
			result.scoreText = new TextMesh[] { Label("Result.Score", r, -100f, -80f) };
			result.reward = new TextMesh[] { Label("Result.Reward", r, 100f, -80f) };
			result.scoreTitle = Label("Result.ScoreTitle", r, -100f, -50f);
			result.premium = Label("Result.Gold", r, 300f, -80f);
			result.scoreMultiplier = Label("Result.ScoreBonus", r, -100f, -110f);
			result.rewardMultiplier = Label("Result.RewardBonus", r, 100f, -110f);
			result.scorePercentage = Label("Result.ScorePercent", r, -100f, -140f);
			result.rewardPercentage = Label("Result.RewardPercent", r, 100f, -140f);
			result.starSprite = new SpriteRenderer[3];
			result.check = new GameObject[3];
			result.condition = new TextMesh[3];
			for (int i = 0; i < 3; i++)
			{
				result.starSprite[i] = Build.Sprite("Result.Star" + (i + 1), r).GetComponent<SpriteRenderer>();
				result.check[i] = Build.Sprite("Result.Check" + (i + 1), r);
				result.condition[i] = Label("Result.Goal" + (i + 1), r, -400f, 250f - 40f * i);
			}
			result.stageElements = new GameObject[] { UI("Result.StageElements1", r, 0f, 0f, -45f), UI("Result.StageElements2", r, 0f, 0f, -45f) };
			result.bonusElements = new GameObject[] { UI("Result.DailyElements", r, 0f, 0f, -45f, false) };
			result.standardRace = UI("Result.Standard", r, 0f, 0f, -45f);
			result.bossRace = UI("Result.Boss", r, 0f, 0f, -45f, false);
			BossRaceInteface standings = UI("Result.BossStandings", result.bossRace.transform, -400f, 100f, -45f).AddComponent<BossRaceInteface>();
			standings.endGame = true;
			standings.score1 = Label("Result.BossScore1", standings.transform, -400f, 120f);
			standings.score2 = Label("Result.BossScore2", standings.transform, -400f, 80f);
			standings.placeText = new TextMesh[] { Label("Result.BossPlace1", standings.transform, -470f, 120f), Label("Result.BossPlace2", standings.transform, -470f, 80f) };
			standings.stageReqShort = new TextMesh[] { Label("Result.BossGoal", standings.transform, -400f, 160f) };
			standings.avatar1 = Build.Sprite("Result.BossAvatar1", standings.transform).GetComponent<SpriteRenderer>();
			standings.avatar2 = Build.Sprite("Result.BossAvatar2", standings.transform).GetComponent<SpriteRenderer>();

			// Double cash: by buying it (the shop's first pack) or by a video; the two windows wait off the screen's
			// sides and slide in by 310 once the stars have played (online, double cash not owned yet).
			result.purchaseWindow = UI("Result.PurchaseWindow", r, -760f, 0f, -45f);
			RaceButton("Result.BuyDouble", result.purchaseWindow.transform, popups.shopPaneController, "TryBuy1", -760f, 0f, -45f, 120f);
			result.purchasePrice = Label("Result.DoublePrice", result.purchaseWindow.transform, -760f, -80f);
			result.videoWindow = UI("Result.VideoWindow", r, 760f, 0f, -45f);
			RaceButton("Result.Video", result.videoWindow.transform, result, "TryShowVideo", 760f, 0f, -45f, 120f);
			result.doubledText = UI("Result.Doubled", r, 100f, -50f, -45f, false);
			result.iconPremium = UI("Result.GoldIcon", r, 300f, -50f, -45f);
			result.pointsIcon = Build.Sprite("Result.PointsIcon", r).GetComponent<SpriteRenderer>();

			RaceButton("Result.Garage", r, result, "GoToGarage", -400f, -290f, -45f, 120f);
			RaceButton("Result.Map", r, result, "GoToModeSelect", 0f, -290f, -45f, 120f);
			result.restartBtnActive = RaceButton("Result.Restart", r, result, "RestartGame", 400f, -290f, -45f, 120f).gameObject;
			result.restartBtnUnactive = UI("Result.RestartDisabled", r, 400f, -290f, -45f, false);

			// The stars won: SummaryStar drops them in (ScaleClass tweens, SymmaryStarClass fades, particles burst).
			SummaryStar stars = UI("Result.SummaryStar", r, 0f, 150f, -45f).AddComponent<SummaryStar>();
			Transform st = stars.transform;
			stars.scaleClass = stars.gameObject.AddComponent<ScaleClass>();
			GameObject[] huge = new GameObject[3], bg = new GameObject[3], particles = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				huge[i] = Build.Sprite("Result.BigStar" + (i + 1), st);
				huge[i].AddComponent<SymmaryStarClass>();
				bg[i] = Build.Sprite("Result.BigStarBack" + (i + 1), st);
				particles[i] = Build.Child("Result.StarParticle" + (i + 1), st);
				particles[i].AddComponent<ParticleSystem>();
			}
			stars.gameStarHuge1 = huge[0]; stars.gameStarHuge2 = huge[1]; stars.gameStarHuge3 = huge[2];
			stars.gameStarHugeBg1 = bg[0]; stars.gameStarHugeBg2 = bg[1]; stars.gameStarHugeBg3 = bg[2];
			stars.starParticle1 = particles[0]; stars.starParticle2 = particles[1]; stars.starParticle3 = particles[2];
			stars.gameCheck = new GameObject[] { Build.Sprite("Result.StarCheck1", st), Build.Sprite("Result.StarCheck2", st), Build.Sprite("Result.StarCheck3", st) };
			stars.raysWheel = Build.Child("Result.Rays", st);
			result.summaryStar = Build.Fill(stars);

			ConditionInterface goals = UI("Result.Goals", r, -400f, 200f, -45f).AddComponent<ConditionInterface>();
			Transform g = goals.transform;
			goals.starChecked = new GameObject[3];
			goals.starFail = new GameObject[3];
			goals.conditionText = new TextMesh[3];
			goals.conditionShortText = new TextMesh[3];
			goals.conditionBar = new Transform[3];
			goals.conditionValueText = new TextMesh[3];
			for (int i = 0; i < 3; i++)
			{
				float y = 200f - 40f * i;
				goals.starChecked[i] = UI("Result.GoalDone" + (i + 1), g, -550f, y, -45f, false);
				goals.starFail[i] = UI("Result.GoalFailed" + (i + 1), g, -550f, y, -45f);
				goals.conditionText[i] = Label("Result.GoalText" + (i + 1), g, -400f, y);
				goals.conditionShortText[i] = Label("Result.GoalShort" + (i + 1), g, -300f, y);
				// Each bar has a frame of its own: a daily race hides the second and third.
				GameObject frame = UI("Result.GoalFrame" + (i + 1), g, -200f, y, -45f);
				goals.conditionBar[i] = UI("Result.GoalBar" + (i + 1), frame.transform, -200f, y, -45f).transform;
				goals.conditionValueText[i] = Label("Result.GoalValue" + (i + 1), g, -100f, y);
			}
			Build.Fill(result);
			hud.resultWindow = result.gameObject;
		}

		/// <summary>
		/// The gameplay tutorial (TutorialController): the steering choice popup (buttons or tilt, then GO), the hint,
		/// the arrows, the lessons' obstacles and the marks of the brake lesson.
		/// </summary>
		static void BuildTutorial(Transform gui)
		{
			TutorialController tutorial = UI("Tutorial", gui, 0f, 0f, -60f).AddComponent<TutorialController>();
			Transform t = tutorial.transform;
			tutorial.choseSteeringPopup = UI("Tutorial.SteeringPopup", t, 0f, 0f, -60f, false);
			Transform popup = tutorial.choseSteeringPopup.transform;
			tutorial.steeringButtonsSelect = RaceButton("Tutorial.Buttons", popup, tutorial, "SetSteeringKeys", -200f, 0f, -60f, 150f).gameObject;
			tutorial.steeringButtonsSelected = UI("Tutorial.ButtonsSelected", popup, -200f, 0f, -60f, false);
			tutorial.steeringTiltSelect = RaceButton("Tutorial.Tilt", popup, tutorial, "SetSteeringTilt", 200f, 0f, -60f, 150f).gameObject;
			tutorial.steeringTiltSelected = UI("Tutorial.TiltSelected", popup, 200f, 0f, -60f, false);
			tutorial.steeringChoose = RaceButton("Tutorial.Go", popup, tutorial, "HideChooseSteeringPopup", 0f, -220f, -60f, 120f).gameObject;
			tutorial.steeringChoose.SetActive(false);
			tutorial.steeringChooseLock = UI("Tutorial.GoLocked", popup, 0f, -220f, -60f);
			tutorial.tiltAnim = UI("Tutorial.TiltAnim", t, 0f, -100f, -60f, false);
			tutorial.hint = UI("Tutorial.HintPanel", t, 0f, 150f, -60f, false);
			tutorial.hintText = Label("Tutorial.Hint", tutorial.hint.transform, 0f, 150f);
			tutorial.obstacle = new GameObject[] { Prefab("Race/TutorialBlock"), Prefab("Race/TutorialCar"), Prefab("Race/TutorialCar"), Prefab("Race/TutorialCar"), Prefab("Race/TutorialCar"), Prefab("Race/TutorialCar") };
			tutorial.tutorialArrow = new GameObject[10];
			for (int i = 0; i < 10; i++) tutorial.tutorialArrow[i] = UI("Tutorial.Arrow" + (i + 1), t, 0f, -200f, -60f, false);
			tutorial.brakeRedQuad = Prefab("Race/TutorialRedQuad");
			tutorial.brakeGreenQuad = new GameObject[] { Prefab("Race/TutorialGreenQuad"), Prefab("Race/TutorialGreenQuad"), Prefab("Race/TutorialGreenQuad") };
			tutorial.pauseCollider = UI("Tutorial.PauseLock", t, 0f, 0f, -60f, false);
			Build.Fill(tutorial);
		}

		// ---- small pieces ----

		/// <summary>An interface object at (x, y, z) from the interface's origin, on the race interface layer.</summary>
		static GameObject UI(string name, Transform parent, float x, float y, float z, bool active = true)
		{
			GameObject go = Build.Object(name, parent);
			go.layer = RaceLayer;
			go.transform.position = Gui + new Vector3(x, y, z);
			go.SetActive(active);
			return go;
		}

		/// <summary>A text of the interface at (x, y), at its parent's depth.</summary>
		static TextMesh Label(string name, Transform parent, float x, float y)
		{
			GameObject go = UI(name, parent, x, y, parent.position.z - Gui.z);
			go.AddComponent<MeshRenderer>();
			return go.AddComponent<TextMesh>();
		}

		/// <summary>An inactive child at its parent's place (lights, effects, popups kept hidden).</summary>
		static GameObject Off(string name, Transform parent)
		{
			GameObject go = Build.Child(name, parent);
			go.SetActive(false);
			return go;
		}

		static TextMesh ButtonText(GameButton button)
		{
			button.gameObject.AddComponent<MeshRenderer>();
			return button.gameObject.AddComponent<TextMesh>();
		}

		/// <summary>
		/// A GameButton (control + methodName, as the scene wires them) with its touch box on the race interface
		/// layer. touchOnly keeps it out of pad navigation (the HUD's buttons).
		/// </summary>
		static GameButton RaceButton(string name, Transform parent, MonoBehaviour control, string method, float x, float y, float z, float size = 100f, bool touchOnly = false)
		{
			GameObject go = Build.Box(UI(name, parent, x, y, z), size, RaceLayer);
			GameButton button = go.AddComponent<GameButton>();
			button.control = control;
			button.methodName = method;
			button.touchOnly = touchOnly;
			button.activeObject = go;
			button.activeMat = go.AddComponent<SpriteRenderer>();
			return button;
		}

		/// <summary>A held race control (turn, brake, nitro, gas, slider handle) with its touch box.</summary>
		static T Multi<T>(string name, Transform parent, float x, float y, float z = -30f, float size = 120f) where T : Multitouchable
		{
			GameObject go = Build.Box(UI(name, parent, x, y, z), size, RaceLayer);
			go.AddComponent<SpriteRenderer>();
			return go.AddComponent<T>();
		}
	}
}

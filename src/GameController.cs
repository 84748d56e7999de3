/*
 * Runs one race as a scene singleton. It builds the player car from stored car data, upgrades and
 * paint, drives a scripted launch on a carrier object, then each frame spawns star groups, word or
 * gear pickups and fuel canisters ahead of the player, counts down fuel, meters nitro and adds up
 * run statistics. The call order is fixed: Start waits for the loader, LateStart reads tuning from
 * Global and GameParameters, FirstStart spawns the car, and the launch phase of Update ends by
 * calling StartGame, which starts the traffic coroutines. When gameOver is true, Update turns it
 * into a bonus life or a repair popup, and ContinueGame or BonusLife clear nearby traffic and
 * resume after a short count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Other code reaches the controller through the static instance, which Awake sets and OnDestroy
/// clears; this class reaches its helpers (GameInterface, SoundManager, TrafficGenerator and
/// others) through their static instances in the same way.
/// </summary>
public class GameController : MonoBehaviour {
	public static GameController instance;

	/// <summary>
	/// Lanes across the road, indexed 0 to 3. The star, pickup and canister code picks indices only
	/// in that range, so the array needs at least four entries.
	/// </summary>
	public Track[] tracks;
	/// <summary>
	/// Divides the 8-second base period of GenerateTraffic, so a limit of 4 runs the generator
	/// every 2 s. Update raises it by 1 every TrafficGenerator.timeToNewCar seconds until it
	/// reaches trafficCarLimitMax.
	/// </summary>
	public float trafficCarLimit;
	public float trafficCarLimitMax;
	public CarCamera carCamera;
	public PlayerCarControl playerObj;
	public GameObject policeCar;
	public GameObject startCar;
	public AnimationCurve startCurve;
	/// <summary>
	/// Set true by ContinueGame and cleared 0.2 s later by ChangeRepaired, so it is only briefly
	/// true after a continue.
	/// </summary>
	public bool repaired;
	public GameObject repairPopup;
	public GameObject bossRepairPopup;
	public TextMesh continuePrice;
	public TextMesh bossContinuePrice;
	/// <summary>
	/// The three icon arrays are walked with repairIconCrash.Length as the shared count, so they
	/// must be the same length.
	/// </summary>
	public GameObject[] repairIconCrash;
	public GameObject[] repairIconTimeout;
	public GameObject[] repairIconBusted;
	public GameObject coin;
	public GameObject coin4;
	public GameObject coin4Gear;
	public GameObject coin4Tbulls;
	public GameObject nitroParticle;
	public bool coinMissed;
	public Texture cubemapSky;
	public GameObject policeLight;
	public TextMesh policeDate;
	public TextMesh policeDistance;
	[NonSerialized]
	public bool changeTrack;

	/// <summary>
	/// Remaining fuel in seconds. FirstStart sets it from tank capacity plus upgrades and the decal
	/// bonus. Update counts it down, and each refuel (continue, escaping the police) is capped at
	/// startMaxTime.
	/// </summary>
	[NonSerialized]
	public float gameTime = 90.0f;

	public bool gameOver;
	[NonSerialized]
	public bool carResetting;

	//статистика
	[NonSerialized]
	public float distanceTravelled;
	/// <summary>
	/// Statistics with a Basic suffix grow only while continueCounter is 0. Those with a Video
	/// suffix grow only after a continue paid by video (videoContinue true). A continue paid
	/// another way adds to neither, only to the unsuffixed total.
	/// </summary>
	[NonSerialized]
	public float distanceTravelledBasic;
	[NonSerialized]
	public float distanceTravelledVideo;
	[NonSerialized]
	public float over60TimeCurr;
	[NonSerialized]
	public float over60Time;
	/// <summary>
	/// Whole distance units driven at the car's max speed. Update adds a stretch only when the
	/// speed drops back below maxSpeed.
	/// </summary>
	[NonSerialized]
	public int maxSpeedDistance;
	[NonSerialized]
	public int maxSpeedDistanceBasic;
	[NonSerialized]
	public int maxSpeedDistanceVideo;
	[NonSerialized]
	public int oppDirDistance;
	[NonSerialized]
	public float oppositeDirectionTimeCurr;
	[NonSerialized]
	public float oppositeDirectionDistance;
	[NonSerialized]
	public float score;
	[NonSerialized]
	public float scoreOverTake;
	[NonSerialized]
	public float overTakeComboSum;
	[NonSerialized]
	public float cashOverTake;
	[NonSerialized]
	public float cashOverTakeBasic;
	[NonSerialized]
	public float cashOverTakeVideo;
	[NonSerialized]
	public float scoreWrongWay;
	[NonSerialized]
	public float scoreWrongWayBasic;
	[NonSerialized]
	public float scoreWrongWayVideo;
	[NonSerialized]
	public int stars;
	[NonSerialized]
	public int starsBasic;
	[NonSerialized]
	public int starsVideo;
	[NonSerialized]
	public int stars10;
	[NonSerialized]
	public int stars10Basic;
	[NonSerialized]
	public int stars10Video;
	[NonSerialized]
	public int coin2Collected;
	[NonSerialized]
	public int coin3Collected;
	[NonSerialized]
	public int coin3CollectedBasic;
	[NonSerialized]
	public int coin3CollectedVideo;
	/// <summary>
	/// Grows once a second in CheckSpeed while over60 is set, by the current speed divided by 3.6
	/// and rounded.
	/// </summary>
	[NonSerialized]
	public int overallTime;
	[NonSerialized]
	public bool isPaused;
	[NonSerialized]
	public int coinsGenerated;
	[NonSerialized]
	public int carsGenerated;
	[NonSerialized]
	public int oilGenerated;
	[NonSerialized]
	public int roadWorkGenerated;
	[NonSerialized]
	public int policeChase;
	[NonSerialized]
	public int policeChaseBonus;
	[NonSerialized]
	public int policeChaseBonusBasic;
	[NonSerialized]
	public int policeChaseBonusVideo;
	[NonSerialized]
	public float distancePolice;
	[NonSerialized]
	public float speedOver60;
	[NonSerialized]
	public bool gasFinished;
	[NonSerialized]
	public bool gasFinishedBasic;
	[NonSerialized]
	public bool gasFinishedVideo;

	/// <summary>
	/// Seconds during which the fuel count actually ran. In bonus mode GenerateTraffic holds back
	/// traffic until this passes 2.5 s.
	/// </summary>
	public float totalTime;
	/// <summary>
	/// Fuel capacity for the run. It is the cap that ContinueGame and StopPoliceMode refill up to.
	/// </summary>
	public float startMaxTime;
	public bool coinMagnetBoost;
	public bool cashMultiplier;
	public bool turbo;
	public bool fasterNitroRefill;
	public bool over60;
	public bool oppositeDirection;
	/// <summary>
	/// Set only in FirstStart for two-way play. Until it is set, Update skips wrong-way scoring
	/// entirely.
	/// </summary>
	private bool oppositeDirectionAvailable;
	private float oppositeDirectionZ;
	private float startCurveValue;
	private float startSpeedMulti;
	private float newScore;
	/// <summary>
	/// Decremented by CarDestroyed; the count itself is kept by other code.
	/// </summary>
	public int carCount;
	public float startPlayerCarPosition;
	private float startVelocity;
	public GameBoolButton nitroBtn;
	public int nitroUpgrade;
	public float nitroUsedTime;

	/// <summary>
	/// Seconds since trafficCarLimit was last raised, reset to 0 each time it reaches
	/// TrafficGenerator.timeToNewCar.
	/// </summary>
	private float timeToTraffic;
	private int newTrackIndex;
	private int lastTrackIndex;
	/// <summary>
	/// X position of the last star placed. 0 means none yet, which lets the first group spawn at
	/// once.
	/// </summary>
	private float lastCoinPos;
	public int coin4Collected;
	private Vector3 newCoinPos;
	private bool newPosFound;
	/// <summary>
	/// X where the next canister may follow. It is set ahead of the player when a canister spawns,
	/// so the next one waits until the player passes that point by 10.
	/// </summary>
	private float canisterLastPosition;
	private float coin4LastPosition;
	private float coin4FarTrackChance;
	private float tempCoinsNum;
	private int coinsNum;
	[NonSerialized]
	public bool starting = true;
    [NonSerialized]
	public bool gameReady = true;
	private BoxCollider coinCollider;
	public bool nitro;
	private int rnd;
	private int farTrack;
	public Texture postapoDayCube;
	public Texture postapoNightCube;
	public Texture winterCube;
	public Texture beachCube;
	public Texture desertCube;
	public Texture TokioCube;
	public Texture lasVegasCube;
	public int overTakeNum;
	public int overTakeSum;
	public float timeOver60;
	public float timeOver100;
	public float distanceOver100;
	public float distanceOver100Basic;
	public float distanceOver100Video;
	public int speedUpgradeNum;
	public int nitroUpgradeNum;
	public int tankUpgradeNum;
	public float speedUpgradeVal;
	public float nitroUpgradeVal;
	public float tankUpgradeVal;
	public int bonusLife;
	public float extraTime;
	public float moreCoins;
	public float moreStars;
	public float headStart;
	public float easyNearMiss;
	public float easyCombo;
	public bool isRadarOnTrack;
	public bool policeMode;
	public GameObject policeRadar;
	public GameObject police;
	public GameObject canister;
	public bool canCheckSpeed;
	public bool bonusStage;
	public bool busted;
	public bool bustedResult;
	private RaycastHit hit;
	private Vector3 position;
	private Ray ray;
	private GameObject newCoin;
	private GameObject newCanister;
	private bool onMaxSpeed;
	private float maxSpeedStartDistance;
	private float maxSpeedEndDistance;
	private float oppDirDistanceStart;
	/// <summary>
	/// Marks that the last star group could not place all its stars. lastCoinGroupDebit holds how
	/// many were left, and that many are added to the next group.
	/// </summary>
	private bool lastCoinGroupCut;
	private int lastCoinGroupDebit;
	/// <summary>
	/// Current nitro charge in seconds, between 0 and playerObj.nitroTime. It is drained while
	/// nitro is on, refilled while off, and drawn into the nitro gauge shader as a 0 to 1 fraction.
	/// </summary>
	public float nitroTime = 3.0f;
	private Transform nitroParticleTr;
	private bool repairPopupInvoked;
	private int minStarsInGroup;
	private int maxStarsInGroup;
	private float starsMean;
	/// <summary>
	/// Gap the player must drive past the last placed star before a new group may spawn.
	/// </summary>
	private float coinsGroupsDif = 15.0f;
	/// <summary>
	/// Distance ahead of the player where a new group's first star goes. Each further star sits
	/// coinsDif beyond the one before.
	/// </summary>
	private float distanceBetweenCarAndNextStarGroup = 120f;
	private bool endlessMode;
	private int coinsDif = 10;
	public int currentTraffic;
	private int policeTrafficMax;
	public int startSpeed;
	private float coin4TrackChance = 50f;
	private float coinStartRot;
	/// <summary>
	/// Letter codes 0 to 8 for the current word, filled by SetWord.
	/// </summary>
	public int[] wordArray;
	public bool canUpdateConditions;
	public PoliceCatch policeCatch;
	/// <summary>
	/// Number of continues taken this run. It raises the continue price and decides whether
	/// statistics go to the Basic copies.
	/// </summary>
	public int continueCounter;
	public bool radarLimitReached;
	public float extraRadar;
	public bool videoContinue;
	private float startTime;
	public bool nitroReady = true;
	private float distanceToCoin4;
	public string crashType;
	/// <summary>
	/// Together with canisterCapacity and maxSpeed, it sets how far ahead the next canister is
	/// placed; see the canister step in Update.
	/// </summary>
	private float canisterModifier = 0.6f;
	public float canisterCapacity = 6.0f;
	/// <summary>
	/// Starts at 1 and is multiplied by the car's cash modifier. The cash boost and the decal each
	/// add their value minus 1 on top.
	/// </summary>
	public float cashModifier = 1.0f;
	public float expModifier = 1.0f;
	public float pointsModifier = 1.0f;
	public int[] gearSlow = new int[6];
	public int steeringType = 2;
	public int steeringMod = 1;
	public bool tutorialRace;
	/// <summary>
	/// Steering and speed tuning that Awake loads from PlayerPrefs and StartGame saves back. The
	/// defaults in Awake differ from these initializers and replace them on load.
	/// </summary>
	public float turnSpeed2_1GUI = 2.2F;
	public float turnSpeed2_2GUI = 1.1F;
	public float moveSideSpeed1_GUI = 0.008F;
	public float moveSideSpeed2_GUI = 0.024F;
	public int speed_GUI = 200;
	public int speed_GUI2 = 200;
	public float maxTurn1_GUI = 0.7F;
	public float maxTurn2_GUI = 0.35F;
	public float tiltVal_GUI = 2;
	public int spotsNum_GUI = 16;
	public float turnToZeroSpeed1_GUI = 2.2F;
	public float turnToZeroSpeed2_GUI = 1f;

	/// <summary>
	/// These five fields are overwritten in LateStart from Global. ChangeCarTrackChance uses the
	/// first three, ChangeCarTrackChance2 the last two.
	/// </summary>
	private float timeToChangeInterval = 5f;
	private float minChance = 40f;
	private float maxChance = 60f;

	private float timeChange = 45f;
	private float changeChance = 60f;

	/// <summary>
	/// Stops gameplay music if the sound manager still exists and clears the static instance, so it
	/// no longer refers to a destroyed controller.
	/// </summary>
	void OnDestroy() {
		if ( SoundManager.instance != null ) {
			SoundManager.instance.StopGamePlayMusic();
		}
		instance = null;
		Destroy( gameObject.rigidbody );
		Destroy( gameObject.collider );
		Destroy( gameObject );
		Destroy( this );
	}
	
	/// <summary>
	/// Registers the singleton before any Start runs, so LateStart and other scripts' Start can use
	/// instance. Fog is pulled closer when Global.lowMemory is set.
	/// </summary>
	void Awake() {
		Global.noAds = true;
		instance = this;
		if ( Global.lowMemory ) {
			RenderSettings.fogStartDistance = 110f;
			RenderSettings.fogEndDistance = 150f;
		} else {
			RenderSettings.fogStartDistance = 160f;
			RenderSettings.fogEndDistance = 200f;
		}
		if ( Global.tutorial ) {
			tutorialRace = true;
		}
		// Each value falls back to the given default when its key has never been saved.
		turnSpeed2_1GUI = PlayerPrefs.GetFloat( "turnSpeed2_1GUI", 8 );
		turnSpeed2_2GUI = PlayerPrefs.GetFloat( "turnSpeed2_2GUI", 4 );
		moveSideSpeed1_GUI = PlayerPrefs.GetFloat( "moveSideSpeed1_GUI", 0.008f );
		moveSideSpeed2_GUI = PlayerPrefs.GetFloat( "moveSideSpeed2_GUI", 0.024f );
		speed_GUI = PlayerPrefs.GetInt( "speed_GUI", 200 );
		speed_GUI2 = PlayerPrefs.GetInt( "speed_GUI2", 220 );
		maxTurn1_GUI = PlayerPrefs.GetFloat( "maxTurn1_GUI", 0.8f );
		maxTurn2_GUI = PlayerPrefs.GetFloat( "maxTurn2_GUI", 0.4f );
		tiltVal_GUI = PlayerPrefs.GetFloat( "tiltVal_GUI", 2 );
		spotsNum_GUI = PlayerPrefs.GetInt( "spotsNum_GUI", 16 );
		turnToZeroSpeed1_GUI = PlayerPrefs.GetFloat( "turnToZeroSpeed1_GUI", 4 );
		turnToZeroSpeed2_GUI = PlayerPrefs.GetFloat( "turnToZeroSpeed2_GUI", 1.8f );
	}

	/// <summary>
	/// Records the player's x when the launch ends. distanceTravelled is measured from this point.
	/// </summary>
	public void SetStartPosition() {
		startPlayerCarPosition = playerObj.transform.position.x;
	}
	/// <summary>
	/// Called once, by the launch branch of Update, when the car leaves the carrier. It persists
	/// the tuning values, starts traffic generation and one of the two lane-chance coroutines,
	/// picks the word and starts boss or police logic where needed.
	/// </summary>
	public void StartGame() {
		PlayerPrefs.SetFloat( "turnSpeed2_1GUI", turnSpeed2_1GUI );
		PlayerPrefs.SetFloat( "turnSpeed2_2GUI", turnSpeed2_2GUI );
		PlayerPrefs.SetFloat( "moveSideSpeed1_GUI", moveSideSpeed1_GUI );
		PlayerPrefs.SetFloat( "moveSideSpeed2_GUI", moveSideSpeed2_GUI );
		PlayerPrefs.SetInt( "speed_GUI", speed_GUI );
		PlayerPrefs.SetInt( "speed_GUI2", speed_GUI2 );
		PlayerPrefs.SetFloat( "maxTurn1_GUI", maxTurn1_GUI );
		PlayerPrefs.SetFloat( "maxTurn2_GUI", maxTurn2_GUI );
		PlayerPrefs.SetFloat( "tiltVal_GUI", tiltVal_GUI );
		PlayerPrefs.SetInt( "spotsNum_GUI", spotsNum_GUI );
		PlayerPrefs.SetFloat( "turnToZeroSpeed1_GUI", turnToZeroSpeed1_GUI );
		PlayerPrefs.SetFloat( "turnToZeroSpeed2_GUI", turnToZeroSpeed2_GUI );
		StartCoroutine( GenerateTraffic() );
		// Spawn type 0 re-rolls the chance of a car in the player's lane at fixed intervals; any
		// other type changes it once after a delay.
		if ( TrafficGenerator.instance.spawnType == 0 ) {
			StartCoroutine( ChangeCarTrackChance() );
		} else {
			StartCoroutine( ChangeCarTrackChance2() );
		}
		gameReady = true;
    	SetWord();
		playerObj.turnValue = 0f;
		if ( BossRace.instance != null ) {
			BossRace.instance.StartRace();
		}
		if ( Global.playModeType == Global.PlayModeType.bonus ) {
			StartPoliceMode();
		}
		playerObj.smoke.SetActive( false );
		policeCatch.LateStart();
	}

	/// <summary>
	/// Picks a random word of Global.wordSize letters and stores each letter as a code in
	/// wordArray. It then sets up the word progress display for the pickup type in
	/// Global.coin4Type.
	/// </summary>
	public void SetWord() {
		string word = string.Empty;
		int letNum = Global.wordSize;
		switch ( letNum ) {
			case 3:
				word = LettersData.instance.words3[ UnityEngine.Random.Range( 0, LettersData.instance.words3.Length ) ];
				break;
			case 4:
				word = LettersData.instance.words4[ UnityEngine.Random.Range( 0, LettersData.instance.words4.Length ) ];
				break;
			case 5:
				word = LettersData.instance.words5[ UnityEngine.Random.Range( 0, LettersData.instance.words5.Length ) ];
				break;
			case 6:
				word = LettersData.instance.words6[ UnityEngine.Random.Range( 0, LettersData.instance.words6.Length ) ];
				break;
			case 7:
				word = LettersData.instance.words7[ UnityEngine.Random.Range( 0, LettersData.instance.words7.Length ) ];
				break;
		}
		// A letter missing from the switch below leaves its slot at the int default 0, the same
		// code as A.
		wordArray = new int[ letNum ];
		for ( int i = 0; i < letNum; i++ ) {
			string letter = word.Substring( i, 1 );
			switch ( letter ) {
				case "A":
					wordArray[i] = 0;
					break;
				case "C":
					wordArray[i] = 1;
					break;
				case "E":
					wordArray[i] = 2;
					break;
				case "G":
					wordArray[i] = 3;
					break;
				case "I":
					wordArray[i] = 4;
					break;
				case "N":
					wordArray[i] = 5;
					break;
				case "R":
					wordArray[i] = 6;
					break;
				case "W":
					wordArray[i] = 7;
					break;
				case "D":
					wordArray[i] = 8;
					break;
			}
		}
		// Types 0, 1 and 2 show letters, gears and the third pickup set respectively; any other
		// type leaves the progress display untouched.
		switch ( Global.coin4Type ) {
			case 0:
				WordProgress.instance.SetLetters( word );
				break;
			case 1:
				WordProgress.instance.SetGears();
				break;
			case 2:
				WordProgress.instance.SetTbulls();
				break;
		}
	}

	/// <summary>
	/// Turns on the visual, sound and car effects, then starts NitroCount by name so that NitroOff
	/// can stop it by name.
	/// </summary>
	public void NitroOn() {
		if ( playerObj != null ) {
			if ( Global.tutorial && TutorialController.instance.step == 4 && TutorialController.instance.brakeStep == 1 ) {
				TutorialController.instance.HideNitroArrow();
			}
			nitroParticle.SetActive( true );
			GameInterface.instance.nitroParticle.SetActive( true );
			SoundManager.instance.PlayNitroStart( false );
			playerObj.StartNitro();
			StartCoroutine( "NitroCount" );
		}
	}
	/// <summary>
	/// Undoes NitroOn and stops NitroCount, so the next activation counts from zero again.
	/// </summary>
	public void NitroOff() {
		if ( playerObj != null ) {
			nitroParticle.SetActive( false );
			GameInterface.instance.nitroParticle.SetActive( false );
			SoundManager.instance.StopNitroStart( true );
			SoundManager.instance.PlayNitroEnd( true );
			playerObj.StopNitro();
			StopCoroutine( "NitroCount" );
		}
	}

	/// <summary>
	/// Reports whole seconds of continuous nitro to the achievements manager, starting at 1 after
	/// the first second; it never ends on its own.
	/// </summary>
	private IEnumerator NitroCount() {
		float time = 0f;
		while ( true ) {
			yield return new WaitForSeconds( 1.0f );
			time++;
			AchievementsManager.instance.NitroTime( (int)time );
		}
	}

	/// <summary>
	/// Runs for the whole race. It asks TrafficGenerator for cars, then waits 8 / trafficCarLimit
	/// seconds, so raising the limit in Update shortens the gap.
	/// </summary>
	IEnumerator GenerateTraffic() {
		while ( true ) {
			// In bonus mode nothing spawns until 2.5 s of fuel time have run, which gives a clear
			// start.
			if ( Global.playModeType != Global.PlayModeType.bonus || totalTime > 2.5f ) {
				TrafficGenerator.instance.GenerateTrafficCars();
			}
			yield return new WaitForSeconds( 8.0f / trafficCarLimit );
		}
	}

	void Start()
    {
    	StartCoroutine( "WaitForLoader" );
    }

	/// <summary>
	/// Polls once per frame until Global.loaderDone, then schedules LateStart through Invoke with
	/// no delay.
	/// </summary>
	private IEnumerator WaitForLoader() {
		while ( !Global.loaderDone ) {
			yield return null;
		}
		Invoke( "LateStart", 0.0f );
	}

	/// <summary>
	/// Copies race tuning from Global, GameParameters and the car data into fields before
	/// FirstStart uses them. Outside the tutorial FirstStart is left to other code; in the tutorial
	/// it runs here at once.
	/// </summary>
	private void LateStart() {
		Global.SetLastActivity() ;
		SoundManager.instance.PlayGamePlayMusic();
		EngineSoundController.instance.SetVolume( PrefsManager.prefsContainer.soundValue * 0.6f );
		AchievementsManager.instance.ResetOneGameAchievs();
		GameInterface.instance.nitroMat.SetVector( "_ColorThresholds", new Vector4( 0.0f, 1.0f, 0.0f, 0.0f ) );
		nitroParticleTr = nitroParticle.transform;
		minStarsInGroup = Global.minStarsInGroup;
		maxStarsInGroup = Global.maxStarsInGroup;
		// Mean star count per group, used to scale the moreCoins bonus. For example, a min of 3
		// and a max of 7 give 5.
		starsMean = ( minStarsInGroup + maxStarsInGroup ) / 2f;
		trafficCarLimit = Global.trafficCarLimit;
		trafficCarLimitMax = Global.trafficCarLimitMax;
		timeToChangeInterval = Global.timeToChangeInterval;
		minChance = Global.minChance;
		maxChance = Global.maxChance;
		timeChange = Global.timeChange;
		changeChance = Global.changeChance;

		coin4TrackChance = Global.coin4Chance;
		distanceToCoin4 = Global.coin4Distance;
		coin4FarTrackChance = Global.coin4FarTrackChance;
		coinsDif = ( int )GameParameters.instance.distanceBetweenStarsInGroup;
		coinsGroupsDif = GameParameters.instance.minDistToNextStarGroup;
		distanceBetweenCarAndNextStarGroup = GameParameters.instance.distanceBetweenCarAndNextStarGroup;

		// Bonus races launch at 4 below the max speed of car 10, the car they always use.
		if ( Global.playModeType != Global.PlayModeType.bonus ) {
			startSpeed = GameParameters.instance.speedOnStart;
			bonusStage = false;
		} else {
			startSpeed = CarsData.instance.cars[10].maxSpeed - 4;
			bonusStage = true;
		}

		canisterModifier = GameParameters.instance.canisterModificator;
		canisterCapacity = GameParameters.instance.canisterCapacity;
		if ( Global.tutorial ) {
			instance.FirstStart();
			GameInterface.instance.SetBoosts();
			GameInterface.instance.EnableInterface();
		}
	}

	/// <summary>
	/// Every timeToChangeInterval seconds, sets a new lane chance drawn uniformly between minChance
	/// and maxChance.
	/// </summary>
	private IEnumerator ChangeCarTrackChance() {
		while ( true ) {
			TrafficGenerator.instance.carOnPlayersTrackChance = UnityEngine.Random.Range( minChance, maxChance );
			yield return new WaitForSeconds( timeToChangeInterval );
		}
	}

	/// <summary>
	/// Waits timeChange seconds, sets the lane chance to changeChance once, and ends.
	/// </summary>
	private IEnumerator ChangeCarTrackChance2 () {
		yield return new WaitForSeconds( timeChange );
		TrafficGenerator.instance.carOnPlayersTrackChance = changeChance;
		yield return null;
	}

	/// <summary>
	/// Spawns and configures the player car. Bonus races use prefab Car_44 with car 10's stats and
	/// random paint; other races use the active car, its saved upgrades, paint and decal. It then
	/// sets fuel time and nitro, marks backward lanes for two-way play, and seats the car on the
	/// launch carrier.
	/// </summary>
	public void FirstStart() {
		canUpdateConditions = true;
		if ( !Global.tutorial ) {
			GameInterface.instance.ShowObjectives();
		}
		startCar.SetActive( true );
		int carNumber;
		if ( Global.playModeType == Global.PlayModeType.bonus ) {
			carNumber = 10;
		} else {
			carNumber = PrefsManager.prefsContainer.activeCarNr;
		}
		GameObject car = null;
		if ( Global.playModeType != Global.PlayModeType.bonus ) {
		    car = Instantiate( Resources.Load<GameObject>( "Prefabs/PlayerCars2/" + CarsData.instance.cars[ carNumber ].name ) ) as GameObject;
		} else {
		    car = Instantiate( Resources.Load<GameObject>( "Prefabs/PlayerCars2/" + "Car_44" ) ) as GameObject;
		}
    	playerObj = car.GetComponent< PlayerCarControl >();
		// Example: a car modifier of 1.2 with a cash boost value of 1.5 gives 1 × 1.2 + 0.5 = 1.7.
		cashModifier *= CarsData.instance.cars[ carNumber ].cashModifier;
		if ( cashMultiplier ) {
			cashModifier += BoostsData.instance.cashMultiplierValue - 1.0f;
		}
		expModifier += CarsData.instance.cars[ carNumber ].expModifier;
		bonusLife += CarsData.instance.cars[ carNumber ].bonusLife;
		playerObj.oilBraking += CarsData.instance.cars[carNumber].oilBraking;
		pointsModifier = CarsData.instance.cars[ carNumber ].pointsModifier;
		moreCoins = CarsData.instance.cars[ carNumber ].moreCoins;
		// A moreStars value of 0 means no change. Otherwise it multiplies the star chance and
		// shortens the word pickup spacing by (2 − moreStars); for example, 1.25 gives 0.75 of the
		// distance.
		if ( CarsData.instance.cars[ carNumber ].moreStars != 0 ) {
			TrafficGenerator.instance.coin2Chance *= CarsData.instance.cars[ carNumber ].moreStars;
		}
		headStart = CarsData.instance.cars[ carNumber ].headStart;
		// The head start counts toward distance from the start. The later per-frame distance
		// formula adds headStart again, so the two stay consistent.
		distanceTravelled += headStart;
		distanceTravelledBasic += headStart;
		if ( BossRace.instance != null ) {
			BossRace.instance.UpdateStartValue();
		}
		easyNearMiss = CarsData.instance.cars[ carNumber ].easyNearMiss;
		easyCombo = CarsData.instance.cars[ carNumber ].easyCombo;
		if ( CarsData.instance.cars[ carNumber ].moreStars != 0 ) {
			distanceToCoin4 *= 2 - CarsData.instance.cars[ carNumber ].moreStars;
		}
		if ( Global.playModeType != Global.PlayModeType.bonus ) {
			CarInfo info = CarInfo.Load( CarsData.instance.cars[ carNumber ] );
			speedUpgradeNum = info.speed;
			nitroUpgradeNum = info.nitro;
			tankUpgradeNum = info.tankCapacity;
			// Upgrade levels add up the first N entries of each per-level array, so N must not
			// exceed the array length.
			for ( int i = 0; i < speedUpgradeNum; i++ ) {
				speedUpgradeVal += CarsData.instance.cars[ carNumber ].upgradeSpeedAdd[ i ];
			}
			for ( int i = 0; i < nitroUpgradeNum; i++ ) {
				nitroUpgradeVal += CarsData.instance.cars[ carNumber ].upgradeNitroAdd[ i ];
			}
			for ( int i = 0; i < tankUpgradeNum; i++ ) {
				tankUpgradeVal += CarsData.instance.cars[ carNumber ].upgradeTankAdd[ i ];
			}
			if ( !playerObj.special ) {
				playerObj.bodyRenderer.material.SetColor( "_Color", CarsData.instance.colors[ info.color ] );
				playerObj.bodyRenderer.material.SetColor( "_SpecColor", CarsData.instance.specularColors[ info.color ] );
				if ( info.decal >= 0 ) {
					cashModifier += DecalsData.instance.cashModifier[ info.decal ] - 1.0f;
					playerObj.bodyRenderer.material.SetTexture( "_Decal", CarsData.instance.decals[ info.decal ] );
					playerObj.bodyRenderer.material.SetColor( "_DecalColor", CarsData.instance.decalColors[ info.decalColor ] );
				} else {
					playerObj.bodyRenderer.material.SetTexture( "_Decal", null );
				}
				playerObj.bodyRenderer.material.SetTexture( "_Cube", postapoDayCube );
				playerObj.glassRenderer.material.SetTexture( "_Cube", postapoDayCube );
			}
			// The player car gets a new Gear array filled from each stored gear's Duplicate(). The
			// max-speed scaling below writes to those objects.
			playerObj.gears = new PlayerCarControl.Gear[ CarsData.instance.cars[ carNumber ].gears.Length ];
			for ( int i = 0; i < playerObj.gears.Length; i++ ) {
				playerObj.gears[ i ] = CarsData.instance.cars[ carNumber ].gears[ i ].Duplicate();
			}
			playerObj.brakeController = CarsData.instance.cars[ carNumber ].brakeController.Duplicate();
			playerObj.turnSpeed = CarsData.instance.cars[ carNumber ].turnSpeed;
			playerObj.nitroTime = CarsData.instance.cars[ carNumber ].nitroTime;
			// Only the top gear's maxVel takes the speed upgrade. For example, 200 with a
			// speedUpgradeVal of 0.1 becomes 220.
			for ( int i = 0; i < playerObj.gears.Length; i++ ) {
				if ( i == playerObj.gears.Length - 1 ) {
					playerObj.gears[ i ].maxVel *= 1f + speedUpgradeVal;
				}
			}
			playerObj.nitroTime *= 1f + nitroUpgradeVal;
			nitroUpgrade = info.nitro;
			nitroTime = playerObj.nitroTime;
			// Fuel seconds are tank capacity plus tank upgrades plus the decal's extra time. This
			// total becomes startMaxTime, the cap for later refuels.
			gameTime = CarsData.instance.cars[ carNumber ].tankCapacity + tankUpgradeVal;
			if ( info.decal >= 0 && Global.playModeType != Global.PlayModeType.bonus ) {
				extraTime = DecalsData.instance.extraTime[ info.decal ];
				gameTime += extraTime;
			}
			GameInterface.instance.startTime = gameTime;
			startMaxTime = gameTime;
			playerObj.rotTimeLR = CarsData.instance.cars[ carNumber ].rotTimeLR;
			playerObj.rotTimeF = CarsData.instance.cars[ carNumber ].rotTimeF;
			playerObj.rotTimeB = CarsData.instance.cars[ carNumber ].rotTimeB;
			playerObj.maxRotLR = CarsData.instance.cars[ carNumber ].maxRotLR;
			playerObj.maxCarRot = CarsData.instance.cars[ carNumber ].maxCarRot;
			playerObj.maxRotFB = CarsData.instance.cars[ carNumber ].maxRotFB;
		} else {
			// Saves the current time as lockTime before a bonus race starts.
			PrefsManager.prefsContainer.lockTime = DateTime.Now.ToString();
			PrefsManager.instance.SavePrefs();
			int nextColor = UnityEngine.Random.Range( 0, CarsData.instance.colors.Length );
			// The range starts at -1, so a result of -1 means no decal is drawn.
			int nextDecal = UnityEngine.Random.Range( -1, CarsData.instance.decals.Length );
			int nextDecalColor = UnityEngine.Random.Range( 0, CarsData.instance.decalColors.Length );
			playerObj.bodyRenderer.material.SetColor( "_Color", CarsData.instance.colors[ nextColor ] );
			playerObj.bodyRenderer.material.SetColor( "_SpecColor", CarsData.instance.specularColors[ nextColor ] );
			if ( nextDecal >= 0 ) {
				playerObj.bodyRenderer.material.SetTexture( "_Decal", CarsData.instance.decals[ nextDecal ] );
				playerObj.bodyRenderer.material.SetColor( "_DecalColor", CarsData.instance.decalColors[ nextDecalColor ] );
			} else {
				playerObj.bodyRenderer.material.SetTexture( "_Decal", null );
			}
			int bonusCarNum = 10;
			playerObj.gears = CarsData.instance.cars[ bonusCarNum ].gears;
			playerObj.brakeController = CarsData.instance.cars[ bonusCarNum ].brakeController;
			playerObj.turnSpeed = CarsData.instance.cars[ bonusCarNum ].turnSpeed;
			playerObj.rotTimeLR = CarsData.instance.cars[ bonusCarNum ].rotTimeLR;
			playerObj.rotTimeF = CarsData.instance.cars[ bonusCarNum ].rotTimeF;
			playerObj.rotTimeB = CarsData.instance.cars[ bonusCarNum ].rotTimeB;
			playerObj.maxRotLR = CarsData.instance.cars[ bonusCarNum ].maxRotLR;
			playerObj.maxCarRot = CarsData.instance.cars[ bonusCarNum ].maxCarRot;
			playerObj.maxRotFB = CarsData.instance.cars[ bonusCarNum ].maxRotFB;
			playerObj.gears = new PlayerCarControl.Gear[ CarsData.instance.cars[ bonusCarNum ].gears.Length ];
			for ( int i = 0; i < playerObj.gears.Length; i++ ) {
				playerObj.gears[ i ] = CarsData.instance.cars[ bonusCarNum ].gears[ i ].Duplicate();
			}
			playerObj.brakeController = CarsData.instance.cars[ bonusCarNum ].brakeController.Duplicate();
			playerObj.turnSpeed = CarsData.instance.cars[ bonusCarNum ].turnSpeed;
			playerObj.nitroTime = CarsData.instance.cars[ bonusCarNum ].nitroTime;
			nitroTime = playerObj.nitroTime;
			gameTime = CarsData.instance.cars[ bonusCarNum ].tankCapacity;
			GameInterface.instance.startTime = gameTime;
			startMaxTime = gameTime;
			playerObj.rotTimeLR = CarsData.instance.cars[ bonusCarNum ].rotTimeLR;
			playerObj.rotTimeF = CarsData.instance.cars[ bonusCarNum ].rotTimeF;
			playerObj.rotTimeB = CarsData.instance.cars[ bonusCarNum ].rotTimeB;
			playerObj.maxRotLR = CarsData.instance.cars[ bonusCarNum ].maxRotLR;
			playerObj.maxCarRot = CarsData.instance.cars[ bonusCarNum ].maxCarRot;
			playerObj.maxRotFB = CarsData.instance.cars[ bonusCarNum ].maxRotFB;
		}
		if ( carCamera == null ) {
			carCamera = Camera.main.GetComponent< CarCamera >();
		}
		if ( Global.tutorial ) {
			playerObj.transform.position = new Vector3(10.0f, 0.0f, -2.17f);
		} else {
			playerObj.transform.position = new Vector3(10.0f, 0.0f, 0f);
		}
		carCamera.targetTrans = playerObj.transform;
		carCamera.SetStartValues();
		// In two-way play two lanes become backward: lanes 2 and 3 in the Tokyo scene, lanes 0 and
		// 1 elsewhere. This matches which side of oppositeDirectionZ Update treats as the wrong
		// way.
		if ( Global.playModeType == Global.PlayModeType.twoWay ) {
			if ( Global.sceneType == Global.SceneType.tokyo ) {
				tracks[2].backward = true;
				tracks[3].backward = true;
			} else {
				tracks[0].backward = true;
				tracks[1].backward = true;
			}
			oppositeDirectionAvailable = true;
		}
		// The player car becomes a child of the launch carrier. Update moves the carrier during
		// the launch and detaches the car when it ends.
		startCar.transform.position = new Vector3( playerObj.transform.position.x + 1.1f, playerObj.transform.position.y, playerObj.transform.position.z );
		playerObj.transform.parent = startCar.transform;
		if ( CamTest.instance.camNum == 1 ) {
			carCamera.StartCamera();
		}
		Invoke( "LoadCamera", 0 );
		playerObj.transform.localPosition = new Vector3(0f, 0f, -1.1f);
		nitroParticleTr.position = playerObj.transform.position;
		nitroParticleTr.position = new Vector3( nitroParticleTr.position.x, nitroParticleTr.position.y + 2.0f, nitroParticleTr.position.z );
		nitroParticleTr.localRotation = Quaternion.Euler( new Vector3( 0.0f, 90.0f, 0.0f ) );
		playerObj.isMoving = false;
		SoundManager.instance.PlayWheelSpinSound();
		StartCoroutine( CheckSpeed() );
		isPaused = false;
		playerObj.SetCarData();
	}

	private void LoadCamera() {
		CamTest.instance.ForceChangeCam();
	}

	/// <summary>
	/// Each second while over60 is set, adds the current speed divided by 3.6, rounded; for
	/// example, 90 adds 25.
	/// </summary>
	private IEnumerator CheckSpeed() {
		while ( true ) {
			if ( over60 ) {
				overallTime += Mathf.RoundToInt( playerObj.currentSpeed * 0.277777f );
			}
			yield return new WaitForSeconds( 1.0f );
		}
	}
	public void CarDestroyed() {
		carCount--;
	}
	public void TrafficCarDestroyed() {
		currentTraffic--;
	}
	private void ResetChangeTrack() {
		changeTrack = true;
	}

	/// <summary>
	/// Returns true when a downward ray from 10 units above the point hits something in the fixed
	/// layer mask within 15 units. The star placer treats true as a blocked spot and tries another
	/// lane.
	/// </summary>
	public bool CheckCoinPosition( Vector3 newCoin ) {
	    Vector3 pos = new Vector3( newCoin.x, newCoin.y + 10.0f, newCoin.z );
        Ray ray = new Ray( pos, Vector3.down );
        RaycastHit hit;
        if ( Physics.Raycast( ray, out hit, 15.0f, 131072 ) ) {
            return true;
        }
        return false;
	}

	public void CanCheckSpeed() {
		canCheckSpeed = true;
	}

	/// <summary>
	/// Nothing runs until the race is ready, unpaused and loaded. The launch phase then takes over
	/// every frame until it ends. After that, each frame handles in order: traffic ramp-up, police
	/// distance, speed and distance statistics, wrong-way scoring, star groups and word pickups,
	/// canisters, the fuel countdown, game-over handling, nitro input and the nitro charge.
	/// </summary>
	private void Update() {
		if ( !gameReady || isPaused || !Global.loaderDone ) {
			return;
		}
		if ( starting ) {
			startTime += Time.deltaTime;
			// Engine RPM rises from 1000 to 6000 over the first 0.4 s, for example 3500 at 0.2 s.
			// After 1.5 s it falls back at the same rate, 3500 at 1.75 s. In between it is left as
			// it is.
			if ( startTime < 0.4f ) {
				EngineSoundController.instance.SetRPM( 1000f + startTime / 0.4f * ( 6000f - 1000f ) );
			}
			if ( startTime > 1.5f ) {
				EngineSoundController.instance.SetRPM( 6000f - ( startTime - 1.5f ) / 0.5f * ( 6000f - 1000f ) );
			}
			// The launch curve is sampled over 2 seconds. Speed is the curve value times
			// startSpeed times 1.04, so the launch ends only once the curve reaches about 1.
			startCurveValue = startCurve.Evaluate( startTime / 2.0f );
			if ( Global.playModeType != Global.PlayModeType.bonus ) {
				startSpeedMulti = 1.04f;
			} else {
				startSpeedMulti = 1.04f;
			}
			startVelocity = startCurveValue * startSpeed * startSpeedMulti;
			startCar.transform.position = new Vector3( startCar.transform.position.x + Global.GetUnitySpeed( startVelocity ) * Time.deltaTime, startCar.transform.position.y, startCar.transform.position.z );
	        playerObj.currentSpeed = ( int )startVelocity;
			if ( startVelocity >= startSpeed * startSpeedMulti - 0.001f ) {
				
				Invoke("CanCheckSpeed", 0);
				playerObj.transform.parent = null;
				playerObj.isMoving = true;
				startCar.SetActive( false );
		        // Steps the gear index up until the gear's speed range holds startSpeed, so the
		        // car leaves the carrier in a fitting gear.
		        while ( !( playerObj.gears[ playerObj.gearIndex ].minVel <= startSpeed && playerObj.gears[ playerObj.gearIndex ].maxVel > startSpeed ) ) {
	    	        if ( playerObj.gearIndex < playerObj.gears.Length - 1 ) {
	        	    	playerObj.gearIndex++;
	            	}	
		        }
				SetStartPosition();
				StartGame();
				starting = false;
				if ( Global.tutorial ) {
					TutorialController.instance.ShowChooseSteeringPopup();
				}
			}
			return;
		}
		// Every TrafficGenerator.timeToNewCar seconds, trafficCarLimit grows by 1 up to
		// trafficCarLimitMax, which speeds up GenerateTraffic.
		timeToTraffic += Time.deltaTime;
		if ( timeToTraffic >= TrafficGenerator.instance.timeToNewCar ) {
			timeToTraffic = 0.0f;
			if ( trafficCarLimit < trafficCarLimitMax ) {
				trafficCarLimit += 1.0f;
			}
		}
		nitroParticleTr.position = new Vector3( playerObj.transform.position.x + 60.0f, nitroParticleTr.position.y, nitroParticleTr.position.z );
		
		
		// During a chase, police distance grows by speed/3.6 per second, and the label shows 100
		// plus the distance to the helicopter, rounded. Time over 60 is counted only outside
		// police mode.
		if ( policeMode ) {
			distancePolice += playerObj.currentSpeed * 0.277777f * Time.deltaTime;
			policeDistance.text = ( 100 + Convert.ToInt32( Vector3.Distance( playerObj.transform.position, PoliceCar.instance.helicopter.position ) ) ) + " m";
		} else {
			if ( playerObj.currentSpeed > 60f && gameReady && !policeMode ) {
				timeOver60 += Time.deltaTime;
			}
		}
		if ( playerObj.currentSpeed > 100f && gameReady ) {
			timeOver100 += Time.deltaTime;
			distanceOver100 += playerObj.currentSpeed * 0.277777f * Time.deltaTime;
			if ( instance.continueCounter == 0 ) {
				distanceOver100Basic += playerObj.currentSpeed * 0.277777f * Time.deltaTime;
			} else {
				if ( instance.videoContinue ) {
					distanceOver100Video += playerObj.currentSpeed * 0.277777f * Time.deltaTime;
				}
			}
		}
		
		// Speeds are compared as rounded integers. Reaching max speed records the start distance;
		// dropping below it adds the stretch to the max-speed totals.
		if ( ( System.Convert.ToInt32( playerObj.currentSpeed ) >= System.Convert.ToInt32( playerObj.maxSpeed ) ) && gameReady && !onMaxSpeed && !Global.tutorial ) {
			maxSpeedStartDistance = distanceTravelled;
			onMaxSpeed = true;
		} else {
			if ( onMaxSpeed && System.Convert.ToInt32( playerObj.currentSpeed ) < System.Convert.ToInt32( playerObj.maxSpeed ) && !Global.tutorial ) {
				onMaxSpeed = false;
				maxSpeedEndDistance = distanceTravelled;
				maxSpeedDistance += ( int )( maxSpeedEndDistance - maxSpeedStartDistance );
				if ( instance.continueCounter == 0 ) {
					maxSpeedDistanceBasic += ( int )( maxSpeedEndDistance - maxSpeedStartDistance );
				} else {
					if ( instance.videoContinue ) {
						maxSpeedDistanceVideo += ( int )( maxSpeedEndDistance - maxSpeedStartDistance );
					}
				}
			}
		}
		if ( continueCounter == 0 ) {
			distanceTravelledBasic += playerObj.currentSpeed * 0.277777f * Time.deltaTime;
		} else {
			if ( videoContinue ) {
				distanceTravelledVideo += playerObj.currentSpeed * 0.277777f * Time.deltaTime;
			}
		}
		if ( oppositeDirectionAvailable && !isPaused ) {
			if ( oppositeDirection ) {
				// Wrong-way means z above oppositeDirectionZ in most scenes and below it in Tokyo.
				// While there, wrong-way score grows by speed/3.6 per second. Leaving adds the
				// distance covered since entry to oppDirDistance.
				if ( ( playerObj.transform.position.z > oppositeDirectionZ && Global.sceneType != Global.SceneType.tokyo ) || ( playerObj.transform.position.z < oppositeDirectionZ && Global.sceneType == Global.SceneType.tokyo ) ) {
					newScore = playerObj.currentSpeed * 0.277777f;
					newScore *= Time.deltaTime;
					scoreWrongWay += newScore;
					if ( instance.continueCounter == 0 ) {
						scoreWrongWayBasic += newScore;
					} else {
						if ( instance.videoContinue ) {
							scoreWrongWayVideo += newScore;
						}
					}
					oppositeDirectionTimeCurr += Time.deltaTime * playerObj.currentSpeed * 0.277777f;
				} else {
					oppositeDirection = false;
					oppositeDirectionTimeCurr = 0f;
					oppDirDistance += ( int )( distanceTravelled - oppDirDistanceStart );
				}
			} else {
				if ( ( playerObj.transform.position.z > oppositeDirectionZ && Global.sceneType != Global.SceneType.tokyo ) || ( playerObj.transform.position.z < oppositeDirectionZ && Global.sceneType == Global.SceneType.tokyo ) ) {
					oppositeDirection = true;
					oppDirDistanceStart = distanceTravelled;
				}
			}
		}
		
		// over60 is first set in the else branch below once speed passes 60. From the next frame
		// this branch accumulates time and distance over 60 and spawns pickups. Dropping to 60 or
		// below clears the flag.
		if ( over60 && !Global.tutorial ) {
			if ( !isPaused ) {
				if ( playerObj.currentSpeed > 60f && !isPaused ) {
					over60TimeCurr += Time.deltaTime * playerObj.currentSpeed * 0.277777f;
					over60Time += Time.deltaTime;
					speedOver60 += Time.deltaTime * playerObj.currentSpeed * 0.277777f;
					// A star group spawns when none has been placed yet, or when the player has
					// passed the last star by more than coinsGroupsDif. In police mode this
					// happens only in bonus races.
					if ( lastCoinPos == 0f || playerObj.transform.position.x - lastCoinPos > coinsGroupsDif ) {
						if ( !policeMode || Global.playModeType == Global.PlayModeType.bonus ) {
							newTrackIndex = UnityEngine.Random.Range( 0, 4);
							lastTrackIndex = newTrackIndex;
							// Group size is a float between the min and the max, each raised by
							// starsMean × moreCoins, then rounded. For example, min 3, max 7, mean
							// 5 and moreCoins 0.2 give a value between 4 and 8.
							tempCoinsNum = UnityEngine.Random.Range( minStarsInGroup + starsMean * moreCoins, maxStarsInGroup + starsMean * moreCoins );
							coinsNum = Convert.ToInt32( tempCoinsNum );
							// A group that follows a cut group gets the missing stars added. For
							// example, 6 planned and cut after 2 leaves a debit of 4, so a next
							// group of 5 becomes 9.
							if ( lastCoinGroupCut ) {
								coinsNum += lastCoinGroupDebit;
							}
							for ( int i = 0; i < coinsNum; i++ ) {
								newCoin = Instantiate( coin ) as GameObject;
								coinsGenerated++;
								newPosFound = true;
								// With the coin magnet boost, each new star starts with its box
								// collider off.
								if ( coinMagnetBoost ) {
					    	    	coinCollider = newCoin.collider as BoxCollider;
						    		coinCollider.enabled = false;	
								}
								// Stars go one after another along x, coinsDif apart, starting
								// distanceBetweenCarAndNextStarGroup ahead of the player, each
								// centred on its chosen lane.
								newCoinPos = new Vector3( playerObj.transform.position.x + distanceBetweenCarAndNextStarGroup + i * coinsDif, newCoin.transform.position.y, tracks[ newTrackIndex ].GetCenter() );
								// A blocked spot is retried in the lane to the left of the last
								// lane (clamped at 0), then the last lane, then the lane to the
								// right (clamped at 3). If all are blocked, no position was found.
								if ( CheckCoinPosition( newCoinPos ) ) {
									newTrackIndex = lastTrackIndex - 1;
									if ( newTrackIndex < 0 ) {
										newTrackIndex = 0;
									}
									newCoinPos = new Vector3( newCoinPos.x, newCoinPos.y, tracks[ newTrackIndex ].GetCenter() );
									if ( CheckCoinPosition( newCoinPos ) ) {
										newTrackIndex = lastTrackIndex;
										newCoinPos = new Vector3( newCoinPos.x, newCoinPos.y, tracks[ newTrackIndex ].GetCenter() );
										if ( CheckCoinPosition( newCoinPos ) ) {
											newTrackIndex = lastTrackIndex + 1;
											if ( newTrackIndex > 3 ) {
												newTrackIndex = 3;
											}
											newCoinPos = new Vector3( newCoinPos.x, newCoinPos.y, tracks[ newTrackIndex ].GetCenter() );
											if ( CheckCoinPosition( newCoinPos ) ) {
												newPosFound = false;
											}
										}
									}
								}
								if ( newPosFound ) {
									newCoin.transform.position = newCoinPos; 
									newCoin.transform.rotation = Quaternion.Euler( new Vector3( 0.0f, coinStartRot, 0.0f ) );
									coinStartRot += 30.0f;
									if ( coinStartRot >= 360.0f ) {
										coinStartRot = 0.0f;
									}
									lastCoinPos = newCoin.transform.position.x;
									// The last star is placed: this group was not cut, and a debit carried into it is paid.
									if ( i == coinsNum - 1 ) {
										lastCoinGroupCut = false;
									}
									// After each placed star the lane drifts randomly by −1, 0 or
									// +1, clamped to 0..3, so a group snakes across neighbouring
									// lanes.
									newTrackIndex = newTrackIndex + UnityEngine.Random.Range( -1, 2 );
									if ( newTrackIndex < 0 ) {
										newTrackIndex = 0;
									} else if ( newTrackIndex > 3 ) {
										newTrackIndex = 3;
									}
									lastTrackIndex = newTrackIndex;
								} else {
									// The first failure cuts the group, removes the unused star
									// and carries the remaining count as a debit. A failure in a
									// group that already carried a debit cuts it and drops the
									// debit. Setting i to coinsNum ends the loop in both cases.
									if ( !lastCoinGroupCut ) {
										Destroy( newCoin );
										coinsGenerated--;
										lastCoinGroupCut = true;
										lastCoinGroupDebit = coinsNum - i;
										i = coinsNum;
									} else {
										lastCoinGroupCut = false;
										Destroy( newCoin );
										lastCoinGroupCut = false;
										lastCoinGroupDebit = 0;
										i = coinsNum;
									}
								}
							}		
						}
					}
					// Word pickups spawn only while fewer than Global.wordSize have been
					// collected, outside police mode, and more than distanceToCoin4 after the last
					// one.
					if ( ( playerObj.transform.position.x - coin4LastPosition > distanceToCoin4 ) && !policeMode  && coin4Collected  < Global.wordSize ) {
						farTrack = 0;
						rnd = UnityEngine.Random.Range( 0, 100 );
						// The far lane is on the other side of the road: lanes 0 and 1 map to 3,
						// lanes 2 and 3 map to 0.
						switch ( GetPlayerTrack() ) {
							case 0:
								farTrack = 3;
								break;
							case 1:
								farTrack = 3;
								break;
							case 2:
								farTrack = 0;
								break;
							case 3:
								farTrack = 0;
								break;
						}
						// A roll of 0 to 99 picks the lane. Below coin4TrackChance gives the
						// player's lane, below that plus coin4FarTrackChance gives the far lane,
						// and anything else gives a random lane that is neither. For example, with
						// 50 and 30, a roll of 65 gives the far lane.
						if ( rnd < coin4TrackChance ) {
							newTrackIndex = GetPlayerTrack();
						} else if ( rnd < coin4TrackChance + coin4FarTrackChance ) {
							newTrackIndex = farTrack;
						} else {
							newTrackIndex = UnityEngine.Random.Range( 0, 4 );
							while ( newTrackIndex == GetPlayerTrack() || newTrackIndex == farTrack ) {
								newTrackIndex = UnityEngine.Random.Range( 0, 4 );
							}
						}
	
						// The probe starts 10 units past the spawn point on backward lanes and 10
						// before it on forward lanes, and casts toward the other side over 20
						// units. It covers x + 210 to x + 230 ahead of the player on the traffic
						// car layer.
						position = new Vector3( playerObj.transform.position.x + 220f + 10f * ( tracks[ newTrackIndex ].backward ? 1 : -1 ), 1f, tracks[ newTrackIndex ].GetCenter() );
						ray = new Ray( position, ( tracks[ newTrackIndex ].backward ? Vector3.left : Vector3.right ) );
						if ( !Physics.Raycast( ray, out hit, 20.0f, 1 << TrafficGenerator.instance.trafficCars[ 0 ].gameObject.layer ) ) {
							// Only a clear lane records the position and spawns the pickup. A
							// blocked lane is retried on later frames.
							coin4LastPosition = playerObj.transform.position.x + 220f;
							switch ( Global.coin4Type ) {
								case 0:
									newCoin = Instantiate( coin4 ) as GameObject;
									WordProgress.instance.SetLetters();
									break;
								case 1:
									newCoin = Instantiate( coin4Gear ) as GameObject;
									break;
								case 2:
									newCoin = Instantiate( coin4Tbulls ) as GameObject;
									break;
							}
							newCoin.transform.position = new Vector3( playerObj.transform.position.x + 220f, newCoin.transform.position.y, tracks[ newTrackIndex ].GetCenter() );
						}
					}
				} else {
					over60TimeCurr = 0.0f;
					over60 = false;
				}
			}
		} else {
			if ( playerObj.currentSpeed > 60f ) {
				over60 = true;
			}
		}

		//генерация канистр
		if ( playerObj.transform.position.x - canisterLastPosition > 10f && Global.playModeType != Global.PlayModeType.bonus && endlessMode ) {
			// When the player is more than 10 past the last canister position (endless mode, not
			// bonus), a random lane is probed for traffic the same way as word pickups.
			newTrackIndex = UnityEngine.Random.Range( 0, 4
			 );
			position = new Vector3( playerObj.transform.position.x + 220f + 10f * ( tracks[ newTrackIndex ].backward ? 1 : -1 ), 1f, tracks[ newTrackIndex ].GetCenter() );
			ray = new Ray( position, ( tracks[ newTrackIndex ].backward ? Vector3.left : Vector3.right ) );
			if ( !Physics.Raycast( ray, out hit, 20.0f, 1 << TrafficGenerator.instance.trafficCars[ 0 ].gameObject.layer ) ) {
				// The next canister is placed maxSpeed × canisterModifier × (canisterCapacity − 1)
				// ahead of the player. For example, 200 × 0.6 × 5 puts it 600 ahead, and that
				// point becomes the new canisterLastPosition.
				canisterLastPosition = playerObj.transform.position.x + playerObj.maxSpeed * canisterModifier * ( canisterCapacity - 1f );
				newCanister = Instantiate( canister ) as GameObject;
				newCanister.transform.position = new Vector3( canisterLastPosition, canister.transform.position.y, tracks[ newTrackIndex ].GetCenter() );
			}
		}

		// Fuel and totalTime run only while unpaused, not over, above zero and outside the
		// tutorial. A run without braking reports its whole seconds to achievements each frame.
		if ( !isPaused && !gameOver ) {
			if ( gameTime > 0 && !Global.tutorial ) {
				gameTime -= Time.deltaTime;
				totalTime += Time.deltaTime;
			}
			if ( !playerObj.brakesUsed ) {
				AchievementsManager.instance.NoBrakesTime( (int)totalTime );
			}
		}
		if ( !gameOver ) {
			if ( gameReady ) {
				// Distance is half the x travelled since the launch ended plus the head start,
				// rounded. For example, moving 100 units with a head start of 50 gives 100.
				distanceTravelled = Mathf.RoundToInt( ( playerObj.transform.position.x - startPlayerCarPosition ) / 2.0f + headStart  );
			}
		} else {
            // The repairPopupInvoked latch makes this run once per game over. ContinueGame and
            // LateContinue clear it.
            if ( !repairPopupInvoked ) {
                repairPopupInvoked = true;
    			if ( gameTime <= 0 ) {
    				gasFinished = true;
    				if ( instance.continueCounter == 0 ) {
    					gasFinishedBasic = true;
    				} else {
						if ( instance.videoContinue ) {
    						gasFinishedVideo = true;
    					}
					}
    				nitro = false;
	    		    nitroReady = false;
    	    		NitroOff();
                    // Here gameTime is already 0 or less, so this path runs only when currentSpeed
                    // is negative or an EMP hit is active. The tutorial then restarts at once;
                    // elsewhere the broken glass appears and the repair popup follows after 1 s.
                    if ( !( playerObj.currentSpeed >= 0.0f && gameTime <= 0.0f && !playerObj.empHit ) ) {
						if ( Global.tutorial ) {
							BonusLife();
						} else {
							if ( !GameInterface.instance.brokenGlass.activeSelf ) {
    	    					GameInterface.instance.brokenGlass.SetActive( true );
        		    			Invoke( "ShowRepairPopup", 1.0f );
		               		}
						}
                	}
    			} else {
    			    // A crash with fuel left spends a bonus life first, if any remain, and resumes
    			    // without a popup.
    			    if ( bonusLife > 0 ) {
    			        bonusLife--;
    			        BonusLife();
    			    } else {
						if ( Global.tutorial ) {
							BonusLife();
						} else {
    	                	if ( !GameInterface.instance.brokenGlass.activeSelf ) {
    	    					GameInterface.instance.brokenGlass.SetActive( true );
        		    			Invoke( "ShowRepairPopup", 1.0f );
		               		}
		               	}
    			    }
    			}
    		}
        }
		// With toggleNitro set, nitro runs while the button is held and stops on release.
		// Otherwise a press starts it, the release arms it, the next press stops it, and the
		// release after that re-arms it. Braking also stops it in this mode.
		if ( Global.toggleNitro ) {
			if ( nitroBtn.IsPressed && !nitro && nitroTime > 0.0f && nitroReady && !playerObj.empHit ) {
				nitro = true;
				nitroReady = false;
				NitroOn();
			}
			if ( !nitroBtn.IsPressed && !nitroReady ) {
				nitro = false;
				nitroReady = true;
				NitroOff();
			}
		} else {
			if ( nitroBtn.IsPressed && !nitro && nitroTime > 0.0f && nitroReady && gameTime > 0f && !playerObj.empHit ) {
				nitro = true;
				NitroOn();
			}
			if ( !nitroBtn.IsPressed && nitro && nitroReady ) {
				nitroReady = false;
			}
			if ( nitroBtn.IsPressed && nitro && !nitroReady ) {
				nitro = false;
				NitroOff();
			}
			if ( !nitroBtn.IsPressed && !nitro && !nitroReady ) {
				nitroReady = true;
			}
			if ( instance.playerObj.isBrakesOn && nitro ) {
				nitro = false;
				nitroReady = true;
				NitroOff();
			}
		}
		// While off, nitro refills at nitroRefillFor1s × (1 + nitroUpgradeVal) per second, times
		// the automatic refill boost when fasterNitroRefill is set, up to playerObj.nitroTime.
		if ( !nitro && nitroTime < playerObj.nitroTime ) {
			if ( fasterNitroRefill ) {
				nitroTime += Time.deltaTime * GameParameters.instance.nitroRefillFor1s * ( 1f + nitroUpgradeVal ) * BoostsData.instance.nitroRefillAuto;
			} else {
				nitroTime += Time.deltaTime * GameParameters.instance.nitroRefillFor1s * ( 1f + nitroUpgradeVal );
			}
			if ( nitroTime > playerObj.nitroTime ) {
				nitroTime = playerObj.nitroTime;
			}
			GameInterface.instance.nitroMat.SetVector( "_ColorThresholds", new Vector4( 0.0f, nitroTime / playerObj.nitroTime, 0.0f, 0.0f ) );
		}
		if ( nitro && nitroTime > 0.0f ) {
			nitroTime -= Time.deltaTime;
			nitroUsedTime += Time.deltaTime;
			if ( nitroTime < 0.0f ) {
				nitroTime = 0.0f;
			}
			GameInterface.instance.nitroMat.SetVector( "_ColorThresholds", new Vector4( 0.0f, nitroTime / playerObj.nitroTime, 0.0f, 0.0f ) );
		}
		// Running empty turns nitro off and leaves nitroReady false, so the button must be
		// released before nitro can start again.
		if ( nitro && nitroTime == 0.0f ) {
			nitro = false;
			nitroReady = false;
			NitroOff();
		}
	}

	/// <summary>
	/// Starts a chase: sirens, police camera, date label, the chase counter and the field-of-view
	/// narrowing. The coroutine is stopped by name before it restarts, so only one runs.
	/// </summary>
	public void StartPoliceMode() {
		SoundManager.instance.PlayHelicopterLoop( true );
		SoundManager.instance.PlayPoliceSiren( true );
		SoundManager.instance.PlayPoliceRadio();
		CamTest.instance.carCamera.PoliceBackgroundOn();
		// Shows day/month/year with the year as a two-digit offset from 2000.
		policeDate.text = System.DateTime.Now.Day + "/" + System.DateTime.Now.Month + "/" + ( System.DateTime.Now.Year - 2000 );
		policeLight.SetActive( true );
		policeMode = true;
		policeChase++;
		PoliceCar.instance.StartTrack();
		StopCoroutine( "PoliceFieldOfView" );
		StartCoroutine( "PoliceFieldOfView" );
		CamTest.instance.PoliceCam();
		GameInterface.instance.highSpeed.SetActive( false );
		GameInterface.instance.oppositeDirection.SetActive( false );
	}

	public void StopPoliceMode() {
		SoundManager.instance.StopHelicopterLoop( true );
		SoundManager.instance.StopPoliceSiren( true );
		SoundManager.instance.StopPoliceRadio();
		CamTest.instance.carCamera.PoliceBackgroundOff();
		policeLight.SetActive( false );
		policeMode = false;
		PoliceCar.instance.SetCam();
		// Escaping without a game over refuels by policeGasBonus, capped at startMaxTime.
		if( !gameOver ) {
			GameInterface.instance.showFloatingFuel();
			gameTime += GameParameters.instance.policeGasBonus;
			if ( gameTime > startMaxTime ) {
				gameTime = startMaxTime;
			}
		}
		PoliceCar.instance.StopTrack();
	}

	/// <summary>
	/// Checks policeMode once at start. In a chase it narrows the camera field of view by 0.3 every
	/// 0.1 s down to 40; otherwise it widens it back to 45 at the same rate of 3 degrees per
	/// second.
	/// </summary>
	private IEnumerator PoliceFieldOfView() {
		if ( policeMode ) {
			while ( CarCamera.currentCamera.fieldOfView > 40 ) {
				CarCamera.currentCamera.fieldOfView -= 0.3f;
				yield return new WaitForSeconds( 0.1f );
			}
		} else {
			while ( CarCamera.currentCamera.fieldOfView < 45 ) {
				CarCamera.currentCamera.fieldOfView += 0.3f;
				yield return new WaitForSeconds( 0.1f );
			}	
		}
	}

	/// <summary>
	/// A near miss adds a fixed nitro refill, multiplied by the near-miss boost when
	/// fasterNitroRefill is set, capped at full, and redraws the gauge.
	/// </summary>
	public void AddNearMiss() {
		if ( nitroTime < playerObj.nitroTime ) {
			if ( fasterNitroRefill ) {
				nitroTime += GameParameters.instance.nitroRefillForNearMiss * BoostsData.instance.nitroRefillNearMiss;
			} else {
				nitroTime += GameParameters.instance.nitroRefillForNearMiss;
			}
		}
		if ( nitroTime > playerObj.nitroTime ) {
			nitroTime = playerObj.nitroTime;
		}
		GameInterface.instance.nitroMat.SetVector( "_ColorThresholds", new Vector4( 0.0f, nitroTime / playerObj.nitroTime, 0.0f, 0.0f ) );
	}

	/// <summary>
	/// Called through Invoke after a crash. It stops engine sound, shows the repair popup for the
	/// current mode with its price and busted or crash icons, disables the interface, pauses, and
	/// removes every object tagged Explosive.
	/// </summary>
	private void ShowRepairPopup() {
		if ( !isPaused ) {
			if ( videoContinue ) {
				videoContinue = false;
			}
			if ( TutorialController.instance.lateEmpTutorial ) {
				TutorialController.instance.lateEmpTutorial = false;
				SwrveEvents.instance.SendEvent( "tutorial.gameplay.emp.finished" );
			}
			EngineSoundController.instance.StopEngine();
			SoundManager.instance.StopHelicopterLoop( false );
			if ( Global.playModeType == Global.PlayModeType.bonus ) {
				// Continue price is the stage base price plus continueCounter times the
				// per-continue increase. For example, 100 + 2 × 50 gives 200. Bonus races read the
				// daily race stages, others the track stages.
				continuePrice.text = ( DailyRaceData.instance.stage[ Convert.ToInt32( Global.currentMode ) ].continuePrice + continueCounter * DailyRaceData.instance.stage[ Convert.ToInt32( Global.currentMode ) ].continuePriceAdd ).ToString();
			} else {
				continuePrice.text = ( TracksData.instance.stage[ Convert.ToInt32( Global.currentMode ) ].continuePrice + continueCounter * TracksData.instance.stage[ Convert.ToInt32( Global.currentMode ) ].continuePriceAdd ).ToString();
			}
			if ( Global.isBoss ) {
				bossContinuePrice.text = ( TracksData.instance.stage[ Convert.ToInt32( Global.currentMode ) ].continuePrice + continueCounter * TracksData.instance.stage[ Convert.ToInt32( Global.currentMode ) ].continuePriceAdd ).ToString();
				bossRepairPopup.SetActive( true );
			} else {
	            repairPopup.SetActive( true );
	        }
	        // The busted icon is shown once, and busted is cleared, so the next popup defaults to
	        // crash icons.
	        if ( busted ) {
		    	for ( int i = 0; i < repairIconCrash.Length; i++ ) {
			    	repairIconCrash[i].SetActive( false );
			    	repairIconTimeout[i].SetActive( false );
			    	repairIconBusted[i].SetActive( true );
			    }
	    		busted = false;
	    	} else {
			    for ( int i = 0; i < repairIconCrash.Length; i++ ) {
			    	repairIconCrash[i].SetActive( true );
			    	repairIconTimeout[i].SetActive( false );
			    	repairIconBusted[i].SetActive( false );
			    }
				if ( policeMode ) {
					SoundManager.instance.StopPoliceSiren( false );
					SoundManager.instance.StopPoliceRadio();
				}
	    	}
    		GameInterface.instance.DisableInterface();
	        isPaused = true;
	        GameObject[] expls = GameObject.FindGameObjectsWithTag( "Explosive" );
	        for ( int i = 0; i < expls.Length; i++ ) {
	        	Destroy( expls[i] );
	        }
	        expls = null;
        }
	}

	/// <summary>
	/// The out-of-fuel variant of the repair popup. It marks the fuel statistics and shows the
	/// timeout icons; otherwise it follows the same steps as ShowRepairPopup.
	/// </summary>
	public void ShowRepairPopup2() {
		if ( !isPaused ) {
			if ( TutorialController.instance.lateEmpTutorial ) {
				TutorialController.instance.lateEmpTutorial = false;
				SwrveEvents.instance.SendEvent( "tutorial.gameplay.emp.finished" );
			}
			EngineSoundController.instance.StopEngine();
			SoundManager.instance.StopHelicopterLoop( false );
			gasFinished = true;
			if ( instance.continueCounter == 0 ) {
				gasFinishedBasic = true;
			} else {
				if ( instance.videoContinue ) {
					gasFinishedVideo = true;
				}
			}
			if ( Global.playModeType == Global.PlayModeType.bonus ) {
				continuePrice.text = ( DailyRaceData.instance.stage[ Convert.ToInt32( Global.currentMode ) ].continuePrice + continueCounter * DailyRaceData.instance.stage[ Convert.ToInt32( Global.currentMode ) ].continuePriceAdd ).ToString();
			} else {
				continuePrice.text = ( TracksData.instance.stage[ Convert.ToInt32( Global.currentMode ) ].continuePrice + continueCounter * TracksData.instance.stage[ Convert.ToInt32( Global.currentMode ) ].continuePriceAdd ).ToString();
			}
			if ( Global.isBoss ) {
				bossRepairPopup.SetActive( true );
				bossContinuePrice.text = ( TracksData.instance.stage[ Convert.ToInt32( Global.currentMode ) ].continuePrice + continueCounter * TracksData.instance.stage[ Convert.ToInt32( Global.currentMode ) ].continuePriceAdd ).ToString();
			} else {
				repairPopup.SetActive( true );
				if ( policeMode ) {
					SoundManager.instance.StopPoliceSiren( false );
					SoundManager.instance.StopPoliceRadio();
				}
			}
	    	for ( int i = 0; i < repairIconCrash.Length; i++ ) {
		    	repairIconCrash[i].SetActive( false );
		    	repairIconTimeout[i].SetActive( true );
		    	repairIconBusted[i].SetActive( false );
		    }
			GameInterface.instance.DisableInterface();
	        isPaused = true;
	        GameObject[] expls = GameObject.FindGameObjectsWithTag( "Explosive" );
	        for ( int i = 0; i < expls.Length; i++ ) {
	        	Destroy( expls[i] );
	        }
	        expls = null;
        }
	}

	/// <summary>
	/// Opens the result window, hides whichever repair popup the mode uses, and credits the
	/// collected stars as coins.
	/// </summary>
	public void FinishGame() {
		GameInterface.instance.OpenResultWindow();
		if ( Global.isBoss ) { 
			bossRepairPopup.SetActive( false );
		} else {
			repairPopup.SetActive( false );
		}
		AchievementsManager.instance.AddCoins( stars );
	}

	/// <summary>
	/// Resumes after a paid continue. It clears nearby traffic and traps, refuels 15% of capacity
	/// up to the cap, hides the popup, and resumes after a count. For example, with a capacity of
	/// 60 and an empty tank the car restarts with 9 s of fuel.
	/// </summary>
	public void ContinueGame() {
		continueCounter++;
		float removeDist = 40.0f;
		if ( Global.playModeType == Global.PlayModeType.bonus ) {
			removeDist = 80.0f;
		}
		GameObject[] trafficCars = GameObject.FindGameObjectsWithTag( "TrafficCar" );
		for ( int i = 0; i < trafficCars.Length; i++ ) {
			if ( trafficCars[i].name != "CoinCollider" ) {
				// The test keeps only objects at least removeDist ahead, so everything behind the
				// player or within 40 units ahead (80 in bonus races) is destroyed. Objects named
				// CoinCollider are kept.
				if ( trafficCars[i].transform.position.x - playerObj.transform.position.x  < removeDist) {
					Destroy( trafficCars[i] );
				}
			}
		}
		trafficCars = GameObject.FindGameObjectsWithTag( "RoadTrap" );
		for ( int i = 0; i < trafficCars.Length; i++ ) {
			if ( trafficCars[i].name != "CoinCollider" ) {
				if ( trafficCars[i].transform.position.x - playerObj.transform.position.x  < removeDist) {
					Destroy( trafficCars[i] );
				}
			}
		}
		trafficCars = null;
		Rocket.instance.ResetRocket();
		playerObj.StopEmpHit();
		gameTime += startMaxTime * 0.15f;
		if ( gameTime > startMaxTime ) {
			gameTime = startMaxTime;
		}
	    isPaused = true;
	    if ( Global.isBoss ) {
			bossRepairPopup.SetActive( false );	    	
	    } else {
		    repairPopup.SetActive( false );
		}
	    GameInterface.instance.brokenGlass.SetActive( false );
	    repaired = true;
	    gameOver = false;
		GameInterface.instance.EnableInterface();
	    // The game stays paused while the count shows; LateContinue restarts the car after 1.5 s.
	    Invoke( "ChangeRepaired", 0.2f );
	    repairPopupInvoked = false;
		GameInterface.instance.ShowCounting();
	    Invoke( "LateContinue", 1.5f );
		if ( policeMode && Global.playModeType != Global.PlayModeType.bonus ) {
			SoundManager.instance.StopHelicopterLoop( true );
			SoundManager.instance.StopPoliceSiren( true );
			SoundManager.instance.StopPoliceRadio();
			policeLight.SetActive( false );
			policeMode = false;
			PoliceCar.instance.SetCam();
			PoliceCar.instance.StopTrack();
		} else if ( Global.playModeType == Global.PlayModeType.bonus ) {
			PoliceCar.instance.trackActive = true;
		}
		// After the radar limit is reached, each continue adds a fractional share of extra radar,
		// and whole units move into RoadGenerator.radarLimit. For example, 1.5 adds 1 and keeps
		// 0.5.
		if ( radarLimitReached ) {
			extraRadar += Global.radarLimit * GameParameters.instance.continueExtraRadar;
			if ( extraRadar >= 1f ) {
				RoadGenerator.radarLimit += Mathf.FloorToInt( extraRadar );
				extraRadar -= Mathf.Floor( extraRadar );
			}
		}
	}

	/// <summary>
	/// Restores the car after a crash covered by a bonus life, or in the tutorial. It clears the
	/// same nearby objects as ContinueGame and ends a non-bonus chase through StopPoliceMode, which
	/// also refuels, but adds no fuel here itself.
	/// </summary>
	public void BonusLife() {
		float removeDist = 40.0f;
		if ( Global.playModeType == Global.PlayModeType.bonus ) {
			removeDist = 80.0f;
		}
		GameObject[] trafficCars = GameObject.FindGameObjectsWithTag( "TrafficCar" );
		for ( int i = 0; i < trafficCars.Length; i++ ) {
			if ( trafficCars[i].name != "CoinCollider" ) {
				if ( trafficCars[i].transform.position.x - playerObj.transform.position.x  < removeDist) {
					Destroy( trafficCars[i] );
				}
			}
		}
		trafficCars = GameObject.FindGameObjectsWithTag( "RoadTrap" );
		for ( int i = 0; i < trafficCars.Length; i++ ) {
			if ( trafficCars[i].name != "CoinCollider" ) {
				if ( trafficCars[i].transform.position.x - playerObj.transform.position.x  < removeDist) {
					Destroy( trafficCars[i] );
				}
			}
		}
		trafficCars = null;
		Rocket.instance.ResetRocket();
		playerObj.StopEmpHit();
		if ( policeMode && Global.playModeType != Global.PlayModeType.bonus ) {
			StopPoliceMode();
		} else if ( Global.playModeType == Global.PlayModeType.bonus ) {
			PoliceCar.instance.trackActive = true;
		}
	    gameOver = false;
	    GameInterface.instance.brokenGlass.SetActive( false );
	    GameInterface.instance.EnableInterface();
		// The tutorial resumes after 1 s without the count; other races show the count and wait
		// 1.5 s.
		if ( Global.tutorial ) {
			isPaused = true;
			Invoke( "LateContinue", 1.0f );
		} else {
		    isPaused = true;
			GameInterface.instance.ShowCounting();
			Invoke( "LateContinue", 1.5f );
		}
	}

	/// <summary>
	/// Final step of every resume: restarts the player car, removes objects tagged Explosive,
	/// clears the popup latch, and restarts the field-of-view coroutine. With policeMode now off,
	/// that coroutine widens the view back.
	/// </summary>
	public void LateContinue() {
		if ( Global.tutorial ) {
			GameInterface.instance.EndPause();
			TutorialController.instance.PlayerCrash();
		}
		playerObj.LateRestartCar();
        GameObject[] expls = GameObject.FindGameObjectsWithTag( "Explosive" );
        for ( int i = 0; i < expls.Length; i++ ) {
        	Destroy( expls[i] );
        }
        expls = null;
        repairPopupInvoked = false;
        CamTest.instance.carCamera.PoliceBackgroundOff();
	    StopCoroutine( "PoliceFieldOfView" );
		StartCoroutine( "PoliceFieldOfView" );
	}
	private void ChangeRepaired() {
		repaired = false;
	}
	/// <summary>
	/// Returns the index of the first lane whose z band, from GetRight up to GetLeft, holds the
	/// player's z. It returns -1 when the car is outside every lane.
	/// </summary>
	public int GetPlayerTrack() {
		for ( int i = 0; i < tracks.Length; i++ ) {
			if ( playerObj.transform.position.z <= tracks[ i ].GetLeft() ) {
				if ( playerObj.transform.position.z >= tracks[ i ].GetRight() ) {
					return i;
				}
			}
		}
		return -1;
	}
	/// <summary>
	/// Plays a video when one is ready; otherwise shows the no-video popup.
	/// </summary>
	public void TryShowVideo() {
		if ( InstantVideo.instance.hasAd ) {
			InstantVideo.instance.PlayVideo();
		} else {
			GamePopupsController.instance.ShowNoVideoPopup();
		}
	}
	/// <summary>
	/// With a repair popup open (the boss race has its own), a watched video pays for a continue and
	/// logs why the run ended. Otherwise it doubles the cash on the result screen.
	/// </summary>
	public void VideoWatched() {
		if ( repairPopup.activeSelf || bossRepairPopup.activeSelf ) {
			videoContinue = true;
			PrefsManager.prefsContainer.videoContinueCounter++;
			PrefsManager.instance.SavePrefs();
			SwrveEvents.instance.SendItemVirtual( "Continue(V)", "video", 1, 1 );
			string endType;
			// The end reason is checked in order: fuel, then EMP, then busted, then crash.
			if ( instance.gasFinished ) {
				endType = "end_of_fuel";
			} else if ( playerObj.empHit ) {
				endType = "emp";
			} else if ( instance.bustedResult ) {
				endType = "busted";
			} else {
				endType = "crash";
			}
			if ( Global.playModeType == Global.PlayModeType.bonus ) {
				// Race IDs are sent 1-based: the daily race index or the mode number plus one.
				SwrveEvents.instance.SendEvent( "gameplay.daily.continuation", "currency", "video","raceID",(PrefsManager.prefsContainer.currentDailyRace + 1).ToString(),"endType",endType );
			} else if ( Global.isBoss ) {
				SwrveEvents.instance.SendEvent( "gameplay.boss.continuation", "currency", "video","raceID",(Global.currentMode + 1f).ToString(),"endType",endType );
			} else {
				SwrveEvents.instance.SendEvent( "gameplay.normal.continuation", "currency", "video","raceID",(Global.currentMode + 1f).ToString(),"endType",endType );
			}
			ContinueGame();
		} else {
			if ( ResultWindow2.instance != null ) {
				SwrveEvents.instance.SendItemVirtual( "D_CashVid", "video", 1, 1 );
				ResultWindow2.instance.ShowDoubleCash();
			}
		}
	}
	[System.Serializable]
	public class Track {
		public bool backward;
		public Transform leftLine;
		public Transform rightLine;
		public float GetLeft() {
			return leftLine.position.z;
		}
		public float GetRight() {
			return rightLine.position.z;
		}
		/// <summary>
		/// The lane centre is the mean of the two line z values. For example, lines at 4 and 0 give
		/// 2.
		/// </summary>
		public float GetCenter() {
			return ( leftLine.position.z + rightLine.position.z ) / 2.0f;
		}
	}
}

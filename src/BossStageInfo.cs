/*
 * Drives the pre-race popup for a boss stage. Each time the object is enabled, it reads the
 * selected map pin as the stage number, picks the boss tier and avatars, and fills the speech
 * cloud. It then activates one of three popups, depending on whether the stage already has a best
 * score and whether the player's active car meets the stage's suggested car. OnDisable hides all
 * three again, so every opening starts from the same state. Race copies the stage's tuning values
 * from TracksData into Global statics and starts the game, while GoToGarage hands the required car
 * to the menu instead.
 */
using UnityEngine;

/// <summary>
/// Boss stage info.
/// </summary>
public class BossStageInfo : MonoBehaviour
{
	public SpriteRenderer[] bossScreen;
	public GameObject HaveCarPopup;
	public GameObject NoCarPopup;
	public GameObject CompletedPopup;
	/// <summary>
	/// Each mesh in cloudText, description and btnText receives the same string from its setter, so
	/// one text can appear on several meshes.
	/// </summary>
	public TextMesh[] cloudText;
	public TextMesh[] description;
	public TextMesh[] btnText;
	
	public SpriteRenderer[] bossAvatar;
	
	/// <summary>
	/// Index of the stage, taken from the active map pin. It indexes TracksData stages and,
	/// multiplied by three, the saved best-score slots.
	/// </summary>
	private int stageNr;
	/// <summary>
	/// Boss tier, with 15 stages per tier, used to pick the avatar sprites.
	/// </summary>
	private int tierNr;
	
	/// <summary>
	/// Index of the player's selected car, compared against suggestedCar.
	/// </summary>
	private int activeCar;
	private CarInfo[] carsInfo;
	/// <summary>
	/// Zero-based index of the car the stage requires, one less than the value stored in the stage
	/// data.
	/// </summary>
	private int suggestedCar;
	
	void Start ()
	{
	}
	
	/// <summary>
	/// Runs on every activation, so the popup state is rebuilt from saved data each time it is
	/// shown rather than once in Start.
	/// </summary>
	void OnEnable ()
	{
		SwrveEvents.instance.SendEvent("navigation.anyrace.pre_race_popup.enter");
		// Holds one entry for every car in CarsData.instance.cars, so carsInfo[suggestedCar]
		// is valid for any car index.
		carsInfo = new CarInfo[CarsData.instance.cars.Length];
		for (int i = 0; i < carsInfo.Length; i++) {
			carsInfo[i] = CarInfo.Load(CarsData.instance.cars[i]);
		}
		
		MenuController2.instance.ShowUpperBelt(false);
		stageNr = MainMap.instance.activePin;
		// Integer tier from the stage number: stages 0 to 14 give tier 0, and stage 31 gives 31/15
		// = 2.07, floored to 2.
		tierNr = Mathf.FloorToInt(stageNr/15f);
		
		SetBossAvatar(tierNr);
		
		// The stage data counts cars from one; subtracting one gives the index into CarsData and
		// carsInfo, so a stored 3 points at cars[2].
		suggestedCar = TracksData.instance.stage[stageNr].suggestedCar-1;
		
		SetCloudText();
		
		// Best scores are kept in three slots per stage, and only the first is checked here: stage
		// 4 reads slot 12. Any positive value counts as completed and skips the car checks.
		if (PrefsManager.prefsContainer.bestScore[(stageNr*3)] > 0)
		{
			CompletedPopup.SetActive(true);
			SetDescriptionText("Road Challenge completed");
		}
		else
		{
			// Readiness is decided by index order: an active car whose index is equal to or higher
			// than suggestedCar passes. This treats a later position in CarsData as at least as
			// good, which matches the "(or better)" wording.
			activeCar = PrefsManager.prefsContainer.activeCarNr;
			// Mam juz odpowiedniego sajta
			if (activeCar >= suggestedCar)
			{
				HaveCarPopup.SetActive(true);	
				SetDescriptionText("You are ready to go!");
				SwrveEvents.instance.SendEvent("navigation.boss.pre_race_popup.enter", "ownCar", "owned_and_selected");
			}
			// Nie mam sajta
			else
			{
				NoCarPopup.SetActive(true);
				
				// The markup around the car name is passed to the TextMesh as is.
				SetDescriptionText("Car: <<<color=#ffa400ff>"+CarsData.instance.cars[suggestedCar].garageName+" (or better) is required</color>>>\nto race in this Road Challenge!");
				
				// The button label depends on whether the required car is already available to the
				// player: if so it asks them to change car, otherwise to buy it.
				if (carsInfo[suggestedCar].available)
				{
					SetButtonText ("CHANGE CAR!");
					SwrveEvents.instance.SendEvent("navigation.boss.pre_race_popup.enter", "ownCar", "owned_but_not_selected");
				}
				else
				{
					SetButtonText ("BUY CAR!");
					SwrveEvents.instance.SendEvent("navigation.boss.pre_race_popup.enter", "ownCar", "dont_own");
				}
			}
		}
	}
	
	void OnDisable ()
	{
		SwrveEvents.instance.SendEvent("navigation.anyrace.pre_race_popup.cancel");
		// The cancel event for the open popup has to be sent before the popups are deactivated
		// below, because activeSelf is what tells which one was open.
		if (HaveCarPopup.activeSelf)
			SwrveEvents.instance.SendEvent("navigation.boss.pre_race_popup.own_car.cancel");
		else if (NoCarPopup.activeSelf)
			SwrveEvents.instance.SendEvent("navigation.boss.pre_race_popup.dont_own_car.cancel");
		
		// Hiding all three here lets OnEnable activate only the one it chooses next time.
		HaveCarPopup.SetActive(false);
		NoCarPopup.SetActive(false);
		CompletedPopup.SetActive(false);
	}
	
	public void GoToGarage ()
	{
		SwrveEvents.instance.SendEvent("navigation.boss.pre_race_popup.dont_own_car.garage");
		// Recomputes the same zero-based index as suggestedCar so the garage can point at the
		// required car.
		MenuController2.instance.recommendetCar = TracksData.instance.stage[stageNr].suggestedCar-1;
		MenuController2.instance.ShowGarageFromBelt();
	}
	
	public void SetCloudText()
	{
		string text = string.Empty;
		
		// Only the first requirement listed for the stage decides the boss's line.
		TracksData.scoreReq scoreReq = TracksData.instance.stage[stageNr].scoreToBeatReq[0];
		int scoreToBeat = TracksData.instance.stage[stageNr].scoreToBeat[0];
		
		// A requirement with no matching case leaves the text empty, which then clears every cloud
		// mesh.
		switch (scoreReq)
		{
			case TracksData.scoreReq.distance:
				text = "\nYou think you can beat me?!\n"+
					   "Let’s check who can achieve\n"+
					   "greater <<<color=RED>distance</color>>>!";
				break;
			case TracksData.scoreReq.maxCombo:
				text = "\nWanna try your luck?\n"+
					   "Achieve better\n"+
					   "<<<color=RED>combo</color>>> than me!";
				break;
			case TracksData.scoreReq.nearMiss:
				text = "\nYou wanna beat me?\n"+
					   "Try to make more\n"+
					   "<<<color=RED>near misses</color>>> than me!";
				break;
			case TracksData.scoreReq.points:
				text = "\nYou wanna beat me?\n"+
					   "Try to score\n"+
					   "more <<<color=RED>points</color>>> than me!";
				break;	
			case TracksData.scoreReq.stars:
				text = "\nERROR ?";
				break;	
		}
		
		for (int i = 0; i < cloudText.Length; i++)
			cloudText[i].text = text;
	}
	
	/// <summary>
	/// Writes one string to every description mesh; an empty array leaves nothing changed.
	/// </summary>
	public void SetDescriptionText(string currentText)
	{
		for (int i = 0; i < description.Length; i++)
		{
			description[i].text = currentText;
		}
	}
	
	/// <summary>
	/// Works like SetDescriptionText, but for the button labels set in the no-car branch of
	/// OnEnable.
	/// </summary>
	public void SetButtonText(string currentText)
	{
		for (int i = 0; i < btnText.Length; i++)
		{
			btnText[i].text = currentText;
		}
	}
	
	/// <summary>
	/// tier indexes MenuController2's boss avatar arrays, so they need at least tier + 1 entries.
	/// Besides the popup sprites, it stores small boss and player avatars in SpritesContainer; the
	/// player's avatar comes from the saved avatar index.
	/// </summary>
	public void SetBossAvatar(int tier)
	{
		for (int i = 0; i < bossAvatar.Length; i++)
		{
			bossAvatar[i].sprite = MenuController2.instance.bossAvatar[tier];
		}
		
		SpritesContainer.instance.bossAvatar = MenuController2.instance.bossSmallAvatar[tier];
		SpritesContainer.instance.playerAvatar = MenuController2.instance.playerSmallAvatar[PrefsManager.prefsContainer.avatar];
	}
	
	public void Race()
	{
		// Asks for notification permission once the session has three or more games played; the
		// flag keeps it from being asked again while it stays set.
		if (PrefsManager.prefsContainer.gamesPlayedSession >= 3 && !Global.notificationRequestShowed)
		{
			Global.notificationRequestShowed = true;
			Notifications.NotificationsRegister();
		}
		
		SwrveEvents.instance.SendEvent("navigation.anyrace.pre_race_popup.race");
		SwrveEvents.instance.SendEvent("navigation.boss.pre_race_popup.own_car.race");
		
		Global.SceneType sceneType;
		// Map numbers 1 to 7 each select a scene; any other value, including 0, falls back to
		// postapoDay.
		int mapNr = TracksData.instance.stage[stageNr].mapNr;
		
		if (mapNr == 1) {
			sceneType = Global.SceneType.postapoDay;
		} else if (mapNr == 2) {
			sceneType = Global.SceneType.snow;
		} else if (mapNr == 3) {
			sceneType = Global.SceneType.snowNight;
		} else if (mapNr == 4) {
			sceneType = Global.SceneType.postapoNight;
		} else if (mapNr == 5) {
			sceneType = Global.SceneType.desert;
		} else if (mapNr == 6) {
			sceneType = Global.SceneType.tokyo;
		} else if (mapNr == 7) {
			sceneType = Global.SceneType.lasVegas;
		} else {
			sceneType = Global.SceneType.postapoDay;
		}
		
		// Every stage value is copied into Global statics before StartGame, so they are in place
		// when it runs; currentMode holds the stage index.
		Global.playModeType = TracksData.instance.stage[stageNr].mode;
		Global.currentMode = stageNr;
		Global.sceneType = sceneType;
		Global.stageBonus = TracksData.instance.stage[stageNr].multiplier;
		// The three scores to beat come from slots 0 to 2, so each stage's scoreToBeat needs at
		// least three entries.
		Global.scoreToBeat = TracksData.instance.stage[stageNr].scoreToBeat[0];
		Global.scoreToBeat2 = TracksData.instance.stage[stageNr].scoreToBeat[1];
		Global.scoreToBeat3 = TracksData.instance.stage[stageNr].scoreToBeat[2];
		
		Global.trafficCarLimit = TracksData.instance.stage[stageNr].trafficCarLimit;
		Global.trafficCarLimitMax = TracksData.instance.stage[stageNr].trafficCarLimitMax;
		Global.roadWorkSideMin = TracksData.instance.stage[stageNr].roadWorkSideMin;
		Global.roadWorkSideMax = TracksData.instance.stage[stageNr].roadWorkSideMax;
		
		Global.roadWorksChance = TracksData.instance.stage[stageNr].roadWorksChance;
		
		Global.minStarsInGroup = TracksData.instance.stage[stageNr].minStarsInGroup;
		Global.maxStarsInGroup = TracksData.instance.stage[stageNr].maxStarsInGroup;
		Global.timeToCar = TracksData.instance.stage[stageNr].timeToCar;
		Global.minAddCarSpawnDistance = TracksData.instance.stage[stageNr].minAddCarSpawnDistance;
		Global.maxAddCarSpawnDistance = TracksData.instance.stage[stageNr].maxAddCarSpawnDistance;
		Global.trafficCarsSpeedModMin = TracksData.instance.stage[stageNr].trafficCarsSpeedModMin;
		Global.trafficCarsSpeedModMax = TracksData.instance.stage[stageNr].trafficCarsSpeedModMax;
		Global.oldRoadWorksChance = TracksData.instance.stage[stageNr].oldRoadWorksChance;
		Global.oneLaneBlockLongChance = TracksData.instance.stage[stageNr].oneLaneBlockLongChance;
		Global.oneLaneBlockLongMidChance = TracksData.instance.stage[stageNr].oneLaneBlockLongMidChance;
		Global.oneLaneBlockShortChance = TracksData.instance.stage[stageNr].oneLaneBlockShortChance;
		Global.twoLanesChance = TracksData.instance.stage[stageNr].twoLanesChance;
		Global.twoLanesSChance = TracksData.instance.stage[stageNr].twoLanesSChance;
		Global.twoLanesShortChance = TracksData.instance.stage[stageNr].twoLanesShortChance;
		Global.policeTrapChance = TracksData.instance.stage[stageNr].policeTrapChance;
		Global.policeTrapLongChance = TracksData.instance.stage[stageNr].policeTrapLongChance;
		Global.policeTrapSameLaneChance = TracksData.instance.stage[stageNr].policeTrapSameLaneChance;
		Global.roadWorkSideChance = TracksData.instance.stage[stageNr].roadWorkSideChance;
		Global.policeChaseSpikesChance = TracksData.instance.stage[stageNr].policeChaseSpikesChance;
		Global.policeRoadWorksChance = TracksData.instance.stage[stageNr].policeRoadWorksChance;
		Global.policeOilChance = TracksData.instance.stage[stageNr].policeOilChance;
		Global.policeCarOnPlayersTrackChance = TracksData.instance.stage[stageNr].policeCarOnPlayersTrackChance;
		Global.policeRoadWorkSideMin = TracksData.instance.stage[stageNr].policeRoadWorkSideMin;
		Global.policeRoadWorkSideMax = TracksData.instance.stage[stageNr].policeRoadWorkSideMax;
		Global.policeOldRoadWorkChance = TracksData.instance.stage[stageNr].policeOldRoadWorkChance;
		Global.policeOneLaneBlockLongChance = TracksData.instance.stage[stageNr].policeOneLaneBlockLongChance;
		Global.policeOneLaneBlockLongMidChance = TracksData.instance.stage[stageNr].policeOneLaneBlockLongMidChance;
		Global.policeOneLaneBlockLongChace = TracksData.instance.stage[stageNr].policeOneLaneBlockLongChace;
		Global.policeOneLaneBlockShortChance = TracksData.instance.stage[stageNr].policeOneLaneBlockShortChance;
		Global.policeTwoLanesChance = TracksData.instance.stage[stageNr].policeTwoLanesChance;
		Global.policeTwoLanesSChance = TracksData.instance.stage[stageNr].policeTwoLanesSChance;
		Global.policeTwoLanesShortChance = TracksData.instance.stage[stageNr].policeTwoLanesShortChance;
		Global.oilChance = TracksData.instance.stage[stageNr].oilChance;
		Global.policeTrafficLimit = TracksData.instance.stage[stageNr].policeTrafficLimit;
		Global.timeToNewCar = TracksData.instance.stage[stageNr].timeToNewCar;
		Global.rayDistance = TracksData.instance.stage[stageNr].rayDistance;
		Global.spawnType = TracksData.instance.stage[stageNr].spawnType;
		Global.startChance = TracksData.instance.stage[stageNr].startChance;
		Global.timeToChangeInterval = TracksData.instance.stage[stageNr].timeToChange;
		Global.minChance = TracksData.instance.stage[stageNr].minChance;
		Global.maxChance = TracksData.instance.stage[stageNr].maxChance;
		Global.timeChange = TracksData.instance.stage[stageNr].timeChange;
		Global.changeChance = TracksData.instance.stage[stageNr].changeChance;
		Global.coin2Chance = TracksData.instance.stage[stageNr].coin2Chance;
		Global.coin2FrontChance = TracksData.instance.stage[stageNr].coin2FrontChance;
		Global.coin2BackDif = TracksData.instance.stage[stageNr].coin2BackDif;
		Global.coin2FrontDif = TracksData.instance.stage[stageNr].coin2FrontDif;
		Global.coin2Limit = TracksData.instance.stage[stageNr].coin2Limit;
		Global.coin2DoubleChance = TracksData.instance.stage[stageNr].coin2DoubleChance;
		Global.coin3Chance = TracksData.instance.stage[stageNr].coin3Chance;
		Global.coin3Limit = TracksData.instance.stage[stageNr].coin3Limit;
		// finderMode is forced off for boss races instead of being read from the stage.
		Global.finderMode = false;
		Global.coin4Chance = TracksData.instance.stage[stageNr].coin4Chance;
		Global.coin4Distance = TracksData.instance.stage[stageNr].coin4Distance;
		Global.coin4FarTrackChance = TracksData.instance.stage[stageNr].coin4FarTrackChance;
		Global.radarChance = TracksData.instance.stage[stageNr].radarChance;
		Global.radarLimit = TracksData.instance.stage[stageNr].radarLimit;
		Global.farRadarSpeed = TracksData.instance.stage[stageNr].farRadarSpeed;
		Global.farRadarSpeed2 = TracksData.instance.stage[stageNr].farRadarSpeed2;
		Global.policeStartSpeed = TracksData.instance.stage[stageNr].policeStartSpeed;
		Global.policeEscapeSpeed = TracksData.instance.stage[stageNr].policeEscapeSpeed;
		Global.policeEscapeOn = TracksData.instance.stage[stageNr].policeEscapeOn;
		Global.policeCatchOn = TracksData.instance.stage[stageNr].policeCatchOn;
		Global.policeMaxTime = TracksData.instance.stage[stageNr].policeMaxTime;
		Global.escapeModifier = TracksData.instance.stage[stageNr].escapeModifier;
		Global.wordSize = TracksData.instance.stage[stageNr].wordSize;
		
		// isBoss is set just before StartGame, marking this race as a boss race.
		Global.isBoss = true;
		Global.StartGame();			
	}
}

/*
 * Fills the pre-race popup from stage data and saved progress, then hands the chosen race to
 * Global and starts it. OnEnable decides between a normal and a daily race from MainMap.isBonus
 * and stores the matching stage index. SetStageInfo or SetDailyInfo then writes each label array
 * and the track sprite. Race is the exit path: a normal race first has its stage tuning copied
 * into Global by CopyStage, while a daily race only records the attempt in prefs. racing is set
 * before Global.StartGame so that OnDisable does not report a cancel.
 */
using UnityEngine;
using System;

/// <summary>
/// Pre-race popup of normal and daily races (MenuController2.stageInfo). A normal stage is the
/// selected pin, MainMap.activePin with MainMap.isBonus false; a daily race has already been copied
/// into Global by DailyRaceController, which sets isBonus. Race starts it.
/// </summary>
public class StageInfo : MonoBehaviour
{
	/// <summary>
	/// Each label is an array, and SetText writes the same string into every TextMesh in it.
	/// </summary>
	public TextMesh[] stageText;
	public TextMesh[] modeText;
	// One per star slot; a daily race uses only the first.
	public TextMesh[] goalText;
	/// <summary>
	/// Entry i matches goal i and saved slot stageNr * 3 + i, so more than three entries would read
	/// the next stage's slots.
	/// </summary>
	public GameObject[] goalStar;
	public TextMesh[] bestScoreText;
	public TextMesh[] rewardText;
	public SpriteRenderer[] trackScreen;

	/// <summary>
	/// isDaily and stageNr are fixed in OnEnable and read again by Race. A change to
	/// MainMap.isBonus while the popup is open is not picked up.
	/// </summary>
	private bool isDaily;
	private int stageNr;
	/// <summary>
	/// Cleared on every enable, so a popup reopened after a race can report a cancel again.
	/// </summary>
	private bool racing;

	void OnEnable ()
	{
		SwrveEvents.instance.SendEvent("navigation.anyrace.pre_race_popup.enter");
		MenuController2.instance.ShowUpperBelt(false);

		racing = false;
		isDaily = MainMap.instance.isBonus;

		if (isDaily)
		{
			// Here the value indexes DailyRaceData.stage, not TracksData.
			stageNr = (int)Global.currentMode;
			SetDailyInfo();
		}
		else
		{
			// The pin index is 0-based, so pin 0 is shown as "RACE 1".
			stageNr = MainMap.instance.activePin;
			SetStageInfo();
		}
	}

	void OnDisable ()
	{
		// Leaving for the race is not a cancel.
		if (!racing && SwrveEvents.instance != null)
		{
			// Unlike the call in OnEnable, this one checks for a missing instance first.
			SwrveEvents.instance.SendEvent("navigation.anyrace.pre_race_popup.cancel");
		}
	}

	/// <summary>
	/// Three goals of the stage with the stars already won, the best score and the stage bonus.
	/// </summary>
	private void SetStageInfo ()
	{
		// A stageNr past the end of the stage list throws here, before any text is set.
		TracksData.StageData stage = TracksData.instance.stage[stageNr];

		SetText(stageText, "RACE " + (stageNr + 1));
		SetText(modeText, stage.mode == Global.PlayModeType.twoWay ? "TWO WAY" : "ONE WAY");

		for (int i = 0; i < goalText.Length; i++)
		{
			// goalText must not be longer than the stage's scoreToBeatReq and scoreToBeat arrays.
			goalText[i].text = GoalText(stage.scoreToBeatReq[i], stage.scoreToBeat[i]);
		}
		// A star is won when it was saved, or when the best result for that goal meets a positive
		// target, as the map pins count it.
		for (int i = 0; i < goalStar.Length; i++)
		{
			// The saved arrays hold three slots per stage: for stage 2 the goals use slots 6, 7
			// and 8.
			int best = PrefsManager.prefsContainer.bestScore[stageNr * 3 + i];
			// Example: target 5000 with best 5200 lights the star even if the saved star slot is
			// 0. A target of 0 or less can only be lit by a saved star.
			bool won = PrefsManager.prefsContainer.star[stageNr * 3 + i] != 0 || (stage.scoreToBeat[i] > 0 && best >= stage.scoreToBeat[i]);
			goalStar[i].SetActive(won);
		}

		// best is indexed by stage alone, unlike the per-goal bestScore slots above.
		SetText(bestScoreText, Global.NumbersDivider(PrefsManager.prefsContainer.best[stageNr]));
		// A multiplier of 2 is shown as "x2".
		SetText(rewardText, "x" + stage.multiplier);
		SetTrackScreen(stage.mapNr);
	}

	/// <summary>
	/// The one goal of today's daily race and its gold reward.
	/// </summary>
	private void SetDailyInfo ()
	{
		DailyRaceData.StageData stage = DailyRaceData.instance.stage[stageNr];

		SetText(stageText, "DAILY RACE");
		SetText(modeText, "DAILY QUEST");

		for (int i = 0; i < goalText.Length; i++)
		{
			// The other slots are blanked so text from a normal stage shown earlier does not stay.
			goalText[i].text = i == 0 ? DailyGoalText(stage.scoreToBeatReq, stage.scoreToBeat) : string.Empty;
		}
		for (int i = 0; i < goalStar.Length; i++)
		{
			goalStar[i].SetActive(false);
		}

		// Blanked because a daily race has no best score to show.
		SetText(bestScoreText, string.Empty);
		// The gold reward gets a plus sign, for example "+" followed by the formatted amount.
		SetText(rewardText, "+" + Global.NumbersDivider(stage.reward));
		SetTrackScreen(stage.mapNr);
	}

	private string GoalText (TracksData.scoreReq req, int value)
	{
		switch (req)
		{
		case TracksData.scoreReq.distance:
			return "Drive for " + Global.NumbersDivider(value) + " meters or more!";
		case TracksData.scoreReq.maxCombo:
			return "Achieve " + Global.NumbersDivider(value) + " combo or bigger!";
		case TracksData.scoreReq.nearMiss:
			return "Make " + Global.NumbersDivider(value) + " near misses or more!";
		case TracksData.scoreReq.stars:
			// For this goal the value is the length of the word to form.
			return "Form a " + Global.NumbersDivider(value) + "-letter word!";
		case TracksData.scoreReq.gears:
			return "Collect " + Global.NumbersDivider(value) + " gears!";
		case TracksData.scoreReq.tbulls:
			return "Collect " + Global.NumbersDivider(value) + " ObraTia logos!";
		default:
			return "Score " + Global.NumbersDivider(value) + " points or more!";
		}
	}

	/// <summary>
	/// Each daily goal kind is mapped to the TracksData kind of the same name, so both race types
	/// share one wording. Any other value falls through to the points text.
	/// </summary>
	private string DailyGoalText (DailyRaceData.scoreReq req, int value)
	{
		switch (req)
		{
		case DailyRaceData.scoreReq.distance:
			return GoalText(TracksData.scoreReq.distance, value);
		case DailyRaceData.scoreReq.maxCombo:
			return GoalText(TracksData.scoreReq.maxCombo, value);
		case DailyRaceData.scoreReq.nearMiss:
			return GoalText(TracksData.scoreReq.nearMiss, value);
		case DailyRaceData.scoreReq.stars:
			return GoalText(TracksData.scoreReq.stars, value);
		default:
			return GoalText(TracksData.scoreReq.points, value);
		}
	}

	// mapNr is 1-based.
	private void SetTrackScreen (int mapNr)
	{
		for (int i = 0; i < trackScreen.Length; i++)
			trackScreen[i].sprite = MainMap.instance.trackSprite[mapNr - 1];
	}

	private void SetText (TextMesh[] texts, string text)
	{
		for (int i = 0; i < texts.Length; i++)
			texts[i].text = text;
	}

	public void Race ()
	{
		// Asks for notification permission at most once per run, after three games this session.
		if (PrefsManager.prefsContainer.gamesPlayedSession >= 3 && !Global.notificationRequestShowed)
		{
			// The flag lives in Global and is not saved, so a new run can ask again.
			Global.notificationRequestShowed = true;
			// This runs before the race events are sent and before either race path.
			Notifications.NotificationsRegister();
		}

		SwrveEvents.instance.SendEvent("navigation.anyrace.pre_race_popup.race");

		if (isDaily)
		{
			SwrveEvents.instance.SendEvent("navigation.daily_race.pre_race_popup.race");
			// Starts today's attempt: DailyRaceController counts the retry time from lastDaily and
			// shows COMPLETED once the result sets dailyCompleted.
			PrefsManager.prefsContainer.lastDaily = DateTime.Now.ToString();
			// Cleared and saved before the race, so an attempt that is left unfinished is stored
			// as not completed.
			PrefsManager.prefsContainer.dailyCompleted = 0;
			PrefsManager.instance.SavePrefs();
		}
		else
		{
			SwrveEvents.instance.SendEvent("navigation.normal_race.pre_race_popup.race");
			// This runs before Global.StartGame, so Global already holds this stage's values when
			// the game starts.
			CopyStage(stageNr);
		}

		// Set before StartGame, so if starting the game disables the popup, OnDisable skips the
		// cancel event.
		racing = true;
		Global.StartGame();
	}

	/// <summary>
	/// Copies the stage into Global as BossStageInfo.Race does, for a normal (not boss) race.
	/// </summary>
	private void CopyStage (int stageNr)
	{
		TracksData.StageData stage = TracksData.instance.stage[stageNr];

		Global.SceneType sceneType;
		// Example: mapNr 6 gives tokyo, while 0 or 8 both fall back to postapoDay.
		int mapNr = stage.mapNr;

		// Maps 1–7 pick a scene. Any other number falls back to the same scene as map 1.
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

		Global.playModeType = stage.mode;
		// The stage index goes into the same field that OnEnable reads as the daily stage number.
		Global.currentMode = stageNr;
		Global.sceneType = sceneType;
		Global.stageBonus = stage.multiplier;
		// The stage's scoreToBeat array needs at least three entries, one for each goal.
		Global.scoreToBeat = stage.scoreToBeat[0];
		Global.scoreToBeat2 = stage.scoreToBeat[1];
		Global.scoreToBeat3 = stage.scoreToBeat[2];

		Global.trafficCarLimit = stage.trafficCarLimit;
		Global.trafficCarLimitMax = stage.trafficCarLimitMax;
		Global.roadWorkSideMin = stage.roadWorkSideMin;
		Global.roadWorkSideMax = stage.roadWorkSideMax;

		Global.roadWorksChance = stage.roadWorksChance;

		Global.minStarsInGroup = stage.minStarsInGroup;
		Global.maxStarsInGroup = stage.maxStarsInGroup;
		Global.timeToCar = stage.timeToCar;
		Global.minAddCarSpawnDistance = stage.minAddCarSpawnDistance;
		Global.maxAddCarSpawnDistance = stage.maxAddCarSpawnDistance;
		Global.trafficCarsSpeedModMin = stage.trafficCarsSpeedModMin;
		Global.trafficCarsSpeedModMax = stage.trafficCarsSpeedModMax;
		Global.oldRoadWorksChance = stage.oldRoadWorksChance;
		Global.oneLaneBlockLongChance = stage.oneLaneBlockLongChance;
		Global.oneLaneBlockLongMidChance = stage.oneLaneBlockLongMidChance;
		Global.oneLaneBlockShortChance = stage.oneLaneBlockShortChance;
		Global.twoLanesChance = stage.twoLanesChance;
		Global.twoLanesSChance = stage.twoLanesSChance;
		Global.twoLanesShortChance = stage.twoLanesShortChance;
		Global.policeTrapChance = stage.policeTrapChance;
		Global.policeTrapLongChance = stage.policeTrapLongChance;
		Global.policeTrapSameLaneChance = stage.policeTrapSameLaneChance;
		Global.roadWorkSideChance = stage.roadWorkSideChance;
		Global.policeChaseSpikesChance = stage.policeChaseSpikesChance;
		Global.policeRoadWorksChance = stage.policeRoadWorksChance;
		Global.policeOilChance = stage.policeOilChance;
		Global.policeCarOnPlayersTrackChance = stage.policeCarOnPlayersTrackChance;
		Global.policeRoadWorkSideMin = stage.policeRoadWorkSideMin;
		Global.policeRoadWorkSideMax = stage.policeRoadWorkSideMax;
		Global.policeOldRoadWorkChance = stage.policeOldRoadWorkChance;
		Global.policeOneLaneBlockLongChance = stage.policeOneLaneBlockLongChance;
		Global.policeOneLaneBlockLongMidChance = stage.policeOneLaneBlockLongMidChance;
		Global.policeOneLaneBlockLongChace = stage.policeOneLaneBlockLongChace;
		Global.policeOneLaneBlockShortChance = stage.policeOneLaneBlockShortChance;
		Global.policeTwoLanesChance = stage.policeTwoLanesChance;
		Global.policeTwoLanesSChance = stage.policeTwoLanesSChance;
		Global.policeTwoLanesShortChance = stage.policeTwoLanesShortChance;
		Global.oilChance = stage.oilChance;
		Global.policeTrafficLimit = stage.policeTrafficLimit;
		Global.timeToNewCar = stage.timeToNewCar;
		Global.rayDistance = stage.rayDistance;
		Global.spawnType = stage.spawnType;
		Global.startChance = stage.startChance;
		Global.timeToChangeInterval = stage.timeToChange;
		Global.minChance = stage.minChance;
		Global.maxChance = stage.maxChance;
		Global.timeChange = stage.timeChange;
		Global.changeChance = stage.changeChance;
		Global.coin2Chance = stage.coin2Chance;
		Global.coin2FrontChance = stage.coin2FrontChance;
		Global.coin2BackDif = stage.coin2BackDif;
		Global.coin2FrontDif = stage.coin2FrontDif;
		Global.coin2Limit = stage.coin2Limit;
		Global.coin2DoubleChance = stage.coin2DoubleChance;
		Global.coin3Chance = stage.coin3Chance;
		Global.coin3Limit = stage.coin3Limit;
		// Always off for a normal race, whatever the stage data holds.
		Global.finderMode = false;
		Global.coin4Chance = stage.coin4Chance;
		Global.coin4Distance = stage.coin4Distance;
		Global.coin4FarTrackChance = stage.coin4FarTrackChance;
		// Which pickup the word goal collects: letters, gears or logos.
		Global.coin4Type = stage.coin4Type;
		Global.radarChance = stage.radarChance;
		Global.radarLimit = stage.radarLimit;
		Global.farRadarSpeed = stage.farRadarSpeed;
		Global.farRadarSpeed2 = stage.farRadarSpeed2;
		Global.policeStartSpeed = stage.policeStartSpeed;
		Global.policeEscapeSpeed = stage.policeEscapeSpeed;
		Global.policeEscapeOn = stage.policeEscapeOn;
		Global.policeCatchOn = stage.policeCatchOn;
		Global.policeMaxTime = stage.policeMaxTime;
		Global.escapeModifier = stage.escapeModifier;
		Global.wordSize = stage.wordSize;

		// Global fields are static, so a boss race run earlier would otherwise leave this flag
		// set.
		Global.isBoss = false;
	}
}

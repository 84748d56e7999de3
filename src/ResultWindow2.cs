/*
 * Builds the end-of-race results screen and settles the race's outcome. Start reads the counters
 * left by GameController and OverTake and works out cash and score. It credits the player, updates
 * saved totals, reports analytics and achievements, fills the result texts, calls CheckCups to
 * judge star or daily targets, and writes one tab-separated log line to a file. Fields such as
 * money, score, overTaked, animDelay and dailyCompleted are shared between Start, CheckCups and
 * the button handlers. They must be set in that order, because CheckCups and the handlers read
 * values that Start has already computed.
 */
using UnityEngine;

using System;
using System.IO;

/// <summary>
/// Results screen component: one per scene, reached through the static instance; its public
/// references are assigned in the scene.
/// </summary>
public class ResultWindow2 : MonoBehaviour
{

	/// <summary>
	/// Singleton handle, set in Start and cleared in OnDestroy; DailyCompleted and CollectStar run
	/// on this object.
	/// </summary>
	public static ResultWindow2 instance;
	
	/// <summary>
	/// Plays the star-earned animation; called with a star index and the current animDelay so
	/// successive stars appear one after another.
	/// </summary>
	public SummaryStar summaryStar;
	/// <summary>
	/// Indexed by star number 0 to 2 in the stage branch and by 0 or 1 in the daily and boss
	/// branches; each sprite is tinted with the tier colour, and its alpha is forced to 1 when the
	/// star is already owned.
	/// </summary>
	public SpriteRenderer[] starSprite;
	/// <summary>
	/// Check marks per star; the stage branch shrinks an owned star's mark to 0.4 scale.
	/// </summary>
	public GameObject[] check;
	/// <summary>
	/// Text per star describing its requirement, filled from the stage or daily target in
	/// CheckCups.
	/// </summary>
	public TextMesh[] condition;
	
	/// <summary>
	/// Each stat row below uses index 0 for the raw measured amount and index 1 for the points or
	/// cash it was worth after the multiplier.
	/// </summary>
	public TextMesh[] nearMissCombo;
	public TextMesh[] over100Distance;	
	public TextMesh[] wrongWayDistance;
	public TextMesh[] coins;
	public TextMesh[] maxSpeedDistance;
	public TextMesh[] nearMisses;
	public TextMesh[] overallDistance;
	public TextMesh[] policeChaseBonus;
	public TextMesh[] raceFinishBonus;
	
	/// <summary>
	/// Show a "+ N %" bonus when the level and modifier bonuses add up to more than zero, and stay
	/// empty otherwise; the percentage texts copy them.
	/// </summary>
	public TextMesh scoreMultiplier;
	public TextMesh rewardMultiplier;
	public TextMesh scorePercentage;
	public TextMesh rewardPercentage;
	
	/// <summary>
	/// Score and reward labels are filled in the same loop, which runs to scoreText.Length, so
	/// reward needs at least as many entries.
	/// </summary>
	public TextMesh[] scoreText;
	
	public TextMesh[] reward;
	
	public TextMesh premium;
	
	/// <summary>
	/// Label shown when the cash has been doubled, whether by the stored doubleMoney purchase or by
	/// ShowDoubleCash.
	/// </summary>
	public GameObject doubledText;
	/// <summary>
	/// stageElements are shown for stage and boss races, and bonusElements for bonus (daily) races;
	/// the boss layout also hides the first two stage elements.
	/// </summary>
	public GameObject[] stageElements;
	public GameObject[] bonusElements;
	public TextMesh scoreTitle;
	
	public GameObject iconPremium;
	
	/// <summary>
	/// Offer panels for doubling cash; hidden at Start and slid in by CheckCups only when
	/// doubleMoney is 0 and the network is reachable.
	/// </summary>
	public GameObject purchaseWindow;
	public GameObject videoWindow;
	public TextMesh purchasePrice;
	
	public SpriteRenderer pointsIcon;
	public Sprite premiumSprite;
	
	public GameObject standardRace;
	public GameObject bossRace;
	
	/// <summary>
	/// Pair of restart buttons toggled by the boss branch of CheckCups: the active one after a boss
	/// loss, the inactive one after a new star.
	/// </summary>
	public GameObject restartBtnActive;
	public GameObject restartBtnUnactive;
	
	/// <summary>
	/// Cash earned this race, after the multiplier and after doubling; moneyBasic and moneyVideo
	/// use the same formula on the ...Basic and ...Video counters and are used only for analytics.
	/// </summary>
	private int money;
	private int moneyBasic;
	private int moneyVideo;
	/// <summary>
	/// Near-miss counts copied from OverTake in Start, in the same three variants as money.
	/// </summary>
	private int overTaked;
	private int overTakedBasic;
	private int overTakedVideo;
	/// <summary>
	/// Star pickups copied from GameController; stars10 counts at ten each in the cash formula.
	/// </summary>
	private int stars;
	private int starsBasic;
	private int starsVideo;
	private int stars10;
	private int stars10Basic;
	private int stars10Video;
	/// <summary>
	/// Distance travelled this race truncated to an int; despite the name it comes from
	/// distanceTravelled.
	/// </summary>
	private int overallTime;
	private int score;
	
	/// <summary>
	/// True when cash should be doubled; Start doubles money once when it is set.
	/// </summary>
	private bool doubled = false;
	/// <summary>
	/// Set only by ShowDoubleCash; GoToGarage reads it to report the doubled amount.
	/// </summary>
	private bool videoDoubled = false;
	
	/// <summary>
	/// Starts at 1 and gets overallTime / 60 added in Start, rounded to one decimal place.
	/// </summary>
	private float overallTimeMultiplier = 1;
	/// <summary>
	/// Copied from Global.stageBonus; every cash and points factor below is (levelMultiplier - 1 +
	/// modifier).
	/// </summary>
	private float levelMultiplier = 1;
	
	/// <summary>
	/// True for bonus-mode races; it selects the daily branch in CheckCups and stops the best score
	/// from being saved.
	/// </summary>
	private bool bonus = false;
	/// <summary>
	/// Set by DailyCompleted during CheckCups, and then read by Start to decide whether
	/// scoreText[0] shows the daily reward or "0".
	/// </summary>
	private bool dailyCompleted = false;
	/// <summary>
	/// Counts the star conditions met this race; the boss branch sets it to 3 on a new star, and
	/// the ratio is sent as stars_ratio at the end of CheckCups.
	/// </summary>
	private int conditionCompleted = 0;
	private int raceNum;
	
	/// <summary>
	/// Delay before the next star animation; each awarded star adds 0.5, and the offer panels wait
	/// animDelay + 1 seconds.
	/// </summary>
	private float animDelay = 0.3f;

	/// <summary>
	/// Clears the singleton so stale references are not reached after the scene unloads, then
	/// destroys the attached components and the object.
	/// </summary>
	void OnDestroy ()
	{
		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}

	// Use this for initialization
	void Start ()
	{
		// Published first so DailyCompleted and CollectStar, called later in this method, act on
		// this window.
		instance = this;
		
		
		SoundManager.instance.ResetStarPitch();
		// Both offer panels start hidden; CheckCups may show them at its end.
		purchaseWindow.SetActive(false);
		videoWindow.SetActive(false);
		
		// Clears the one-shot tutorial flag and sends its finished event the first time a results
		// screen follows it.
		if (TutorialController.instance.lateRadarTutorial) {
			TutorialController.instance.lateRadarTutorial = false;
			SwrveEvents.instance.SendEvent("tutorial.gameplay.radar.finished");
		}
		
		// Any nonzero doubleMoney value counts as the doubling purchase.
		if (PrefsManager.prefsContainer.doubleMoney != 0) {
			doubled = true;
		}
		
		if (!doubled) {
			doubledText.SetActive(false);
		}
		
		// Bonus races show bonus elements and count toward the daily played total and the session
		// total, but not toward gamesPlayed.
		if (Global.playModeType == Global.PlayModeType.bonus) {
			bonus = true;
			for (int i=0; i<stageElements.Length; i++) {
				stageElements[i].SetActive(false);
			}
			for (int i=0; i<bonusElements.Length; i++) {
				bonusElements[i].SetActive(true);
			}
			iconPremium.SetActive(true);
			PrefsManager.prefsContainer.dailyPlayed++;
			
			PrefsManager.prefsContainer.gamesPlayedSession += 1;
		}
		else if (Global.isBoss) {
			bonus = false;
			for (int i=0; i<stageElements.Length; i++) {
				stageElements[i].SetActive(true);
			}
			for (int i=0; i<bonusElements.Length; i++) {
				bonusElements[i].SetActive(false);
			}
			stageElements[0].SetActive(false);
			stageElements[1].SetActive(false);
			iconPremium.SetActive(true);
			
			standardRace.SetActive(false);
			bossRace.SetActive(true);
			PrefsManager.prefsContainer.gamesPlayed += 1;
			PrefsManager.prefsContainer.gamesPlayedSession += 1;
		}
		else {
			bonus = false;
			for (int i=0; i<stageElements.Length; i++) {
				stageElements[i].SetActive(true);
			}
			for (int i=0; i<bonusElements.Length; i++) {
				bonusElements[i].SetActive(false);
			}
			iconPremium.SetActive(true);
			PrefsManager.prefsContainer.gamesPlayed += 1;
			PrefsManager.prefsContainer.gamesPlayedSession += 1;
		}
		
		// Lifetime race counter stored in PlayerPrefs; the incremented value also names the log
		// file written at the end of Start.
		raceNum = PlayerPrefs.GetInt("raceNum",0);
		raceNum++;
		PlayerPrefs.SetInt("raceNum",raceNum);
		UserProperties.instance.SendUserProperties("races_played",raceNum,true);
		
		// Snapshot of this race's counters; later code reads these fields rather than the live
		// controllers.
		overTaked = OverTake.instance.overTaked;
		overTakedBasic = OverTake.instance.overTakedBasic;
		overTakedVideo = OverTake.instance.overTakedVideo;
		
		stars = GameController.instance.stars;
		starsBasic = GameController.instance.starsBasic;
		starsVideo = GameController.instance.starsVideo;
		
		stars10 = GameController.instance.stars10;
		stars10Basic = GameController.instance.stars10Basic;
		stars10Video = GameController.instance.stars10Video;
		
		// Truncated toward zero, so 1234.9 becomes 1234.
		overallTime = (int)GameController.instance.distanceTravelled;		
		
		// Worked example: overallTime 100 gives 1 + 1.667 = 2.667. Times 10 is 26.67, which
		// Convert.ToInt32 rounds to 27, and dividing by 10 gives 2.7.
		overallTimeMultiplier += overallTime / 60f;
		overallTimeMultiplier = Convert.ToInt32(overallTimeMultiplier * 10) / 10f;
		
		// A stageBonus of 1 adds nothing, because every factor subtracts 1 from it before adding a
		// modifier.
		levelMultiplier = Global.stageBonus;
		
		int finishBonus = 0;
		int finishBonusBasic = 0;
		int finishBonusVideo = 0;
	
		// Shifts the last-ten history by one place, moving index i to i + 1 from 8 down to 0.
		// Going downward copies each value before it is overwritten. The value at index 9 is
		// dropped and index 0 is free for this race, so the array needs at least 10 entries.
		for (int i = 8; i >= 0; i--) {
			PrefsManager.prefsContainer.last10finished[(i + 1)] = PrefsManager.prefsContainer.last10finished[(i)];
		}
		
		// Running out of fuel (gasFinished) earns the finish cash and counts as a finished race:
		// gamesFinished for stage and boss races, dailyFinished for bonus races.
		if (GameController.instance.gasFinished) {
			finishBonus += GameParameters.instance.cashForFinish;
			
			if (Global.playModeType != Global.PlayModeType.bonus) {
				PrefsManager.prefsContainer.gamesFinished++;
			}
			else {
					PrefsManager.prefsContainer.dailyFinished++;
			}
			
			PrefsManager.prefsContainer.gamesFinishedSession++;
			PrefsManager.prefsContainer.last10finished[0] = 1;
			UserProperties.instance.SendUserProperties("last_race_finish",1, false);
		}
		else {
			PrefsManager.prefsContainer.last10finished[0] = 0;
			UserProperties.instance.SendUserProperties("last_race_finish",0, false);
		}
		
		// The Basic and Video finish bonuses follow their own flags, so they can differ from the
		// main one.
		if (GameController.instance.gasFinishedBasic) {
			finishBonusBasic += GameParameters.instance.cashForFinish;
		}
		
		if (GameController.instance.gasFinishedVideo) {
			finishBonusVideo += GameParameters.instance.cashForFinish;
		}
		
		// Finish rates are finished divided by played, taken after this race's played count was
		// already incremented above.
		if (Global.playModeType == Global.PlayModeType.bonus) {
			UserProperties.instance.SendUserProperties("daily_race_finish_rate",PrefsManager.prefsContainer.dailyFinished/Convert.ToSingle(PrefsManager.prefsContainer.dailyPlayed), false);
		}
		else {
			UserProperties.instance.SendUserProperties("race_finish_rate",PrefsManager.prefsContainer.gamesFinished/Convert.ToSingle(PrefsManager.prefsContainer.gamesPlayed), false);
			// Counts races per car; after its third race a car that is higher than the saved
			// highest car becomes the new highest, and the upgrade count is reported.
			PrefsManager.prefsContainer.carGames[PrefsManager.prefsContainer.activeCarNr]++;
			if (PrefsManager.prefsContainer.carGames[PrefsManager.prefsContainer.activeCarNr] >= 3) {
				if (PrefsManager.prefsContainer.activeCarNr > PrefsManager.prefsContainer.highestActiveCar) {
					PrefsManager.prefsContainer.highestActiveCar = PrefsManager.prefsContainer.activeCarNr;
					UserProperties.instance.SendUserProperties("current_car_upgrade_count",GameController.instance.speedUpgradeNum + GameController.instance.nitroUpgradeNum + GameController.instance.tankUpgradeNum,false);
					PrefsManager.instance.SavePrefs();
				}
			}
		}
		
		// Adds this race's boosts to a session total kept in PlayerPrefs and reports the new
		// total.
		PlayerPrefs.SetInt("boostsSessionUsed",PlayerPrefs.GetInt("boostsSessionUsed",0) + GameInterface.instance.boostsUsed);
		UserProperties.instance.SendUserProperties("nr_of_boosts_bought_session",PlayerPrefs.GetInt("boostsSessionUsed",0),false);
		
		// Session finish rate; gamesPlayedSession was incremented in every layout branch above, so
		// it is at least 1 here.
		UserProperties.instance.SendUserProperties("race_finish_rate_session",PrefsManager.prefsContainer.gamesFinishedSession/Convert.ToSingle(PrefsManager.prefsContainer.gamesPlayedSession),false);
		
		/*Steering enums:
			0, Steering.Type.tilt
			1, Steering.Type.buttons
			2, Steering.Type.pad
			Acceleration enums:
			0, Acceleration.Type.auto
			1, Acceleration.Type.manual
		*/
		
		if (PrefsManager.prefsContainer.steering == 0 && PrefsManager.prefsContainer.acceleration == 0) {
			UserProperties.instance.SendUserProperties("steerings","tilt_auto");
		}
		else if (PrefsManager.prefsContainer.steering == 1 && PrefsManager.prefsContainer.acceleration == 0) {
			UserProperties.instance.SendUserProperties("steerings","buttons_auto");
		}
		else if (PrefsManager.prefsContainer.steering == 0 && PrefsManager.prefsContainer.acceleration == 1) {
			UserProperties.instance.SendUserProperties("steerings","tilt");
		}
		else if (PrefsManager.prefsContainer.steering == 1 && PrefsManager.prefsContainer.acceleration == 1) {
			UserProperties.instance.SendUserProperties("steerings","buttons");
		}
		else if (PrefsManager.prefsContainer.steering == 2 && PrefsManager.prefsContainer.acceleration == 0) {
			UserProperties.instance.SendUserProperties("steerings","pad_auto");
		}
		else if (PrefsManager.prefsContainer.steering == 2 && PrefsManager.prefsContainer.acceleration == 1) {
			UserProperties.instance.SendUserProperties("steerings","pad");
		}
		
		// Steering and acceleration pairs outside the six listed cases send no steerings property;
		// sensitivity is sent after every race.
		UserProperties.instance.SendUserProperties("sensitivity",PrefsManager.prefsContainer.sensitivity,false);
		
		// While bossGrind is on, grind count and time are accumulated per lockStage: the stage
		// counters for stage and boss races, the daily ones for bonus races. totalTime is rounded
		// to whole units first.
		if (PrefsManager.prefsContainer.bossGrind && Global.playModeType != Global.PlayModeType.bonus) {
			UserProperties.instance.SendCarGrind("carX_grind_count",UserProperties.instance.car_grind_count[PrefsManager.prefsContainer.lockStage] + 1,PrefsManager.prefsContainer.lockStage);
			UserProperties.instance.SendCarGrind("carX_grind_time",UserProperties.instance.car_grind_time[PrefsManager.prefsContainer.lockStage] + Convert.ToInt32(GameController.instance.totalTime),PrefsManager.prefsContainer.lockStage);
			
			// An optimal value of -1 means not yet decided. It becomes 1 when both grindTier - 1
			// and the car's last tier entry minus 1 equal floor(currentMode / 15); for example,
			// mode 17 gives 1, so grindTier must be 2.
			if (UserProperties.instance.car_grind_optimal[PrefsManager.prefsContainer.lockStage] == -1) {
				if ((PrefsManager.prefsContainer.grindTier - 1) == Mathf.FloorToInt(Global.currentMode/15f)) { 
				if ((CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].tier.Length == 2 && (CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].tier[1] - 1 == Mathf.FloorToInt(Global.currentMode/15f))) ||
					(CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].tier.Length == 1 && (CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].tier[0] - 1 == Mathf.FloorToInt(Global.currentMode/15f)))) {
						UserProperties.instance.SendCarGrind("carX_grind_optimal",1,PrefsManager.prefsContainer.lockStage);
					}
				}
			}
			else if (UserProperties.instance.car_grind_optimal[PrefsManager.prefsContainer.lockStage] == 1) {
				// Once marked 1, the value drops back to 0 as soon as either the grind tier or the
				// car's tier stops matching the current mode's tier index.
				if ((PrefsManager.prefsContainer.grindTier - 1) != Mathf.FloorToInt(Global.currentMode/15f) ||
					((CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].tier.Length == 2 && (CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].tier[1] - 1 != Mathf.FloorToInt(Global.currentMode/15f))) ||
					(CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].tier.Length == 1 && (CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].tier[0] - 1 != Mathf.FloorToInt(Global.currentMode/15f)))) ) {
						UserProperties.instance.SendCarGrind("carX_grind_optimal",0,PrefsManager.prefsContainer.lockStage);
				}
			}
		}
		else if (PrefsManager.prefsContainer.bossGrind && Global.playModeType == Global.PlayModeType.bonus) {
			UserProperties.instance.SendCarGrind("carX_grind_daily_count",UserProperties.instance.car_grind_daily_count[PrefsManager.prefsContainer.lockStage] + 1,PrefsManager.prefsContainer.lockStage);
			UserProperties.instance.SendCarGrind("carX_grind_daily_time",UserProperties.instance.car_grind_daily_time[PrefsManager.prefsContainer.lockStage] + Convert.ToInt32(GameController.instance.totalTime),PrefsManager.prefsContainer.lockStage);
		}
		
		// The last-ten rate is sent only after ten races across stage and daily play, so every
		// slot of the history has been filled once.
		if (PrefsManager.prefsContainer.gamesPlayed+PrefsManager.prefsContainer.dailyPlayed >= 10) {
			int last10 = 0;
			for (int i = 0; i < 10; i++) {
				last10 += PrefsManager.prefsContainer.last10finished[i];
			}
			UserProperties.instance.SendUserProperties("race_finish_rate_last_10_race",last10/10f,false);
		}
		
		
		// Cash is the sum of each stat times its price, plus the finish bonus, times
		// (levelMultiplier - 1 + cashModifier). Each term is rounded on its own first. For
		// example, a sum of 500 with stageBonus 1.2 and cashModifier 1 gives 600.
		money = Convert.ToInt32((Convert.ToInt32(GameController.instance.distanceTravelled * GameParameters.instance.cashForDistance) + 
								Convert.ToInt32(GameController.instance.cashOverTake) +	
								Convert.ToInt32(overTaked * GameParameters.instance.cashForNearMiss) + 
								Convert.ToInt32(GameController.instance.distanceOver100 * GameParameters.instance.cashForEachMeterOver100Kmh) + 
								Convert.ToInt32(GameController.instance.scoreWrongWay * GameParameters.instance.cashForWrongWay) + 
								Convert.ToInt32((stars + stars10 * 10) * GameParameters.instance.cashForStar) +
								Convert.ToInt32(GameController.instance.maxSpeedDistance * GameParameters.instance.cashForEachMeterOnMaxSpeed ) + 
								GameController.instance.policeChaseBonus * GameParameters.instance.cashForEscape + 
								finishBonus)
								* (levelMultiplier - 1 + GameController.instance.cashModifier)
							);
		
		// Same formula on the Basic counters; the result is reported to analytics but never
		// credited.
		moneyBasic = Convert.ToInt32((Convert.ToInt32(GameController.instance.distanceTravelledBasic * GameParameters.instance.cashForDistance) + 
								Convert.ToInt32(GameController.instance.cashOverTakeBasic) +	
								Convert.ToInt32(overTakedBasic * GameParameters.instance.cashForNearMiss) + 
								Convert.ToInt32(GameController.instance.distanceOver100Basic * GameParameters.instance.cashForEachMeterOver100Kmh) + 
								Convert.ToInt32(GameController.instance.scoreWrongWayBasic * GameParameters.instance.cashForWrongWay) + 
								Convert.ToInt32((starsBasic + stars10Basic * 10) * GameParameters.instance.cashForStar) +
								Convert.ToInt32(GameController.instance.maxSpeedDistanceBasic * GameParameters.instance.cashForEachMeterOnMaxSpeed ) + 
								GameController.instance.policeChaseBonusBasic * GameParameters.instance.cashForEscape + 
								finishBonusBasic)
								* (levelMultiplier - 1 + GameController.instance.cashModifier)
							);
		
		moneyVideo = Convert.ToInt32((Convert.ToInt32(GameController.instance.distanceTravelledVideo * GameParameters.instance.cashForDistance) + 
								Convert.ToInt32(GameController.instance.cashOverTakeVideo) +	
								Convert.ToInt32(overTakedVideo * GameParameters.instance.cashForNearMiss) + 
								Convert.ToInt32(GameController.instance.distanceOver100Video * GameParameters.instance.cashForEachMeterOver100Kmh) + 
								Convert.ToInt32(GameController.instance.scoreWrongWayVideo * GameParameters.instance.cashForWrongWay) + 
								Convert.ToInt32((starsVideo + stars10Video * 10) * GameParameters.instance.cashForStar) +
								Convert.ToInt32(GameController.instance.maxSpeedDistanceVideo * GameParameters.instance.cashForEachMeterOnMaxSpeed ) + 
								GameController.instance.policeChaseBonusVideo * GameParameters.instance.cashForEscape + 
								finishBonusVideo)
								* (levelMultiplier - 1 + GameController.instance.cashModifier)
							);
		
		// Analytics receive moneyBasic, without the doubling applied below; the currency label
		// says whether the doubling purchase is active.
		if (PrefsManager.prefsContainer.doubleMoney == 0) {
			SwrveEvents.instance.SendCurrencyGiven("soft",moneyBasic);
		}
		else {
			SwrveEvents.instance.SendCurrencyGiven("soft po x2",moneyBasic);
		}
		SwrveEvents.instance.SendCurrencyGiven("premium",GameController.instance.coin3CollectedBasic);
		
		// The expression reduces to coin3Collected minus coin3CollectedVideo.
		SwrveEvents.instance.SendCurrencyGiven("premium+Video",GameController.instance.coin3CollectedBasic + GameController.instance.coin3Collected - (GameController.instance.coin3CollectedBasic + GameController.instance.coin3CollectedVideo));
		
		// Doubling happens after the analytics calls and before crediting, so the shop balance,
		// achievements and reward label all use the doubled amount.
		if (doubled) {
			money = money * 2;
		}
		
		// Credits the cash now, so the unlock check below sees the new balance.
		AchievementsManager.instance.AddCash(money);
		ShopManager.instance.CreditBalance((decimal)money);
		
		//Unlock
		if (PrefsManager.prefsContainer.bossGrind) {
			// Turns bossGrind off as soon as the balance reaches the locked car's price and saves;
			// the grind reporting above ran before this check.
			if (ShopManager.instance.GetMoney() >= PrefsManager.prefsContainer.lockCarPrice) {
				PrefsManager.prefsContainer.bossGrind = false;
				PrefsManager.instance.SavePrefs();
			}
		}
		
		// Points come from overtake score, over-100 distance, total distance, wrong-way and
		// max-speed distance. Stars, near-miss counts and the finish bonus add no points.
		score =
						Convert.ToInt32(GameController.instance.scoreOverTake) + 
						Convert.ToInt32(GameController.instance.distanceOver100 * GameParameters.instance.pointsForEachMeterOver100Kmh) + 
						Convert.ToInt32(GameController.instance.distanceTravelled * GameParameters.instance.pointsForDistance) + 
						Convert.ToInt32(GameController.instance.scoreWrongWay*GameParameters.instance.pointsForWrongWay) + 
						Convert.ToInt32(GameController.instance.maxSpeedDistance * GameParameters.instance.pointsForEachMeterOnMaxSpeed );
		// Same style of factor as cash, but with pointsModifier; a sum of 1000 at stageBonus 1.5
		// and pointsModifier 1 becomes 1500.
		score = Convert.ToInt32(score * (levelMultiplier - 1 + GameController.instance.pointsModifier));
		
		// The per-mode best is replaced on ties too, and never from a bonus race.
		if (score >= PrefsManager.prefsContainer.best[(int)Global.currentMode] && !bonus) {
			PrefsManager.prefsContainer.best[(int)Global.currentMode] = score;
			PrefsManager.instance.SavePrefs();
		}
		
		//achievements report
		AchievementsManager.instance.ReportScore(0,score);
		// The best combo is parsed from the in-game label's text, so that label must hold a plain
		// integer.
		AchievementsManager.instance.ReportScore(2,Convert.ToInt32(GameInterface.instance.bestComboText.text));
		AchievementsManager.instance.ReportScore(3,overTaked);
		AchievementsManager.instance.ReportScore(5,Convert.ToInt32(GameController.instance.distanceTravelled));

		// Lifetime totals are updated in the prefs container and reported; they are persisted by
		// the SavePrefs call further down.
		int totalScore = PrefsManager.prefsContainer.totalScore;
		totalScore += score;
		PrefsManager.prefsContainer.totalScore = totalScore;
		
		AchievementsManager.instance.ReportScore(1,totalScore);
		
		int totalNearMisses = PrefsManager.prefsContainer.totalNearMisses;
		totalNearMisses += GameController.instance.overTakeSum;
		PrefsManager.prefsContainer.totalNearMisses = totalNearMisses;
		
		AchievementsManager.instance.ReportScore(4,totalNearMisses);
		
		int totalDistance = PrefsManager.prefsContainer.totalDistance;
		totalDistance += Convert.ToInt32(GameController.instance.distanceTravelled);
		PrefsManager.prefsContainer.totalDistance = totalDistance;
		
		AchievementsManager.instance.ReportScore(6,totalDistance);
		
		AchievementsManager.instance.ReportLateAchievs();
			
		//player level exp
		if (Global.playModeType != Global.PlayModeType.bonus && !TracksData.instance.stage[(int)Global.currentMode].bossRace ) {
			// Experience is score / pointsToExp for a non-bonus, non-boss stage. A boss stage
			// scales it by bossExpModificator, and any other case (a bonus race on a non-boss
			// entry) by dailyExpModificator. The boss test reads TracksData for the current mode,
			// not Global.isBoss.
			PlayerLevelController.instance.AddExp(Convert.ToInt32(score / GameParameters.instance.pointsToExp));
		}
		else if (TracksData.instance.stage[(int)Global.currentMode].bossRace) {
			PlayerLevelController.instance.AddExp(Convert.ToInt32(score / GameParameters.instance.pointsToExp * GameParameters.instance.bossExpModificator));
		}
		else {
			PlayerLevelController.instance.AddExp(Convert.ToInt32(score / GameParameters.instance.pointsToExp * GameParameters.instance.dailyExpModificator));
		}
		
		// Flag left in prefs for code elsewhere that reads it; it is set after every race.
		PrefsManager.prefsContainer.levelUp = 1;
		
		// Persists every prefs change made so far in Start, including the last-ten history and
		// lifetime totals.
		PrefsManager.instance.SavePrefs();
		
		// Display factors matching the ones used in the money and score formulas, so each row's
		// value uses the same multiplier.
		float pointsMlp = levelMultiplier - 1 + GameController.instance.pointsModifier;
		float cashMlp = levelMultiplier - 1 + GameController.instance.cashModifier;
		
		// Every row formats its numbers with Global.NumbersDivider; index 1 values are recomputed
		// here and are not taken from the money or score sums.
		nearMissCombo[0].text = Global.NumbersDivider(Convert.ToInt32(GameController.instance.overTakeComboSum));
		nearMissCombo[1].text = Global.NumbersDivider(Convert.ToInt32(GameController.instance.scoreOverTake * pointsMlp));
		over100Distance[0].text = Global.NumbersDivider(Convert.ToInt32(GameController.instance.distanceOver100));
		over100Distance[1].text = Global.NumbersDivider(Convert.ToInt32(GameController.instance.distanceOver100 * GameParameters.instance.pointsForEachMeterOver100Kmh * pointsMlp));
		wrongWayDistance[0].text = Global.NumbersDivider(Convert.ToInt32(GameController.instance.scoreWrongWay));
		wrongWayDistance[1].text = Global.NumbersDivider(Convert.ToInt32(GameController.instance.scoreWrongWay * GameParameters.instance.pointsForWrongWay * cashMlp));
		coins[0].text = Global.NumbersDivider(stars + stars10 * 10);
		coins[1].text = Global.NumbersDivider(Convert.ToInt32((stars + stars10 * 10) * GameParameters.instance.cashForStar * cashMlp));
		maxSpeedDistance[0].text = Global.NumbersDivider(Convert.ToInt32(GameController.instance.maxSpeedDistance));
		maxSpeedDistance[1].text = Global.NumbersDivider(Convert.ToInt32(GameController.instance.maxSpeedDistance * GameParameters.instance.cashForEachMeterOnMaxSpeed * cashMlp));
		nearMisses[0].text = Global.NumbersDivider(overTaked);
		nearMisses[1].text = Global.NumbersDivider(Convert.ToInt32(overTaked * GameParameters.instance.cashForNearMiss * cashMlp));
		overallDistance[0].text = Global.NumbersDivider(Convert.ToInt32(GameController.instance.distanceTravelled));
		overallDistance[1].text = Global.NumbersDivider(Convert.ToInt32((GameController.instance.distanceTravelled * GameParameters.instance.cashForDistance) * cashMlp));
		policeChaseBonus[0].text = Global.NumbersDivider(GameController.instance.policeChaseBonus);
		policeChaseBonus[1].text = Global.NumbersDivider(Convert.ToInt32(GameController.instance.policeChaseBonus * GameParameters.instance.cashForEscape * cashMlp));

		// The finish row shows SUCCESS and the multiplied finish cash only when the race ended by
		// fuel running out.
		if (GameController.instance.gasFinished) {
			raceFinishBonus[0].text = "SUCCESS";
			raceFinishBonus[1].text = Global.NumbersDivider(Convert.ToInt32(GameParameters.instance.cashForFinish * cashMlp));
		}
		else {
			raceFinishBonus[0].text = "FAIL";
			raceFinishBonus[1].text = "0";
		}

		// Every score and reward label gets the same totals; reward uses the already doubled
		// money.
		for (int i = 0; i < scoreText.Length; i++) {
			scoreText[i].text = Global.NumbersDivider(score);
			reward[i].text = Global.NumbersDivider(money);
		}
		
		// The bonus percentage is the sum of both excesses over 1; for example, stageBonus 1.2 and
		// pointsModifier 1.1 give 20 + 10 = "+ 30 %".
		if ((levelMultiplier - 1) * 100 + (GameController.instance.pointsModifier - 1) * 100 > 0) {
			scoreMultiplier.text = "+ " + Global.NumbersDivider((Convert.ToInt32((levelMultiplier - 1) * 100 + (GameController.instance.pointsModifier - 1) * 100))) + " %";
		}
		else {
			scoreMultiplier.text = string.Empty;
		}
		
			
		// Same rule for cash, with cashModifier in place of pointsModifier.
		if ((levelMultiplier - 1) * 100 + (GameController.instance.cashModifier - 1) * 100 > 0) {
			rewardMultiplier.text = "+ " + Global.NumbersDivider((Convert.ToInt32((levelMultiplier - 1 + GameController.instance.cashModifier - 1) * 100))) + " %";
		}
		else {
			rewardMultiplier.text = string.Empty;
		}		
		
		// The percentage labels copy the multiplier texts, so they must be set after them.
		scorePercentage.text = scoreMultiplier.text;
		
		rewardPercentage.text = rewardMultiplier.text;
		
		// Premium coin count shown as "x" followed by the number.
		premium.text = "x"+GameController.instance.coin3Collected;
		
		AchievementsManager.instance.SetScore(score);
		AchievementsManager.instance.AddDistance(Convert.ToInt32(GameController.instance.distanceTravelled));
		
		// Must run after money, score and overTaked are set, since CheckCups reads them; it may
		// set dailyCompleted, which the bonus block below reads.
		CheckCups();
		
		if (Global.playModeType == Global.PlayModeType.bonus)
		{
			pointsIcon.sprite = premiumSprite;
			scoreMultiplier.text = string.Empty;
			scoreTitle.text = "Reward:";
			if (dailyCompleted)
			{
				// For bonus races the score label becomes the daily premium reward, or "0" if the
				// target was missed, and the multiplier text is blanked.
				scoreText[0].text = Global.NumbersDivider(DailyRaceData.instance.stage[Convert.ToInt32(Global.currentMode)].reward);
			} 
			else
			{
				scoreText[0].text = "0";
			}
			
		}
		
		
		// Each race writes its own file, named with raceNum, in the app's persistent data folder.
		string pathFinish = Application.persistentDataPath + "/dataFinish"+raceNum+".txt";
	
		string messageFinish;
		
		// Both ratios use plain division; if over60Time is zero the float result is infinity or
		// NaN, and it goes into the log as that text.
		float overTakeCombo = (GameController.instance.scoreOverTake / GameParameters.instance.pointsForNearMissCombo);
		float speedOver60 = GameController.instance.speedOver60 / GameController.instance.over60Time;
		
		// One tab-separated record: mode number and car index (each shifted by one), upgrades,
		// boosts, time, combos, distances, generated object counts, score, money and the six
		// gearSlow values. currentMode + 1 is added as a number before the first string
		// concatenation.
		messageFinish = Global.currentMode+1 + "\t" + 
						(PlayerPrefs.GetInt("car",1)+1) + "\t" + 
						GameController.instance.speedUpgradeNum + "\t" +
						GameController.instance.nitroUpgradeNum + "\t" +
						GameController.instance.tankUpgradeNum + "\t" +
						GameController.instance.coinMagnetBoost + "\t" +
						GameController.instance.cashMultiplier + "\t" +
						GameController.instance.turbo + "\t" +
						GameController.instance.fasterNitroRefill + "\t" +
						GameController.instance.totalTime + "\t" +
						overTaked + "\t" +
						OverTake.instance.maxCombo + "\t" +
						overTakeCombo + "\t" +
						OverTake.instance.maxCombo2 + "\t" +
						OverTake.instance.maxCombo3 + "\t" +
						GameController.instance.maxSpeedDistance + "\t" +
						GameController.instance.coin4Collected + "\t" +
						GameController.instance.oppDirDistance + "\t" +
						GameController.instance.distanceOver100 + "\t" +
						GameController.instance.nitroUsedTime + "\t" +
						stars + "\t" +
						GameController.instance.coinsGenerated + "\t" +
						GameController.instance.carsGenerated + "\t" +
						GameController.instance.roadWorkGenerated + "\t" +
						GameController.instance.oilGenerated + "\t" +
						GameController.instance.policeChase + "\t" +
						(int)GameController.instance.distancePolice + "\t" +
						(int)GameController.instance.distanceTravelled + "\t" +
						speedOver60 + "\t" +
						score + "\t" +
						money + "\t" +
						GameController.instance.gearSlow[0] + "\t" +
						GameController.instance.gearSlow[1] + "\t" +
						GameController.instance.gearSlow[2] + "\t" +
						GameController.instance.gearSlow[3] + "\t" +
						GameController.instance.gearSlow[4] + "\t" +
						GameController.instance.gearSlow[5];
						
			// Balances are reported after crediting, so they include this race's cash.
			UserProperties.instance.SendUserProperties("monetization_soft_balance",PrefsManager.prefsContainer.moneyBalance, false);
			UserProperties.instance.SendUserProperties("monetization_hard_balance",PrefsManager.prefsContainer.premiumBalance, false);
			
			// Refreshes the garage's affordability check only when a garage pane exists.
			if (GaragePane.instance != null) {
				GaragePane.instance.CanAffordNextCar();
			}
			
			// For boss races, the first requirement slot of this mode is overwritten with the boss
			// end value.
			if (Global.isBoss) {
				PrefsManager.prefsContainer.scoreReq[(int)Global.currentMode*3] = BossRace.instance.bossEndValue;
			}
			
			// Overwrites any existing file at this path.
			File.WriteAllText(pathFinish ,messageFinish);
	}
	
	/// <summary>
	/// Reward for meeting a daily target: it animates star 1, saves dailyCompleted, credits the
	/// stage's premium reward and records a win for the rater. Setting the field lets Start show
	/// the reward.
	/// </summary>
	public void DailyCompleted ()
	{
		summaryStar.SetStar(1,animDelay);
		
		PrefsManager.prefsContainer.dailyCompleted = 1;
		PrefsManager.instance.SavePrefs();
		ShopManager.instance.CreditPremiumBalance((decimal)(DailyRaceData.instance.stage[Convert.ToInt32(Global.currentMode)].reward));
		dailyCompleted = true;
		MIVEFEN.Rater.Example.Rater.instance.AddGameWin();
	}
	
	/// <summary>
	/// Judges the race against its targets in one of three branches: daily (bonus), boss or normal
	/// stage. Each branch saves best scores, awards stars through CollectStar or DailyCompleted,
	/// and sends a finish event. It may also send a referenceFinish event. Afterwards it may slide
	/// in the double-cash offers.
	/// </summary>
	public void CheckCups()
	{
		// Only the stage branch uses these: starCount counts owned and newly earned stars, and
		// newStarCount counts only the new ones.
		int starCount = 0;
		int newStarCount = 0;
		if (bonus) {
			int starNr = 0;
			bool alreadyCollected = false;
			// The daily stage's single target is read for the current mode; the result is shown on
			// star slot 0, while DailyCompleted animates star 1.
			DailyRaceData.scoreReq scoreReq = DailyRaceData.instance.stage[(int)Global.currentMode].scoreToBeatReq;
			int scoreToBeat = DailyRaceData.instance.stage[(int)Global.currentMode].scoreToBeat;
			int currentScore = 0;
			starSprite[starNr].color = TiersData.instance.colors[Mathf.FloorToInt(Global.currentMode/15f)];
			// Daily targets pass on greater than or equal; for example, scoreToBeat 500 and 500
			// near misses meet the target.
			switch (scoreReq)
			{
				case DailyRaceData.scoreReq.distance:
				condition[starNr].text = "Drive for "+Global.NumbersDivider(scoreToBeat)+" meters or more!";
				currentScore = (int)GameController.instance.distanceTravelled;
				if (currentScore >= scoreToBeat) {
				if (!alreadyCollected) {
					DailyCompleted();
					
					animDelay += 0.5f;
					}
				}
				break;
				
				case DailyRaceData.scoreReq.maxCombo:
				condition[starNr].text = "Achieve "+Global.NumbersDivider(scoreToBeat)+" combo or bigger!";
				currentScore = (int)OverTake.instance.maxCombo;
				if (currentScore >= scoreToBeat) {
				if (!alreadyCollected) {
					DailyCompleted();
					animDelay += 0.5f;
					}
				}
				break;
				
				case DailyRaceData.scoreReq.nearMiss:
				condition[starNr].text = "Make "+Global.NumbersDivider(scoreToBeat)+" near misses or more!";
					currentScore = overTaked;
				if (currentScore >= scoreToBeat) {
				
				if (!alreadyCollected) {
					DailyCompleted();
					animDelay += 0.5f;
					}
				}
				break;
				
				case DailyRaceData.scoreReq.points:
				condition[starNr].text = "Score "+Global.NumbersDivider(scoreToBeat)+" points or more!";
					currentScore = score;
				if (currentScore >= scoreToBeat) {
				if (!alreadyCollected) {
					DailyCompleted();
					animDelay += 0.5f;
					}
				}
				break;
				
				case DailyRaceData.scoreReq.stars:
				condition[starNr].text = "Form a "+Global.NumbersDivider(scoreToBeat)+"-letter word!";
					currentScore = GameController.instance.coin4Collected;
				if (currentScore >= scoreToBeat) {
				if (!alreadyCollected) {
					DailyCompleted();
					animDelay += 0.5f;
					}
				}
				break;
			}
			
			if (!alreadyCollected) {
				MIVEFEN.Rater.Example.Rater.instance.AddGameLoose();
			}
			
			// Ratios divide by generated counts as floats; a zero count gives infinity or NaN
			// rather than an exception.
			float nitroTime = GameController.instance.nitroUsedTime;
			float coinRatio = stars / Convert.ToSingle(GameController.instance.coinsGenerated);
			float nearMissRatio = OverTake.instance.overTaked / Convert.ToSingle(GameController.instance.carsGenerated + GameController.instance.roadWorkGenerated);
			
			// Percent of the target reached, rounded; 750 against 1000 gives 75, and values above
			// 100 are kept.
			int mission1Perc = Convert.ToInt32(currentScore / Convert.ToSingle(scoreToBeat) * 100);
			
			// End reason, checked in order: fuel out, then busted, otherwise crash. The daily
			// branch has no EMP case.
			string endType;
			if (GameController.instance.gasFinished) {
				endType = "end_of_fuel";
			}
			else if (GameController.instance.bustedResult) {
				endType = "busted";
			}
			else {
				endType = "crash";
			}
			
			// twoWay races add wrongWayDistance to the event; crash endings add crash_type. The
			// four event variants differ only in these fields.
			if (Global.playModeType == Global.PlayModeType.twoWay) {
				if (endType == "crash") {
					SwrveEvents.instance.SendEvent("gameplay.daily." + (PrefsManager.prefsContainer.currentDailyRace+1) + ".finish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
						SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", overTaked.ToString(), 
						"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
						Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
						"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "carID", 
						CarsData.instance.cars[10].swrveId.ToString(), "highestCombo", ((int)OverTake.instance.maxCombo).ToString(), "endType", 
						endType, "maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
						"wrongWayDistance", GameController.instance.scoreWrongWay.ToString(), "nitroTime", Convert.ToInt32(nitroTime).ToString(), 
						"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
						nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
						"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
						"points", score.ToString(), "cash", money.ToString(), "star1Percent", mission1Perc.ToString(), "crash_type", GameController.instance.crashType);
				}
				else {
					SwrveEvents.instance.SendEvent("gameplay.daily." + (PrefsManager.prefsContainer.currentDailyRace+1) + ".finish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
						SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
						"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
						Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
						"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "carID", 
						CarsData.instance.cars[10].swrveId.ToString(), "highestCombo", ((int)OverTake.instance.maxCombo).ToString(), "endType", 
						endType, "maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
						"wrongWayDistance", ((float)Convert.ToInt32(GameController.instance.scoreWrongWay)).ToString(), "nitroTime", Convert.ToInt32(nitroTime).ToString(), 
						"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
						nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
						"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
						"points", score.ToString(), "cash", money.ToString(), "star1Percent", mission1Perc.ToString());
				}
				
				// referenceFinish goes out only for a race ended by fuel running out with no
				// continues used.
				if (GameController.instance.continueCounter == 0) {
					if (GameController.instance.gasFinished) {
						SwrveEvents.instance.SendEvent("gameplay.daily." + (PrefsManager.prefsContainer.currentDailyRace+1) + ".referenceFinish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
						SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
						"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
						Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
						"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), 
						"maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
						"wrongWayDistance", ((float)Convert.ToInt32(GameController.instance.scoreWrongWay)).ToString(), "nitroTime", Convert.ToInt32(nitroTime).ToString(), 
						"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
						nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
						"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
						"points", score.ToString(), "cash", money.ToString(), "star1Percent", mission1Perc.ToString());
					}
				}
			}
			else {
				if (endType == "crash") {
					SwrveEvents.instance.SendEvent("gameplay.daily." + (PrefsManager.prefsContainer.currentDailyRace+1) + ".finish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
						SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
						"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
						Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
						"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "carID", 
						CarsData.instance.cars[10].swrveId.ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), "endType", 
						endType, "maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
						"nitroTime", Convert.ToInt32(nitroTime).ToString(), 
						"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
						nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
						"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
						"points", score.ToString(), "cash", money.ToString(), "star1Percent", mission1Perc.ToString(), "crash_type", GameController.instance.crashType);
				}
				else {
					SwrveEvents.instance.SendEvent("gameplay.daily." + (PrefsManager.prefsContainer.currentDailyRace+1) + ".finish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
						SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
						"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
						Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
						"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "carID", 
						CarsData.instance.cars[10].swrveId.ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), "endType", 
						endType, "maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
						"nitroTime", Convert.ToInt32(nitroTime).ToString(), 
						"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
						nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
						"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
						"points", score.ToString(), "cash", money.ToString(), "star1Percent", mission1Perc.ToString());
				}
				
				if (GameController.instance.continueCounter == 0) {
					if (GameController.instance.gasFinished) {
						SwrveEvents.instance.SendEvent("gameplay.daily." + (PrefsManager.prefsContainer.currentDailyRace+1) + ".referenceFinish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
						SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
						"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
						Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
						"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), 
						"maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
						"nitroTime", Convert.ToInt32(nitroTime).ToString(), 
						"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
						nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
						"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
						"points", score.ToString(), "cash", money.ToString(), "star1Percent", mission1Perc.ToString());
					}
				}
			}
		}
		else if (Global.isBoss) {
			// Boss races have one target: the first requirement type of the stage, with
			// BossRace.instance.bossEndValue as the value to beat.
			bool alreadyCollected = false;
			float nitroTime = GameController.instance.nitroUsedTime;
			float coinRatio = stars / Convert.ToSingle(GameController.instance.coinsGenerated);
			float nearMissRatio = OverTake.instance.overTaked / Convert.ToSingle(GameController.instance.carsGenerated + GameController.instance.roadWorkGenerated);
			
			int mission1 = 0;
			int currentScore = 0;
			bool requestCompleted = false;
			
			TracksData.scoreReq scoreReq = TracksData.instance.stage[(int)Global.currentMode].scoreToBeatReq[0];
			int scoreToBeat = BossRace.instance.bossEndValue;
			
			// Boss and stage races also have an emp ending, checked after fuel and before busted.
			string endType;
			if (GameController.instance.gasFinished) {
				endType = "end_of_fuel";
			}
			else if (GameController.instance.playerObj.empHit) {
				endType = "emp";
			}
			else if (GameController.instance.bustedResult) {
				endType = "busted";
			}
			else {
				endType = "crash";
			}
			
			// Clamps before sending: nitro time to 99, and both ratios to 0.99.
			if (nitroTime > 99) {
				nitroTime = 99;
			}
			
			if (coinRatio > 0.99f) {
				coinRatio = 0.99f;
			}
			
			if (nearMissRatio > 0.99f) {
				nearMissRatio = 0.99f;
			}
			
			// Colour index is floor(currentMode / 15), so modes 0 to 14 use colour 0 and 15 to 29
			// use colour 1.
			starSprite[1].color = TiersData.instance.colors[Mathf.FloorToInt(Global.currentMode/15f)];
			// The boss best is kept in slot currentMode * 3. If it already reaches the target, the
			// star shows at full alpha and no new star can be awarded.
			if( PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3] >= scoreToBeat ) {
				starSprite[1].color = new Color( starSprite[1].color.r, starSprite[1].color.g, starSprite[1].color.b, 1);
				requestCompleted = true;
				alreadyCollected = true;
			}
			
			// Boss targets need strictly more than bossEndValue, and more than the saved best. For
			// example, a target of 1000 with exactly 1000 metres awards nothing.
			switch (scoreReq)
			{
				case TracksData.scoreReq.distance:
					currentScore = (int)GameController.instance.distanceTravelled;
					if ((int)GameController.instance.distanceTravelled > scoreToBeat) {
						if ((int)GameController.instance.distanceTravelled > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3]) {
							PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3] = (int)GameController.instance.distanceTravelled;
							if (!alreadyCollected) {
								CollectStar(1);
								
								UserProperties.instance.SendUserProperties("stars_achieved",Global.starsCollected + 1, true);
								conditionCompleted = 3;
							}
						}
					}
				break;
				
				case TracksData.scoreReq.maxCombo:
					
					currentScore = (int)OverTake.instance.maxCombo;
					if ((int)OverTake.instance.maxCombo > scoreToBeat) {
						if ((int)OverTake.instance.maxCombo > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3]) {
							PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3] = (int)OverTake.instance.maxCombo;
							if (!alreadyCollected) {
								CollectStar(1);
								
								UserProperties.instance.SendUserProperties("stars_achieved",Global.starsCollected + 1, true);
								conditionCompleted = 3;
							}
						}
					}
				break;
				
				case TracksData.scoreReq.nearMiss:
					
					currentScore = overTaked;
					if (overTaked > scoreToBeat) {
						if (OverTake.instance.overTaked > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3]) {
							PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3] = overTaked;
							if (!alreadyCollected) {
								CollectStar(1);
								
								UserProperties.instance.SendUserProperties("stars_achieved",Global.starsCollected + 1, true);
								conditionCompleted = 3;
							}
						}
					}
				break;
				
				case TracksData.scoreReq.points:
					
					currentScore = score;
					if (score > scoreToBeat) {
						if (score > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3]) {
							PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3] = score;
							if (!alreadyCollected) {
								CollectStar(1);
								
								UserProperties.instance.SendUserProperties("stars_achieved",Global.starsCollected + 1, true);
								conditionCompleted = 3;
							}
						}
					}
				break;
				
				case TracksData.scoreReq.stars:
					
					currentScore = GameController.instance.coin4Collected;
					if (GameController.instance.coin4Collected > scoreToBeat) {
						if (GameController.instance.coin4Collected > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3]) {
							PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3] = GameController.instance.coin4Collected;
							if (!alreadyCollected) {
								CollectStar(1);
								
								UserProperties.instance.SendUserProperties("stars_achieved",Global.starsCollected + 1, true);
								conditionCompleted = 3;
							}
						}
					}
				break;
				
				case TracksData.scoreReq.gears:
					
					currentScore = GameController.instance.coin4Collected;
					if (GameController.instance.coin4Collected > scoreToBeat) {
						if (GameController.instance.coin4Collected > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3]) {
							PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3] = GameController.instance.coin4Collected;
							if (!alreadyCollected) {
								CollectStar(1);
								
								UserProperties.instance.SendUserProperties("stars_achieved",Global.starsCollected + 1, true);
								conditionCompleted = 3;
							}
						}
					}
				break;
				
				case TracksData.scoreReq.tbulls:
					
					currentScore = GameController.instance.coin4Collected;
					if (GameController.instance.coin4Collected > scoreToBeat) {
						if (GameController.instance.coin4Collected > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3]) {
							PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3] = GameController.instance.coin4Collected;
							if (!alreadyCollected) {
								CollectStar(1);
								
								UserProperties.instance.SendUserProperties("stars_achieved",Global.starsCollected + 1, true);
								conditionCompleted = 3;
							}
						}
					}
				break;
			}
			
			// Progress toward the boss target in percent, rounded; the same trace as the daily
			// percentage applies.
			mission1 = Convert.ToInt32(currentScore / Convert.ToSingle(scoreToBeat) * 100);
			
			// Saves the best-score update whether or not a star was won.
			PrefsManager.instance.SavePrefs();
				
					// Global.newStar is set by CollectStar in this or an earlier call. The restart
					// buttons swap so the active one shows after a loss and the inactive one after
					// a new star.
					if (requestCompleted && !Global.newStar) {
						MIVEFEN.Rater.Example.Rater.instance.AddGame();
					}
					else if (!requestCompleted && !Global.newStar) {
						MIVEFEN.Rater.Example.Rater.instance.AddGameLoose();
						restartBtnActive.SetActive(true);
						restartBtnUnactive.SetActive(false);
					}
					else if (Global.newStar) {
						UserProperties.instance.SendUserProperties("highest_race_maxed",Global.currentMode+1, true);
						MIVEFEN.Rater.Example.Rater.instance.AddGameWin();
						restartBtnActive.SetActive(false);
						restartBtnUnactive.SetActive(true);
					}
					else {
						restartBtnActive.SetActive(true);
						restartBtnUnactive.SetActive(false);
					}
					
					// Boss events follow the same twoWay and crash variants as the daily ones,
					// with the active car's id.
					if (Global.playModeType == Global.PlayModeType.twoWay) {
						if (endType == "crash") {
							SwrveEvents.instance.SendEvent("gameplay.boss." + (Global.currentMode + 1) + ".finish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
								SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
								"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
								Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
								"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "carID", 
								CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId.ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), "endType", 
								endType, "maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
								"wrongWayDistance", ((float)Convert.ToInt32(GameController.instance.scoreWrongWay)).ToString(), "nitroTime", Convert.ToInt32(nitroTime).ToString(), 
								"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
								nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
								"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
								"points", score.ToString(), "cash", money.ToString(), "star1Percent", mission1.ToString(), "crash_type", GameController.instance.crashType);
						}
						else {
							SwrveEvents.instance.SendEvent("gameplay.boss." + (Global.currentMode + 1) + ".finish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
								SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
								"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
								Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
								"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "carID", 
								CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId.ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), "endType", 
								endType, "maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
								"wrongWayDistance", ((float)Convert.ToInt32(GameController.instance.scoreWrongWay)).ToString(), "nitroTime", Convert.ToInt32(nitroTime).ToString(), 
								"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
								nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
								"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
								"points", score.ToString(), "cash", money.ToString(), "star1Percent", mission1.ToString());
						}
						
						// The boss referenceFinish also requires the active car to be the stage's
						// suggested car.
						if (GameController.instance.continueCounter == 0) {
							if (GameController.instance.gasFinished) {
								if (CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId == TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].suggestedCar) {
									SwrveEvents.instance.SendEvent("gameplay.boss." + (Global.currentMode + 1) + ".referenceFinish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
									SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
									"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
									Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
									"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), 
									"maxSpeedDistance", SwrveBuckets.instance.GetBucket(4, GameController.instance.maxSpeedDistance).ToString(),
									"wrongWayDistance", SwrveBuckets.instance.GetBucket(4, Convert.ToInt32(GameController.instance.scoreWrongWay)).ToString(), "nitroTime", Convert.ToInt32(nitroTime).ToString(), 
									"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
									nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
									"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
									"points", score.ToString(), "cash", money.ToString(), "star1Percent", mission1.ToString());
								}
							}
						}
					}
					else {
						if (endType == "crash") {
							SwrveEvents.instance.SendEvent("gameplay.boss." + (Global.currentMode + 1) + ".finish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
								SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
								"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
								Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
								"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "carID", 
								CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId.ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), "endType", 
								endType, "maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
								"nitroTime", Convert.ToInt32(nitroTime).ToString(), 
								"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
								nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
								"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
								"points", score.ToString(), "cash", money.ToString(), "star1Percent", mission1.ToString(), "crash_type", GameController.instance.crashType);
						}
						else {
							SwrveEvents.instance.SendEvent("gameplay.boss." + (Global.currentMode + 1) + ".finish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
								SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
								"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
								Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
								"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "carID", 
								CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId.ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), "endType", 
								endType, "maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
								"nitroTime", Convert.ToInt32(nitroTime).ToString(), 
								"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
								nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
								"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
								"points", score.ToString(), "cash", money.ToString(), "star1Percent", mission1.ToString());
						}
						
						if (GameController.instance.continueCounter == 0) {
							if (GameController.instance.gasFinished) {
								if (CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId == TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].suggestedCar) {
									SwrveEvents.instance.SendEvent("gameplay.boss." + (Global.currentMode + 1) + ".referenceFinish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
									SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
									"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
									Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
									"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), 
									"maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
									"nitroTime", Convert.ToInt32(nitroTime).ToString(), 
									"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
									nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
									"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart) / 1000 / (GameController.instance.totalTime/3600)).ToString(),
									"points", score.ToString(), "cash", money.ToString(), "star1Percent", mission1.ToString());
								}
							}
						}
					}
		}
		else {		
			// Here alreadyCollected becomes true if any of the three stars is owned.
			// starOwned tracks only the star currently being checked.
			bool alreadyCollected = false;
			
			// Percentages and scores per star for the finish event; scoreToBeat is reused for each
			// star inside the loop.
			int star1Perc = 0;
			int star2Perc = 0;
			int star3Perc = 0;
			int star1Score = 0;
			int star2Score = 0;
			int star3Score = 0;
			int currentScore = 0;
			int scoreToBeat = 0;
			// Targets for stars 2 and 3 are read before the loop because scoreToBeat is
			// overwritten on each pass.
			int star2Target = TracksData.instance.stage[(int)Global.currentMode].scoreToBeat[1];
			int star3Target = TracksData.instance.stage[(int)Global.currentMode].scoreToBeat[2];
			float nitroTime = GameController.instance.nitroUsedTime;
			float coinRatio = stars / Convert.ToSingle(GameController.instance.coinsGenerated);
			float nearMissRatio = OverTake.instance.overTaked / Convert.ToSingle(GameController.instance.carsGenerated + GameController.instance.roadWorkGenerated);
			
			string endType;
			if (GameController.instance.gasFinished) {
				endType = "end_of_fuel";
			}
			else if (GameController.instance.playerObj.empHit) {
				endType = "emp";
			}
			else if (GameController.instance.bustedResult) {
				endType = "busted";
			}
			else {
				endType = "crash";
			}
			
			// Same clamps as the boss branch, applied before the values go into events.
			if (nitroTime > 99) {
				nitroTime = 99;
			}
			
			if (coinRatio > 0.99f) {
				coinRatio = 0.99f;
			}
			
			if (nearMissRatio > 0.99f) {
				nearMissRatio = 0.99f;
			}
			
			// Checks three stars, each with its own requirement type and target. Saved data sits
			// at index currentMode * 3 + starNr, so mode 4, star 2 uses index 14.
			for (int starNr = 0; starNr < 3; starNr++) {
				bool starOwned = false;
				TracksData.scoreReq scoreReq = TracksData.instance.stage[(int)Global.currentMode].scoreToBeatReq[starNr];
				scoreToBeat = TracksData.instance.stage[(int)Global.currentMode].scoreToBeat[starNr];
				starSprite[starNr].color = TiersData.instance.colors[Mathf.FloorToInt(Global.currentMode/15f)];
				// A star counts as owned when its saved best already reaches the target or its
				// star flag is nonzero. Owned stars show solid, and their check mark is shrunk to
				// 0.4.
				if( PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr] >= scoreToBeat || PrefsManager.prefsContainer.star[(int)Global.currentMode*3+starNr] != 0 ) {
					starSprite[starNr].color = new Color( starSprite[starNr].color.r, starSprite[starNr].color.g, starSprite[starNr].color.b, 1);
					check[starNr].transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
					alreadyCollected = true;
					starOwned = true;
					starCount++;
				}
				
				
				// Stage targets pass on greater than or equal, but the best score is updated only
				// on a strictly higher value. A star is awarded only when it was not owned and the
				// best improved.
				switch (scoreReq)
				{
					case TracksData.scoreReq.distance:
						condition[starNr].text = "Drive for "+Global.NumbersDivider(scoreToBeat)+" meters or more!"; 
						currentScore = (int)GameController.instance.distanceTravelled;
						if ((int)GameController.instance.distanceTravelled >= scoreToBeat) {
							// conditionCompleted counts every condition met this race, including
							// stars already owned. Only new stars increase newStarCount.
							conditionCompleted++;
							if ((int)GameController.instance.distanceTravelled > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr]) {
								PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr] = (int)GameController.instance.distanceTravelled;
								if (!starOwned) {
									CollectStar(starNr);
									
									starCount++;
									newStarCount++;
								}
							}
						}
					break;
					
					case TracksData.scoreReq.maxCombo:
						condition[starNr].text = "Achieve "+Global.NumbersDivider(scoreToBeat)+" combo or bigger!";
						currentScore = (int)OverTake.instance.maxCombo;
						if ((int)OverTake.instance.maxCombo >= scoreToBeat) {
							
							conditionCompleted++;
							
							if ((int)OverTake.instance.maxCombo > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr]) {
								PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr] = (int)OverTake.instance.maxCombo;
								if (!starOwned) {
									CollectStar(starNr);
									
									starCount++;
									newStarCount++;
								}
							}
						}
					break;
					
					case TracksData.scoreReq.nearMiss:
						condition[starNr].text = "Make "+Global.NumbersDivider(scoreToBeat)+" near misses or more!";
						currentScore = overTaked;
						if (overTaked >= scoreToBeat) {
							conditionCompleted++;
							if (OverTake.instance.overTaked > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr]) {
								PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr] = overTaked;
								if (!starOwned) {
									CollectStar(starNr);
									
									starCount++;
									newStarCount++;
								}
							}
						}
					break;
					
					case TracksData.scoreReq.points:
						condition[starNr].text = "Score "+Global.NumbersDivider(scoreToBeat)+" points or more!";
						currentScore = score;
						if (score >= scoreToBeat) {
							conditionCompleted++;
							if (score > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr]) {
								PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr] = score;
								if (!starOwned) {
									CollectStar(starNr);
									
									starCount++;
									newStarCount++;
								}
							}
						}
					break;
					
					case TracksData.scoreReq.stars:
						condition[starNr].text = "Form a "+Global.NumbersDivider(scoreToBeat)+"-letter word!";
						currentScore = GameController.instance.coin4Collected;
					if (GameController.instance.coin4Collected >= scoreToBeat) {
						conditionCompleted++;
						if (GameController.instance.coin4Collected > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr]) {
							PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr] = GameController.instance.coin4Collected;
							if (!starOwned) {
								CollectStar(starNr);
								
								starCount++;
								newStarCount++;
							}
						}
						}
					break;
					
					case TracksData.scoreReq.gears:
						condition[starNr].text = "Collect "+Global.NumbersDivider(scoreToBeat)+" gears!";
						currentScore = GameController.instance.coin4Collected;
					if (GameController.instance.coin4Collected >= scoreToBeat) {
						conditionCompleted++;
						if (GameController.instance.coin4Collected > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr]) {
							PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr] = GameController.instance.coin4Collected;
							if (!starOwned) {
								CollectStar(starNr);
								
								starCount++;
								newStarCount++;
							}
						}
						}
					break;
					
					case TracksData.scoreReq.tbulls:
						condition[starNr].text = "Collect "+Global.NumbersDivider(scoreToBeat)+" ObraTia logos!";
						currentScore = GameController.instance.coin4Collected;
					if (GameController.instance.coin4Collected >= scoreToBeat) {
						conditionCompleted++;
						if (GameController.instance.coin4Collected > PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr]) {
							PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+starNr] = GameController.instance.coin4Collected;
							if (!starOwned) {
								CollectStar(starNr);
								
								starCount++;
								newStarCount++;
							}
						}
						}
					break;
				}
					
				// Saves after each star, so a best-score update is written before the next star is
				// judged.
				PrefsManager.instance.SavePrefs();
					
				// starCount rises at most once per star, either owned or new, so it can reach 3
				// only on the last pass. highest_race_maxed is then sent once.
				if (starCount >= 3) {
					UserProperties.instance.SendUserProperties("highest_race_maxed",Global.currentMode+1, true);
				}
				
				// Keeps each star's measured value for the percentages computed after the loop.
				switch (starNr)
				{
					case 0:
						star1Score = currentScore;
					break;
					
					case 1:
						star2Score = currentScore;
					break;
					
					case 2:
						star3Score = currentScore;
					break;
				}
			}
			
			// Resets to star 1's target, because the loop left star 3's target here.
			scoreToBeat = TracksData.instance.stage[(int)Global.currentMode].scoreToBeat[0];
			
			// Each star's percentage is score over target times 100, rounded; 1200 against a
			// target of 1500 gives 80.
			star1Perc = Convert.ToInt32(star1Score / Convert.ToSingle(scoreToBeat) * 100);
			star2Perc = Convert.ToInt32(star2Score / Convert.ToSingle(star2Target) * 100);
			star3Perc = Convert.ToInt32(star3Score / Convert.ToSingle(star3Target) * 100);
			
			// Reports the collected star total plus the stars newly earned in this call.
			UserProperties.instance.SendUserProperties("stars_achieved",Global.starsCollected + newStarCount, true);
			
			// Rater outcome: a new star counts as a win, an already owned star without a new one
			// as a plain game, and no star at all as a loss.
			if (alreadyCollected && !Global.newStar) {
				MIVEFEN.Rater.Example.Rater.instance.AddGame();
			}
			else if (!alreadyCollected && !Global.newStar) {
				MIVEFEN.Rater.Example.Rater.instance.AddGameLoose();
			}
			else if (Global.newStar) {
				MIVEFEN.Rater.Example.Rater.instance.AddGameWin();
			}
			
			// Stage events include all three star percentages; the twoWay and crash variants
			// differ as in the daily branch. The average speed is (distance - headStart) / 1000 /
			// (totalTime / 3600); for example, 5200, 200 and 180 give 5 / 0.05 = 100.
			if (Global.playModeType == Global.PlayModeType.twoWay) {
				if (endType == "crash") {
					SwrveEvents.instance.SendEvent("gameplay.normal." + (Global.currentMode+1) + ".finish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
						SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
						"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
						Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
						"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "carID", 
						CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId.ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), "endType", 
						endType, "maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
						"wrongWayDistance", ((float)Convert.ToInt32(GameController.instance.scoreWrongWay)).ToString(), "nitroTime", Convert.ToInt32(nitroTime).ToString(), 
						"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
						nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
						"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
						"points", score.ToString(), "cash", money.ToString(), "star1Percent", star1Perc.ToString(), 
						"star2Percent", star2Perc.ToString(),  "star3Percent", star3Perc.ToString(), "crash_type", GameController.instance.crashType);
				}
				else {
					SwrveEvents.instance.SendEvent("gameplay.normal." + (Global.currentMode+1) + ".finish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
						SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
						"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
						Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
						"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "carID", 
						CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId.ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), "endType", 
						endType, "maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
						"wrongWayDistance", ((float)Convert.ToInt32(GameController.instance.scoreWrongWay)).ToString(), "nitroTime", Convert.ToInt32(nitroTime).ToString(), 
						"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
						nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
						"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
						"points", score.ToString(), "cash", money.ToString(), "star1Percent", star1Perc.ToString(), 
						"star2Percent", star2Perc.ToString(),  "star3Percent", star3Perc.ToString());
				}
				
				// As with boss races, referenceFinish needs a fuel-out ending, no continues and
				// the suggested car.
				if (GameController.instance.continueCounter == 0) {
					if (GameController.instance.gasFinished) {
						if (CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId == TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].suggestedCar) {
							SwrveEvents.instance.SendEvent("gameplay.normal." + (Global.currentMode+1) + ".referenceFinish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
							SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
							"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
							Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
							"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), 
							"maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
							"wrongWayDistance", ((float)Convert.ToInt32(GameController.instance.scoreWrongWay)).ToString(), "nitroTime", Convert.ToInt32(nitroTime).ToString(), 
							"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
							nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
							"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart) / 1000 / (GameController.instance.totalTime/3600)).ToString(),
							"points", score.ToString(), "cash", money.ToString(), "star1Percent", star1Perc.ToString(), 
							"star2Percent", star2Perc.ToString(),  "star3Percent", star3Perc.ToString());
						}
					}
				}
			}
			else {
				if (endType == "crash") {
					SwrveEvents.instance.SendEvent("gameplay.normal." + (Global.currentMode+1) + ".finish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
						SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
						"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
						Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
						"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "carID", 
						CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId.ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), "endType", 
						endType, "maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
						"nitroTime", Convert.ToInt32(nitroTime).ToString(), 
						"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
						nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
						"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart)/1000 / (GameController.instance.totalTime/3600)).ToString(),
						"points", score.ToString(), "cash", 
						money.ToString(), "star1Percent", star1Perc.ToString(), 
						"star2Percent", star2Perc.ToString(),  "star3Percent", star3Perc.ToString(), "crash_type", GameController.instance.crashType);
				}
				else {
					SwrveEvents.instance.SendEvent("gameplay.normal." + (Global.currentMode+1) + ".finish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
						SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
						"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
						Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
						"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "carID", 
						CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId.ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), "endType", 
						endType, "maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
						"nitroTime", Convert.ToInt32(nitroTime).ToString(), 
						"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
						nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
						"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart) / 1000 / (GameController.instance.totalTime/3600)).ToString(),
						"points", score.ToString(), "cash", money.ToString(), "star1Percent", star1Perc.ToString(), 
						"star2Percent", star2Perc.ToString(),  "star3Percent", star3Perc.ToString());
				}
				
				if (GameController.instance.continueCounter == 0) {
					if (GameController.instance.gasFinished) {
						if (CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId == TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].suggestedCar) {
							SwrveEvents.instance.SendEvent("gameplay.normal." + (Global.currentMode+1) + ".referenceFinish", "continuationsUsed", GameController.instance.continueCounter.ToString(), "raceTime", 
							SwrveDataTransform.GameTime(GameController.instance.totalTime).ToString(), "nearMiss", OverTake.instance.overTaked.ToString(), 
							"coinMagnetUsed", Convert.ToInt32(GameController.instance.coinMagnetBoost).ToString(), "cashMultiplierUsed",
							Convert.ToInt32(GameController.instance.cashMultiplier).ToString(), "turboUsed", Convert.ToInt32(GameController.instance.turbo).ToString(), 
							"fasterNitroRefillUsed", Convert.ToInt32(GameController.instance.fasterNitroRefill).ToString(), "highestCombo", OverTake.instance.maxCombo.ToString(), 
							"maxSpeedDistance", ((float)GameController.instance.maxSpeedDistance).ToString(),
							"nitroTime", Convert.ToInt32(nitroTime).ToString(), 
							"coinsCollectionRatio", coinRatio.ToString(), "nearMissRatio", 
							nearMissRatio.ToString(), "distance", Convert.ToInt32(GameController.instance.distanceTravelled).ToString(), 
							"avgSpeed", Convert.ToInt32((GameController.instance.distanceTravelled - GameController.instance.headStart) / 1000 / (GameController.instance.totalTime/3600)).ToString(),
							"points", score.ToString(), "cash", money.ToString(), "star1Percent", star1Perc.ToString(), 
							"star2Percent", star2Perc.ToString(),  "star3Percent", star3Perc.ToString());
						}
					}
				}
			}
		}
		
		// Offers doubling only to players without the doubling purchase and only when the network
		// is reachable; the price text comes from the shop.
		if (PrefsManager.prefsContainer.doubleMoney==0 && Application.internetReachability != NetworkReachability.NotReachable) {
			purchaseWindow.SetActive(true);
			videoWindow.SetActive(true);
			purchasePrice.text = ShopManager.instance.GetPrice(ShopManager.PurchaseType.doubleMoney);
			// The panels slide 310 units in from opposite sides once the star animations are done.
			// With two new stars, animDelay is 0.3 + 1.0 = 1.3, so they start at 2.3 seconds.
			iTween.MoveBy(purchaseWindow,iTween.Hash("x",310f,"time",1f,"delay",animDelay + 1));
			iTween.MoveBy(videoWindow,iTween.Hash("x",-310f,"time",1f,"delay",animDelay + 1));
		}
		
		// conditionCompleted divided by the lifetime gamesPlayed count, which already includes
		// this race.
		UserProperties.instance.SendUserProperties("stars_ratio",conditionCompleted/Convert.ToSingle(PrefsManager.prefsContainer.gamesPlayed), false);
	}
	
	/// <summary>
	/// Animates the given star at the current delay, then adds 0.5 so the next star follows it, and
	/// sets Global.newStar for the rater and restart-button logic.
	/// </summary>
	public void CollectStar (int starNum)
	{
		summaryStar.SetStar(starNum,animDelay);
		animDelay+=0.5f;
		Global.newStar = true;
	}
	
	/// <summary>
	/// Doubles the cash after an offer: hides both panels, credits money a second time and shows
	/// twice money in the reward labels.
	/// </summary>
	public void ShowDoubleCash()
	{
		doubledText.SetActive(true);
		doubled = true;
		videoDoubled = true;
		purchaseWindow.SetActive(false);
		videoWindow.SetActive(false);
		// money was credited once in Start, so this second credit makes the total twice money.
		ShopManager.instance.CreditBalance((decimal)money);
		for (int i = 0; i < scoreText.Length; i++) {
			reward[i].text = Global.NumbersDivider(2 * money);
		}
		// Reports the balance again so analytics see the extra credit.
		UserProperties.instance.SendUserProperties("monetization_soft_balance",PrefsManager.prefsContainer.moneyBalance, false);
	}
	
	/// <summary>
	/// Reports the final cash to analytics, then either shows the rating prompt or opens the
	/// garage.
	/// </summary>
	public void GoToGarage()
	{
		if (videoDoubled) {
			if (PrefsManager.prefsContainer.doubleMoney==0) {
				// After a video doubling, the basic and video sums are reported twice, matching
				// the doubled credit.
				SwrveEvents.instance.SendCurrencyGiven("soft+Video",moneyBasic+moneyVideo+moneyBasic+moneyVideo);
			}
		}
		else {
			if (PrefsManager.prefsContainer.doubleMoney==0) {
				SwrveEvents.instance.SendCurrencyGiven("soft+Video",moneyBasic+moneyVideo);
			}
			else {
				SwrveEvents.instance.SendCurrencyGiven("soft+Video po x2",moneyBasic+moneyVideo);
			}
		}
		
		// If the rating prompt is shown, backWindow is set to 1 and the garage is not opened here.
		if (MIVEFEN.Rater.Standard.StandardRaterBase<MIVEFEN.Rater.Example.RaterController>.Instance.Show ("show_apprater_1") ) {
			MIVEFEN.Rater.Example.Rater.instance.backWindow = 1;
		}
		else {
			GameInterface.instance.OpenGarage();
		}
	}
	
	public void GoToModeSelect()
	{
		// Hands navigation to GameInterface; no result state is changed.
		GameInterface.instance.OpenModeSelect();
	}
	
	public void RestartGame()
	{
		// Restart is left to GameInterface.
		GameInterface.instance.Restart();
	}
	
	/// <summary>
	/// Hides the video panel only when an ad is ready, then asks GameController to try to play it.
	/// </summary>
	public void TryShowVideo()
	{
		if (InstantVideo.instance.hasAd) {
			videoWindow.SetActive(false);
		}
		GameController.instance.TryShowVideo();
	}
}

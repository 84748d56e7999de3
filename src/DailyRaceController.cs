/*
 * Drives the daily race button on the map. It turns the saved time of the last daily race into one
 * of three labels: a countdown, "COMPLETED" or "GO NOW". Start parses the saved string once into
 * lockDateTime and turns on the per-frame checks. Update re-reads the same string every frame to
 * compare its calendar day, and stops checking once it falls back to "GO NOW". TryStartDaily uses
 * the label text itself as its gate, then picks a stage, copies that stage's settings into Global
 * and opens the stage info screen.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyRaceController : MonoBehaviour {
	/// <summary>
	/// Set in Start and cleared in OnDestroy, so it is null before the first frame and after the
	/// object is gone.
	/// </summary>
	public static DailyRaceController instance;

	public TextMesh dailyText;
	public bool newDaily = true;
	public int loadTrackNr;

	public GameObject dailyRacePinPlate;
	public Renderer dailyRaceTextRend;
	public GameObject indicator;

	/// <summary>
	/// Parsed from the saved string only in Start; the countdown is measured from this time.
	/// </summary>
	DateTime lockDateTime;
	/// <summary>
	/// Re-parsed from the saved string in Update and TryStartDaily; only its Day and Month are
	/// compared with today's.
	/// </summary>
	DateTime lockDateTimeLong;
	/// <summary>
	/// While true, Update keeps choosing the label. It is set false once "GO NOW" is shown, so that
	/// branch and its ShowDailyAnims call run only once.
	/// </summary>
	bool updateTime = false;
	/// <summary>
	/// True only when Start found no saved daily, which lets TryStartDaily proceed without checking
	/// the label.
	/// </summary>
	bool firstDailyRace = false;
	
	string lastDaily;
	TimeSpan deltaTime;
	TimeSpan timeSpan;

	void Start () {
		instance = this;

		string savedDaily = PrefsManager.prefsContainer.lastDaily;
		// An empty saved string means no daily race has been recorded, so the button is ready at
		// once and no countdown is needed.
		if(savedDaily == "") {
			updateTime = false;
			firstDailyRace = true;
			dailyText.text = "GO NOW";
			indicator.SetActive(true);
			ShowDailyAnims();
		}else { 
			indicator.SetActive(false);
			// If parsing fails, lockDateTime stays at DateTime.MinValue, so the elapsed time in
			// Update is huge and the countdown branch is skipped.
			DateTime.TryParse(savedDaily, out lockDateTime);
			updateTime = true;
		}
	}

	void OnDestroy () {
		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}

	void Update () {
		// The saved string is read every frame, so a value written elsewhere during the session is
		// picked up on the next frame.
		lastDaily = PrefsManager.prefsContainer.lastDaily;
		DateTime.TryParse(lastDaily, out lockDateTimeLong);

		if(updateTime) {
			deltaTime = DateTime.Now.Subtract(lockDateTime);
			// The countdown shows only while three things hold: the time since lockDateTime is
			// shorter than Global.retryTime, the race is not completed, and the saved daily
			// matches today's day and month.
			if(deltaTime < Global.retryTime && PrefsManager.prefsContainer.dailyCompleted != 1) {
				if(lockDateTimeLong.Day == DateTime.Now.Day) {
					if(lockDateTimeLong.Month == DateTime.Now.Month) {
						// This check matters because a failed parse of an empty string leaves
						// lockDateTimeLong on 1 January, which would match the day and month on
						// that date.
						if(lastDaily != "") {
							timeSpan = Global.retryTime - deltaTime;
							// Shows the remaining hours, minutes and seconds as two digits each;
							// for example, 3 h 5 min 9 s left gives "03:05:09".
							dailyText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
							indicator.SetActive(false);
							return;	
						}
					}
				}
			}
			// "COMPLETED" holds only while the saved daily has today's day and month; on a later
			// day this falls through to "GO NOW".
			if(PrefsManager.prefsContainer.dailyCompleted == 1) {
				if(lockDateTimeLong.Day == DateTime.Now.Day) {
					if(lockDateTimeLong.Month == DateTime.Now.Month) {
						if(lastDaily != "") {
							dailyText.text = "COMPLETED";
							indicator.SetActive(false);
							return;	
						}
					}
				}
			}
				// Reached when neither the countdown nor "COMPLETED" applies. Clearing updateTime
				// stops all further label checks for the rest of this object's life.
				dailyText.text = "GO NOW";
				ShowDailyAnims();
				updateTime = false;
				indicator.SetActive(true);
		}
	}

	public void ShowDailyAnims() {
		StartCoroutine("DailyRacePlateSine");
		StartCoroutine("DailyRaceTextShine");
	}

	/// <summary>
	/// Sweeps the shader's "_Progress" value from 0.03 down past -1 at 0.4 per second, which takes
	/// about 2.6 seconds. It then pauses 1.5 seconds and starts a fresh copy of itself, so the
	/// shine repeats indefinitely.
	/// </summary>
	IEnumerator DailyRaceTextShine () {
		yield return null;
		float dl_shine = 3f / 100f;
		while(dl_shine > -1) {
			yield return null;
			dl_shine -= 0.4f * Time.deltaTime;
			dailyRaceTextRend.renderer.material.SetFloat("_Progress", dl_shine);
		}
		yield return new WaitForSeconds(1.5f);
		StartCoroutine("DailyRaceTextShine");
	}

	/// <summary>
	/// Pulses the plate's x and y scale together as 1 + sin(phase)/15, between about 0.93 and 1.07.
	/// The phase grows 7 radians per second, so one pulse lasts about 0.9 seconds; the loop never
	/// ends by itself.
	/// </summary>
	IEnumerator DailyRacePlateSine () {
		yield return null;
		float dl_plateSine = 0;
		while(true) {
			yield return null;
			dl_plateSine += 7f * Time.deltaTime;
			Vector3 dl_plateScale = dailyRacePinPlate.transform.localScale;
			dl_plateScale.x = 1f + Mathf.Sin(dl_plateSine) / 15f;
			dl_plateScale.y = dl_plateScale.x;
			dailyRacePinPlate.transform.localScale = dl_plateScale;
		}
	}

	/// <summary>
	/// Does nothing unless this is the first daily race or the label reads "GO NOW", so a tap
	/// during the countdown or after "COMPLETED" is ignored.
	/// </summary>
	public void TryStartDaily () {
		TimeSpan deltaTime = DateTime.Now.Subtract(lockDateTime);

		if(firstDailyRace || dailyText.text == "GO NOW") {
			MainMap.instance.isBonus = true;
			int mapNr;
			Global.SceneType scene;
			string lDaily = PrefsManager.prefsContainer.lastDaily;
			DateTime.TryParse(lDaily, out lockDateTimeLong);
			// A new stage is drawn when nothing is saved or the saved daily is from another day or
			// month. Otherwise the stage stored earlier today is reused, so repeated tries replay
			// the same track.
			if(lockDateTimeLong.Day != DateTime.Now.Day || lockDateTimeLong.Month != DateTime.Now.Month || lDaily == "") {
				newDaily = true;
			}else{
				newDaily = false;
			}

			if(newDaily) {
				// Stages are split into 7 equal blocks, one per tier, and a random stage is taken
				// from the current tier's block. For example, with 21 stages and tier 2 the value
				// ranges from 3 to 5.
				loadTrackNr = UnityEngine.Random.Range(0, DailyRaceData.instance.stage.Length / 7) + DailyRaceData.instance.stage.Length / 7 * (Global.GetCurrentTier() - 1);
				mapNr = DailyRaceData.instance.stage[loadTrackNr].mapNr;
				// Stored in prefs so that later tries on the same day load this same stage through
				// the else branch.
				PrefsManager.prefsContainer.currentDailyRace = loadTrackNr;
			}else{
				loadTrackNr = PrefsManager.prefsContainer.currentDailyRace;
				mapNr = DailyRaceData.instance.stage[loadTrackNr].mapNr;
			}
			
			
			Global.playModeType = Global.PlayModeType.bonus;
			// Map numbers 1 to 7 each select a scene; any other number falls back to the same
			// scene as 1.
			if(mapNr == 1)
				scene = Global.SceneType.postapoDay;
			else if(mapNr == 2)
				scene = Global.SceneType.snow;
			else if(mapNr == 3)
				scene = Global.SceneType.snowNight;
			else if(mapNr == 4)
				scene = Global.SceneType.postapoNight;
			else if(mapNr == 5)
				scene = Global.SceneType.desert;
			else if(mapNr == 6)
				scene = Global.SceneType.tokyo;
			else if(mapNr == 7)
				scene = Global.SceneType.lasVegas;
			else
				scene = Global.SceneType.postapoDay;

			
			// From here the chosen stage's settings are copied into the matching Global fields,
			// before the stage info screen is shown.
			Global.currentMode = loadTrackNr;
			Global.sceneType = scene;
			Global.stageBonus = DailyRaceData.instance.stage[loadTrackNr].multiplier;
			Global.scoreToBeat = DailyRaceData.instance.stage[loadTrackNr].scoreToBeat;
			Global.trafficCarLimit = DailyRaceData.instance.stage[loadTrackNr].trafficCarLimit;
			Global.trafficCarLimitMax = DailyRaceData.instance.stage[loadTrackNr].trafficCarLimitMax;
			Global.roadWorkSideMin = DailyRaceData.instance.stage[loadTrackNr].roadWorkSideMin;
			Global.roadWorkSideMax = DailyRaceData.instance.stage[loadTrackNr].roadWorkSideMax;
			Global.roadWorksChance = DailyRaceData.instance.stage[loadTrackNr].roadWorksChance;
			Global.minStarsInGroup = DailyRaceData.instance.stage[loadTrackNr].minStarsInGroup;
			Global.maxStarsInGroup = DailyRaceData.instance.stage[loadTrackNr].maxStarsInGroup;
			Global.timeToCar = DailyRaceData.instance.stage[loadTrackNr].timeToCar;
			Global.rayDistance = DailyRaceData.instance.stage[loadTrackNr].rayDistance;
			Global.minAddCarSpawnDistance = DailyRaceData.instance.stage[loadTrackNr].minAddCarSpawnDistance;
			Global.maxAddCarSpawnDistance = DailyRaceData.instance.stage[loadTrackNr].maxAddCarSpawnDistance;
			Global.trafficCarsSpeedModMin = DailyRaceData.instance.stage[loadTrackNr].trafficCarsSpeedModMin;
			Global.trafficCarsSpeedModMax = DailyRaceData.instance.stage[loadTrackNr].trafficCarsSpeedModMax;
			Global.oldRoadWorksChance = DailyRaceData.instance.stage[loadTrackNr].oldRoadWorksChance;
			Global.oneLaneBlockLongChance = DailyRaceData.instance.stage[loadTrackNr].oneLaneBlockLongChance;
			Global.oneLaneBlockLongMidChance = DailyRaceData.instance.stage[loadTrackNr].oneLaneBlockLongMidChance;
			Global.oneLaneBlockShortChance = DailyRaceData.instance.stage[loadTrackNr].oneLaneBlockShortChance;
			Global.twoLanesChance = DailyRaceData.instance.stage[loadTrackNr].twoLanesChance;
			Global.twoLanesSChance = DailyRaceData.instance.stage[loadTrackNr].twoLanesSChance;
			Global.twoLanesShortChance = DailyRaceData.instance.stage[loadTrackNr].twoLanesShortChance;
			Global.policeTrapChance = DailyRaceData.instance.stage[loadTrackNr].policeTrapChance;
			Global.policeTrapLongChance = DailyRaceData.instance.stage[loadTrackNr].policeTrapLongChance;
			Global.policeTrapSameLaneChance = DailyRaceData.instance.stage[loadTrackNr].policeTrapSameLaneChance;
			Global.roadWorkSideChance = DailyRaceData.instance.stage[loadTrackNr].roadWorkSideChance;
			Global.policeChaseSpikesChance = DailyRaceData.instance.stage[loadTrackNr].policeChaseSpikesChance;
			Global.policeRoadWorksChance = DailyRaceData.instance.stage[loadTrackNr].policeRoadWorksChance;
			Global.policeOilChance = DailyRaceData.instance.stage[loadTrackNr].policeOilChance;
			Global.policeCarOnPlayersTrackChance = DailyRaceData.instance.stage[loadTrackNr].policeCarOnPlayersTrackChance;
			Global.policeRoadWorkSideMin = DailyRaceData.instance.stage[loadTrackNr].policeRoadWorkSideMin;
			Global.policeRoadWorkSideMax = DailyRaceData.instance.stage[loadTrackNr].policeRoadWorkSideMax;
			Global.policeOldRoadWorkChance = DailyRaceData.instance.stage[loadTrackNr].policeOldRoadWorkChance;
			Global.policeOneLaneBlockLongChance = DailyRaceData.instance.stage[loadTrackNr].policeOneLaneBlockLongChance;
			Global.policeOneLaneBlockLongMidChance = DailyRaceData.instance.stage[loadTrackNr].policeOneLaneBlockLongMidChance;
			Global.policeOneLaneBlockLongChace = DailyRaceData.instance.stage[loadTrackNr].policeOneLaneBlockLongChace;
			Global.policeOneLaneBlockShortChance = DailyRaceData.instance.stage[loadTrackNr].policeOneLaneBlockShortChance;
			Global.policeTwoLanesChance = DailyRaceData.instance.stage[loadTrackNr].policeTwoLanesChance;
			Global.policeTwoLanesSChance = DailyRaceData.instance.stage[loadTrackNr].policeTwoLanesSChance;
			Global.policeTwoLanesShortChance = DailyRaceData.instance.stage[loadTrackNr].policeTwoLanesShortChance;
			Global.oilChance = DailyRaceData.instance.stage[loadTrackNr].oilChance;
			Global.policeTrafficLimit = DailyRaceData.instance.stage[loadTrackNr].policeTrafficLimit;
			Global.timeToNewCar = DailyRaceData.instance.stage[loadTrackNr].timeToNewCar;
			Global.spawnType = DailyRaceData.instance.stage[loadTrackNr].spawnType;
			Global.startChance = DailyRaceData.instance.stage[loadTrackNr].startChance;
			Global.timeToChangeInterval = DailyRaceData.instance.stage[loadTrackNr].timeToChange;
			Global.minChance = DailyRaceData.instance.stage[loadTrackNr].minChance;
			Global.maxChance = DailyRaceData.instance.stage[loadTrackNr].maxChance;
			Global.timeChange = DailyRaceData.instance.stage[loadTrackNr].timeChange;
			Global.changeChance = DailyRaceData.instance.stage[loadTrackNr].changeChance;
			Global.coin2Chance = DailyRaceData.instance.stage[loadTrackNr].coin2Chance;
			Global.coin2FrontChance = DailyRaceData.instance.stage[loadTrackNr].coin2FrontChance;
			Global.coin2BackDif = DailyRaceData.instance.stage[loadTrackNr].coin2BackDif;
			Global.coin2FrontDif = DailyRaceData.instance.stage[loadTrackNr].coin2FrontDif;
			Global.coin2Limit = DailyRaceData.instance.stage[loadTrackNr].coin2Limit;
			Global.coin2DoubleChance = DailyRaceData.instance.stage[loadTrackNr].coin2DoubleChance;
			Global.coin3Chance = DailyRaceData.instance.stage[loadTrackNr].coin3Chance;
			Global.coin3Limit = DailyRaceData.instance.stage[loadTrackNr].coin3Limit;
			// The finder, coin4 and word settings are not taken from the stage; they are forced
			// off or to zero for every daily race.
			Global.finderMode = false;
			Global.coin4Chance = 0;
			Global.coin4Distance = 0;
			Global.coin4FarTrackChance = 0;
			Global.radarChance = DailyRaceData.instance.stage[loadTrackNr].radarChance;
			Global.radarLimit = DailyRaceData.instance.stage[loadTrackNr].radarLimit;
			Global.farRadarSpeed = DailyRaceData.instance.stage[loadTrackNr].farRadarSpeed;
			Global.farRadarSpeed2 = DailyRaceData.instance.stage[loadTrackNr].farRadarSpeed2;
			Global.policeStartSpeed = DailyRaceData.instance.stage[loadTrackNr].policeStartSpeed;
			Global.policeEscapeSpeed = DailyRaceData.instance.stage[loadTrackNr].policeEscapeSpeed;
			Global.policeEscapeOn = DailyRaceData.instance.stage[loadTrackNr].policeEscapeOn;
			Global.policeCatchOn = DailyRaceData.instance.stage[loadTrackNr].policeCatchOn;
			Global.policeMaxTime = DailyRaceData.instance.stage[loadTrackNr].policeMaxTime;
			Global.escapeModifier = DailyRaceData.instance.stage[loadTrackNr].escapeModifier;
			Global.wordSize = 0;
			Global.startSpeed = DailyRaceData.instance.stage[loadTrackNr].speedLimit;
			Global.dailyReward = DailyRaceData.instance.stage[loadTrackNr].reward;
			
			Global.isBoss = false;
			
			// Opens the stage info screen; the race itself does not start in this method.
			MenuController2.instance.ShowStageInfo();
		}
	}	
}

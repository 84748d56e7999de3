/*
 * Loads per-stage tuning from a tab-separated table into an array of StageData and tracks beaten
 * tracks per tier to set the global tier unlock flags. Start publishes the instance, keeps the
 * object across scene loads and starts a coroutine that waits for SwrveController, bounded by
 * Global.contentWaitTime, before parsing. LoadData reads a copy in persistent data if one exists,
 * else the bundled resource, and also writes each stage's three score targets into PrefsManager.
 * TrackBeat later raises one tier's count, saves it and re-checks the unlock threshold for the
 * next tier.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class TracksData : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start, so it stays null until this component's Start has run.
	/// </summary>
	public	static	TracksData	instance;

	/// <summary>
	/// Built by LoadData: element s holds the data row after the header whose index is s + 1.
	/// </summary>
	public StageData[]		stage;
	/// <summary>
	/// Goal kinds a stage can use; GetScoreReq maps the table's text labels onto these.
	/// </summary>
	public enum scoreReq	{ points, nearMiss, stars, distance, maxCombo, gears, tbulls }

	/// <summary>
	/// Set at the end of LoadData; once true, later LoadData calls return at once, so the table is
	/// parsed only once per instance.
	/// </summary>
	public bool	initialized;

	//	Score to Tier % requirements
	public	float[]			tierPercentage = new float[7];
	/// <summary>
	/// Tier N+1 unlocks when the beaten-track count of tier N is strictly greater than tierNlock:
	/// with 3, the fourth beaten track unlocks it.
	/// </summary>
	public	int				tier2lock = 3;
	public	int				tier3lock = 3;
	public	int				tier4lock = 3;
	public	int				tier5lock = 3;
	public	int				tier6lock = 3;
	public	int				tier7lock = 3;
	
	//	Lock stage counter
	int lockCounter;

	void Start()
	{
		instance	= this;

		// Keeps this object and its data alive across scene loads so instance stays valid.
		DontDestroyOnLoad(gameObject);

		TryLoadData();
	}

	void TryLoadData()
	{
		StartCoroutine("WaitForSwrve");
	}

	/// <summary>
	/// Polls every 0.01 s until SwrveController is ready or Global.contentWaitTime seconds have
	/// passed, then loads anyway; a timeout does not skip loading.
	/// </summary>
	IEnumerator WaitForSwrve()
	{
		float	startTime = Time.time;
		while (!SwrveController.IsReady() && Time.time - startTime < Global.contentWaitTime)
		{
			yield return new WaitForSeconds(0.01f);
		}

		// Waits one more frame before parsing.
		yield return 0;
		
		LoadData();
	}

	void LoadData()
	{
		if (initialized)
			return;

		string path = Application.persistentDataPath + "/STAGES.txt";				
		string[] lines;
		
		//	Use the stored copy if available
		if (File.Exists(path))	
		{
			lines = File.ReadAllText(path).TrimEnd('\r', '\n').Split('\n');
		}
		else
		{
			//	Read data from project resources
			path = "text/STAGES";
			// A TextAsset must exist at Resources/text/STAGES, since the loaded asset is read
			// without a null check.
			TextAsset asset = Resources.Load(path) as TextAsset;
			lines = asset.text.TrimEnd('\r', '\n').Split('\n');
		}

		// The first line is a header, so file line k becomes stage[k - 1]. Trailing newlines are
		// dropped before splitting, and every later line must be a full row.
		stage = new StageData[lines.Length - 1];

		for (int i = 1; i < lines.Length; i++)
		{
			int	column = 0;

			stage[i - 1] = new StageData();
			// Fields are tab-separated; column 0 is never read.
			string[] columns = lines[i].Split('\t');
			// Floats parse with the invariant culture, so '.' is the decimal separator whatever
			// the device locale; the Convert.ToInt32 calls use the current culture.
			stage[i - 1].multiplier			= Convert.ToSingle(columns[1], CultureInfo.InvariantCulture);
			stage[i - 1].mode				= GetMode(columns[2]);
			
			//	Different Score requirements
			for (int j = 0; j < 3; j++)
			{
				// Goal types sit in columns 3, 5 and 7 and their targets in 4, 6 and 8: for j = 1
				// the type is columns[5] and the target columns[6].
				stage[i - 1].scoreToBeatReq[j]		= GetScoreReq(columns[3 + 2 * j]);
			}
			//	Different Score requirements to unlock stage
			for (int j = 0; j < 3; j++)
			{
				stage[i - 1].scoreToBeat[j]		= Convert.ToInt32(columns[4 + 2 * j]);
				
				//	Store the score requirement
				PrefsManager.prefsContainer.scoreReq[3 * (i - 1) + j] = stage[i - 1].scoreToBeat[j];
				// Targets are stored flat, three per stage, at 3 * s + j: stage index 2, goal 1
				// goes to slot 7. Prefs are saved after every goal, so three saves per stage.
				PrefsManager.instance.SavePrefs();
				
				//	Word count
				if (stage[i - 1].scoreToBeatReq[j] == scoreReq.stars)
				{
					// A stars, gears or tbulls goal sets wordSize to its target and coin4Type to
					// 0, 1 or 2. If several goals are of these kinds, the one with the highest j
					// wins; with none, both keep their default of 0.
					stage[i - 1].wordSize = stage[i - 1].scoreToBeat[j];
					stage[i - 1].coin4Type = 0;
				}
				//	Gear count
				else if (stage[i - 1].scoreToBeatReq[j] == scoreReq.gears)
				{
					stage[i - 1].wordSize = stage[i - 1].scoreToBeat[j];
					stage[i - 1].coin4Type = 1;
				}
				//	Badge count
				else if (stage[i - 1].scoreToBeatReq[j] == scoreReq.tbulls)
				{
					stage[i - 1].wordSize = stage[i - 1].scoreToBeat[j];
					stage[i - 1].coin4Type = 2;
				}
			}

			// Goal columns end at 8, so the rest start at column 9; the double increment skips
			// column 10.
			column = 9;

			stage[i - 1].mapNr				= Convert.ToInt32(columns[column]);
			column++;
			column++;

			// From here each field reads the next column in order, so adding, removing or moving a
			// column in the table needs the same change here.
			stage[i - 1].roadWorksChance	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].oilChance			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].trafficCarLimit	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].trafficCarLimitMax	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].timeToNewCar		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].rayDistance		= Convert.ToSingle(columns[column], CultureInfo.InvariantCulture);
			column++;
			stage[i - 1].spawnType			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].startChance		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].timeToChange		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].minChance			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].maxChance			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].timeChange			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].changeChance		= Convert.ToInt32(columns[column]) ;
			column++;

			stage[i - 1].coin2Chance		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].coin2FrontChance	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].coin2BackDif		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].coin2FrontDif		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].coin2Limit			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].coin2DoubleChance	= Convert.ToInt32(columns[column]) ;
			column++;

			stage[i - 1].coin3Chance		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].coin3Limit			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].coin4Chance		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].coin4FarTrackChance= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].coin4Distance		= Convert.ToInt32(columns[column]) ;
			column++;

			stage[i - 1].radarChance		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].radarLimit			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].farRadarSpeed		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].farRadarSpeed2		= Convert.ToInt32(columns[column]) ;
			column++;

			stage[i - 1].policeStartSpeed	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeEscapeSpeed	= Convert.ToSingle(columns[column], CultureInfo.InvariantCulture);
			column++;
			stage[i - 1].policeEscapeOn		= Convert.ToSingle(columns[column], CultureInfo.InvariantCulture);
			column++;
			stage[i - 1].policeCatchOn		= Convert.ToSingle(columns[column], CultureInfo.InvariantCulture);
			column++;
			stage[i - 1].policeMaxTime		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].escapeModifier		= Convert.ToInt32(columns[column]) ;
			column++;

			stage[i - 1].time				= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].tier				= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].minStarsInGroup	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].maxStarsInGroup	= Convert.ToInt32(columns[column]) ;
			column++;

			stage[i - 1].timeToCar		= Convert.ToSingle(columns[column], CultureInfo.InvariantCulture);
			column++;
			stage[i - 1].minAddCarSpawnDistance		= Convert.ToSingle(columns[column], CultureInfo.InvariantCulture);
			column++;
			stage[i - 1].maxAddCarSpawnDistance		= Convert.ToSingle(columns[column], CultureInfo.InvariantCulture);
			column++;

			stage[i - 1].trafficCarsSpeedModMin		= Convert.ToSingle(columns[column], CultureInfo.InvariantCulture);
			column++;
			stage[i - 1].trafficCarsSpeedModMax		= Convert.ToSingle(columns[column], CultureInfo.InvariantCulture);
			column++;
			
			stage[i - 1].roadWorkSideMin	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].roadWorkSideMax	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].oldRoadWorksChance			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].oneLaneBlockLongChance		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].oneLaneBlockLongMidChance	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].oneLaneBlockShortChance	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].twoLanesChance				= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].twoLanesSChance			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].twoLanesShortChance		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].roadWorkSideChance			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeChaseSpikesChance	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeRoadWorksChance		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeTrapChance			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeTrapLongChance		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeTrapSameLaneChance	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeCarOnPlayersTrackChance			= Convert.ToInt32(columns[column]) ;
			column++;

			stage[i - 1].policeRoadWorkSideMin			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeRoadWorkSideMax			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeOldRoadWorkChance		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeOneLaneBlockLongChance	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeOneLaneBlockLongMidChance= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeOneLaneBlockShortChance	= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeTwoLanesChance			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeTwoLanesSChance			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeTwoLanesShortChance		= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].policeOilChance				= Convert.ToInt32(columns[column]) ;
			column++;

			stage[i - 1].policeTrafficLimit				= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].suggestedCar					= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].coinMagnetPrice				= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].turboPrice						= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].fasterNitroRefillPrice			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].cashMultiplierPrice			= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].randomBoostPrice				= Convert.ToInt32(columns[column]) ;
			column++;
			stage[i - 1].continuePrice					= Convert.ToInt32(columns[column]) ;
			column++;

			stage[i - 1].continuePriceAdd				= Convert.ToInt32(columns[column]);
			column++;

			// Last column read; Convert.ToBoolean accepts "True" or "False" in any letter case.
			stage[i - 1].videoContinue					= Convert.ToBoolean(columns[column]);
			
			//	Set BOSS races
			if (i > 1 && (i - 1) % 5 == 0 && (i - 1) % 15 != 0)
				stage[i - 1].bossRace  = true;
			else
				stage[i - 1].bossRace = false;
			
			//	Set locks
			if (i > 1 && (i - 1) % 5 == 0)
			{
				// With s = i - 1 as the stage index, each stage at a nonzero multiple of 5 is a
				// lock stage, numbered 0, 1, 2 and so on through lockCounter. Boss races are the
				// same stages minus multiples of 15: stage 10 is both, stage 15 only a lock.
				// lockCounter is never reset, which holds because LoadData runs once.
				stage[i - 1].lockGrindRace = true;
				stage[i - 1].lockNum = lockCounter;
				lockCounter++;
			}
			else
				stage[i - 1].lockGrindRace = false;
		}
		
		// Copies the saved per-tier counts and sets the unlock flags for tiers 2 to 7 whose
		// previous tier's count exceeds its threshold. Index 6 (tier 7) is copied but unlocks
		// nothing, and flags are only ever set here, never cleared.
		for (int i = 0; i < tierPercentage.Length; i++)
		{
			tierPercentage[i] = PrefsManager.prefsContainer.tierPercentage[i];
			
			switch (i)
			{
			case 0:
				if (tierPercentage[i] > tier2lock)
					Global.tier2Unlocked = true;
				break;
			case 1:
				if (tierPercentage[i] > tier3lock)
					Global.tier3Unlocked = true;
				break;
			case 2:
				if (tierPercentage[i] > tier4lock)
					Global.tier4Unlocked = true;
				break;
			case 3:
				if (tierPercentage[i] > tier5lock)
					Global.tier5Unlocked = true;
				break;
			case 4:
				if (tierPercentage[i] > tier6lock)
					Global.tier6Unlocked = true;
				break;
			case 5:
				if (tierPercentage[i] > tier7lock)
					Global.tier7Unlocked = true;
				break;
			}
		}

		initialized = true;
	}

	/// <summary>
	/// Only the exact, case-sensitive texts oneWay and twoWay are matched; anything else, including
	/// an empty cell, becomes bonus.
	/// </summary>
	public Global.PlayModeType	GetMode(string mode)
	{
		switch(mode)
		{
		case "oneWay":	return Global.PlayModeType.oneWay;
		case "twoWay":	return Global.PlayModeType.twoWay;
		default:		return Global.PlayModeType.bonus;
		}
	}

	/// <summary>
	/// Labels must match exactly, including the spaces in "max combo" and "near miss"; "word" maps
	/// to stars, and unknown labels fall back to points.
	/// </summary>
	public scoreReq		GetScoreReq(string req)
	{
		switch(req)
		{
		case "distance"	: return scoreReq.distance;
		case "max combo": return scoreReq.maxCombo;
		case "near miss": return scoreReq.nearMiss;
		case "points"	: return scoreReq.points;
		case "word"		: return scoreReq.stars;
		case "gears"	: return scoreReq.gears;
		case "tbulls"	: return scoreReq.tbulls;
		default			: return scoreReq.points;
		}
	}

	/// <summary>
	/// tier is 1-based and must be 1 to 7; tier 1 uses index 0. The saved value is the in-memory
	/// count plus one, taken before that count is incremented, so both end equal: count 3 becomes 4
	/// in prefs and in memory, and with tier2lock 3 tier 2 unlocks. Tier 7 is counted but unlocks
	/// nothing.
	/// </summary>
	public void TrackBeat(int tier)
	{
		//	Count tracks completed for a tier
		PrefsManager.prefsContainer.tierPercentage[tier - 1] = tierPercentage[tier - 1] + 1;
		PrefsManager.instance.SavePrefs();

		tierPercentage[tier - 1]++;
			
		switch (tier)
		{
		case 1:
			if (tierPercentage[tier - 1] > tier2lock)
				Global.tier2Unlocked = true;
			break;
		case 2:
			if (tierPercentage[tier - 1] > tier3lock)
				Global.tier3Unlocked = true;
			break;
		case 3:
			if (tierPercentage[tier - 1] > tier4lock)
				Global.tier4Unlocked = true;
			break;
		case 4:
			if (tierPercentage[tier - 1] > tier5lock)
				Global.tier5Unlocked = true;
			break;
		case 5:
			if (tierPercentage[tier - 1] > tier6lock)
				Global.tier6Unlocked = true;
			break;
		case 6:
			if (tierPercentage[tier - 1] > tier7lock)
				Global.tier7Unlocked = true;
			break;
		}
	}

	/// <summary>
	/// One row of the stage table. LoadData sets most fields straight from columns, while wordSize
	/// and coin4Type come from the goals and bossRace, lockGrindRace and lockNum from the stage's
	/// position.
	/// </summary>
	[Serializable]
	public class StageData
	{

		public float	multiplier;

		public Global.PlayModeType	mode;
		/// <summary>
		/// Index j pairs scoreToBeatReq[j] with scoreToBeat[j]; both arrays have room for exactly
		/// three goals.
		/// </summary>
		public scoreReq[] scoreToBeatReq = new scoreReq[3];
		public int[]	scoreToBeat	= new int[3];
		public int		mapNr;

		public int		roadWorkSideMin;
		public int		roadWorkSideMax;
		public int 		roadWorksChance;
		public int		oldRoadWorksChance;
		public int		oneLaneBlockLongChance;
		public int		oneLaneBlockLongMidChance;
		public int		oneLaneBlockShortChance;
		public int		twoLanesChance;
		public int		twoLanesSChance;
		public int		twoLanesShortChance;
		public int		policeTrapChance;
		public int		policeTrapLongChance;
		public int		policeTrapSameLaneChance;
		public int		roadWorkSideChance;
		public int		policeChaseSpikesChance;
		public int		policeRoadWorksChance;
		public int		policeOilChance;
		public int		policeTrafficLimit;
		public int		suggestedCar;
		public int		policeCarOnPlayersTrackChance;
		public int		policeRoadWorkSideMin;
		public int		policeRoadWorkSideMax;
		public int		policeOldRoadWorkChance;
		public int		policeOneLaneBlockLongChance;
		public int		policeOneLaneBlockLongMidChance;
		public int		policeOneLaneBlockLongChace;
		public int		policeOneLaneBlockShortChance;
		public int		policeTwoLanesChance;
		public int		policeTwoLanesSChance;
		public int		policeTwoLanesShortChance;
		public int 		oilChance;
		public int 		trafficCarLimit;
		public int 		trafficCarLimitMax;
		public int 		timeToNewCar;
		public float	rayDistance;
		public int 		spawnType;
		public int 		startChance;
		public int 		timeToChange;
		public int 		minChance;
		public int 		maxChance;
		public int		timeChange;
		public int 		changeChance;
		public int		coin2Chance;
		public int		coin2FrontChance; 
		public int		coin2BackDif;
		public int		coin2FrontDif;
		public int		coin2Limit;
		public int		coin2DoubleChance;
		public int		coin3Chance;
		public int		coin3Limit;
		public int		coin4Chance;
		public int		coin4FarTrackChance;
		public int		coin4Distance;
		public int		radarChance;
		public int		radarLimit;
		public int		farRadarSpeed;
		public int		farRadarSpeed2;
		public int		policeStartSpeed;
		public float	policeEscapeSpeed;
		public float	policeEscapeOn;
		public float	policeCatchOn;
		public int		policeMaxTime;
		public int		escapeModifier;
		public int		time;
		public int		tier;
		public int		minStarsInGroup;
		public int		maxStarsInGroup;
		public float	timeToCar;
		public float	minAddCarSpawnDistance;
		public float	maxAddCarSpawnDistance;
		public float	trafficCarsSpeedModMin;
		public float	trafficCarsSpeedModMax;
			
		public int		coinMagnetPrice;
		public int		turboPrice;
		public int		fasterNitroRefillPrice;
		public int		cashMultiplierPrice;
		public int		randomBoostPrice;
		public int		continuePrice;
		
		public int		wordSize;
		
		/// <summary>
		/// 0 for stars, 1 for gears, 2 for tbulls; 0 is also the value when no such goal exists, so
		/// check wordSize as well.
		/// </summary>
		public int		coin4Type;
		public bool		bossRace;
		public bool		lockGrindRace;
		public int		continuePriceAdd;
		
		public bool		videoContinue;

		/// <summary>
		/// Position of this stage among lock stages, counting from 0; set only when lockGrindRace
		/// is true.
		/// </summary>
		public int		lockNum;
	}
}

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;

/// <summary>
/// Game parameters. Initialize on scene start.
/// </summary>
public class GameParameters : MonoBehaviour 
{
	/// <summary>
	/// The instance.
	/// </summary>
	public static GameParameters instance;
	
	/// <summary>
	/// The initialized.
	/// </summary>
	public bool initialized;
	
	/// <summary>
	/// The time to change gear.
	/// </summary>
	public float timeToChangeGear;
	
	/// <summary>
	/// The distance between stars in star group.
	/// </summary>
	public float distanceBetweenStarsInGroup;
	
	/// <summary>
	/// The minimum dist to next star group.
	/// </summary>
	public float minDistToNextStarGroup;
	
	/// <summary>
	/// The distance between car and next star group.
	/// </summary>
	public float distanceBetweenCarAndNextStarGroup;
	
	/// <summary>
	/// The points for distance.
	/// </summary>
	public float pointsForDistance;
	
	/// <summary>
	/// The cash for distance.
	/// </summary>
	public float cashForDistance;
	
	/// <summary>
	/// The points for near miss combo.
	/// </summary>
	public float pointsForNearMissCombo;
	
	/// <summary>
	/// The cash for near miss combo.
	/// </summary>
	public float cashForNearMissCombo;
	
	/// <summary>
	/// The points for near miss combo wrong way multiplier.
	/// </summary>
	public float pointsForNearMissComboWrongWayMultiplier;
	
	/// <summary>
	/// The cash for near miss combo wrong way multiplier.
	/// </summary>
	public float cashForNearMissComboWrongWayMultiplier;
	
	/// <summary>
	/// The points for near miss.
	/// </summary>
	public float pointsForNearMiss;
	
	/// <summary>
	/// The cash for near miss.
	/// </summary>
	public float cashForNearMiss;
	
	/// <summary>
	/// The points for each meter over 100kmh.
	/// </summary>
	public float pointsForEachMeterOver100Kmh;
	
	/// <summary>
	/// The cash for each meter over 100kmh.
	/// </summary>
	public float cashForEachMeterOver100Kmh;
	
	/// <summary>
	/// The points for wrong way.
	/// </summary>
	public float pointsForWrongWay;
	
	/// <summary>
	/// The cash for wrong way.
	/// </summary>
	public float cashForWrongWay;
	
	/// <summary>
	/// The points for star.
	/// </summary>
	public float pointsForStar;
	
	/// <summary>
	/// The cash for star.
	/// </summary>
	public float cashForStar;
	
	/// <summary>
	/// The points for each meter on max speed.
	/// </summary>
	public float pointsForEachMeterOnMaxSpeed;
	
	/// <summary>
	/// The cash for each meter on max speed.
	/// </summary>
	public float cashForEachMeterOnMaxSpeed;
	
	/// <summary>
	/// The turbo boost max speed mod.
	/// </summary>
	public float turboBoostMaxSpeedMod;
	
	/// <summary>
	/// The turbo boost time to max mod.
	/// </summary>
	public float turboBoostTimeToMaxMod;
	
	/// <summary>
	/// The nitro refill for near miss.
	/// </summary>
	public float nitroRefillForNearMiss;
	
	/// <summary>
	/// The nitro refill for1s.
	/// </summary>
	public float nitroRefillFor1s;
	
	/// <summary>
	/// The nitro time to max mod.
	/// </summary>
	public float nitroTimeToMaxMod;
	
	/// <summary>
	/// The nitro time to change gear.
	/// </summary>
	public float nitroTimeToChangeGear;
	
	/// <summary>
	/// The nitro max speed mod.
	/// </summary>
	public float nitroMaxSpeedMod;
	
	/// <summary>
	/// The police over speed mod.
	/// </summary>
	public float policeOverSpeedMod = 0.5f;
	
	/// <summary>
	/// The ray distance.
	/// </summary>
	public float rayDistance = 20.0f;
	
	/// <summary>
	/// The searching time to scale of rounded rectangle.
	/// </summary>
	public float searchingTime = 3.0f;
	
	/// <summary>
	/// The following time to scale of rounded rectangle.
	/// </summary>
	public float followingTime = 2.0f;
	
	/// <summary>
	/// The viewfinder scale time.
	/// </summary>
	public float viewfinderScaleTime = 0.05f;
	
	/// <summary>
	/// The size of the shoot area (whether you hit the player or not).
	/// </summary>
	public float shootSize = 4.0f;
	
	/// <summary>
	/// The over taking time.
	/// </summary>
	public float overTakingTime = 2.5f;
	
	/// <summary>
	/// The over taking distance.
	/// </summary>
	public float overtakeDistance;
	
	/// <summary>
	/// The points for escape.
	/// </summary>
	public int pointsForEscape;
	
	/// <summary>
	/// The cash for escape.
	/// </summary>
	public int cashForEscape;
	
	/// <summary>
	/// The points for finish.
	/// </summary>
	public int pointsForFinish;
	
	/// <summary>
	/// The cash for finish.
	/// </summary>
	public int cashForFinish;
	
	/// <summary>
	/// The speed on start.
	/// </summary>
	public int speedOnStart;
	
	/// <summary>
	/// The canister modification.
	/// </summary>
	public float canisterModificator;
	
	/// <summary>
	/// The canister capacity.
	/// </summary>
	public float canisterCapacity;
	
	/// <summary>
	/// The daily video limit.
	/// </summary>
	public int dailyVideoLimit;
	
	/// <summary>
	/// The free car alternative prize.
	/// </summary>
	public int freeCarAlternativePrize = 80000;
	
	/// <summary>
	/// The daily race waiting time.
	/// </summary>
	public int dailyRaceWaitingTime = 3;
	
	/// <summary>
	/// The points to exp.
	/// </summary>
	public float pointsToExp = 1000.0f;
	 
	/// <summary>
	/// The cotinue time.
	/// </summary>
	public int cotinueTime;
	
	/// <summary>
	/// The soft currency video rewards.
	/// </summary>
	public int[] softVideo = new int[7];
	
	/// <summary>
	/// The premium currency video rewards.
	/// </summary>
	public int[] premiumVideo = new int[7];
	
	/// <summary>
	/// The police gas bonus.
	/// </summary>
	public float policeGasBonus = 10.0f;
	
	/// <summary>
	/// The oil braking time.
	/// </summary>
	public float oilBrakingMain = 0.5f;
	
	/// <summary>
	/// The continue extra radar time.
	/// </summary>
	public float continueExtraRadar;
	
	/// <summary>
	/// The premium to soft.
	/// </summary>
	public int premiumToSoft = 1000;
	
	/// <summary>
	/// The server content version
	/// </summary>
	public string version = string.Empty;

	/// <summary>
	/// Time in seconds after which new content is checked.
	/// </summary>
	public int checkNewContent;
	
	/// <summary>
	/// The free car I.
	/// </summary>
	public int freeCarID;
	
	/// <summary>
	/// The gameplay tutorial.
	/// </summary>
	public bool tutorialGameplay;
	
	/// <summary>
	/// The garage tutorial.
	/// </summary>
	public bool tutorialGarage;
	
	/// <summary>
	/// The customize tutorial.
	/// </summary>
	public bool tutorialCustomize;
	
	/// <summary>
	/// The default order of avatars.
	/// </summary>
	public int[] avatarsOrder;
	
	/// <summary>
	/// The anomaly detecting level.
	/// </summary>
	public float anomalyDetectingLevel = 1.0f;
	
	/// <summary>
	/// The radar tutorial.
	/// </summary>
	public bool tutorialRadar;
	
	/// <summary>
	/// The emp tutorial.
	/// </summary>
	public bool tutorialEMP;
	
	/// <summary>
	/// The comic readings.
	/// </summary>
	public bool comics;
	
	/// <summary>
	/// The local notifications.
	/// </summary>
	public bool localNotifications;
	
	/// <summary>
	/// The boss race exp modificator.
	/// </summary>
	public float bossExpModificator;
	
	/// <summary>
	/// The daily race exp modificator.
	/// </summary>
	public float dailyExpModificator;
	
	/// <summary>
	/// The soft car free amount
	/// </summary>
	public int softStartAmount;
	
	/// <summary>
	/// The hard car free amount.
	/// </summary>
	public int hardStartAmount;
	
	/// <summary>
	/// Aggressive ad system used if true
	/// </summary>
	public bool aggresiveAdSystem;
	
	/// <summary>
	/// Initalize data read from file
	/// </summary>
	void Start()
	{
		// Publish the instance before loading starts, so other scripts can read the default field
		// values while the load coroutine is still waiting.
		instance = this;
		TryLoadData();
	}
	
	private void TryLoadData()
	{
		// The coroutine is started by name, so renaming WaitForSwrve without changing this string
		// silently stops the parameters from ever loading.
		StartCoroutine("WaitForSwrve");
	}
	
	IEnumerator WaitForSwrve()
	{
		var startTime = Time.time;
		
		// Poll every 0.01s until Swrve reports ready or Global.contentWaitTime seconds pass; after
		// the timeout the data loads anyway, whatever the Swrve state.
		while (!SwrveController.IsReady() && Time.time-startTime < Global.contentWaitTime)
			yield return new WaitForSeconds(0.01f);
		
		// Yield one more frame so loading never runs in the same frame as the readiness check.
		yield return 0;
		
		LoadData();
	}

	/// <summary>
	/// Loads Game parameters from file
	/// </summary>
	private void LoadData()
	{
		// Guard so a second call cannot re-read the table or repeat the ad counter increment
		// below.
		if (initialized) return;
		initialized = true;

        // A file in persistentDataPath takes priority over the table built into Resources.
        string dataFilePath = Application.persistentDataPath + "/GAME_PARAMETERS.txt";
		string dataCsv;
		string[] linesData;
		if(File.Exists(dataFilePath))
		{
			dataCsv = File.ReadAllText(dataFilePath);
			linesData = dataCsv.Split('\n');
		}
		else
		{
			dataFilePath = "text/GAME_PARAMETERS";
			TextAsset rawData = Resources.Load(dataFilePath) as TextAsset;
		
			// If the Resources asset is missing, rawData is null and this line throws.
			linesData = rawData.text.Split('\n');
		}
		
		// Line 0 of the table is a header and is skipped, so values[k] holds the second column of
		// file line k+1.
		var values = new string[linesData.Length - 1];
		
		for(int x = 1; x < linesData.Length; x++)
		{
			// Each row needs at least two tab-separated columns. A row without a tab, such as the
			// empty last line left by a trailing newline, gets an empty value.
			string[] row = linesData[x].Split('\t');
			
			values[x - 1] = row.Length > 1 ? row[1] : string.Empty;
		}

		// Every index below depends on the row order of the table. Inserting or removing a row
		// shifts all later fields.
		version = values[0];
		// Floats are parsed with the invariant culture, so the table always uses a dot as the
		// decimal separator.
		timeToChangeGear = Convert.ToSingle(values[1], CultureInfo.InvariantCulture);
		distanceBetweenStarsInGroup = Convert.ToSingle(values[2], CultureInfo.InvariantCulture);
		minDistToNextStarGroup = Convert.ToSingle(values[3], CultureInfo.InvariantCulture);
		distanceBetweenCarAndNextStarGroup = Convert.ToSingle(values[4], CultureInfo.InvariantCulture);
		pointsForDistance = Convert.ToSingle(values[5], CultureInfo.InvariantCulture);
		cashForDistance = Convert.ToSingle(values[6], CultureInfo.InvariantCulture);
		pointsForNearMissCombo = Convert.ToSingle(values[7], CultureInfo.InvariantCulture);
		cashForNearMissCombo = Convert.ToSingle(values[8], CultureInfo.InvariantCulture);
		pointsForNearMissComboWrongWayMultiplier = Convert.ToSingle(values[9], CultureInfo.InvariantCulture);
		cashForNearMissComboWrongWayMultiplier = Convert.ToSingle(values[10], CultureInfo.InvariantCulture);
		pointsForNearMiss = Convert.ToSingle(values[11], CultureInfo.InvariantCulture);
		cashForNearMiss = Convert.ToSingle(values[12], CultureInfo.InvariantCulture);
		pointsForEachMeterOver100Kmh = Convert.ToSingle(values[13], CultureInfo.InvariantCulture);
		cashForEachMeterOver100Kmh = Convert.ToSingle(values[14], CultureInfo.InvariantCulture);
		pointsForWrongWay = Convert.ToSingle(values[15], CultureInfo.InvariantCulture);
		cashForWrongWay = Convert.ToSingle(values[16], CultureInfo.InvariantCulture);
		pointsForStar = Convert.ToSingle(values[17], CultureInfo.InvariantCulture);
		cashForStar = Convert.ToSingle(values[18], CultureInfo.InvariantCulture);
		pointsForEachMeterOnMaxSpeed = Convert.ToSingle(values[19], CultureInfo.InvariantCulture);
		cashForEachMeterOnMaxSpeed = Convert.ToSingle(values[20], CultureInfo.InvariantCulture);

		turboBoostMaxSpeedMod = Convert.ToSingle(values[21], CultureInfo.InvariantCulture);
		turboBoostTimeToMaxMod = Convert.ToSingle(values[22], CultureInfo.InvariantCulture);
		nitroRefillForNearMiss = Convert.ToSingle(values[23], CultureInfo.InvariantCulture);
		nitroRefillFor1s = Convert.ToSingle(values[24], CultureInfo.InvariantCulture);
		nitroTimeToMaxMod = Convert.ToSingle(values[25], CultureInfo.InvariantCulture);
		nitroTimeToChangeGear = Convert.ToSingle(values[26], CultureInfo.InvariantCulture);
		nitroMaxSpeedMod = Convert.ToSingle(values[27], CultureInfo.InvariantCulture);

		policeOverSpeedMod = Convert.ToSingle(values[28], CultureInfo.InvariantCulture);
		rayDistance = Convert.ToSingle(values[29], CultureInfo.InvariantCulture);
		overtakeDistance = Convert.ToSingle(values[30], CultureInfo.InvariantCulture);

		pointsForEscape = Convert.ToInt32(values[31]);
		cashForEscape = Convert.ToInt32(values[32]);
		pointsForFinish = Convert.ToInt32(values[33]);
		cashForFinish = Convert.ToInt32(values[34]);

		speedOnStart = Convert.ToInt32(values[35]);

		searchingTime = Convert.ToSingle(values[36], CultureInfo.InvariantCulture);
		followingTime = Convert.ToSingle(values[37], CultureInfo.InvariantCulture);
		viewfinderScaleTime = Convert.ToSingle(values[38], CultureInfo.InvariantCulture);
		shootSize = Convert.ToSingle(values[39], CultureInfo.InvariantCulture);
		overTakingTime = Convert.ToSingle(values[40], CultureInfo.InvariantCulture);

		canisterModificator = Convert.ToSingle(values[41], CultureInfo.InvariantCulture);
		canisterCapacity = Convert.ToSingle(values[42], CultureInfo.InvariantCulture);
		freeCarAlternativePrize = Convert.ToInt32(values[43]);
		dailyRaceWaitingTime = Convert.ToInt32(values[44]);
		pointsToExp = Convert.ToSingle(values[45], CultureInfo.InvariantCulture);
		policeGasBonus = Convert.ToSingle(values[46], CultureInfo.InvariantCulture);
		oilBrakingMain = Convert.ToSingle(values[47], CultureInfo.InvariantCulture);
		premiumToSoft = Convert.ToInt32(values[48]);

		// Rows 49 to 55 fill the seven soft rewards and rows 56 to 62 the seven premium rewards,
		// matching the array size of 7.
		for(int i = 49; i < 56; i++) softVideo[i - 49] = Convert.ToInt32(values[i]);
		for(int i = 56; i < 63; i++) premiumVideo[i - 56] = Convert.ToInt32(values[i]);

		dailyVideoLimit = Convert.ToInt32(values[63]);
		cotinueTime = Convert.ToInt32(values[64]);

		continueExtraRadar = Convert.ToSingle(values[65], CultureInfo.InvariantCulture);
		
		checkNewContent = Convert.ToInt32(values[66]);

		freeCarID = Convert.ToInt32(values[67]);

		// Avatar order is a single cell of semicolon-separated ints, e.g. "2;0;1" gives {2, 0, 1}.
		string[] orderParts = values[68].Split(';');
		avatarsOrder = new int[orderParts.Length];
		for(int i = 0; i < orderParts.Length; i++) avatarsOrder[i] = Convert.ToInt32(orderParts[i]);
		
		anomalyDetectingLevel = Convert.ToSingle(values[69], CultureInfo.InvariantCulture);
		
		// Convert.ToBoolean accepts only "True" or "False", ignoring case. A value such as "1"
		// throws.
		tutorialGameplay = Convert.ToBoolean(values[70]);
		tutorialGarage = Convert.ToBoolean(values[71]);
		tutorialCustomize = Convert.ToBoolean(values[72]);
		tutorialRadar = Convert.ToBoolean(values[73]);
		tutorialEMP = Convert.ToBoolean(values[74]);
		comics = Convert.ToBoolean(values[75]);
		localNotifications = Convert.ToBoolean(values[76]);
		bossExpModificator = Convert.ToSingle(values[77], CultureInfo.InvariantCulture);
		dailyExpModificator = Convert.ToSingle(values[78], CultureInfo.InvariantCulture);
		softStartAmount = Convert.ToInt32(values[79]);
		hardStartAmount = Convert.ToInt32(values[80]);
		aggresiveAdSystem = Convert.ToBoolean(values[81]);

		// This runs only once per scene load, because of the initialized guard.
		if (aggresiveAdSystem)
			MoPubLib.AdManagerBase<AdManager>.Instance.IncrementGameCounter();
		
		// The daily race wait is given in hours, e.g. 3 becomes a retry time of 3:00:00.
		Global.retryTime = new TimeSpan(dailyRaceWaitingTime,0,0);
	}
}

/*
 * Keeps one long-lived set of daily race stage settings, loaded from a tab-separated table. Start
 * publishes the component through the static instance, keeps it across scene loads and starts
 * WaitForSwrve. WaitForSwrve polls SwrveController.IsReady until it reports ready or
 * Global.contentWaitTime seconds pass, then calls LoadData either way. LoadData reads a copy of
 * the table from the persistent data folder when one exists, and otherwise the bundled Resources
 * asset. It then builds one StageData per data row by fixed column positions, with GetMode and
 * GetScoreReq turning the mode and score requirement cells into enum values.
 */
using UnityEngine;
using System.Collections;

public class DailyRaceData : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start and not cleared anywhere in this class; if two of these components run
    /// Start, the later one replaces the first here.
    /// </summary>
    public static DailyRaceData instance;
    /// <summary>
    /// Replaced by a new array in LoadData; element k comes from data row k + 1 of the table, since
    /// row 0 is the header.
    /// </summary>
    public StageData[] stage;
    /// <summary>
    /// Set only after every row has parsed, so a row that throws leaves it false.
    /// </summary>
    bool initialized;

    /// <summary>
    /// Chosen for each stage by GetScoreReq from the text in column 3.
    /// </summary>
    public enum scoreReq
    {
        points,
        nearMiss,
        stars,
        distance,
        maxCombo
    };

    /// <summary>
    /// One stage's settings, parsed from a single table row. LoadData assigns them by column
    /// position rather than in declaration order; for example, rayDistance (column 11) is read
    /// before spawnType (column 12).
    /// </summary>
    [System.Serializable]
    public class StageData
    {
        public float multiplier;
        public Global.PlayModeType mode;
        public scoreReq scoreToBeatReq;
        public int scoreToBeat;
        public int mapNr;
        public int roadWorksChance;
        public int oilChance;
        public int trafficCarLimit;
        public int trafficCarLimitMax;
        public int timeToNewCar;
        public int spawnType;
        public float rayDistance;
        public int startChance;
        public int timeToChange;
        public int minChance;
        public int maxChance;
        public int timeChange;
        public int changeChance;
        public int coin2Chance;
        public int coin2FrontChance;
        public int coin2BackDif;
        public int coin2FrontDif;
        public int coin2Limit;
        public int coin2DoubleChance;
        public int coin3Chance;
        public int coin3Limit;
        public int radarChance;
        public int radarLimit;
        public int farRadarSpeed;
        public int farRadarSpeed2;
        public int policeStartSpeed;
        public float policeEscapeSpeed;
        public float policeEscapeOn;
        public float policeCatchOn;
        public int policeMaxTime;
        public int escapeModifier;
        public int time;
        public int tier;
        public int minStarsInGroup;
        public int maxStarsInGroup;
        public float timeToCar;
        public float minAddCarSpawnDistance;
        public float maxAddCarSpawnDistance;
        public float trafficCarsSpeedModMin;
        public float trafficCarsSpeedModMax;
        /// <summary>
        /// These initializers only fill a fresh StageData before parsing. LoadData overwrites each
        /// of them, together with policeOilChance and policeTrafficLimit, from its column.
        /// </summary>
        public int roadWorkSideMin = 3;
        public int roadWorkSideMax = 10;
        public int oldRoadWorksChance = 10;
        public int oneLaneBlockLongChance = 10;
        public int oneLaneBlockLongMidChance = 10;
        public int oneLaneBlockShortChance = 10;
        public int twoLanesChance = 10;
        public int twoLanesSChance = 10;
        public int twoLanesShortChance = 10;
        public int roadWorkSideChance = 20;
        public int policeChaseSpikesChance = 50;
        public int policeRoadWorksChance = 50;
        public int policeTrapChance = 50;
        public int policeTrapLongChance = 50;
        public int policeTrapSameLaneChance = 50;
        public int policeCarOnPlayersTrackChance = 90;
        public int policeRoadWorkSideMin;
        public int policeRoadWorkSideMax;
        public int policeOldRoadWorkChance;
        public int policeOneLaneBlockLongChance;
        public int policeOneLaneBlockLongMidChance;
        public int policeOneLaneBlockLongChace;
        public int policeOneLaneBlockShortChance;
        public int policeTwoLanesChance;
        public int policeTwoLanesSChance;
        public int policeTwoLanesShortChance;
        public int policeOilChance = 10;
        public int policeTrafficLimit = 5;
        public int coinMagnetPrice;
        public int turboPrice;
        public int fasterNitroRefillPrice;
        public int cashMultiplierPrice;
        public int randomBoostPrice;
        public int continuePrice;
        public int continuePriceAdd;
        public bool videoContinue;
        public int speedLimit;
        public int reward;
    }
	
	// Use this for initialization
	void Start () {
        // instance is set before loading starts, so the component is reachable while stage still
        // holds its serialized contents; the coroutine fills stage later.
        instance = this;
        DontDestroyOnLoad(gameObject);
        TryLoadData();
	}

    void TryLoadData()
    {
        // Loading is deferred to a coroutine, so stage is not filled yet when Start returns.
        StartCoroutine("WaitForSwrve");
    }

    /// <summary>
    /// Polls every 0.01 s, but WaitForSeconds resumes at most once per frame, so the check
    /// effectively runs each frame. Both the wait and the timeout use scaled Time.time, so with a
    /// time scale of 0 the timeout never runs out while SwrveController stays not ready.
    /// </summary>
    IEnumerator WaitForSwrve()
    {
        float startTime = Time.time;
        while (!SwrveController.IsReady() && Time.time - startTime < Global.contentWaitTime)
        {
            yield return new WaitForSeconds(0.01f);
        }
        // Waits one more frame before parsing, even when SwrveController was ready on the first
        // check.
        yield return 0;
        LoadData();
    }
	
    void LoadData()
    {
        // Returns at once after one complete parse, so a second call keeps the existing stages.
        if (initialized) return;

        // A file of this name in the persistent data folder takes precedence over the copy built
        // into the app.
        var path = Application.persistentDataPath + "/DAILY_RACE.txt";
        string[] rows;
        if (System.IO.File.Exists(path))
        {
            var data = System.IO.File.ReadAllText(path);
            // TrimEnd removes any run of trailing CR and LF characters. Splitting on LF alone
            // means a file with CRLF endings leaves a CR at the end of each row but the last,
            // inside that row's final cell.
            rows = data.TrimEnd('\r', '\n').Split('\n');
        }
        else
        {
            // Resources paths are relative to a Resources folder and omit the extension. If no
            // asset is found, the load returns null and reading data.text throws, so parsing never
            // starts.
            path = "text/DAILY_RACE";
            TextAsset data = (TextAsset)Resources.Load(path);
            rows = data.text.TrimEnd('\r', '\n').Split('\n');
        }

        // Row 0 is a header and is skipped, so N rows yield N - 1 stages. Trailing newlines are
        // trimmed before splitting, so they leave no empty last row.
        stage = new StageData[rows.Length - 1];
        // An empty file splits into one empty string and a header-only file into one row; both
        // give a zero-length stage array and skip this loop.
        for (int i = 1; i < rows.Length; i++)
        {
            int index = 0;
            stage[i - 1] = new StageData();

            // A row with too few cells throws IndexOutOfRangeException and a non-numeric cell
            // throws FormatException. Either ends LoadData with stage already replaced, the
            // failing row's entry partly filled, later entries null, and initialized still false.
            string[] columns = rows[i].Split('\t');
            // Floats are parsed with the invariant culture, so "1.5" reads the same on every device.
            stage[i - 1].multiplier = System.Convert.ToSingle(columns[1], System.Globalization.CultureInfo.InvariantCulture);
            // Column 0 is never read; columns 1 to 4 are read by fixed number, and index takes
            // over from column 5.
            stage[i - 1].mode = GetMode(columns[2]);
            stage[i - 1].scoreToBeatReq = GetScoreReq(columns[3]);
            stage[i - 1].scoreToBeat = System.Convert.ToInt32(columns[4]);
            index = 5;
            // From here each field takes the next column: mapNr is 5, roadWorksChance 6, oilChance
            // 7, and so on up to policeTrafficLimit at 72.
            stage[i - 1].mapNr = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].roadWorksChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].oilChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].trafficCarLimit = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].trafficCarLimitMax = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].timeToNewCar = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].rayDistance = System.Convert.ToSingle(columns[index], System.Globalization.CultureInfo.InvariantCulture);
            index++;
            stage[i - 1].spawnType = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].startChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].timeToChange = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].minChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].maxChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].timeChange = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].changeChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].coin2Chance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].coin2FrontChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].coin2BackDif = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].coin2FrontDif = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].coin2Limit = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].coin2DoubleChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].coin3Chance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].coin3Limit = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].radarChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].radarLimit = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].farRadarSpeed = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].farRadarSpeed2 = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeStartSpeed = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeEscapeSpeed = System.Convert.ToSingle(columns[index], System.Globalization.CultureInfo.InvariantCulture);
            index++;
            stage[i - 1].policeEscapeOn = System.Convert.ToSingle(columns[index], System.Globalization.CultureInfo.InvariantCulture);
            index++;
            stage[i - 1].policeCatchOn = System.Convert.ToSingle(columns[index], System.Globalization.CultureInfo.InvariantCulture);
            index++;
            stage[i - 1].policeMaxTime = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].escapeModifier = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].time = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].tier = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].minStarsInGroup = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].maxStarsInGroup = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].timeToCar = System.Convert.ToSingle(columns[index], System.Globalization.CultureInfo.InvariantCulture);
            index++;
            stage[i - 1].minAddCarSpawnDistance = System.Convert.ToSingle(columns[index], System.Globalization.CultureInfo.InvariantCulture);
            index++;
            stage[i - 1].maxAddCarSpawnDistance = System.Convert.ToSingle(columns[index], System.Globalization.CultureInfo.InvariantCulture);
            index++;
            stage[i - 1].trafficCarsSpeedModMin = System.Convert.ToSingle(columns[index], System.Globalization.CultureInfo.InvariantCulture);
            index++;
            stage[i - 1].trafficCarsSpeedModMax = System.Convert.ToSingle(columns[index], System.Globalization.CultureInfo.InvariantCulture);
            index++;
            stage[i - 1].roadWorkSideMin = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].roadWorkSideMax = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].oldRoadWorksChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].oneLaneBlockLongChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].oneLaneBlockLongMidChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].oneLaneBlockShortChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].twoLanesChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].twoLanesSChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].twoLanesShortChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].roadWorkSideChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeChaseSpikesChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeRoadWorksChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeTrapChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeTrapLongChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeTrapSameLaneChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeCarOnPlayersTrackChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeRoadWorkSideMin = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeRoadWorkSideMax = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeOldRoadWorkChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeOneLaneBlockLongChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeOneLaneBlockLongMidChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeOneLaneBlockShortChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeTwoLanesChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeTwoLanesSChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeTwoLanesShortChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeOilChance = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].policeTrafficLimit = System.Convert.ToInt32(columns[index]);
            index++;
            // The second increment skips column 73, which is never read, so coinMagnetPrice comes
            // from column 74.
            index++;
            stage[i - 1].coinMagnetPrice = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].turboPrice = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].fasterNitroRefillPrice = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].cashMultiplierPrice = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].randomBoostPrice = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].continuePrice = System.Convert.ToInt32(columns[index]);
            index++;
            stage[i - 1].continuePriceAdd = System.Convert.ToInt32(columns[index]);
            index++;
            // Convert.ToBoolean accepts only True or False in any letter case; a cell such as 1 or
            // yes throws FormatException and stops the load.
            stage[i - 1].videoContinue = System.Convert.ToBoolean(columns[index]);
            index++;
            stage[i - 1].speedLimit = System.Convert.ToInt32(columns[index]);
            index++;
            // reward is column 83, so every data row needs at least 84 tab-separated cells; any
            // extra cells are ignored.
            stage[i - 1].reward = System.Convert.ToInt32(columns[index]);
        }
        // Reached only if every row parsed without throwing.
        initialized = true;
	}

    /// <summary>
    /// Matches are exact and case-sensitive. "bonus" and any unknown text, for example "OneWay",
    /// both give bonus.
    /// </summary>
    public Global.PlayModeType GetMode(string mode)
    {
        switch (mode)
        {
            case "oneWay":
                return Global.PlayModeType.oneWay;
            case "twoWay":
                return Global.PlayModeType.twoWay;
            case "bonus":
                return Global.PlayModeType.bonus;
            default:
                return Global.PlayModeType.bonus;
        }
    }

    /// <summary>
    /// The table spells two requirements with spaces, "max combo" and "near miss". Any other text,
    /// such as "maxCombo", falls back to points.
    /// </summary>
    public scoreReq GetScoreReq(string req)
    {
        switch (req)
        {
            case "distance":
                return scoreReq.distance;
            case "max combo":
                return scoreReq.maxCombo;
            case "near miss":
                return scoreReq.nearMiss;
            case "points":
                return scoreReq.points;
            case "stars":
                return scoreReq.stars;
            default:
                return scoreReq.points;
        }
    }
}

/// <summary>
/// Holds the player's progress, purchases, tutorial flags and settings as public fields, each with
/// a default set at construction. Arrays are allocated at fixed lengths, so any index at or beyond
/// a length throws IndexOutOfRangeException.
/// </summary>
public class PrefsContainer
{
    /// <summary>
    /// Both achievement arrays have 66 slots and can be read with the same index.
    /// </summary>
    public int[] achievementClaimed = new int[66];
    public int[] achievementValue = new int[66];
    public int acceleration = 0;
    public int steering = 0;
    public int freeUpgradeCount = 0;
    /// <summary>
    /// Length 7, the same as tierUnlocked and tierPercentage.
    /// </summary>
    public int[] leaderboard = new int[7];
    public int coinMagnetCount = 0;
    public int turboCount = 0;
    public int fasterNitroRefillCount = 0;
    public int cashMultiplierCount = 0;
    public int camNum = 0;
    public int carNum = 0;
    public float soundVolume = 0;
    public int carIndex = 0;
    /// <summary>
    /// String fields without an initializer start as null, not empty, while the int fields start at
    /// 0.
    /// </summary>
    public string lockTime;
    public int crosshairTutorial = 0;
    public int doubleMoney = 0;
    public int raceNumber = 0;
    public int totalScore = 0;
    public int totalNearMisses = 0;
    public int totalDistance = 0;
    public int dailyCompleted = 0;
    public int policeTutorial = 0;
    public int start = 0;
    public string lastActivity;
    public string lastDaily;
    /// <summary>
    /// Every element starts as null until assigned.
    /// </summary>
    public string[] carsInfo = new string[25];
    public int firstRandomBoost = 0;
    // options:
    public float musicValue = 0.0f;
    public float soundValue = 0.0f;
    public float sensitivity = 0.0f;
    // cars:
    public int activeCarNr = 0;
    public int playerExp = 0;
    public string playerPublicKey;
    public int usedKeys = 0;
    /// <summary>
    /// bestScore, star and scoreReq all have 315 slots, so one index fits all three.
    /// </summary>
    public int[] bestScore = new int[315];
    public int[] best = new int[105];
    public int currentDailyRace = 0;
    public int dailyDay = 0;
    public string dailyReward;
    public int avatar = 0;
    public int tempModeNr = 0;
    public int levelUp = 0;
    public int[] levelPrice = new int[100];
    public int highestLevel = 0;
    public string playerCodeLong;
    public int raterSession = 0;
    public int moneyBalance = 0;
    public int premiumBalance = 0;
    public int MoPubAdsEnabled = 0;    //0 = false 1 = true
    public int iCloudEnabled = 0;
    public int garageTutorial = 0;
    public int customizeTutorial = 0;
    public bool keysPrizeCar = false;
    public string lastVideoDailyTime;
    public int videoContinueCounter = 0;
    public int gamesPlayed = 0;
    public int gamesFinished = 0;
    public int dailyPlayed = 0;
    public int dailyFinished = 0;
    public int gamesPlayedSession = 0;
    public int gamesFinishedSession = 0;
    public int[] star = new int[315];
    public bool bossGrind = false;
    /// <summary>
    /// No initializer, so it still starts at 0.
    /// </summary>
    public int lockCarPrice;
    public int highestCarBought;
    public int highestCarBoughtGlobal;
    public int[] tierUnlocked = new int[7];
    public int[] trackUnlocked = new int[105];
    public int lockStage;

    public int lockSwrveId;
    public string[] usedKeysLong = new string[3];
    public int grindTier;

    public float[] tierPercentage = new float[7];

    /// <summary>
    /// Has 26 slots while carsInfo and carGames have 25, so index 25 is only valid here.
    /// </summary>
    public bool[] carSeen = new bool[26];
    public int highestActiveCar;
    /// <summary>
    /// Holds exactly 10 entries; it never grows.
    /// </summary>
    public int[] last10finished = new int[10];

    public int[] carGames = new int[25];

    public int[] scoreReq = new int[315];
 
    public int playerLevel;
    public int playerLevelDif = 0;
}

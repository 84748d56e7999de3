/*
 * Holds process-wide game state as static fields: driving constants, the current stage's
 * generation settings, tier unlock flags and star counts, and scene-loading targets. StartGame
 * records the destination scene in sceneToLoad and starts loading loader_scene asynchronously.
 * TierStarAdd adds a star to a zero-based tier and may unlock the next tier, which GetCurrentTier
 * and TierUnlocked then report. SetLastActivity and CheckVideoDailyLimit keep timestamps as
 * DateTime strings in PrefsManager.prefsContainer and save through PrefsManager.instance. The
 * smaller helpers turn tier numbers into Roman numerals and group digits with spaces.
 */
using UnityEngine;
using System;

// Static Global variables
public static class Global {
    //stage
    public static AsyncOperation loadingOperation;
    //convert km/h to unity speed
    public const float meter = 2F;
    public const float maxSpeed = 196f;
    public const float maxSteer = 23f;
    public const float maxNitro = 9.7f;
    public const float maxBrake = 500f;

    public static bool googleDrive = true;

    public static float maxTankCapacity = 127f;

    public static int playerLevel = 1;
    public static int playerExp = 0;

    public static int dailyReward = 200;

    public static bool tempTurn = false;

    public static bool garageFirst = false;

    public static bool shopFirst = false;

    public static bool modeFirst = false;

    public static bool noAds = false;

    public static bool showInGameAd = false;

    /// <summary>
    /// Boosts.WaitForLoader polls this flag every frame and only starts the race once it is true.
    /// </summary>
    public static bool loaderDone = false;

    /// <summary>
    /// Set by StartGame to the scene name for the chosen SceneType, while loader_scene is what
    /// actually gets loaded.
    /// </summary>
    public static String sceneToLoad = String.Empty;

    /// <summary>
    /// new float() is simply 0.
    /// </summary>
    public static float stageBonus = new float();
    public static PlayModeType playModeType = PlayModeType.oneWay;
    public static SceneType sceneType = SceneType.suburbs;
    public static float stageBonusTemp;
    public static PlayModeType playModeTypeTemp;
    public static SceneType sceneTypeTemp;
    public static int minStarsInGroup;
    public static int maxStarsInGroup;
    public static float timeToCar;
    public static float minAddCarSpawnDistance;
    public static float maxAddCarSpawnDistance;
    public static float trafficCarsSpeedModMin;
    public static float trafficCarsSpeedModMax;
    public static int trafficCarLimit;
    public static int trafficCarLimitMax;
    public static int roadWorkSideMin;
    public static int roadWorkSideMax;
    public static int roadWorksChance;
    public static int oldRoadWorksChance;
    public static int oneLaneBlockLongChance;
    public static int oneLaneBlockLongMidChance;
    public static int oneLaneBlockShortChance;
    public static int twoLanesChance;
    public static int twoLanesSChance;
    public static int twoLanesShortChance;
    public static int policeTrapChance;
    public static int policeTrapLongChance;
    public static int policeTrapSameLaneChance;
    public static int roadWorkSideChance;
    public static int policeChaseSpikesChance;
    public static int policeRoadWorksChance;
    public static int policeOilChance;
    public static int policeCarOnPlayersTrackChance;
    public static int policeRoadWorkSideMin;
    public static int policeRoadWorkSideMax;
    public static int policeOldRoadWorkChance;
    public static int policeOneLaneBlockLongChance;
    public static int policeOneLaneBlockLongMidChance;
    public static int policeOneLaneBlockLongChace;
    public static int policeOneLaneBlockShortChance;
    public static int policeTwoLanesChance;
    public static int policeTwoLanesSChance;
    public static int policeTwoLanesShortChance;
    public static int oilChance;
    public static int policeTrafficLimit;
    public static int timeToNewCar;
    public static float rayDistance;
    public static int spawnType;
    public static int startChance;
    public static int timeToChangeInterval;
    public static int minChance;
    public static int maxChance;
    public static int timeChange;
    public static int changeChance;
    public static int coin2Chance;
    public static int coin2FrontChance;
    public static int coin2BackDif;
    public static int coin2FrontDif;
    public static int coin2Limit;
    public static int coin2DoubleChance;
    public static int coin3Chance;
    public static int coin3Limit;
    public static bool finderMode;
    public static int coin4Chance;
    public static int coin4Distance;
    public static int coin4FarTrackChance;
    public static int radarChance;
    public static int radarLimit;
    public static int farRadarSpeed;
    public static int farRadarSpeed2;
    public static int policeStartSpeed;
    public static float policeEscapeSpeed;
    public static float policeEscapeOn;
    public static float policeCatchOn;
    public static int policeMaxTime;
    public static int escapeModifier;
    public static int wordSize;
    public static int coin4Type;
    public static int startSpeed;
    public static bool tutorial;
    public static int dailyContinue;
    /// <summary>
    /// Boosts converts this to an int stage index, so the initial -1 has to be replaced before the
    /// boost pane opens.
    /// </summary>
    public static float currentMode = -1;
    // Use this for track progress selector
    public static int scoreToBeat = 0;
    public static int scoreToBeat2 = 0;
    public static int scoreToBeat3 = 0;

		
	public static bool tier1Unlocked = true;
	
	public static bool tier2Unlocked = false;
	
	public static bool tier3Unlocked = false;
	
	public static bool tier4Unlocked = false;
	
	public static bool tier5Unlocked = false;
	
	public static bool tier6Unlocked = false;
	
	public static bool tier7Unlocked = false;
	
	public static int starsCollected = 0;
		
		/// <summary>
		/// Indexed by zero-based tier, so seven entries cover tiers 1 to 7; TierStarAdd reports
		/// index + 1 as the tier number.
		/// </summary>
		public static int[] stars = new int[7];
		
		public static int[] tracksUnlocked=new int[7];

    public static int tierMultiplier = 1; 
	// Ответ за поворот в предрейсе 
	public static bool turning=false;
	public static bool turnToZero=false;
	
	// Block time for consecutive loses
	
	public static TimeSpan lockTime = new TimeSpan(00,05,00);
	/// <summary>
	/// TimeSpan arguments are hours, minutes, seconds, so lockTime above is five minutes and
	/// retryTime is one minute.
	/// </summary>
	public static TimeSpan retryTime = new TimeSpan(00,01,00);
	
	public static float tiltSensitivity=0.5f;
	
	public static bool toggleNitro = false;
	
	public static bool newStar=false;
	public static bool newTrack=false;
	
	public static bool debugTracksEnabled=false;
	
	public static bool iCloudClosed=false;
	public static bool lowMemory=false;
	
	public static bool isBoss=false;
	
	public static bool prefsLoaded=false;
	
	public static float contentWaitTime = 5;
	
	public static int backToMenuCounter=-1;

    public static bool canAskAboutController = true;

    public static string shopTrigger = String.Empty;

    public static bool isClosing = false;

    public static bool notificationRequestShowed = false;
	
	public static bool firstSession=false;

    /// <summary>
    /// 0.277777 is about 1/3.6, turning km/h into metres per second before scaling by meter. For
    /// example, 100 km/h gives 100 × 2 × 0.277777 ≈ 55.56.
    /// </summary>
    public static float GetUnitySpeed(float speed)
    {
        return speed * Global.meter * 0.277777f;
    }
	
	/// <summary>
	/// Writes the current time when nothing is stored, or when now is later than the stored value.
	/// A string TryParse cannot read leaves DateTime.MinValue, which now always exceeds, so it is
	/// overwritten.
	/// </summary>
	public static void SetLastActivity(){
		
		String lastActivity = PrefsManager.prefsContainer.lastActivity;
		
		if(lastActivity!=String.Empty){
			
			DateTime lastActivityDate;
			
			DateTime.TryParse(lastActivity,out lastActivityDate);
			
			if(DateTime.Now>lastActivityDate){
				PrefsManager.prefsContainer.lastActivity=DateTime.Now.ToString();
				PrefsManager.instance.SavePrefs();
			}
			
		}else{
			PrefsManager.prefsContainer.lastActivity=DateTime.Now.ToString();
			PrefsManager.instance.SavePrefs();
		}
		
	}
	
	/// <summary>
	/// Maps tier numbers 1 to 7 to their flags; any other number returns the default false.
	/// </summary>
	public static bool TierUnlocked(int tier){
		
		bool unlocked=new bool();
		
		switch(tier){
			
		case 1:
			unlocked=tier1Unlocked;
			break;
		case 2:
			unlocked=tier2Unlocked;
			break;
		case 3:
			unlocked=tier3Unlocked;
			break;
		case 4:
			unlocked=tier4Unlocked;
			break;
		case 5:
			unlocked=tier5Unlocked;
			break;
		case 6:
			unlocked=tier6Unlocked;
			break;
		case 7:
			unlocked=tier7Unlocked;
			break;
		}
		
		return unlocked;
	}
	
	/// <summary>
	/// Covers only 1 to 7; any other number returns an empty string.
	/// </summary>
	public static String IntToRom(int number){
		
		String roman=String.Empty;
		
		switch(number){
			
		case 1:
			roman = "I";
			break;
		case 2:
			roman = "II";
			break;
		case 3:
			roman = "III";
			break;
		case 4:
			roman = "IV";
			break;
		case 5:
			roman = "V";
			break;
		case 6:
			roman = "VI";
			break;
		case 7:
			roman = "VII";
			break;
			
		}
		
		return roman;
	}
	
	/// <summary>
	/// Puts a space before each digit whose count of remaining digits is a multiple of three. For
	/// 1234567 (length 7) a space comes before indices 1 and 4, giving "1 234 567".
	/// </summary>
	public static String NumbersDivider(int number){
		
		String numString=number.ToString();
		
		String divided=string.Empty;
		
		for(int i=0;i<numString.Length;i++){
			
			if(i>0 && (numString.Length-i) % 3 ==0){
				
				divided += " ";
			}
			
			divided += numString.Substring(i,1);
			
		}
		
		return divided ;
	}
	
	/// <summary>
	/// Takes a zero-based tier. The star count is compared with starsLock of the next tier, and the
	/// switch uses tier + 2, the one-based number of that next tier. For example, tier 0 checks
	/// starsLock[1] and unlocks tier 2. The tier &lt; 6 guard keeps both indexes within seven
	/// tiers.
	/// </summary>
	public static void TierStarAdd(int tier){

		  stars[tier]++;
		AchievementsManager.instance.SetTierStars((tier+1),stars[tier]);
		
			if(TiersData.instance && tier < 6 &&  stars[tier]>= TiersData.instance.starsLock[tier+1]){
			
				switch(tier+2){
					
				case 1:
				tier1Unlocked = true;
				UserProperties.instance.SendUserProperties("highest_tier_unlocked",1,true);
				break;
				case 2:
					// Unlocking tier n also needs track 15 × (n − 1) − 1 to have at least one
					// star. If it has none, nothing unlocks now, but because the star test uses
					// >=, a later star can retry.
					if(MainMap.instance.track[14]!=null && MainMap.instance.track[14].starsCollected>0){	
					tier2Unlocked = true;
				    UserProperties.instance.SendUserProperties("highest_tier_unlocked",2,true);
					AchievementsManager.instance.UnlockTier(2);
				}
					break;
				case 3:
					if(MainMap.instance.track[29]!=null && MainMap.instance.track[29].starsCollected>0){	
					tier3Unlocked = true;
				    UserProperties.instance.SendUserProperties("highest_tier_unlocked",3,true);
					AchievementsManager.instance.UnlockTier(3);
					}
					break;
				case 4:
					if(MainMap.instance.track[44]!=null && MainMap.instance.track[44].starsCollected>0){	
					tier4Unlocked = true;
				    UserProperties.instance.SendUserProperties("highest_tier_unlocked",4,true);
					AchievementsManager.instance.UnlockTier(4);
					}
					break;
				case 5:
					if(MainMap.instance.track[59]!=null && MainMap.instance.track[59].starsCollected>0){	
					tier5Unlocked = true;
				    UserProperties.instance.SendUserProperties("highest_tier_unlocked",5,true);
					AchievementsManager.instance.UnlockTier(5);
					}
					break;
				case 6:
					if(MainMap.instance.track[74]!=null && MainMap.instance.track[74].starsCollected>0){	
					tier6Unlocked = true;
				    UserProperties.instance.SendUserProperties("highest_tier_unlocked",6,true);
					AchievementsManager.instance.UnlockTier(6);
					}
					break;
				case 7:
					if(MainMap.instance.track[89]!=null && MainMap.instance.track[89].starsCollected>0){	
					tier7Unlocked = true;
				    UserProperties.instance.SendUserProperties("highest_tier_unlocked",7,true);
					AchievementsManager.instance.UnlockTier(7);
					}
					break;
				}
			}	
	}
	
	//run race
	public static void StartGame(){
        // Saves the player level first, then picks the scene name for sceneType. A value outside
        // the handled cases loads nothing and leaves loadingOperation unchanged.
        noAds = true;
        PlayerLevelController.instance.SaveCurrentLevel();
		switch(sceneType){
			
		case SceneType.suburbs:
			sceneToLoad = "Hawaii_Final";
			loadingOperation = Application.LoadLevelAsync("loader_scene");
			break;
			
		case SceneType.desert:
			sceneToLoad = "desert1_A";
			loadingOperation = Application.LoadLevelAsync("loader_scene");
			break;
		case SceneType.snow:
			sceneToLoad = "Snow_bis";
			loadingOperation = Application.LoadLevelAsync("loader_scene");
			break;
		case SceneType.snowNight:
			sceneToLoad = "beach";
			loadingOperation = Application.LoadLevelAsync("loader_scene");
			break;
		case SceneType.postapoDay:
			sceneToLoad = "Postapo_day_export";
			loadingOperation = Application.LoadLevelAsync("loader_scene");
			break;
		case SceneType.postapoNight:
			sceneToLoad = "Postapo_night_export_A";
			loadingOperation = Application.LoadLevelAsync("loader_scene");
			break;
		case SceneType.tokyo:
			sceneToLoad = "tokyo_lights_04";
			loadingOperation = Application.LoadLevelAsync("loader_scene");
			break;
		case SceneType.lasVegas:
			sceneToLoad = "las_vegas_modules";
			loadingOperation = Application.LoadLevelAsync("loader_scene");
			break;
	}
	}
	
	
	/// <summary>
	/// Checks from tier 7 downward and returns the highest flag set, so unlock flags need not be
	/// contiguous; with none set after tier 1 it returns 1.
	/// </summary>
	public static int GetCurrentTier(){
		
		int currentTier = 1;
		
		if(tier7Unlocked){
			currentTier = 7;
		}else if(tier6Unlocked){
			currentTier = 6;
		}else if(tier5Unlocked){
			currentTier = 5;
		}else if(tier4Unlocked){
			currentTier = 4;
		}else if(tier3Unlocked){
			currentTier= 3;
		}else if(tier2Unlocked){
			currentTier = 2;
		}else {
			currentTier = 1;
		}
		
		return currentTier;
	}
	
		/// <summary>
		/// Only reads the daily counter and never increments it. A stored date with a different day
		/// or month resets the counter to 0 and restamps it. The first call ever just stores the
		/// time and returns true. Otherwise the result is false once the counter reaches the limit:
		/// with a limit of 3, a counter of 3 on the same day gives false.
		/// </summary>
		public static bool CheckVideoDailyLimit(){
		
		bool videoContinueAvailable = true;
			
		DateTime videoContinueTime = new DateTime();

		String videoContinueTimeString = PrefsManager.prefsContainer.lastVideoDailyTime;
		
		if(videoContinueTimeString!= String.Empty){
			
			DateTime.TryParse(videoContinueTimeString, out videoContinueTime);
			
			if(videoContinueTime.Day!=DateTime.Now.Day || videoContinueTime.Month!=DateTime.Now.Month){
				PrefsManager.prefsContainer.videoContinueCounter = 0 ;
				PrefsManager.prefsContainer.lastVideoDailyTime = DateTime.Now.ToString();
				PrefsManager.instance.SavePrefs();
			}
			
			if(PrefsManager.prefsContainer.videoContinueCounter >= GameParameters.instance.dailyVideoLimit ){
				videoContinueAvailable=false;
			}
			
		}else{
			PrefsManager.prefsContainer.lastVideoDailyTime = DateTime.Now.ToString();
			PrefsManager.instance.SavePrefs();
		}

		return videoContinueAvailable;
		}

    //Track listing
    public enum PlayModeType : int {
        oneWay,
        twoWay,
        bonus,
        boss
    }

    /// <summary>
    /// StartGame maps each of these eight values to a scene name.
    /// </summary>
    public enum SceneType : int {
         suburbs,
         desert,
         snow,
         snowNight,
         postapoDay,
         postapoNight,
         tokyo,
        lasVegas
    }

    /// <summary>
    /// Key names kept as constants so every reader and writer uses the same string.
    /// </summary>
    public static class PlayerPrefsName {
        public const string graphics = "graphics";
		public const string car = "car";
		public const string toggleNitro = "toggleNitro";
        public const string gpsLogin = "gpsLogin";
        public const string deadCount = "deadCount";
    }
}

/*
 * Holds every UI string as a public field and loads one per-language copy of them from an XML text
 * resource. The `instance` property reads the device language through Android's java.util.Locale
 * and passes the code to LoadXML. LoadXML looks up a Resources text asset for that code, falls
 * back to English, and deserializes the asset into a new Lang. The result is cached in a static
 * field, so the language is read only on the first access.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
 
/// <summary>
/// XmlSerializer expects a root element named `strings`. Each public string field maps to a child
/// element with the field's name, for example `&lt;play&gt;JOUER&lt;/play&gt;`.
/// </summary>
[XmlRoot("strings")]
public class Lang {
	public const string PREFS_USER_LANG_CODE = "UserLanguage";
	
	/// <summary>
	/// The resource name is this base, a dot, and the language code.
	/// </summary>
	private const string XML_FILE_NAME = "lang";
 
	/// <summary>
	/// Stays null until the first read of `instance`, which fills it. After that it is returned
	/// without loading again.
	/// </summary>
	private static Lang _instance ;

	/// <summary>
	/// These initializers are the English defaults. XmlSerializer creates the object with the
	/// parameterless constructor, so the defaults are set first, and then it overwrites only the
	/// elements found in the file. A language file that lacks an element therefore keeps the
	/// English text for that field.
	/// </summary>
	public string logIn = "log in";
		public string loading = "LOADING";
		public string dailyRewards = "DAILY REWARDS";
		public string claim = "CLAIM";
		public string extraCar = "EXTRA CAR";
		public string adCash = "ADD CASH";
		public string followUs = "FOLLOW US AND";
		public string get100 = "GET  1 000";
		public string settings = "SETTINGS";
		public string play = "PLAY";
		public string music = "Music";
		public string sound = "Sound";
		public string graphics = "Graphics";
		public string steer = "Steer";
		public string acceleration = "Acceleration";
		public string doubleCash = "DOUBLE CASH";
		public string doublesEarnedCash = "doubles earned cash";
		public string noMoreAds = "no more ads";
		public string doubleCashNoAds = "Double cash & no ads!";
		public string watchMovie = "WATCH MOVIE";
		public string get800 = "GET 800";
		public string upgrades = "UPGRADES";
		public string speed = "SPEED";
		public string steeringCapital = "STEERING";
		public string brakingCapital = "BRAKING";
		public string paint = "PAINT";
		public string tires = "TIRES";
		public string speedAcc = "Speed/Acc.";
		public string steering = "Steering";
		public string braking = "Braking";
		public string choose = "CHOOSE";
		public string oneLine = "One Line\nDrive";
		public string twoLine = "Two Line\nDrive";
		public string timeChallenge = "Time Challenge";
		public string freeMode = "Free Mode";
		public string dailyQuest = "Daily Quest";
		public string bestScore = "best score";
		public string freeModeCapital = "FREE MODE";
		public string trafficDensity = "Traffic density";
		public string ok = "OK";
		public string back = "BACK";
		public string locations = "LOCATIONS";
		public string suburbs = "SUBURBS";
		public string desert = "DESERT";
		public string snow = "SNOW";
		public string nightCity = "NIGHT CITY";
		public string rememberBrake = "REMEMBER TO\nUSE BRAKE";
		public string over100text = "WHEN YOU'RE RIDING ABOVE 100 KM/H\nYOU WILL GET ADDITIONAL POINTS\nBY RIDING NEAR TRAFFIC CARS.";
		public string continueText = "CONTINUE";
		public string combo = "COMBO";
		public string tutorial = "TUTORIAL";
		public string followIntructions = "FOLLOW THE INSTRUCTIONS";
		public string options = "OPTIONS";
		public string restart = "RESTART";
		public string mainMenu = "MAIN MENU";
		public string lights = "LIGHTS";
		public string horn = "HORN";
		public string congratulations = "CONGRATULATIONS!";
		public string nearHits = "NEAR HITS";
		public string score = "SCORE";
		public string overallDistance = "OVERALL DISTANCE";
		public string over100Speed = "OVER 100 KM/H";
		public string wrongWay = "WRONG WAY";
		public string total = "TOTAL";
		public string doubleCashNoAdsForever = "DOUBLE CASH FOREVER\n+ NO ADS";
		public string doubleCashNow = "DOUBLE CASH NOW";
	public string watchVideo = "WATCH VIDEO";
	public string extraCash = "EXTRA CASH";
	public string twitScore = "TWEET SCORE";
	public string andGet200 = "AND GET 200";
	public string restartCapital = "RESTART";
	public string garage = "GARAGE";
	public string newRecord = "NEW RECORD";
	public string twitterSharingFailed = "TWITTER SHARING FAILED.\nPLEASE TRY AGAIN LATER.\nBY RIDING NEAR TRAFFIC CARS.";
	public string ridingOver100 = "WHEN YOU'RE RIDING ABOVE 100 KM/H\nYOU WILL GET ADDITIONAL POINTS";
	public string tilt = "tilt";
	public string buttons = "buttons";
	public string swipe = "swipe";
	public string manual = "manual";
	public string auto = "auto";
	public string off = "OFF";
	public string on = "ON";
	public string andGet500 = "AND GET 500";
	public string noAdsForever = "NO ADS FOREVER";
	public string doubleCashForever = "DOUBLE CASH FOREVER";
	public string noInternet = "NO INTERNET";
	public string noVideoAvailable = "NO VIDEO AVAILABLE";
	public string holdToAccelerate = "HOLD TO\nACCELERATE";
	public string holdToSlowDown = "HOLD TO\nSLOW DOWN";
	public string swipeToTurn = "SWIPE TO\nTURN THE CAR";
	public string pressToTurnLeft = "PRESS TO\nTURN LEFT";
	public string pressToTurnRight = "PRESS TO\nTURN RIGHT";
	public string youNeed = "You need";
	public string doYouWant = "Do you want to";
	public string day = "Day";
	public string awesomeCar = "THIS CAR IS ALREADY AWESOME!";
	public string unlockCar = "UNLOCK THIS CAR ON THE 5TH DAY IN DAILY REWARDS";
	public string lv = "LV.";

	/// <summary>
	/// Lazily loads the strings on first access and returns the cached object after that.
	/// </summary>
	public static Lang instance {
		get {
			if (_instance==null) {
				// `Locale.getDefault().getLanguage()` returns a lowercase ISO 639 code such as
				// "de". This call goes through Unity's Android Java bridge.
				string langCode = new UnityEngine.AndroidJavaClass("java.util.Locale").CallStatic<UnityEngine.AndroidJavaObject>(
					"getDefault").Call<string>("getLanguage");

				_instance = LoadXML(langCode);
			}
			return _instance ;
		}
	}

	static Lang LoadXML(string langCode) {
		// For code "de" this loads the TextAsset named "lang.de" from a Resources folder. The path
		// is given without a file extension.
		TextAsset asset = Resources.Load<TextAsset>(XML_FILE_NAME+"."+langCode);

		if (asset == null) {
			// If no asset exists for the device language, the English file "lang.en" is used
			// instead.
			asset = Resources.Load<TextAsset>(XML_FILE_NAME+ ".en");
		}

		StringReader reader = new StringReader(asset.text);
		Lang lang ;
		XmlSerializer ser = new XmlSerializer(typeof(Lang));
		// Deserialize builds a new Lang from the XML. The `as` cast returns the object as a Lang
		// or null.
		lang = ser.Deserialize(reader) as Lang;
		reader.Close();
		
		return lang;
	}

	void SaveXML() {
	}
}

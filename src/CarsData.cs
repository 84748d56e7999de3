/*
 * Builds the car catalog from three tab-separated tables, each read from persistent storage if
 * present or else from bundled resources. Awake registers the static instance and keeps this
 * object and its parent across scene loads. It also builds the acceleration and brake curves that
 * LoadData later attaches to every gear and brake controller. Start then waits for SwrveController
 * readiness or Global.contentWaitTime before LoadData runs. LoadData fills cars from the car
 * table, adds skills from the skill table by row order, derives garage stats, then sizes and fills
 * the upgrade arrays from the upgrade table.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Globalization;

public class CarsData : MonoBehaviour {
	
	// Singleton
	public static CarsData instance;
	
	// Cars parameters
	public CarData[] cars;

	// Possible colors
	public Color[] colors;
	public Color[] specularColors;
	public Texture[] decals;
	public Color[] decalColors;

	// Wheels for player car
	public GameObject[] leftFrontPlayerTires;
	public GameObject[] rightFrontPlayerTires;
	public GameObject[] leftBackPlayerTires;
	public GameObject[] rightBackPlayerTires;
	
	// Wheels for garage player car
	public GameObject[] leftFrontGarageTires;
	public GameObject[] rightFrontGarageTires;
	public GameObject[] leftBackGarageTires;
	public GameObject[] rightBackGarageTires;
	
	
	private bool initialized;
	
	/// <summary>
	/// Built once in Awake and assigned by reference, so every car's gears share one AnimationCurve
	/// object and a change to it affects them all.
	/// </summary>
	AnimationCurve curveAcc;
	AnimationCurve curveBrake;
	
	// Class for Car parameters
	[System.Serializable]
	public class CarData{
		/// <summary>
		/// Zero-based row position in the car table, which is also this car's index in cars.
		/// </summary>
		public int carNum;
		
		// Swrve Asset ID
		public int swrveId; 
		
		// Controll settings
		// Acceleration
		// Max Speed
		public PlayerCarControl.Gear[] gears; 
		public PlayerCarControl.BreakController brakeController;
		// Rotation Speed
		public float turnSpeed;

		// Rotation settings:
		public float rotTimeLR = 0.15f;
		
		public float rotTimeF = 0.25f;
		
		public float rotTimeB = 0.1f;
		
		// max rotation to Y flip
		public float maxRotLR = 4f;
		
		// max rotation to Z flip
		public float maxCarRot = 6f;
		
		// max rotation to X
		public float maxRotFB = 3f;


		
		public int upgradeCounts;
		public int[] upgradeSpeedPrice;
		public int[] upgradeNitroPrice;
		public int[] upgradeTankPrice;
		public float[] upgradeSpeedAdd;
		public float[] upgradeNitroAdd;
		public float[] upgradeTankAdd;

		
		// Car Price
		public int price;
		
		// Premium Car Price
		public int premium;
		
		// Tier lock
		public int[] tier;
		
		// Level lock
		public int levelLock;
		
		// Car name
		public string name;
		
		// Car Color
		public int startColor;
		
		// Premium Car
		public int premiumCar;
		
		//additional nitro time
		public float nitroTime;
		
		public float timeTo100;
		
		//decals prices
		public int[] decalPrice;
		
		//cars stats at Garage
		[System.NonSerialized]
		public int maxSpeed;
		
		[System.NonSerialized]
		public int braking;
		
		[System.NonSerialized]
		public int steering;
		
		//stars lock
		public int starsLock;
		
		//tank capacity
		public int tankCapacity;
		
		//garage
		public string garageName;
		
		//Car skilss
		
		//bonus life
		public int bonusLife;
		
		//reduce oil slow down
		public float oilBraking;
		
		//cash multiplier
		public float cashModifier = 1f;
		
		//more coins
		public float moreCoins;
		
		//more xp
		public float expModifier = 1f;
		
		//more stars
		public float moreStars;
		
		//more points
		public float pointsModifier = 1f;
		
		//head start
		public float headStart;
		
		//easy near miss
		public float easyNearMiss = 1f;
		
		//easy combo
		public float easyCombo;		
		
		//Bonus type
		public string specialType;
		
		//Bonus value
		public float specialValue;
		
		//Bonus unlocked
		public bool specialUnlocked;
		
		public int[] colorPrice = new int[8];
	}
	
	void Awake(){
		instance = this;
		
		DontDestroyOnLoad(gameObject);
		// Requires a parent transform, and that parent is also kept across scene loads.
		DontDestroyOnLoad(transform.parent.gameObject);
		
		curveAcc = new AnimationCurve();
		// Keys run from 0 to 1 on both axes. Acceleration rises fast then levels off (0.5 maps to
		// 0.75), while the brake curve starts slow (0.5 maps to 0.25).
		curveAcc.AddKey(0.0f, 0.0f);
		curveAcc.AddKey(0.125f, 0.235f);
		curveAcc.AddKey(0.25f, 0.44f);
		curveAcc.AddKey(0.375f, 0.61f);
		curveAcc.AddKey(0.5f, 0.75f);
		curveAcc.AddKey(0.625f, 0.86f);
		curveAcc.AddKey(0.75f, 0.94f);
		curveAcc.AddKey(0.875f, 0.984f);
		curveAcc.AddKey(1.0f, 1.0f);
		
		curveBrake = new AnimationCurve();
		curveBrake.AddKey(0.0f, 0.0f);
		curveBrake.AddKey(0.125f, 0.016f);
		curveBrake.AddKey(0.25f, 0.06f);
		curveBrake.AddKey(0.375f, 0.14f);
		curveBrake.AddKey(0.5f, 0.25f);
		curveBrake.AddKey(0.625f, 0.39f);
		curveBrake.AddKey(0.75f, 0.56f);
		curveBrake.AddKey(0.875f, 0.765f);
		curveBrake.AddKey(1.0f, 1.0f);
	}
	
	void Start(){
		TryLoadData();
	}
	
	// Download data from swrve or load from local
	private void TryLoadData()
	{
		StartCoroutine("WaitForSwrve");
	}
	IEnumerator WaitForSwrve(){
		float startTime = Time.time;
		while(SwrveController.IsReady() == false && Time.time - startTime < Global.contentWaitTime){
			yield return new WaitForSeconds(0.01f);	
		}
	
		//kill 1 frame
		yield return 0;
	
		LoadData();
	}
	/// <summary>
	/// Public and guarded by initialized, which is set only after all three tables parse. A call
	/// that throws partway leaves it false, so a later call parses everything again.
	/// </summary>
	public void LoadData(){
		
		if(initialized){
			return;	
		}
		//Try Load data from persistant storage
		string path = Application.persistentDataPath +"/CARS.txt";
		string text;
		string[] lines;
		if(System.IO.File.Exists(path)){
			text = System.IO.File.ReadAllText(path);
			lines = text.TrimEnd('\r', '\n').Split('\n');
		}
		else
		{
			// Load data from resources storage
			path = "text/CARS";
			TextAsset asset = Resources.Load(path) as TextAsset;
			lines = asset.text.TrimEnd('\r', '\n').Split('\n');
		}
		// Create data array
		cars = new CarData[lines.Length - 1];
		
		//
		// Get car general parameters
		//
		
		for(int i=1; i<lines.Length; i++){
			cars[i-1] = new CarData();
			string[] words = lines[i].Split('\t');
			cars[i-1].carNum = i - 1;
			cars[i-1].decalPrice = new int[12];
			
			// Swrve ID
			cars[i-1].swrveId = System.Convert.ToInt32(words[1]);
			
			// Controll settings
			cars[i-1].gears = new PlayerCarControl.Gear[ System.Convert.ToInt32( words [2] ) ];
			
			// Column 2 is the gear count, and gear j reads five columns starting at 3 + 5j; for
			// example, gear 1 uses columns 8 to 12. Brake columns start at 33, where a seventh
			// gear would begin (3 + 6 × 5).
			for ( int j = 0; j < cars[i-1].gears.Length; j++ )
			{
				cars[i-1].gears[j] = new PlayerCarControl.Gear();
				cars[i-1].gears[j].curve = curveAcc;
				cars[i-1].gears[j].minVel = System.Convert.ToSingle( words[ 3 + j * 5 ], CultureInfo.InvariantCulture );
				cars[i-1].gears[j].maxVel = System.Convert.ToSingle( words[ 4 + j * 5 ], CultureInfo.InvariantCulture );
				cars[i-1].gears[j].timeToMax = System.Convert.ToSingle( words[ 5 + j * 5 ], CultureInfo.InvariantCulture );
				cars[i-1].gears[j].minRPM = System.Convert.ToSingle( words[ 6 + j * 5 ], CultureInfo.InvariantCulture );
				cars[i-1].gears[j].maxRPM = System.Convert.ToSingle( words[ 7 + j * 5 ], CultureInfo.InvariantCulture );
			}
			
			cars[i-1].brakeController = new PlayerCarControl.BreakController();
			cars[i-1].brakeController.timeToMax = System.Convert.ToSingle(words[33], CultureInfo.InvariantCulture);
			cars[i-1].brakeController.minVel = System.Convert.ToSingle(words[34], CultureInfo.InvariantCulture);
			cars[i-1].brakeController.maxVel = System.Convert.ToSingle(words[35], CultureInfo.InvariantCulture);
			cars[i-1].brakeController.curve = curveBrake;
			
			cars[i-1].turnSpeed = System.Convert.ToSingle(words[36], CultureInfo.InvariantCulture);
			
			// Car price
			cars[i-1].price = System.Convert.ToInt32(words[37]);
			cars[i-1].premium = System.Convert.ToInt32(words[38]);
			
			// Tier list
			string[] tierFields = words[39].Split(';');
			// Column 39 holds semicolon-separated integers; for example, 2;3 gives tier {2, 3},
			// and a single value gives a one-element array.
			cars[i-1].tier = new int[tierFields.Length];
			for(int j=0; j<tierFields.Length; j++){
				cars[i-1].tier[j] = System.Convert.ToInt32(tierFields[j]);				
			}
		
			// Level lock
			cars[i-1].levelLock = 1;
			
			// Name
			cars[i-1].name = words[41];
			// Columns 42 to 47 override the rotation defaults declared in CarData. Column 40 is
			// not read, and levelLock is always 1.
			cars[i-1].rotTimeLR = System.Convert.ToSingle(words[42], CultureInfo.InvariantCulture);
			cars[i-1].rotTimeF = System.Convert.ToSingle(words[43], CultureInfo.InvariantCulture);
			cars[i-1].rotTimeB = System.Convert.ToSingle(words[44], CultureInfo.InvariantCulture);
			cars[i-1].maxRotLR = System.Convert.ToSingle(words[45], CultureInfo.InvariantCulture);
			cars[i-1].maxCarRot = System.Convert.ToSingle(words[46], CultureInfo.InvariantCulture);
			cars[i-1].maxRotFB = System.Convert.ToSingle(words[47], CultureInfo.InvariantCulture);
			
			
			cars[i-1].premiumCar = System.Convert.ToInt32(words[48]);
			
			cars[i-1].nitroTime = System.Convert.ToSingle(words[49], CultureInfo.InvariantCulture);
			cars[i-1].timeTo100 = System.Convert.ToSingle(words[50], CultureInfo.InvariantCulture);
			
			// Reads twelve decal prices from columns 51 to 62, matching the fixed length of 12 set
			// for decalPrice above.
			for(int j=0; j<cars[i-1].decalPrice.Length; j++){
				cars[i-1].decalPrice[j] = System.Convert.ToInt32(words[51 +j]);
			}
			cars[i-1].starsLock = System.Convert.ToInt32(words[63]);
			
			cars[i-1].tankCapacity = System.Convert.ToInt32(words[64]);
			
			cars[i-1].garageName = words[65];
			
			// Car color
			cars[i-1].startColor = System.Convert.ToInt32(words[66]);
		}
		
		//
		// Get car skill parameters
		//
		
		//Try Load Skill data from persistant storage
		path = Application.persistentDataPath +"/CAR_SKILLS.txt";
		
		if(System.IO.File.Exists(path)){
			text = System.IO.File.ReadAllText(path);
			lines = text.TrimEnd('\r', '\n').Split('\n');
		}
		else
		{
			// Load data from resources storage
			path = "text/CAR_SKILLS";
			TextAsset asset = Resources.Load(path) as TextAsset;
			lines = asset.text.TrimEnd('\r', '\n').Split('\n');
		}
		
		// Skill rows match cars by order, with row i filling cars[i-1] and no ID check, so the
		// skill table needs the same row order as the car table.
		for(int i=1; i<lines.Length; i++){
			string[] words = lines[i].Split('\t');
			// Reads name/value pairs starting at column 1 and stops before the last three columns.
			// For example, an 8-column row reads pairs (1,2) and (3,4), leaves column 5 unread,
			// and takes columns 6 and 7 as the special type and value.
			for(int j = 1; j < words.Length - 1 - 2; j += 2){
				CheckSkillType(i - 1, words[j], words[j + 1]);
			}
			cars[i-1].specialType = words[words.Length - 2];
			cars[i-1].specialValue = System.Convert.ToSingle(words[words.Length - 1], CultureInfo.InvariantCulture);
			cars[i-1].specialUnlocked = false;
		}
	
		// Garage stats are integer truncations; for example, a last-gear maxVel of 187.9 gives
		// maxSpeed 187. Reading the last gear requires each car to have at least one gear.
		for(int i=0; i<cars.Length; i++){
			cars[i].maxSpeed = (int)cars[i].gears[cars[i].gears.Length-1].maxVel;
			cars[i].braking = (int)cars[i].brakeController.maxVel;
			cars[i].steering = (int)cars[i].turnSpeed;
		}
		
		//
		// Get car modification parameters
		//
		
		//Try Load parameters Car Upgrades
		path = Application.persistentDataPath +"/CARS_UPGRADES.txt";
		
		if(System.IO.File.Exists(path)){
			text = System.IO.File.ReadAllText(path);
			lines = text.TrimEnd('\r', '\n').Split('\n');
		}
		else
		{
			// Load data from resources storage
			path = "text/CARS_UPGRADES";
			TextAsset asset = Resources.Load(path) as TextAsset;
			lines = asset.text.TrimEnd('\r', '\n').Split('\n');
		}
		
		int carIndex = 0;
		// First pass: column 1 holds a 1-based car number, and each row adds one to that car's
		// upgradeCounts. For example, three rows with 2 make cars[1].upgradeCounts 3.
		for(int i=1; i<lines.Length; i++){
			string[] words = lines[i].Split('\t');
			carIndex = System.Convert.ToInt32(words[1]) - 1;
			cars[carIndex].upgradeCounts ++;
		}
		
		// Arrays are sized per car from those counts, so a car with no rows gets empty arrays.
		for(int i=0; i<cars.Length; i++){
			cars[i].upgradeSpeedAdd = new float[cars[i].upgradeCounts];
			cars[i].upgradeSpeedPrice = new int[cars[i].upgradeCounts];
			
			cars[i].upgradeNitroAdd = new float[cars[i].upgradeCounts];
			cars[i].upgradeNitroPrice = new int[cars[i].upgradeCounts];
		
			cars[i].upgradeTankAdd = new float[cars[i].upgradeCounts];
			cars[i].upgradeTankPrice = new int[cars[i].upgradeCounts];
		}
		carIndex = 0;
		// Second pass ignores column 1 and consumes rows in blocks of upgradeCounts per car, in
		// car order, so rows must be grouped by car in ascending order. For example, counts {2, 0,
		// 3} read rows 1–2 into car 0, none into car 1 and rows 3–5 into car 2. i advances only
		// inside the inner loop.
		for(int i=1; i<lines.Length; ){
			for(int j=0; j<cars[carIndex].upgradeCounts; j++){
				string[] words = lines[i].Split('\t');
				// Columns 3 to 8 give the added amount and the price for speed, nitro and tank in
				// turn.
				cars[carIndex].upgradeSpeedAdd[j] = System.Convert.ToSingle(words[3], CultureInfo.InvariantCulture);
				cars[carIndex].upgradeSpeedPrice[j] = System.Convert.ToInt32(words[4]);
				
				cars[carIndex].upgradeNitroAdd[j] = System.Convert.ToSingle(words[5], CultureInfo.InvariantCulture);
				cars[carIndex].upgradeNitroPrice[j] = System.Convert.ToInt32(words[6]);
				
				cars[carIndex].upgradeTankAdd[j] = System.Convert.ToSingle(words[7], CultureInfo.InvariantCulture);
				cars[carIndex].upgradeTankPrice[j] = System.Convert.ToInt32(words[8]);
				i++;
			}
			carIndex++;
		}
		initialized = true;
	}
	/// <summary>
	/// Applies one skill name/value pair to a car and ignores unlisted names. A field not named in
	/// the row keeps its CarData default; for example, cashModifier stays 1.
	/// </summary>
	public void CheckSkillType(int carNum, string skillName, string skillValue){
		switch(skillName){
		case "Reduced_Slow_Down":
			cars[carNum].oilBraking = System.Convert.ToSingle(skillValue, CultureInfo.InvariantCulture);
			break;
		case "Cash_Multiplier":
			cars[carNum].cashModifier = System.Convert.ToSingle(skillValue, CultureInfo.InvariantCulture);
			break;
		case "Points_Multiplier":
			cars[carNum].pointsModifier = System.Convert.ToSingle(skillValue, CultureInfo.InvariantCulture);
			break;
		case "More_Coins":
			cars[carNum].moreCoins = System.Convert.ToSingle(skillValue, CultureInfo.InvariantCulture);
			break;		
		case "More_Stars":
			cars[carNum].moreStars = System.Convert.ToSingle(skillValue, CultureInfo.InvariantCulture);
			break;
		case "Head_Start":
			cars[carNum].headStart = System.Convert.ToSingle(skillValue, CultureInfo.InvariantCulture);
			break;		
		case "Easy_Near_Miss":
			cars[carNum].easyNearMiss = System.Convert.ToSingle(skillValue, CultureInfo.InvariantCulture);
			break;
		case "Easy_Combo":
			cars[carNum].easyCombo = System.Convert.ToSingle(skillValue, CultureInfo.InvariantCulture);
			break;
		case "Extra_Life":
			// Extra_Life is the only skill parsed as an integer, so its value must be a whole
			// number.
			cars[carNum].bonusLife = System.Convert.ToInt32(skillValue);
			break;

		}
	}
}

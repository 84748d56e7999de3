/*
 * Loads tuning values for five boosts from a tab-separated table whose rows 1 to 5 are read by
 * position, not by a name column. Start registers the static instance and runs a coroutine that
 * waits for SwrveController readiness or Global.contentWaitTime. It then reads the persistent copy
 * if present, or else the bundled resource. Each Boost holds a price and two chance values, and
 * boost-specific extras live in separate fields.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class BoostsData : MonoBehaviour {

	public static BoostsData instance;
	private bool initialized;
	// Coin Magnet
	public Boost coinMagnet = new Boost();
	public float magnetRadius;
	// Turbo
	public Boost turbo = new Boost();
	public float turboTimeToMax;
	public float turboMaxSpeed;
	// Faster Nitro Refill
	public Boost fasterNitroRefill = new Boost();
	public float nitroRefillAuto;
	public float nitroRefillNearMiss;
	// Cash Multiplier
	public Boost cashMultiplier = new Boost();
	public float cashMultiplierValue;
	// Random Boost
	public Boost randomBoost = new Boost();
	
	/// <summary>
	/// Per-boost values: column 1 gives boostCurrency and columns 8 and 9 give the two chances.
	/// </summary>
	public class Boost{
		public int boostCurrency;
		public float boostChance;
		public float boostChanceFirst;
	}
	
	void Start (){
		instance = this;
		TryLoadData();
	}
	
	private void TryLoadData(){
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
	/// Clears instance so later reads of BoostsData.instance see null. Unlike the other loaders
	/// shown, Start never calls DontDestroyOnLoad, so this runs when the scene unloads.
	/// </summary>
	void OnDestroy(){
		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}
		
	void LoadData (){
		
		if(initialized){
			return;	
		}
	
		// Set before parsing, so a later call returns early even if this parse throws partway.
		initialized = true;

		string path = Application.persistentDataPath +"/BOOSTS.txt";
		string text;
		string[] lines;
		if(System.IO.File.Exists(path)){
			text = System.IO.File.ReadAllText(path);
			lines = text.Split('\n');
		}
		else{
			path = "text/BOOSTS";
			TextAsset asset = Resources.Load(path) as TextAsset;
			lines = asset.text.Split('\n');	
		}
		
		// Coin Magnet
		string[] words = lines[1].Split('\t');
		coinMagnet.boostCurrency = System.Convert.ToInt32(words[1]);
		// InvariantCulture makes a value such as 0.5 parse with a dot on any device locale.
		magnetRadius = System.Convert.ToSingle(words[2], CultureInfo.InvariantCulture);
		coinMagnet.boostChance = System.Convert.ToSingle(words[8], CultureInfo.InvariantCulture);
		coinMagnet.boostChanceFirst = System.Convert.ToSingle(words[9], CultureInfo.InvariantCulture);
		
		// Turbo
		words = lines[2].Split('\t');
		turbo.boostCurrency = System.Convert.ToInt32(words[1]);
		turboTimeToMax = System.Convert.ToSingle(words[3], CultureInfo.InvariantCulture);
		turboMaxSpeed = System.Convert.ToSingle(words[4], CultureInfo.InvariantCulture);
		turbo.boostChance = System.Convert.ToSingle(words[8], CultureInfo.InvariantCulture);
		turbo.boostChanceFirst = System.Convert.ToSingle(words[9], CultureInfo.InvariantCulture);
			
		// Faster Nitro Refill
		words = lines[3].Split('\t');
		fasterNitroRefill.boostCurrency = System.Convert.ToInt32(words[1]);
		nitroRefillAuto = System.Convert.ToSingle(words[5], CultureInfo.InvariantCulture);
		nitroRefillNearMiss = System.Convert.ToSingle(words[6], CultureInfo.InvariantCulture);
		fasterNitroRefill.boostChance = System.Convert.ToSingle(words[8], CultureInfo.InvariantCulture);
		fasterNitroRefill.boostChanceFirst = System.Convert.ToSingle(words[9], CultureInfo.InvariantCulture);
		
		// Cash Multiplier
		words = lines[4].Split('\t');
		cashMultiplier.boostCurrency = System.Convert.ToInt32(words[1]);
		// Columns 2 to 7 each belong to one boost, so every row keeps the same column positions
		// and cells for other boosts are skipped.
		cashMultiplierValue = System.Convert.ToSingle(words[7], CultureInfo.InvariantCulture);
		cashMultiplier.boostChance = System.Convert.ToSingle(words[8], CultureInfo.InvariantCulture);
		cashMultiplier.boostChanceFirst = System.Convert.ToSingle(words[9], CultureInfo.InvariantCulture);
		
		// Random Boost
		words = lines[5].Split('\t');
		// Only the currency is read for the random boost, so its chance values stay at zero.
		randomBoost.boostCurrency = System.Convert.ToInt32(words[1]);
	}

}

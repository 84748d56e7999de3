/*
 * Keeps the player's level in step with experience points, using a tab-separated level table that
 * is loaded once. Start makes the object persist across scenes, waits for Global.loaderDone, then
 * waits for Swrve readiness up to Global.contentWaitTime before LoadData and CheckLevel run.
 * CheckLevel derives the level, writes level and exp to prefs, saves them and sends the level as a
 * user property. AddExp adds exp and then runs CheckLevel.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class PlayerLevelController : MonoBehaviour {

	public static PlayerLevelController instance;
	public int[] levelLock;
	public int[] unlockedCars;
	public int[] unlockedStages;
	/// <summary>
	/// Filled by LoadData from column 3, with index i-1 holding table row i.
	/// </summary>
	public int[] premiumCoins;
	public int lastLvl;
	bool initialized;
	int levelDif;

	void Start () {
		instance = this;
		DontDestroyOnLoad (gameObject);
		StartCoroutine ("WaitForLoader");
	}
	
	void OnDestroy() {
		
		instance = null;
		
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		
		Destroy(gameObject);
		Destroy(this);
	}

	IEnumerator WaitForLoader(){
		// Polled once per frame until the loader has finished.
		while (!Global.loaderDone)
						yield return null;
		Invoke ("LateStart", 0f);
	}

	void LateStart () {
		Global.playerExp = PrefsManager.prefsContainer.playerExp;
		TryLoadData ();
	}

	void TryLoadData()
	{
		StartCoroutine ("WaitForSwrve");
	}

	IEnumerator WaitForSwrve() 
	{
		var startTime = Time.time;
		// Continues after Global.contentWaitTime seconds even if Swrve never becomes ready, so the
		// table still loads.
		while( !SwrveController.IsReady() && Time.time - startTime < Global.contentWaitTime)
		{
			yield return new WaitForSeconds( 0.01f );
		}
		
		yield return 0; // delay a frame
		LoadData();
		CheckLevel();
		// A new start has no race in progress: the level it starts on has been shown.
		lastLvl = Global.playerLevel;
	}

	/// <summary>
	/// Sets the level to i+1 when levelLock[i] &lt;= exp &lt; levelLock[i+1]: with levelLock {0,
	/// 100, 250}, 120 exp gives level 2. Exp at or above the last entry gives level 100 whatever
	/// the table length, and exp below levelLock[0] leaves the level unchanged.
	/// </summary>
	public void CheckLevel(){
		for (int i = 0; i < levelLock.Length - 1; i++) {
			if(Global.playerExp >= levelLock[i] && Global.playerExp < levelLock[i + 1]){
				Global.playerLevel = i + 1;
				// When exp equals the stored exp but the computed level differs, old minus new is
				// accumulated: a stored level 5 recomputed as 4 adds 1 to playerLevelDif.
				if(Global.playerExp == PrefsManager.prefsContainer.playerExp && Global.playerLevel != PrefsManager.prefsContainer.playerLevel){
					PrefsManager.prefsContainer.playerLevelDif += PrefsManager.prefsContainer.playerLevel - Global.playerLevel;
				}
				PrefsManager.prefsContainer.playerLevel = i + 1;
			}
		}
		if(Global.playerExp >= levelLock[levelLock.Length - 1]){
			Global.playerLevel = 100;
			PrefsManager.prefsContainer.playerLevel = 100;
		}
		// Every level up to the current one gets a levelPrice of 1 where the entry was 0.
		for (int i = 0; i < Global.playerLevel; i++) {
			if (PrefsManager.prefsContainer.levelPrice [i] == 0) {
				PrefsManager.prefsContainer.levelPrice [i] = 1;
			}
		}
		PrefsManager.prefsContainer.playerExp = Global.playerExp;
		PrefsManager.instance.SavePrefs();
		UserProperties.instance.SendUserProperties("player_level", Global.playerLevel, true);
	}
	
	public void SaveCurrentLevel(){
		lastLvl = Global.playerLevel;
	}

	public void AddExp(int exp){
		Global.playerExp += exp;
		// Prefs are saved here and again inside CheckLevel.
		PrefsManager.instance.SavePrefs ();
		CheckLevel();
	}

	/// <summary>
	/// lvl is 1-based, so level 1 reads index 0; any nonzero entry counts as unlocked, and lvl 0
	/// throws.
	/// </summary>
	public bool checkCarUnlocked(int lvl){
		if (unlockedCars [lvl - 1] != 0)
						return true;
		return false;
	}

	public bool checkStageUnlocked(int lvl){
		if (unlockedStages [lvl - 1] != 0)
						return true;
		return false;
	}

	public void LoadData () {
		// Loads once per instance; later calls return without reloading.
		if(initialized){
			return;
		}
		initialized = true;
		string fileName = Application.persistentDataPath + "/PLAYER_LEVEL.txt";
		string[] levelFile;
		// A table in persistent storage takes precedence over the one bundled under Resources.
		if(File.Exists(fileName)){
			string fileString = File.ReadAllText(fileName);
			levelFile = fileString.TrimEnd('\r', '\n').Split ('\n');
		}else{
			fileName = "text/PLAYER_LEVEL";
			TextAsset levelData = Resources.Load(fileName) as TextAsset;
			levelFile = levelData.text.TrimEnd('\r', '\n').Split(new char[]{'\n'});
		}
		// The first row is a header, so arrays are one shorter than the line count, and row i
		// fills index i-1. Column 2 holds the exp threshold, column 3 premium coins; an empty cell
		// counts as 0. A row with fewer than four columns throws.
		levelLock = new int[levelFile.Length - 1];
		unlockedCars = new int[levelFile.Length - 1];
		unlockedStages = new int[levelFile.Length - 1];
		premiumCoins = new int[levelFile.Length - 1];
		for(int i = 1; i < levelFile.Length; i++){
			string[] lvls = levelFile[i].Split('\t');
			if(lvls[2] != string.Empty)
				levelLock[i - 1] = System.Convert.ToInt32(lvls[2]);
			else
				levelLock[i - 1] = 0;
			if(lvls[3] != string.Empty)
				premiumCoins[i - 1] = System.Convert.ToInt32(lvls[3]);
			else
				premiumCoins[i - 1] = 0;
		}
	}
}

/*
 * Loads achievement definitions from a tab-separated table into parallel arrays indexed by
 * achievement, reached through a static instance. Start registers the instance and starts a
 * coroutine. The coroutine waits for SwrveController to report ready, or for
 * Global.contentWaitTime to pass. It then parses the copy in persistent storage if one exists, or
 * else the bundled resource.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class AchievementsData : MonoBehaviour {

	public static AchievementsData instance;
	
	public string[] achievName;
	public string[] description;
	public int[] maxValue;
		
	public bool[] normalRace;
	public bool[] bossRace;
	public bool[] dailyRace;

	public int[] prize;

	//Google play achievements prize
	public int[] googlePlayPrize;
	
	
	private bool initialized;
	
	void Start()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		TryLoadData();
	}
	
	// Download data from swrve or load from local
	private void TryLoadData()
	{
		StartCoroutine("WaitForSwrve");
	}
	IEnumerator WaitForSwrve(){
		float startTime = Time.time;
		// Polls every 0.01 s. The time limit means a service that never becomes ready only delays
		// loading; it does not stop it.
		while(SwrveController.IsReady() == false && Time.time - startTime < Global.contentWaitTime){
			yield return new WaitForSeconds(0.01f);	
		}
		//kill 1 frame
		yield return 0;
		LoadData();
	}

	void LoadData(){
		if(initialized){
			return;	
		}
		//Try Load data from persistant storage
		string path = Application.persistentDataPath +"/ACHIEVEMENTS.txt";
		string text;
		string[] lines;
		if(System.IO.File.Exists(path)){
			text = System.IO.File.ReadAllText(path);
			lines = text.TrimEnd('\r', '\n').Split('\n');
		}
		else{
			// Load data from resources storage
			path = "text/ACHIEVEMENTS";
			TextAsset asset = Resources.Load(path) as TextAsset;
			lines = asset.text.TrimEnd('\r', '\n').Split('\n');	
		}

		// Line 0 is a header, so arrays hold Lines.Length-1 entries; trailing line breaks are
		// trimmed before splitting, so no empty last line remains.
		achievName = new string[lines.Length-1];
		description = new string[lines.Length-1];
		maxValue = new int[lines.Length-1];
		
		normalRace = new bool[lines.Length-1];
		bossRace = new bool[lines.Length-1];
		dailyRace = new bool[lines.Length-1];
				
		prize = new int[lines.Length-1];
		googlePlayPrize = new int[lines.Length-1];
		
		for(int i=1;i<lines.Length; i++){		
			// Column 0 is not read. Columns 1 to 8 map to name, description, max value, the three
			// race flags, prize and Google Play prize, so each row needs at least nine columns.
			string[] words = lines[i].Split('\t');

			achievName[i-1] = words[1];
			// Turns the two-character sequence backslash-n stored in the table into a real line
			// break.
			description[i-1] = words[2].Replace(@"\n", "\n");
			maxValue[i-1] = System.Convert.ToInt32(words[3]);
			
			// Convert.ToBoolean accepts True or False in any letter case, so TRUE in the table
			// parses.
			normalRace[i-1] = System.Convert.ToBoolean(words[4]);
			bossRace[i-1] = System.Convert.ToBoolean(words[5]);
			dailyRace[i-1] = System.Convert.ToBoolean(words[6]);
			prize[i-1] = System.Convert.ToInt32(words[7]);
			googlePlayPrize[i-1] = System.Convert.ToInt32(words[8]);
		}
	}
	bool StrToBool (string str){
    	bool result = false;
    	switch (str)
    	{
        	case "TRUE":
            	result = true;
            	break;

        	case "FALSE":
            	result = false;
            	break;
    	}

    	return result;
	}

}

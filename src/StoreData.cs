using UnityEngine;
using System.Collections;

/// <summary>
/// Shop catalogue: one StorePurchase per data row of STORE, row k at index k-1. Index 0 is the
/// double-cash purchase, 1..6 the gold packs, 8..13 the cash packs bought with gold.
/// </summary>
public class StoreData : MonoBehaviour {

	public static StoreData instance;

	public StorePurchase[] storePurchase;

	public bool initialized;

	[System.Serializable]
	public class StorePurchase {
		// Swrve item id
		public int swrve_id;
		// Currency the player gets
		public int currency_amount;
		// Gold it costs (cash packs only)
		public int hard_cost;
	}

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start() {
		TryLoadData();
	}

	// Download data from swrve or load from local
	private void TryLoadData() {
		StartCoroutine("WaitForSwrve");
	}

	IEnumerator WaitForSwrve() {
		float startTime = Time.time;
		while (SwrveController.IsReady() == false && Time.time - startTime < Global.contentWaitTime) {
			yield return new WaitForSeconds(0.01f);
		}

		//kill 1 frame
		yield return 0;

		LoadData();
	}

	void LoadData() {
		if (initialized) {
			return;
		}
		//Try Load data from persistant storage
		string path = Application.persistentDataPath + "/STORE.txt";
		string[] lines;
		if (System.IO.File.Exists(path)) {
			lines = System.IO.File.ReadAllText(path).TrimEnd('\r', '\n').Split('\n');
		}
		else {
			// Load data from resources storage
			path = "text/STORE";
			TextAsset asset = Resources.Load(path) as TextAsset;
			lines = asset.text.TrimEnd('\r', '\n').Split('\n');
		}

		// Line 0 is a header. Columns: 0 label (not read), 1 swrve_id, 2 currency_amount,
		// 3 hard_cost.
		storePurchase = new StorePurchase[lines.Length - 1];
		for (int i = 1; i < lines.Length; i++) {
			string[] words = lines[i].Split('\t');
			storePurchase[i - 1] = new StorePurchase();
			storePurchase[i - 1].swrve_id = System.Convert.ToInt32(words[1]);
			storePurchase[i - 1].currency_amount = System.Convert.ToInt32(words[2]);
			storePurchase[i - 1].hard_cost = System.Convert.ToInt32(words[3]);
		}

		initialized = true;
	}
}

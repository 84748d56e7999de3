using UnityEngine;
using System.Collections;
using System.Globalization;

/// <summary>
/// Per-tier star thresholds and colours, index = 0-based tier. starsLock[t] is the number of stars
/// in tier t-1 that opens tier t (index 0 is unused); colors[t] tints that tier's stars.
/// </summary>
public class TiersData : MonoBehaviour {

	public static TiersData instance;

	public int[] starsLock = new int[7];
	public Color[] colors = new Color[7];

	public bool initialized;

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
		string path = Application.persistentDataPath + "/TIERS.txt";
		string[] lines;
		if (System.IO.File.Exists(path)) {
			lines = System.IO.File.ReadAllText(path).TrimEnd('\r', '\n').Split('\n');
		}
		else {
			// Load data from resources storage
			path = "text/TIERS";
			TextAsset asset = Resources.Load(path) as TextAsset;
			lines = asset.text.TrimEnd('\r', '\n').Split('\n');
		}

		// Line 0 is a header; row k is tier index k-1. Columns: 0 tier number (not read),
		// 1 stars to unlock, 2..4 star colour r, g, b (0..1).
		starsLock = new int[lines.Length - 1];
		colors = new Color[lines.Length - 1];
		for (int i = 1; i < lines.Length; i++) {
			string[] words = lines[i].Split('\t');
			starsLock[i - 1] = System.Convert.ToInt32(words[1]);
			colors[i - 1] = new Color(System.Convert.ToSingle(words[2], CultureInfo.InvariantCulture), System.Convert.ToSingle(words[3], CultureInfo.InvariantCulture), System.Convert.ToSingle(words[4], CultureInfo.InvariantCulture), 1f);
		}

		initialized = true;
	}
}

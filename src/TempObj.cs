using UnityEngine;

/// <summary>
/// Destroys its GameObject after a small number of frames.
/// </summary>
public class TempObj : MonoBehaviour {

	int counter, counterLimit;

	// Use this for initialization
	void Start () {
		if (Global.tutorial) {
			counterLimit = 0;
		} else {
			// Destroy runs on the first frame the counter exceeds the limit: after 12 Update calls
			// normally, or 2 in the tutorial.
			counterLimit = 10;
		}
	}
	
	// Update is called once per frame
	void Update () {

		if (counter > counterLimit) {
			Destroy (gameObject);
		} else {
			counter++;
		}
	
	}
}

/*
 * Fills in and styles one tier's lock panel on the map. SetValues reads star totals from Global
 * and TiersData and writes the counters, percentage and track count. It then calls SetUnlock to
 * choose between the locked and unlocked look. Tier 0 skips the counters, the lock choice and the
 * checks. SetUnlock shows or hides most elements by setting black text colours to alpha 0 or 1,
 * and fades the star and clouds with zero-time iTween calls.
 */
using UnityEngine;

public class TierLock : MonoBehaviour {

    public GameObject tierLockedText;
    public GameObject tierNrText;
    public GameObject detailsText;
    public GameObject infoText;
    public GameObject infoText2;
    public GameObject star;
    public GameObject lockObj;
    public GameObject[] cloudsLock;
    public GameObject starsCheck;
    public GameObject starsCheckEmpty;
    public GameObject completePreviousCheck;
    public GameObject completePreviousCheckEmpty;

	public TextMesh starsCollectedText;
    public TextMesh starsNeed;
    public TextMesh tierPercent;
    public TextMesh tierTracks;
    public TextMesh previousTracks;

    public int tierNr = 0;
    	
	// Use this for initialization
	void Start () {
	
	}

    public void SetValues(){
        int starsCollected = 0;
        int starsToUnlock = 0;
        if (tierNr > 0){
            // The stars counted toward unlocking are those of the previous tier, while the
            // requirement is indexed by this tier.
            starsCollected = Global.stars[tierNr - 1];
            starsToUnlock = TiersData.instance.starsLock[tierNr];

            string starsText;
            // Single digits are zero-padded: 7 collected of 20 gives "07/20" and "need 13 more".
            if (starsCollected < 10)
                starsText = "0" + starsCollected;
            else
                starsText = "" + starsCollected;

            starsText = starsText + "/" + starsToUnlock;
            starsCollectedText.text = starsText;

            if (starsCollected >= starsToUnlock)
                starsNeed.text = "Achieved!";
            else
                starsNeed.text = "need " + (starsToUnlock - starsCollected) + " more";

            // The unlocked look needs both enough stars and a non-zero tierUnlocked flag for this
            // tier. With enough stars but a zero flag, the panel stays locked and only starsCheck
            // turns on.
            if (starsCollected >= starsToUnlock && PrefsManager.prefsContainer.tierUnlocked[tierNr] != 0)
                SetUnlock (true);
            else
            	SetUnlock (false);

            if (starsCollected >= starsToUnlock)
                starsCheck.SetActive(true);
            else
                starsCheck.SetActive(false);

            // With 15 tracks per tier, as the tracks text shows, index tierNr * 15 - 1 is the last
            // track of the previous tier. For tierNr 2 that is track 29, and any stars on it tick
            // the check.
            if (MainMap.instance.track[tierNr * 15 - 1].starsCollected > 0)
                completePreviousCheck.SetActive(true);
            else
                completePreviousCheck.SetActive(false);
        }
        // Convert.ToInt32 rounds to the nearest whole number. For example, 20 stars gives 20 / 41
        // = 0.4878, so 48.78 becomes 49 and tierNr 2 reads "TIER 3: 49%".
        float tierPercentValue = Global.stars[tierNr] / 41f;
        tierPercentValue = System.Convert.ToInt32(tierPercentValue * 100f);
        tierPercent.text = "TIER "+(tierNr+1)+": "+tierPercentValue+"%";
        tierTracks.text = "TRACKS: " + Global.tracksUnlocked[tierNr] + "/15";
    }

	/// <summary>
	/// Unlocking shows the tier number, percentage and track count and hides the lock text, info
	/// lines, star, lock, clouds, counters, checks and previousTracks. Locking reverses this for
	/// the texts, star, lock and clouds, but leaves the check materials and previousTracks as they
	/// were. detailsText stays hidden in both cases.
	/// </summary>
	public void SetUnlock(bool unlock){
        if (unlock){
            tierLockedText.GetComponent<TextMesh>().color = new Color(0, 0, 0, 0);
            tierNrText.GetComponent<TextMesh>().color = new Color(0, 0, 0, 1);
            detailsText.GetComponent<TextMesh>().color = new Color(0, 0, 0, 0);
            infoText.GetComponent<TextMesh>().color = new Color(0, 0, 0, 0);
            infoText2.GetComponent<TextMesh>().color = new Color(0, 0, 0, 0);
            // With a time of 0, the alpha change lands without a visible fade.
            iTween.ColorTo(star, iTween.Hash("a", 0f, "time", 0f, "easetype", "linear"));
            lockObj.SetActive(false);
            for (int i = 0; i < cloudsLock.Length; i++)
                iTween.ColorTo(cloudsLock[i], iTween.Hash("a", 0f, "time", 0f, "easetype", "linear"));

            starsCollectedText.GetComponent<TextMesh>().color = new Color(0, 0, 0, 0);
            starsNeed.GetComponent<TextMesh>().color = new Color(0, 0, 0, 0);
            tierPercent.GetComponent<TextMesh>().color = new Color(0, 0, 0, 1);
            tierTracks.GetComponent<TextMesh>().color = new Color(0, 0, 0, 1);

            starsCheck.renderer.material.color = new Color(0, 0, 0, 0);
            starsCheckEmpty.renderer.material.color = new Color(0, 0, 0, 0);

            completePreviousCheck.renderer.material.color = new Color(0, 0, 0, 0);
            completePreviousCheckEmpty.renderer.material.color = new Color(0, 0, 0, 0);

            previousTracks.gameObject.SetActive(false);
        }
        else{
            tierLockedText.GetComponent<TextMesh>().color = new Color(0, 0, 0, 1);
            tierNrText.GetComponent<TextMesh>().color = new Color(0, 0, 0, 0);
            detailsText.GetComponent<TextMesh>().color = new Color(0, 0, 0, 0);
            infoText.GetComponent<TextMesh>().color = new Color(0, 0, 0, 1);
            infoText2.GetComponent<TextMesh>().color = new Color(0, 0, 0, 1);
            iTween.ColorTo(star, iTween.Hash("a", 1f, "time", 0f, "easetype", "linear"));
            lockObj.SetActive(true);
            for (int i = 0; i < cloudsLock.Length; i++)
                iTween.ColorTo(cloudsLock[i], iTween.Hash("a", 1f, "time", 0f, "easetype", "linear"));

            starsCollectedText.GetComponent<TextMesh>().color = new Color(0, 0, 0, 1);
            starsNeed.GetComponent<TextMesh>().color = new Color(0, 0, 0, 1);
            tierPercent.GetComponent<TextMesh>().color = new Color(0, 0, 0, 0);
            tierTracks.GetComponent<TextMesh>().color = new Color(0, 0, 0, 0);
        }
    }
}

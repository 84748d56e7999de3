/*
 * Lays out the achievement list and opens and closes it. On Start it waits until
 * Global.loaderDone, then after a 0.1 s delay fills each AchievementBox from AchievementsData and
 * refreshes it. SortBoxes stacks the boxes vertically by status, claimable first, then in
 * progress, then claimed, and counts the claimable ones. Open and Close report that count, and
 * AchievementsManager.newAchiev mirrors it. Boxes reach the pane through the static instance when
 * claimed or selected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementsPane : MonoBehaviour {

	public static AchievementsPane instance;
	
	public GameObject pane;
	/// <summary>
	/// These queues are filled and fully drained inside each SortBoxes call, so they start empty
	/// every time.
	/// </summary>
	private Queue<AchievementBox> achievNormal = new Queue<AchievementBox>();
	private Queue<AchievementBox> achievUnlocked = new Queue<AchievementBox>();
	private Queue<AchievementBox> achievClaimed = new Queue<AchievementBox>();
	private float boxDiff = 150f;
	public AchievementBox[] achievementBox;
	private int achievToClaim;
	public SwipeVertical swipe;
	
	// Use this for initialization
	void Start () {
		instance = this;
		pane.SetActive(false);
		StartCoroutine("WaitForLoader");
	}
	
	void OnDestroy() {
		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}
	
	IEnumerator WaitForLoader() {
		while (!Global.loaderDone) {
			yield return null;
		}
		
		Invoke("LateStart", 0.1f);
	}
	
	void LateStart() {
		for (int i = 0; i < achievementBox.Length; ++i) {
			// id comes from the array index, so the order of achievementBox must match the index
			// order of the AchievementsData and AchievementsManager arrays.
			achievementBox[i].id = i;
			achievementBox[i].achievName.text = AchievementsData.instance.achievName[i];
			achievementBox[i].description.text = AchievementsData.instance.description[i];
			achievementBox[i].maxValue = AchievementsData.instance.maxValue[i];
			achievementBox[i].reward = AchievementsData.instance.prize[i];
			
			achievementBox[i].RefreshAchiev();
		}
	}
	
	public void Open() {
		if (!PlayGameServices.isSignedIn() &&
			Application.internetReachability != NetworkReachability.NotReachable) {
			// Authenticate the local player with the Google Play Games service
			PlayGameServices.authenticate();
		}
		// Sorting first refreshes achievToClaim so the enter event reports the current count.
		SortBoxes();
		pane.SetActive(true);
		MenuController2.instance.ShowUpperBelt(false);
		
		if (achievToClaim > 0) {
			SwrveEvents.instance.SendEvent("navigation.achievements.enter", "haveUnclaimed", 1);
		} else {
			SwrveEvents.instance.SendEvent("navigation.achievements.enter", "haveUnclaimed", 0);
		}
	}
	
	public void Close() {
		// achievToClaim holds the count from the last SortBoxes, which ClaimReward also calls.
		if (achievToClaim > 0) {
			SwrveEvents.instance.SendEvent("navigation.achievements.exit", "haveUnclaimed", 1);
		} else {
			SwrveEvents.instance.SendEvent("navigation.achievements.exit", "haveUnclaimed", 0);
		}
		
		UserProperties.instance.SendUserProperties ("monetization_soft_balance", PrefsManager.prefsContainer.moneyBalance, false);
		UserProperties.instance.SendUserProperties ("monetization_hard_balance", PrefsManager.prefsContainer.premiumBalance, false);
		
		if (GaragePane.instance != null) {
			GaragePane.instance.CanAffordNextCar();
		}
		pane.SetActive(false);
		MenuController2.instance.HideUpperBelt();
	}
	
	public void SortBoxes() {
		float currBoxYPos = 568f;
		achievToClaim = 0;
		
		// Group achievements by their status
		for (int i = 0; i < achievementBox.Length; ++i) {
			// A status outside 0 to 2 leaves the box unqueued, so it keeps its current position.
			if (achievementBox[i].status == 0) {
				achievNormal.Enqueue(achievementBox[i]);
			// Achievement to claim
			} else if (achievementBox[i].status == 1) {
				achievUnlocked.Enqueue(achievementBox[i]);
				achievToClaim++;
			// All claimed
			} else if (achievementBox[i].status == 2) {
				achievClaimed.Enqueue(achievementBox[i]);
			}
		}
		
		// Position achievs to claim on top
		AchievementBox achiev;
		// Boxes are placed from y 568 downward, 150 apart in group order; with two claimable and
		// three in progress they land at 568, 418, 268, 118 and -32.
		while (achievUnlocked.Count > 0) {
			achiev = achievUnlocked.Peek();
			achiev.transform.localPosition = new Vector3(achiev.transform.localPosition.x, currBoxYPos, achiev.transform.localPosition.z);
			achievUnlocked.Dequeue();
			
			currBoxYPos -= boxDiff;
		}
		
		// Position achievs not completed
		while (achievNormal.Count > 0) {
			achiev = achievNormal.Peek();
			achiev.transform.localPosition = new Vector3(achiev.transform.localPosition.x, currBoxYPos, achiev.transform.localPosition.z);
			achievNormal.Dequeue();
			
			currBoxYPos -= boxDiff;
		}
		
		// Position achievs claimed on bottom
		while (achievClaimed.Count > 0) {
			achiev = achievClaimed.Peek();
			achiev.transform.localPosition = new Vector3(achiev.transform.localPosition.x, currBoxYPos, achiev.transform.localPosition.z);
			achievClaimed.Dequeue();
			
			currBoxYPos -= boxDiff;
		}
		
		if (achievToClaim > 0) {
			AchievementsManager.instance.newAchiev = true;
		} else {
			AchievementsManager.instance.newAchiev = false;
		}
	}
	
	public void AchievBoxSelected(AchievementBox box) {
		// The swipe start position is the negated box y, e.g. a box at 418 gives -418.
		swipe.SetStartPos(-box.transform.localPosition.y);
	}
}

/*
 * Shows one achievement row and lets the player claim its reward. RefreshAchiev reads progress and
 * the claimed flag from AchievementsManager, then sets the button, check icon, bar and label to
 * match one of three states. ClaimReward credits premium currency, marks the entry claimed in
 * memory and in prefs, then asks AchievementsPane to re-sort by the status field.
 */
using UnityEngine;
using System;
using MIVEFEN.ExtendedInput.Navigation;

public class AchievementBox : MonoBehaviour {

	public int reward;
	public int id;

	public GameObject rewardButton;
	public GameObject rewardButtonUnactive;
	public GameObject checkIcon;

	public GameObject progressBar;
	public TextMesh barValue;
	private int currentValue;
	public int maxValue;

	public TextMesh rewardText;
	public TextMesh achievName;
	public TextMesh description;
	
	public int status; //0 - normal, 1 - unlocked, 2 - claimed
	
	void Start () {
		
	}
	
	public void RefreshAchiev() {
		maxValue = AchievementsManager.instance.achievementMax[id];
		currentValue = AchievementsManager.instance.achievementValue[id];
		rewardText.text = "+" + reward;
		
		// Clamping keeps the bar scale at most 1 and the label from passing the target, e.g. 12 of
		// 10 becomes 10 / 10.
		if(currentValue > maxValue) currentValue = maxValue;
		
		// Achiev reward claimed
		float scale;
		if(AchievementsManager.instance.achievementClaimed[id]) {
			scale = 1f;
			rewardButton.SetActive(false);
			checkIcon.SetActive(true);
			rewardButtonUnactive.SetActive(false);
			status = 2;
		// Claim the reward
		}else if(currentValue >= maxValue) {
			// After the clamp currentValue equals maxValue in this branch, so scale is 1.
			scale = Convert.ToSingle(currentValue) / Convert.ToSingle(maxValue);
			rewardButton.SetActive(true);
			checkIcon.SetActive(false);
			rewardButtonUnactive.SetActive(false);
			status = 1;
		// Work on it :)
		}else {
			// For 7 of 10 the bar gets an x scale of 0.7 and the label reads 7 / 10.
			scale = Convert.ToSingle(currentValue) / Convert.ToSingle(maxValue);
			rewardButton.SetActive(false);
			checkIcon.SetActive(false);
			rewardButtonUnactive.SetActive(true);
			status = 0;
		}
		
		// Set progress bar
		progressBar.transform.localScale = new Vector3(scale, progressBar.transform.localScale.y, progressBar.transform.localScale.z);
		
		// Bar text value
		barValue.text = Global.NumbersDivider(currentValue) + " / " + Global.NumbersDivider(maxValue);
	}
	
	public void ClaimReward() {
		SwrveEvents.instance.SendEvent("navigation.achievements.claim", "id", "id_" + (id+1));
		
		// Give player the reward
		ShopManager.instance.CreditPremiumBalance(reward);
		SwrveEvents.instance.SendCurrencyGiven("premium", reward);
		SwrveEvents.instance.SendCurrencyGiven("premium+Video", reward);
		
		// Play cha ching sound
		SoundManager.instance.PlayFreeCarSound();
		
		// Switch to green check icon
		rewardButton.SetActive(false);
		checkIcon.SetActive(true);
		
		// Do not allow back claiming of this reward
		AchievementsManager.instance.achievementClaimed[id] = true;
		
		// Save to prefs
		PrefsManager.prefsContainer.achievementClaimed[id] = 1;
		PrefsManager.instance.SavePrefs();
		
		status = 2;
		
		// status must already be 2 so this box joins the claimed group at the bottom.
		AchievementsPane.instance.SortBoxes();
	}
	
	private void OnFlowSelect()
	{
		AchievementsPane.instance.AchievBoxSelected(this);
	}
	
	private void OnFlowDeselect()
	{
	}
}

/*
 * Runs the avatar-choice pane. Open places five avatar objects at fixed x positions in the order
 * given by GameParameters, then shows the pane. Each SelectAvatarN button handler passes a
 * zero-based index to SelectAvatar. That method animates the pick, shows its description, stores
 * it in prefs and notifies the menu, and SelectBtn confirms the choice. The static instance is set
 * in Start and cleared in OnDestroy, so other scripts can reach it only between those two calls.
 */
using UnityEngine;

public class FirstScreen : MonoBehaviour {
	public static FirstScreen instance;
	
	public GameObject pane;
	public GameObject[] selectCircle;
	public GameObject buttonOK;
	public GameObject buttonDisabled;
	public TextMesh avatarText;
	public GameObject[] avatarObj;
	/// <summary>
	/// Slot x coordinates, indexed by a one-based slot number from GameParameters minus one.
	/// </summary>
	private float[] avatarPosX = new float[] {-359, -180, 0, 185, 371};

	/// <summary>
	/// Counts SelectAvatar calls; the count is reported when the choice is confirmed.
	/// </summary>
	private int chooseCount = 0;
	/// <summary>
	/// Zero-based index of the current avatar, or -1 until the first pick; Update's rotation and
	/// SelectBtn both depend on it being at least 0.
	/// </summary>
	public int selectedAvatar = -1;

	void  Start (){
		instance = this;
		pane.SetActive(false);
	}
	
	void  OnDestroy (){
		instance = null;
		
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}

	/// <summary>
	/// Spins the selected circle at 92 degrees per second, scaled by deltaTime so the speed does
	/// not depend on frame rate.
	/// </summary>
	void Update () {
		// Animate the circle
		if (selectedAvatar >= 0)
			selectCircle[selectedAvatar].transform.Rotate (0, 0, 92 * Time.deltaTime);
	}

	// Manage the avatars
	public void  Open (){
		SwrveEvents.instance.SendEvent("navigation.choose_avatar.show");
		// Avatar i goes to slot avatarsOrder[i] - 1, so avatarsOrder[0] == 3 puts avatar 0 at x 0;
		// a slot value outside 1 to 5 makes the lookup throw.
		for (int i = 0; i < 5; i++)
			avatarObj[i].transform.position = new Vector3(avatarPosX[GameParameters.instance.avatarsOrder[i] - 1], avatarObj[i].transform.position.y, avatarObj[i].transform.position.z);
 
		pane.SetActive(true);
	}

	public void SelectBtn () {
		// Does nothing until an avatar has been picked.
		if (selectedAvatar >= 0) {
			MenuController2.instance.BackFromFirstScreen();
			// The reported count is capped, so 150 picks are sent as 99; the avatar id is sent
			// one-based.
			if (chooseCount > 99)
				SwrveEvents.instance.SendEvent("navigation.choose_avatar.accepted", "chosenAvatarId", selectedAvatar + 1, "selectCount", 99);
			else
				SwrveEvents.instance.SendEvent("navigation.choose_avatar.accepted", "chosenAvatarId", selectedAvatar + 1, "selectCount", chooseCount);
		}
	}

	public void  Close (){
		pane.SetActive(false);	
	}
	
	public void  SelectAvatar (int num){
		chooseCount++;

		// buttonDisabled is active only before the first pick, so this event fires on the first
		// pick and the button is then hidden.
		if (buttonDisabled.activeSelf) {
			SwrveEvents.instance.SendEvent("navigation.choose_avatar.selected", "selectedAvatarId", num + 1);
			buttonDisabled.SetActive (false);
		}

		buttonOK.SetActive (true);
		
		// Circle animation
		if (selectedAvatar >= 0 && selectedAvatar != num) {
			iTween.ScaleTo(selectCircle[selectedAvatar], iTween.Hash("time", 0.7f, "easetype", "easeInBack", "scale", new Vector3(0.1f, 0.1f, 0.1f)));
			iTween.ScaleTo(avatarObj[selectedAvatar], iTween.Hash("time", 0.7f, "easetype", "easeInBack", "scale", new Vector3(1f, 1f, 1f)));
		}
		selectedAvatar = num;
		iTween.ScaleTo(selectCircle[num], iTween.Hash("time", 0.7f, "easetype", "easeOutBack", "scale", new Vector3(0.8f, 0.8f, 0.8f)));
		iTween.ScaleTo(avatarObj[num], iTween.Hash("time", 0.7f, "easetype", "easeInBack", "scale", new Vector3(1.2f, 1.2f, 1.2f)));
		
		// Set Avatar text
		switch (selectedAvatar) {
			case 0:
				avatarText.text = "<color=#ffa400ff>CALEB HILL</color> You don’t want to know what and where he was doing before he arrived to The City.\nBut he is fast, he is strong and it’s hard to tell which more.";
				break;
			case 1:
				avatarText.text = "<color=#ffa400ff>TROLL HAGENSEN</color> Troll is always surrounded by young ladies. But it’s not what you think it is.\nHe is suffering from Older Brother Syndrome. Also he is the only child.";
				break;
			case 2:
				avatarText.text = "<color=#ffa400ff>RAY BRACKENBRIDGE</color> You think “jerk”, you say Ray Brackenbridge. Or the other way.\nYou see Ray, you think - what a jerk.";
				break;
			case 3:
				avatarText.text = "<color=#ffa400ff>SHINO SHINTANI</color> Don’t tell her she is sweet! She knows that! She has a mirror after all.\nShe can’t stand sweets though. Must be one thing or the other.";
				break;
			case 4:
				avatarText.text = "<color=#ffa400ff>ROXANA NITROGYENKO</color> She loves to race and is very analytic about this.\nHorsepower is more important to her than the driver.";
				break;
		}

		// Save Avatar
		PrefsManager.prefsContainer.avatar = num;
		// The index is written into the prefs container before the save and before SetAvatar is
		// called.
		PrefsManager.instance.SavePrefs();
		
		MenuController2.instance.SetAvatar();
	}

	public void  SelectAvatar1 (){
		// Clicking the current avatar again is ignored, so chooseCount and the animations change
		// only when the pick changes.
		if (selectedAvatar != 0)
			SelectAvatar (0);
	}

	public void  SelectAvatar2 (){
		if (selectedAvatar != 1)
			SelectAvatar (1);
	}

	public void  SelectAvatar3 (){
		if (selectedAvatar != 2)
			SelectAvatar (2);
	}

	public void  SelectAvatar4 (){
		if (selectedAvatar != 3)
			SelectAvatar (3);
	}

	public void  SelectAvatar5 (){
		if (selectedAvatar != 4)
			SelectAvatar (4);
	}
}

/*
 * Runs two step-by-step tutorials in the garage: one on car skills and stats, and one on painting
 * and decals. CheckTutorials picks which one starts from saved prefs and from whether the
 * customize panel is open. step holds the position in either chain. Steps that enable
 * tutorialCollider advance through Continue, and the others are entered through public methods
 * such as AfterSkill, ShowNextCar or ShowDecal. The finishing methods save a completion flag in
 * PrefsManager, so each tutorial runs once.
 */
using UnityEngine;

public class GarageTutorial: MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. GarageSkillsHints reads it on every tap, so it must
	/// exist whenever those hints can be tapped.
	/// </summary>
	public static GarageTutorial instance;

	/// <summary>
	/// Position in either tutorial: 1 to 7 for the garage one and 8 to 15 for customize. Continue
	/// and ShowTutorialArrow both switch on it, so a new step needs a case in each that uses it.
	/// </summary>
	public int step = 0;
	public GameObject hint;
	public TextMesh hintText;
	public GameObject tutorialCollider;
	public GameObject[] tutorialArrow;
	public bool isGarageTutorial;
	public bool isCustomizeTutorial;
	// Use this for initialization
	void Awake ()
	{
		instance = this;
	}
	
	/// <summary>
	/// When game parameters turn a tutorial off, it is marked finished and saved, so it never
	/// starts. Only the tutorial matching the open panel is then handled: garage when customize is
	/// closed, customize when it is open. A finished tutorial hides the hint, the collider and the
	/// arrows.
	/// </summary>
	public void CheckTutorials()
	{
		if ((PrefsManager.prefsContainer.garageTutorial == 0)&&(!GameParameters.instance.tutorialGarage))
		{
			PrefsManager.prefsContainer.garageTutorial = 1;
			PrefsManager.instance.SavePrefs();
		}
		if ((PrefsManager.prefsContainer.customizeTutorial == 0)&&(!GameParameters.instance.tutorialCustomize))
		{
			PrefsManager.prefsContainer.customizeTutorial = 1;
			PrefsManager.instance.SavePrefs();
		}

		if ((PrefsManager.prefsContainer.garageTutorial == 0) && (!GaragePane.instance.customize.activeSelf))
		{
			isGarageTutorial = true;
			// The race count sent is regular plus daily games played.
			SwrveEvents.instance.SendEvent ("tutorial.garage.enter", "racesCounter", (PrefsManager.prefsContainer.gamesPlayed + PrefsManager.prefsContainer.dailyPlayed).ToString());
			ShowSkills();
		}
		else if (!GaragePane.instance.customize.activeSelf) {
			isGarageTutorial = false;
			tutorialCollider.SetActive (false);
			hint.SetActive (false);
			HideTutorialArrow();
		}

		if ((PrefsManager.prefsContainer.customizeTutorial == 0) && (GaragePane.instance.customize.activeSelf))
		{
			isCustomizeTutorial = true;
			SwrveEvents.instance.SendEvent ("tutorial.customize.enter", "racesCounter", (PrefsManager.prefsContainer.gamesPlayed + PrefsManager.prefsContainer.dailyPlayed).ToString());
			ShowPaint ();
		}
		else if (GaragePane.instance.customize.activeSelf) {
			isCustomizeTutorial = false;
			tutorialCollider.SetActive (false);
			hint.SetActive (false);
			HideTutorialArrow();
		}

	}

	void OnDestroy()
	{
		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}

	#region GarageTutorial

	public void HideAllHints()
	{
		hint.SetActive (false);
	}

	/// <summary>
	/// Steps 1, 3, 4, 5 and 6 use arrows 0 to 4, and steps 9 and 11 to 14 use arrows 5 to 9. Other
	/// steps show no arrow. This only turns arrows on, so callers usually hide the old one first.
	/// </summary>
	public void ShowTutorialArrow()
	{
		switch (step) {
		case 1: tutorialArrow[0].SetActive(true); 
			break;
		case 3: tutorialArrow[1].SetActive(true); 
			break;
		case 4: tutorialArrow[2].SetActive(true); 
			break;
		case 5: tutorialArrow[3].SetActive(true); 
			break;
		case 6: tutorialArrow[4].SetActive(true); 
			break;
//Customize
		case 9: tutorialArrow[5].SetActive(true);
			break;
		case 11: tutorialArrow[6].SetActive(true);
			break;
		case 12: tutorialArrow[7].SetActive(true);
			break;
		case 13: tutorialArrow[8].SetActive(true);
			break;
		case 14: tutorialArrow[9].SetActive(true);
			break;
		}
	}

	public void HideTutorialArrow()
	{
		for (int i = 0; i < tutorialArrow.Length; i++) {
			tutorialArrow[i].SetActive (false);		
		}
	}

	/// <summary>
	/// Entry to the garage tutorial. Restores the text size and alignment that ShowSpeed changes,
	/// and leaves the collider off, so the step waits for a skill icon tap, which GarageSkillsHints
	/// answers with AfterSkill.
	/// </summary>
	public void ShowSkills()
	{
		step = 1;
		hintText.characterSize = 1.5f;
		HideTutorialArrow();
		tutorialCollider.SetActive (false);
		hintText.alignment = TextAlignment.Center;
		hintText.text = "Each car has different set of skills,\nvalues of added bonuses differs as well!\n<color=#ffa400ff>Tap the skill icon</color>\nto learn more about it!";
		hint.SetActive (true);
		ShowTutorialArrow ();
		SoundManager.instance.PlayAchievementSound ();
	}

	/// <summary>
	/// Reached from GarageSkillsHints.ShowCarHint at step 1. Turns the collider on for the step 2
	/// tap; Continue maps step 2 to ShowMaxUpgrade.
	/// </summary>
	public void AfterSkill()
	{
		step = 2;
		HideTutorialArrow ();
		hintText.text = "<color=#ffa400ff>Read the skill’s description</color>\nand try to use it to your fullest!\n<color=#ffa400ff>tap to continue</color>";
		tutorialCollider.SetActive (true);
	}

	/// <summary>
	/// Advances only the steps that wait for a tap to continue. Steps 1, 4, 9, 11, 12 and 14 wait
	/// for a specific action instead and are ignored here, as is step 0.
	/// </summary>
	public void Continue()
	{
		switch (step) {
		case 2: ShowMaxUpgrade();
			break;
		case 3: ShowNextCarArrow();
			break;
		case 5: ShowSpeed();
			break;
		case 6: TutorialFinished();
			break;
		case 7: FinishGarageTutorial();
			break;
		case 8: ChangeColor();
			break;
		case 10: ShowChangeDecal();
			break;
		case 13: ShowBuyDecal();
			break;
		case 15: ShowCustomizeFinished();
			break;
		}
	}

	public void ShowMaxUpgrade()
	{
		SwrveEvents.instance.SendEvent ("tutorial.garage.tapSkillLearned");
		step = 3;
		tutorialCollider.SetActive (true);
		hintText.text = "<color=#ffa400ff>One skill</color> in your car\n<color=#ffa400ff>is locked until you fully upgrade your car</color>.\n<color=#ffa400ff>tap to continue</color>";
		ShowTutorialArrow ();
	}

	/// <summary>
	/// Step 4 turns the collider off so only the next car arrow can move on; the chain resumes at
	/// ShowNextCar.
	/// </summary>
	public void ShowNextCarArrow()
	{
		SwrveEvents.instance.SendEvent ("tutorial.garage.lockedSkillLearned");
		step = 4;
		HideTutorialArrow ();
		hintText.text = "Let’s check other cars!\n<color=#ffa400ff>Tap the arrow!</color>";
		ShowTutorialArrow ();
		tutorialCollider.SetActive (false);
	}

	public void ShowNextCar()
	{
		SwrveEvents.instance.SendEvent ("tutorial.garage.nextCarLearned");
		step = 5;
		HideTutorialArrow ();
		hintText.text = "Look! This car has\n<color=#ffa400ff>one skill more than the previous one!</color>\nBut it’s not the only difference!\n<color=#ffa400ff>tap to continue</color>";
		ShowTutorialArrow ();
		tutorialCollider.SetActive (true);
	}

	/// <summary>
	/// Uses left-aligned, smaller text for the longer stats list; TutorialFinished restores
	/// centered text at 1.5.
	/// </summary>
	public void ShowSpeed()
	{
		SwrveEvents.instance.SendEvent ("tutorial.garage.moreSkillsLearned");
		step = 6;
		tutorialCollider.SetActive (true);
		HideTutorialArrow ();
		hintText.text = "Car stats get better from car to car!\nMore <color=#ffa400ff>speed</color> = faster driving!\nMore <color=#ffa400ff>nitrous</color> = longer nitrous time!\nMore <color=#ffa400ff>gas tank</color> = greater distance!\n<color=#ffa400ff>tap to continue</color>";
		hintText.alignment = TextAlignment.Left;
		hintText.characterSize = 1.3f;
		ShowTutorialArrow ();
	}

	public void TutorialFinished()
	{
		SwrveEvents.instance.SendEvent ("tutorial.garage.skillsLearned");
		SwrveEvents.instance.SendEvent ("tutorial.garage.congratulationsReceived");
		step = 7;
		tutorialCollider.SetActive (true);
		HideTutorialArrow ();
		hintText.text = "Congrats!\nYou know everything about your cars!\n<color=#ffa400ff>tap to continue</color>";
		hintText.alignment = TextAlignment.Center;
		hintText.characterSize = 1.5f;
	}

	/// <summary>
	/// Saving garageTutorial = 1 makes CheckTutorials skip this tutorial on later visits.
	/// </summary>
	public void FinishGarageTutorial()
	{
		SwrveEvents.instance.SendEvent ("tutorial.garage.finished");
		HideTutorialArrow ();
		hint.SetActive (false);
		tutorialCollider.SetActive (false);
		PrefsManager.prefsContainer.garageTutorial = 1;
		PrefsManager.instance.SavePrefs();
		isGarageTutorial = false;
	}

	#endregion

	#region Customize Tutorial

	/// <summary>
	/// Entry to the customize tutorial at step 8. The collider is on, and Continue maps step 8 to
	/// ChangeColor.
	/// </summary>
	public void ShowPaint()
	{
		SwrveEvents.instance.SendEvent ("tutorial.customize.text1");
		step = 8;
		tutorialCollider.SetActive (true);
		HideTutorialArrow ();
		hintText.text = "<color=#ffa400ff>Change your car color for FREE</color> here\nor <color=#ffa400ff>buy decal.</color>\nLet’s start with painting your car!\n<color=#ffa400ff>tap to continue</color>";
		hintText.alignment = TextAlignment.Center;
		hint.SetActive (true);
		SoundManager.instance.PlayAchievementSound ();
	}

	/// <summary>
	/// Step 9 waits for the color arrow; ShowDecal moves on to step 10.
	/// </summary>
	public void ChangeColor()
	{
		step = 9;
		tutorialCollider.SetActive (false);
		hintText.text = "<color=#ffa400ff>Tap the arrow</color> to change car color";
		ShowTutorialArrow ();
	}

	public void ShowDecal()
	{
		SwrveEvents.instance.SendEvent ("tutorial.customize.changingColourLearned");
		step = 10;
		HideTutorialArrow ();
		tutorialCollider.SetActive (true);
		hintText.text = "Great! Now it’s time to\n<color=#ffa400ff>buy your first decal</color> for your car.\n<color=#ffa400ff>tap to continue</color>";
	}

	public void ShowChangeDecal()
	{
		step = 11;
		HideTutorialArrow ();
		tutorialCollider.SetActive (false);
		hintText.text = "<color=#ffa400ff>Tap the arrow</color> to choose next decal.";
		ShowTutorialArrow ();
	}

	public void ShowChangeDecalColor()
	{
		SwrveEvents.instance.SendEvent ("tutorial.customize.changingDecalLearned");
		step = 12;
		HideTutorialArrow ();
		tutorialCollider.SetActive (false);
		hintText.text = "<color=#ffa400ff>Tap the arrow</color> to change decal color.";
		ShowTutorialArrow ();
	}

	public void ShowDecalSkill()
	{
		step = 13;
		HideTutorialArrow ();
		tutorialCollider.SetActive (true);
		hintText.text = "Each <color=#ffa400ff>decal has special skill</color>\nfor your car!\n<color=#ffa400ff>tap to continue</color>";
		ShowTutorialArrow ();
	}

	public void ShowBuyDecal()
	{
		SwrveEvents.instance.SendEvent ("tutorial.customize.decalSkillLearned");
		step = 14;
		HideTutorialArrow ();
		tutorialCollider.SetActive (false);
		hintText.text = "You have to <color=#ffa400ff>buy decal to use it!</color>\nWe will give you <color=#ffa400ff>first decal for free</color>,\nso <color=#ffa400ff>tap the buy button</color> now!";
		ShowTutorialArrow ();
	}

	public void ShowDecalBuyed()
	{
		SwrveEvents.instance.SendEvent ("tutorial.customize.freeDecalClaimed");
		step = 15;
		HideTutorialArrow ();
		tutorialCollider.SetActive (true);
		hintText.text = "Great! You have your first decal!\n<color=#ffa400ff>tap to continue</color>";
	}

	/// <summary>
	/// Calls SaveCarInfo and then stores customizeTutorial = 1, so CheckTutorials does not start
	/// this tutorial again.
	/// </summary>
	public void ShowCustomizeFinished()
	{
		SwrveEvents.instance.SendEvent ("tutorial.customize.finished");
		tutorialCollider.SetActive (false);
		isCustomizeTutorial = false;
		hint.SetActive (false);
		CustomizeController.instance.SaveCarInfo ();
		PrefsManager.prefsContainer.customizeTutorial = 1;
		PrefsManager.instance.SavePrefs();
	}

	#endregion
}

/*
 * Runs the settings pane. Open takes snapshots of sound, music and tilt values, so Close can
 * report only the ones that changed. The pane also lets the player pick one of six control
 * schemes, each a pair of steering (1 buttons, 0 tilt, 2 pad) and acceleration (1 manual, 0
 * automatic), shown by paired selectBtn and selectedBtn entries. Every SetSteeringN call updates
 * the display and writes the pair to PrefsManager at once. Back and BackButtonAction close the
 * steering selector or the input binding window before the pane itself.
 */
using UnityEngine;
using System;
using MIVEFEN.ExtendedInput;

public class OptionsPane : MonoBehaviour {

	public static OptionsPane instance;
	public GameObject pane;
	public GameObject steeringType;
	/// <summary>
	/// Unselected buttons for each scheme, in the order of SetSteering1 to SetSteering6. Loops
	/// index selectedBtn by selectBtn.Length, so selectedBtn must be at least as long.
	/// </summary>
	public GameObject[] selectBtn;
	public GameObject[] selectedBtn;
	public Sprite[] steeringSprite;
	public SpriteRenderer currentSteering;
	public TextMesh steeringTitle;
	public TextMesh steeringDescription;
	/// <summary>
	/// Current scheme pair, loaded from prefs in Open and changed by the SetSteeringN methods.
	/// </summary>
	int steering;
	int acceleration;
	/// <summary>
	/// Values at the last Open, compared in Close to decide which change events to send.
	/// </summary>
	float startSoundValue;
	float startMusicValue;
	float startTiltSensitivity;
	/// <summary>
	/// Scheme number 1 to 6 when the selector was opened, so Back reports a selection only when it
	/// differs.
	/// </summary>
	int startSteering;
	public GameObject inputBindingGroup;
	public InputBindingWindow inputBindingWindow;
	public GameObject inputNoControllerLabel;

	/// <summary>
	/// One-shot flag: the next Open shows the steering selector right away and clears the flag.
	/// </summary>
	public bool chooseSteeringFirst;
	
	void Start(){
		instance = this;
		pane.SetActive (false);
	}
	
	void Update () {
		// Checked every frame while the binding group is visible, so the no-controller label
		// follows controllers being connected or removed.
		if (this.pane.activeSelf && this.inputBindingGroup.activeSelf) {
			this.inputNoControllerLabel.SetActive(GameInput.ConnectedControllerCount == 0);
		}
	}
	
	void OnDestroy() {
		
		instance = null;
		
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		
		Destroy( gameObject );
		Destroy(this);
	}

	public void Open(){
		SwrveEvents.instance.SendEvent("navigation.settings.enter");
		// Open also runs when Back leaves the steering selector, which takes these snapshots again
		// and resends the enter event.
		startSoundValue = PrefsManager.prefsContainer.soundValue;
		startMusicValue = PrefsManager.prefsContainer.musicValue;
		startTiltSensitivity = PrefsManager.prefsContainer.sensitivity;
		pane.SetActive (true);
		if(chooseSteeringFirst){
			steeringType.SetActive(true);
			chooseSteeringFirst = false;
		}else{
			steeringType.SetActive(false);
		}
		if(MenuController2.instance != null){
			MenuController2.instance.HideUpperBelt();
		}
		steering = PrefsManager.prefsContainer.steering;
		acceleration = PrefsManager.prefsContainer.acceleration;
		// All buttons are reset before one is marked; if the stored pair matches none of the six
		// schemes, none is marked and nothing is saved.
		for(int i = 0; i < selectBtn.Length; i++){
			selectBtn[i].SetActive(true);
			selectedBtn[i].SetActive(false);
		}
		// The matching SetSteeringN repeats the marking and also saves the pair back to prefs.
		if(steering == 1 && acceleration == 1){
			selectBtn[0].SetActive(false);
			selectedBtn[0].SetActive(true);
			SetSteering1();
		}
		else if(steering == 1 && acceleration == 0){
			selectBtn[1].SetActive(false);
			selectedBtn[1].SetActive(true);
			SetSteering2();
		}
		else if(steering == 0 && acceleration == 1){
			selectBtn[2].SetActive(false);
			selectedBtn[2].SetActive(true);
			SetSteering3();
		}
		else if(steering == 0 && acceleration == 0){
			selectBtn[3].SetActive(false);
			selectedBtn[3].SetActive(true);
			SetSteering4();
		}
		else if(steering == 2 && acceleration == 1){
			selectBtn[4].SetActive(false);
			selectedBtn[4].SetActive(true);
			SetSteering5();
		}
		else if(steering == 2 && acceleration == 0){
			selectBtn[5].SetActive(false);
			selectedBtn[5].SetActive(true);
			SetSteering6();
		}
		// Rebinding is offered only for pad steering.
		this.inputBindingGroup.SetActive(steering == 2);
	}

	/// <summary>
	/// Each changed value is sent as a percentage rounded by Convert.ToInt32 and capped at 99:
	/// 0.456 becomes 46, and 1.0 becomes 100, which is sent as 99.
	/// </summary>
	public void Close(){
		if(PrefsManager.prefsContainer.soundValue != startSoundValue){
			if(Convert.ToInt32(PrefsManager.prefsContainer.soundValue * 100) > 99){
				SwrveEvents.instance.SendEvent("navigation.settings.changedSoundVolume", "volumeLevel", 99);
			}else{
				SwrveEvents.instance.SendEvent("navigation.settings.changedSoundVolume", "volumeLevel", Convert.ToInt32(PrefsManager.prefsContainer.soundValue * 100));
			}
		}
		if(PrefsManager.prefsContainer.musicValue != startMusicValue){
			if(Convert.ToInt32(PrefsManager.prefsContainer.musicValue * 100) > 99){
				SwrveEvents.instance.SendEvent("navigation.settings.changedMusicVolume", "volumeLevel", 99);
			}else{
				SwrveEvents.instance.SendEvent("navigation.settings.changedMusicVolume", "volumeLevel", Convert.ToInt32(PrefsManager.prefsContainer.musicValue * 100));
			}
		}
		if(PrefsManager.prefsContainer.sensitivity != startTiltSensitivity){
			if(Convert.ToInt32(PrefsManager.prefsContainer.sensitivity * 100) > 99){
				SwrveEvents.instance.SendEvent("navigation.settings.changedSensitivity", "sensitivityLevel", 99);
			}else{
				SwrveEvents.instance.SendEvent("navigation.settings.changedSensitivity", "sensitivityLevel", Convert.ToInt32(PrefsManager.prefsContainer.sensitivity * 100));
			}
		}
		
		pane.SetActive (false);
		if(MenuController2.instance != null){
			MenuController2.instance.HideUpperBelt();
		}
	}

	public void ChooseSteering(){
		SwrveEvents.instance.SendEvent("navigation.settings.steerings.enter");
		// Encodes the current pair as its scheme number; a pair that matches nothing leaves the
		// previous startSteering.
		if(steering == 1 && acceleration == 1){
			startSteering = 1;
		}
		else if(steering == 1 && acceleration == 0){
			startSteering = 2;
		}
		else if(steering == 0 && acceleration == 1){
			startSteering = 3;
		}
		else if(steering == 0 && acceleration == 0){
			startSteering = 4;
		}
		else if(steering == 2 && acceleration == 1){
			startSteering = 5;
		}
		else if(steering == 2 && acceleration == 0){
			startSteering = 6;
		}
		steeringType.SetActive (true);
	}
	
	/// <summary>
	/// Returns false when it only closed an inner view and true when nothing was open, so the
	/// caller can leave the pane.
	/// </summary>
	public bool Back(){
		if (steeringType.activeSelf) {
			SwrveEvents.instance.SendEvent("navigation.settings.steerings.exit");
			// A selection event is sent only when the scheme differs from the one recorded by
			// ChooseSteering.
			if(steering == 1 && acceleration == 1 && startSteering != 1){
				SwrveEvents.instance.SendEvent("navigation.settings.steerings.selected_buttons");
			}
			else if(steering == 1 && acceleration == 0 && startSteering != 2){
				SwrveEvents.instance.SendEvent("navigation.settings.steerings.selected_buttons_auto");
			}
			else if(steering == 0 && acceleration == 1 && startSteering != 3){
				SwrveEvents.instance.SendEvent("navigation.settings.steerings.selected_tilt");
			}
			else if(steering == 0 && acceleration == 0 && startSteering != 4){
				SwrveEvents.instance.SendEvent("navigation.settings.steerings.selected_tilt_auto");
			}
			else if(steering == 2 && acceleration == 1 && startSteering != 5){
				SwrveEvents.instance.SendEvent("navigation.settings.steerings.selected_gamepad");
			}
			// Reopening refreshes the pane and hides the selector, unless chooseSteeringFirst has
			// been set again.
			Open ();
			return false;
		} else if (inputBindingWindow.IsActive()) {
			// While a key is being rebound the window stays open, and Back still reports the press
			// as handled.
			if (!inputBindingWindow.IsRebinding()) {
				inputBindingWindow.Hide();
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Each SetSteeringN clears all marks, sets its pair, sprite and texts, marks its own button
	/// and saves immediately.
	/// </summary>
	public void SetSteering1(){
		for(int i = 0; i < selectBtn.Length; i++){
			selectBtn[i].SetActive(true);
			selectedBtn[i].SetActive(false);
		}
		steering = 1;
		acceleration = 1;
		currentSteering.sprite = steeringSprite[0];
		steeringTitle.text = "Buttons [Man. Acc.]";
		steeringDescription.text = "Control car with buttons on the screen.";
		selectBtn[0].SetActive(false);
		selectedBtn[0].SetActive(true);
		SaveSteeringChange();
	}

	public void SetSteering2(){
		for(int i = 0; i < selectBtn.Length; i++){
			selectBtn[i].SetActive(true);
			selectedBtn[i].SetActive(false);
		}
		steering = 1;
		acceleration = 0;
		currentSteering.sprite = steeringSprite[1];
		steeringTitle.text = "Buttons [Auto Acc.]";
		steeringDescription.text = "Control car with buttons on the screen.\nCar accelerates automatically.";
		selectBtn[1].SetActive(false);
		selectedBtn[1].SetActive(true);
		SaveSteeringChange();
	}

	public void SetSteering3(){
		for(int i = 0; i < selectBtn.Length; i++){
			selectBtn[i].SetActive(true);
			selectedBtn[i].SetActive(false);
		}
		steering = 0;
		acceleration = 1;
		currentSteering.sprite = steeringSprite[2];
		steeringTitle.text = "Tilt [Man. Acc.]";
		steeringDescription.text = "Tilt device to steer. Accelerate, brake\nand use nitro with buttons on the screen.";
		selectBtn[2].SetActive(false);
		selectedBtn[2].SetActive(true);
		SaveSteeringChange();
	}

	public void SetSteering4(){
		for(int i = 0; i < selectBtn.Length; i++){
			selectBtn[i].SetActive(true);
			selectedBtn[i].SetActive(false);
		}
		steering = 0;
		acceleration = 0;
		currentSteering.sprite = steeringSprite[3];
		steeringTitle.text = "Tilt [Auto Acc.]";
		steeringDescription.text = "Tilt device to steer.\nCar accelerates automatically.\nBrake and use nitro with buttons on the screen.";
		selectBtn[3].SetActive(false);
		selectedBtn[3].SetActive(true);
		SaveSteeringChange();
	}

	public void SetSteering5(){
		for(int i = 0; i < selectBtn.Length; i++){
			selectBtn[i].SetActive(true);
			selectedBtn[i].SetActive(false);
		}
		steering = 2;
		acceleration = 1;
		currentSteering.sprite = steeringSprite[4];
		steeringTitle.text = "Pad [Man. Acc.]";
		steeringDescription.text = "Control car with a controller.";
		selectBtn[4].SetActive(false);
		selectedBtn[4].SetActive(true);
		SaveSteeringChange();
	}

	public void SetSteering6(){
		for(int i = 0; i < selectBtn.Length; i++){
			selectBtn[i].SetActive(true);
			selectedBtn[i].SetActive(false);
		}
		steering = 2;
		acceleration = 0;
		currentSteering.sprite = steeringSprite[4];
		steeringTitle.text = "Pad [Auto Acc.]";
		steeringDescription.text = "Control car with a controller.\nCar accelerates automatically.";
		selectBtn[5].SetActive(false);
		selectedBtn[5].SetActive(true);
		SaveSteeringChange();
	}
	
	public void RebindAction() {
		this.inputBindingWindow.Show();
	}

	/// <summary>
	/// Writes both values into the shared prefs container and persists them.
	/// </summary>
	public void SaveSteeringChange(){
		PrefsManager.prefsContainer.steering = steering;
		PrefsManager.prefsContainer.acceleration = acceleration;
		PrefsManager.instance.SavePrefs();
	}
	
	/// <summary>
	/// A back press during rebinding only cancels the detection; otherwise it goes to Back, whose
	/// result is not used here.
	/// </summary>
	public void BackButtonAction() {
		
		if (this.inputBindingWindow.IsRebinding()) {
			this.inputBindingWindow.CancelDetect();
		} else {
			Back();
		}
	}

	/// <summary>
	/// Restoring purchases needs a network; offline, the no-internet notice goes to the menu
	/// controller if present, otherwise to the in-game one.
	/// </summary>
	public void Restore(){
		
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			if(MenuController2.instance != null){
				MenuController2.instance.ShowNoInternet();
			}else if(GamePopupsController.instance != null ){
				GamePopupsController.instance.ShowNoInternet();
			}	
		} else {
			ShopManager.instance.Restore();
		}
	}
}

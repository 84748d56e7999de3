/*
 * Builds and drives the track-selection map. Once the loader and achievements are both ready, it
 * spawns 105 pins in 7 tiers of 15, lays them and the tier locks along a swipeable strip, and
 * marks one pin as active. Open and Close show or hide the pane together with the upper belt and
 * the promo flag. Update moves the selection left or right on menu keys. SetActivePin,
 * SetFirstActivePin and CheckNewPin keep activePin, avatarPin and currentSelectedPin in step.
 */
using UnityEngine;
using System.Collections;
using System;

using MIVEFEN.ExtendedInput;
using MIVEFEN.ExtendedInput.Navigation;

public class MainMap : MonoBehaviour {
	
	public static MainMap instance;
	
	public GameObject pane;
	
	public GameObject[] map;
	public GameObject[] tierLockObj;
	
	public GameObject swipeable;
	public GameObject pinPrefab;
	
	/// <summary>
	/// Holds 7 tiers of 15 pins, filled by SetPins, so the index is the track number from 0 to 104.
	/// </summary>
	public TrackPin[] track = new TrackPin[105];
	public TierLock[] tierLock;
	public TierLockAnims[] tierLockAnims;
	public Clouds_anims[] clouds_anims;
	public Sprite[] trackSprite;
	public TierSwipe tierSwipe;
	
	public GameObject achievIndicator;
	
	/// <summary>
	/// Map pieces are placed leftwards from this x, and the tier locks are offset from it too.
	/// </summary>
	private float startPosition = 1385f;
	private float pinStartX = -400f;
	
	public int activePin;
	public int avatarPin;
	public bool isBonus = false;
	
	/// <summary>
	/// Pin index that the left and right keys step from; the checks in Update keep steps within 0
	/// to track.Length - 1.
	/// </summary>
	private int currentSelectedPin;
	
	void Start () {

		instance = this;
		
		pane.SetActive(false);
		
		for(int i=0; i<map.Length; i ++) {
			// Each piece sits 336.4 further left; for example, piece 2 lands at 1385 - 672.8 =
			// 712.2.
			map[i].transform.localPosition = new Vector3(startPosition - (i * 336.4f), map[i].transform.position.y, map[i].transform.position.z);
		}
		
		// Pins are not created here; the coroutine delays SetPins until loading has finished.
		StartCoroutine("WaitForLoader");
	}
	
	void OnDestroy() {

		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}
	
	public void Open() {
		
		SwrveEvents.instance.SendEvent("navigation.map");
		
		pane.SetActive(true);
		iTween.MoveTo(MenuController2.instance.freeCar, iTween.Hash("time", 0.5f, "easetype", "easeOutElastic", "delay", 0.5f, "islocal", true, "position", new Vector3(420f, -207f, -17.7f)));
		
		MenuController2.instance.ShowUpperBelt(true);
		
		if(MenuController2.instance.tempCamera != null && MenuController2.instance.tempCamera.activeSelf) {
			// When the temporary camera is showing, the promo flag is set through Invoke instead
			// of being set at once.
			Invoke("SetCanShowPromo", 0f);
		}
		else {
			SetCanShowPromo();
		}
		
		if(AchievementsManager.instance.newAchiev) {
			achievIndicator.SetActive(true);
		}
		else {
			achievIndicator.SetActive(false);
		}
		
		GaragePane.instance.CheckIndicator();
	}
	
	private IEnumerator WaitForLoader() {
		// Polls every frame until both the global loader and the achievement data report ready.
		while(!Global.loaderDone || !AchievementsManager.instance.achievLoaded) {
			yield return null;
		}
		
		Invoke("SetPins", 0f);
	}
	
	public void Close() {
		pane.SetActive(false);
		MenuController2.instance.HideUpperBelt();
		InstantVideo.CanShowPromo(false);
	}
	
	public void SetCanShowPromo() {
		InstantVideo.CanShowPromo(true);
	}
	
	void Update() {
		
		if (GameInput.IsKeyDown(GameKey.MenuLeft)) {
			if(CanSwitchViaButtons()) {
				if (currentSelectedPin >= 1) {
					
					// When focus is already on a pin, the navigation manager takes the step;
					// otherwise the neighbouring pin is selected directly.
					if(NavigationManager.CurrentItem is TrackPin) {
						NavigationManager.ForceNavigateInDirection(new Vector2(-1, 0));
					}
					else {
						track[currentSelectedPin - 1].NaviSelect();
					}
					
				}
			}
		} 
		else if(GameInput.IsKeyDown(GameKey.MenuRight)) {
			if(CanSwitchViaButtons()) {
				if (currentSelectedPin < (track.Length - 1)) {
					
					if(NavigationManager.CurrentItem is TrackPin) {
						NavigationManager.ForceNavigateInDirection(new Vector2(1, 0));
					}
					else {
						track[currentSelectedPin + 1].NaviSelect();
					}
					
				}
			}
		}
	}
	
	bool CanSwitchViaButtons() {
		return !MenuController2.instance.IsAnyPopupEnabled() && 
			(!ShopPaneController.instance || !ShopPaneController.instance.gameObject.activeInHierarchy);
	}
	
	public void UnlockTier(int tierNr) {
		
		SoundManager.instance.PlayUnlockTierSound();
		
		StartCoroutine(UnlockTierCor(tierNr));
	}
	
	private IEnumerator UnlockTierCor(int tierNr) {
		
		tierLockAnims[tierNr].StartCoroutine("TierUnlockSeq");
		// The cloud and particle sequence starts half a second after the lock animation.
		yield return new WaitForSeconds(0.5f);

		clouds_anims[tierNr].StartCoroutine("ParticleAndClouds");
	}
	
	public void SetActivePin(int newActivePin) {
		// The old pin is unselected before its index is overwritten.
		track[activePin].UnselectTrack();
		activePin = newActivePin;
		avatarPin = activePin;
		currentSelectedPin = activePin;
	}
	
	public void SetPins() {
		
		for(int j=0; j<7; j ++) {
			for(int i=1; i<16; i ++) { 
				GameObject _pin = (GameObject)Instantiate(pinPrefab);
				// With i running from 1 to 15, tier j gets numbers 15j to 15j + 14; for example, j
				// = 1 and i = 1 gives 15.
				int trackNr = (15 * j) + i - 1;
				track[trackNr] = _pin.GetComponent<TrackPin>();
				track[trackNr].trackNr = trackNr;
				track[trackNr].SetTrackNr();
				
				_pin.transform.parent = swipeable.transform;
				// Pins are 295 apart and tiers 4810 apart; j = 0, i = 1 gives x = -205, and j = 1,
				// i = 1 gives 4605.
				_pin.transform.localPosition = new Vector3(j * 4810 - 100 + pinStartX + (i * 295),100f, 139f);
				_pin.gameObject.name = "Pin" + trackNr;
				
				track[trackNr].avatarSprite.sprite = MenuController2.instance.playerAvatar[PrefsManager.prefsContainer.avatar];
			}
		}
		
		for(int i=1; i<tierLockObj.Length+1; i ++) { 
			// Lock 0 sits at 1385 - 1910 = -525, and each further lock is 4803 to the right.
			tierLockObj[i-1].transform.localPosition = new Vector3(startPosition - 1910f + ((i-1) * 4803), tierLockObj[i-1].transform.localPosition.y, tierLockObj[i-1].transform.localPosition.z);
			tierLock[i-1].SetValues();
		}
		
		// This must run after the loop above, because it reads the state of the pins it created.
		SetFirstActivePin();
	}
	
	public void UpdatePins() {
		
		for(int j=0; j<7; j ++) { 
			for(int i=1; i<16; i ++) { 
				int trackNr = (15 * j) + i - 1;
				track[trackNr].CheckState();
			}
		}
	}
	
	public void SetFirstActivePin() {
		
		// For a negative mode or bonus play, the highest unlocked pin wins; setting i to -1 ends
		// the scan. If every pin is locked, activePin keeps its old value.
		if(Global.currentMode < 0 || Global.playModeType == Global.PlayModeType.bonus) {
			for(int i=(track.Length-1); i>=0; i --) {
				if(track[i].locked == false) {
					track[i].selected = true;
					track[i].avatarActive = true;
					activePin = i;
					avatarPin = i;
					i = -1;
				}
			}
		}
		else {
			// In any other mode, currentMode is the track number itself.
			int trackNr = System.Convert.ToInt32(Global.currentMode);
			track[trackNr].selected = true;
			track[trackNr].avatarActive = true;
			
			activePin = trackNr;
			avatarPin = trackNr;
		}
		
		currentSelectedPin = activePin;
		
		// The pin's world x is negated, so a pin at x = 300 gives a start position of -300.
		tierSwipe.SetStartPos((track[activePin].transform.position.x * -1f));
		
	}
	
	public void CheckNewPin() {
		if(Global.newTrack) {
			for(int i=(track.Length-1); i>=0; i --) {
				if(track[i].locked == false) {
					track[i].selected = true;
					track[i].avatarActive = true;
					activePin = i;
					avatarPin = i;
					
					// The newest unlocked index is stored as highestLevel and saved right away.
					PrefsManager.prefsContainer.highestLevel = i;
					PrefsManager.instance.SavePrefs();
					
					i = -1;
				}
			}
		}
		else {
			int trackNr = System.Convert.ToInt32(Global.currentMode);
			track[trackNr].selected = true;
			track[trackNr].avatarActive = true;
			
			activePin = trackNr;
			avatarPin = trackNr;
		}
		
		currentSelectedPin = activePin;
		// The pins and indices are set first so the strip moves to the new active track.
		tierSwipe.MoveToNewTrack();
	}
	
	public void SetSelectedTrackPin(int selectedPin) {
		currentSelectedPin = selectedPin;
	}
}

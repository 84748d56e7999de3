/*
 * A single track pin on the map. SetTrackNr reads saved scores and star flags to work out stars,
 * lock state, boss layout and grind data, and it queues stars that are earned but not yet shown.
 * CheckState then either resets the pin to its idle look or, for the selected pin, plays the
 * unlock animation chain the first time the track is seen unlocked, or animates the queued stars
 * one after another. SelectTrack selects the pin on its first call and opens stage info or a car
 * popup on the next call. Star data for track n sits at prefs indices n*3 to n*3+2.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using MIVEFEN.ExtendedInput.Navigation;
using MIVEFEN.Rater.Example;
using MIVEFEN.Rater.Standard;

public class TrackPin : MonoBehaviour, INavigatable
{		
	public GameObject pin;
	public TextMesh trackNrText;
	
	public GameObject avatar;
	public SpriteRenderer avatarSprite;
	
	public GameObject[] star;
	public GameObject starsEmpty;
	
	public GameObject trackLock;
	public SpriteRenderer trackScreen;
	public GameObject seletCircle;
	
	public GameObject raceBtn;
	
	/// <summary>
	/// Incremented once per earned star in SetTrackNr. The next pin's SetTrackNr reads it through
	/// MainMap.track to decide whether that pin unlocks.
	/// </summary>
	public int starsCollected = 0;
	
	public int trackNr;
	public bool selected = false;
	public bool avatarActive = false;
	
	/// <summary>
	/// Set in SetTrackNr when the best score meets a positive target or the star flag is already
	/// saved.
	/// </summary>
	public bool[] starUnlocked = new bool[3];
	public bool locked = true;
	/// <summary>
	/// Star slots earned but not yet animated. SetTrackNr fills it and CheckState empties it when
	/// the pin is selected.
	/// </summary>
	private Queue<int> newStarQueue = new Queue<int>();
	
	/// <summary>
	/// Boss races take the target from the saved scoreReq, other races from stage data.
	/// </summary>
	private int[] scoreToBeat = new int[3];
	private int[] bestScoreNum = new int[3];
	
	public GameObject lock_g;
	public GameObject lockSmall;
	public GameObject lockSmallOpen;
	public GameObject pinPlate;
	public GameObject pinPlateBoss;
	
	public GameObject particleUnlock;
	public GameObject starEmpty1;
	public GameObject starEmpty2;
	public GameObject starEmpty3;
	
	public GameObject[] starParticle;
	
	public GameObject[] trackObjects;
	public GameObject[] bossObjects;
	public SpriteRenderer[] bossSprites;
	/// <summary>
	/// Boss pins show only the middle star, star[1], whatever slot earned it.
	/// </summary>
	public bool isBossRace;
	
	/// <summary>
	/// Tracks come in groups of 15: trackNr 0–14 is tier 1 and trackNr 15 is tier 2.
	/// </summary>
	private int tier;
	/// <summary>
	/// Rest height captured in Start. PinWave and ResetPosition move the pin relative to it.
	/// </summary>
	private float startPosY;
	private Color starColor;

	public int priority = 1;
	
	void Start(){
		startPosY = pin.transform.localPosition.y;
	}
	
	void OnEnable(){
		// The state check is skipped while a level-up is pending, that is when the levelUp flag is
		// 1 and the player level differs from the last recorded level.
		if (!(PrefsManager.prefsContainer.levelUp == 1 && Global.playerLevel != PlayerLevelController.instance.lastLvl)) {
			CheckState();
		}

		NavigationManager.RegisterItem (this);
		// The first track of each tier (0, 15, 30…) gets navigation priority 15.
		if (trackNr % 15 == 0) {
			priority = 15;
		}
	}
	
	/// <summary>
	/// Applies the idle look when the pin is not selected. For the selected pin it either starts
	/// the unlock animation or plays out the stars queued by SetTrackNr.
	/// </summary>
	public void CheckState(){
		if(!selected){
			transform.localScale = new Vector3 (1f, 1f, 1f);
			seletCircle.transform.localScale = new Vector3 (0.65f, 0.65f, 0.65f);
			// A time of 0 makes both tweens snap the race button hidden at once.
			iTween.ScaleTo(raceBtn, iTween.Hash("x",0f, "y",0f, "z",0f, "time",0f));
			iTween.ColorTo(raceBtn,iTween.Hash("a", 0f, "delay", 0f, "time", 0f, "easetype", "linear"));
			raceBtn.SetActive(false);
			for(int i=0;i<3;i++){
				// A star is shown only when it is unlocked and its saved flag is set. On a boss
				// pin any such slot lights star[1].
				if(starUnlocked[i] && PrefsManager.prefsContainer.star[(trackNr*3)+i] != 0){
					if(isBossRace == false)
						star[i].SetActive(true);
					else
						star[1].SetActive(true);
				}
			}
		}
		else{
			// First time the selected pin is seen unlocked: the flag is saved before the
			// animation, so this branch runs only once per track.
			if(PrefsManager.prefsContainer.trackUnlocked[trackNr] == 0){
				PrefsManager.prefsContainer.trackUnlocked[trackNr] = 1;
				PrefsManager.instance.SavePrefs();
				Invoke("PinUnlock", 0.1f);				
			}
			else{
				transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
				seletCircle.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
				StartCoroutine("PinWave");
				
				raceBtn.SetActive(true);
				iTween.ScaleTo(raceBtn, iTween.Hash("x",1f, "y",1f, "z",1f, "time",0f));
				iTween.ColorTo(raceBtn,iTween.Hash("a", 1f, "delay", 0f, "time", 0f, "easetype", "linear"));
				
				if(avatarActive){
					Invoke("AvatarOn", 0.1f);
				}
				
				// Input stays locked until LateStarIn() runs after the last star. With 2 queued
				// stars that is 2*0.7+0.7 = 2.1 s.
				if(newStarQueue.Count > 0){
					ButtonController.instance.TrackPinLock();
					Invoke("LateStarIn", (newStarQueue.Count*0.7f)+0.7f);
				}
					
				// Stars start at 0.7 s, and each later star starts 0.4 s after the one before:
				// 0.7, 1.1, 1.5 s.
				float tempWait = 0.7f;
				SoundManager.instance.ResetPinStarPitch();
				while(newStarQueue.Count > 0){
					// Each slot is peeked, scheduled, then dequeued, so every queued star animates
					// exactly once.
					StartCoroutine(LateStarIn(newStarQueue.Peek(), tempWait));
					newStarQueue.Dequeue();
					tempWait += 0.4f;
				}
			}
		}
	}
	
	IEnumerator LateStarIn(int starNum, float delay){
		yield return new WaitForSeconds(delay);
		StarIn(starNum);
	}
	
	void Update(){
		if(selected){
			// Spins the selection ring at 92 degrees per second while the pin is selected.
			seletCircle.transform.Rotate(0, 0, 92*Time.deltaTime);
		}
	}
	
	public void SetPinObjects(){		
		if(isBossRace == true){
			// Translate moves the avatar relative to its current position.
			avatar.transform.Translate(-60f, -130f, 0f);
			
			for (int j=0; j< trackObjects.Length; j++){
				trackObjects[j].SetActive(false);
			}
			for (int j=0; j< bossObjects.Length; j++){
				bossObjects[j].SetActive(true);
			}
		}else{
			for (int j=0; j< trackObjects.Length; j++){
				trackObjects[j].SetActive(true);
			}
			for (int j=0; j< bossObjects.Length; j++){
				bossObjects[j].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Fills in this pin's state from saved data. The previous pin must already be set, because its
	/// starsCollected decides this pin's unlock.
	/// </summary>
	public void SetTrackNr(){
		// The label is 1-based: trackNr 0 shows "1".
		trackNrText.text = (trackNr+1).ToString();
		// Integer division: trackNr 16 gives 16/15+1 = 2.
		tier = trackNr/15 + 1; 		
		if(TracksData.instance.stage[trackNr].bossRace == true){
			isBossRace = true;
			bossSprites[2].sprite = MenuController2.instance.bossAvatar[tier-1];
		}else{
			isBossRace = false;
		}
		SetPinObjects();
		
		for(int i=0;i<3;i++){
			// The tier colour is used with alpha forced to 1.
			starColor = new Color(TiersData.instance.colors[(tier-1)].r, TiersData.instance.colors[(tier-1)].g, TiersData.instance.colors[(tier-1)].b, 1f);
			star[i].GetComponent<SpriteRenderer>().color = starColor;
			
			if(isBossRace){
				scoreToBeat[i] = PrefsManager.prefsContainer.scoreReq[(trackNr*3)+i];
			}else{
				scoreToBeat[i] = TracksData.instance.stage[trackNr].scoreToBeat[i];
			}
			bestScoreNum[i] = PrefsManager.prefsContainer.bestScore[(trackNr*3)+i];
			
			// A target of 0 never unlocks by score, but a saved flag still counts. Each counted
			// star raises the local, global and tier tallies and reports the global total.
			if((bestScoreNum[i] >= scoreToBeat[i] && scoreToBeat[i] > 0) || PrefsManager.prefsContainer.star[(trackNr*3)+i] != 0){
				starUnlocked[i] = true;
				starsCollected += 1;
				Global.starsCollected += 1;
				//Star Achievement
				AchievementsManager.instance.SetAllStars(Global.starsCollected);
				Global.TierStarAdd(tier-1);
			}
		}
		
		bool unlocked = false;
		if (Global.debugTracksEnabled) {
			unlocked = true;
		} else if (trackNr == 0 || MainMap.instance.track [trackNr - 1].starsCollected > 0) {
			if(Global.TierUnlocked(tier)) {
				unlocked = true;
			}
		}

		if (unlocked) {
			// The lock graphic is cleared only if the unlock was already saved. Otherwise it stays
			// for the unlock animation in CheckState.
			if (PrefsManager.prefsContainer.trackUnlocked [trackNr] != 0) {
				starsEmpty.SetActive (true);
				trackLock.SetActive (false);
			}
			locked = false;
			
			// suggestedCar is 1-based. When the player has neither bought up to that car nor can
			// afford it, grind data is saved. grindTier is positive for boss races and negated
			// otherwise, so a tier 3 normal race stores -3.
			if(TracksData.instance.stage[trackNr].lockGrindRace){
				if(PrefsManager.prefsContainer.highestCarBought < (TracksData.instance.stage[trackNr].suggestedCar - 1) && ShopManager.instance.GetMoney() < CarsData.instance.cars[(TracksData.instance.stage[trackNr].suggestedCar - 1)].price){
					PrefsManager.prefsContainer.bossGrind = true;
					PrefsManager.prefsContainer.lockStage = TracksData.instance.stage[trackNr].lockNum;
					PrefsManager.prefsContainer.lockCarPrice = CarsData.instance.cars[(TracksData.instance.stage[trackNr].suggestedCar - 1)].price;
					PrefsManager.prefsContainer.lockSwrveId = CarsData.instance.cars[(TracksData.instance.stage[trackNr].suggestedCar - 1)].swrveId;
					if(isBossRace){
						PrefsManager.prefsContainer.grindTier = tier;
					}else{
						PrefsManager.prefsContainer.grindTier = -tier;
					}
					PrefsManager.instance.SavePrefs();
				}else if(TracksData.instance.stage[trackNr].lockGrindRace){
					// The player owns or can afford the suggested car. The grind property is sent
					// only if the saved lockSwrveId belongs to a different car.
					if(PrefsManager.prefsContainer.highestCarBought >= (TracksData.instance.stage[trackNr].suggestedCar - 1) || ShopManager.instance.GetMoney() >= CarsData.instance.cars[(TracksData.instance.stage[trackNr].suggestedCar - 1)].price){
						if (PrefsManager.prefsContainer.lockSwrveId != CarsData.instance.cars [TracksData.instance.stage [trackNr].suggestedCar - 1].swrveId) {
							UserProperties.instance.SendCarGrind ("carX_grind_count", 0, TracksData.instance.stage [trackNr].lockNum);
						}
					}
				}
			}
			
			UserProperties.instance.SendUserProperties("highest_race_unlocked", trackNr+1, true);
			Global.tracksUnlocked[tier-1]++;
			
			// newTrack is true only when this pin raises highestLevel. Every unlocked pin
			// overwrites it.
			if (trackNr > PrefsManager.prefsContainer.highestLevel) {
				PrefsManager.prefsContainer.highestLevel = trackNr;
				PrefsManager.instance.SavePrefs ();
				Global.newTrack = true;
			} else {
				Global.newTrack = false;
			}
		}
		
		// Only slot 0 counts on a boss pin and shows as star[1]. A newly earned star is saved at
		// once and queued for animation rather than shown.
		if(isBossRace){
			if(starUnlocked[0]){
				if(PrefsManager.prefsContainer.star[(trackNr*3)+0] != 0){
					star[1].SetActive(true);
				}else{
					PrefsManager.prefsContainer.star[(trackNr*3)+0] = 1;
					PrefsManager.instance.SavePrefs();
					newStarQueue.Enqueue(1);
				}
			}
		}else{
			for(int i=0;i<3;i++){
				if(starUnlocked[i]){
					if(PrefsManager.prefsContainer.star[(trackNr*3)+i] != 0){
						star[i].SetActive(true);
					}else{
						PrefsManager.prefsContainer.star[(trackNr*3)+i] = 1;
						PrefsManager.instance.SavePrefs();
						
						newStarQueue.Enqueue(i);
					}
				}
			}	
		}
		
		// mapNr is 1-based.
		trackScreen.sprite = MainMap.instance.trackSprite[(TracksData.instance.stage[trackNr].mapNr - 1)];
		
		// _EffectAmount 0 for tracks that are open and saved as unlocked, 1 otherwise. The loop
		// runs over bossObjects.Length but indexes bossSprites, so bossSprites must be at least
		// that long.
		if (!locked && (PrefsManager.prefsContainer.trackUnlocked [trackNr] != 0)) {
			trackScreen.renderer.material.SetFloat ("_EffectAmount", 0f);
			for (int i=0; i< bossObjects.Length; i++){
				bossSprites[i].renderer.material.SetFloat ("_EffectAmount", 0f);
			}
		} else {
			trackScreen.renderer.material.SetFloat ("_EffectAmount", 1f);
			for (int i=0; i< bossObjects.Length; i++){
				bossSprites[i].renderer.material.SetFloat ("_EffectAmount", 1f);
			}
		}
		
	}
	
	/// <summary>
	/// Does nothing while locked or while buttons are disabled. The first call selects the pin and
	/// a second call on the selected pin tries to start the race.
	/// </summary>
	public void SelectTrack(){
		if (!locked && ButtonController.instance.btnEnabled){
			SoundManager.instance.PlayButtonSound();
			if(!selected){
				MainMap.instance.SetActivePin(trackNr);
				MainMap.instance.isBonus = false;
				selected = true;
				AvatarOn();
				PinScaleUp();
				StartCoroutine("PinWave");
				
				raceBtn.SetActive(true);
				iTween.ScaleTo(raceBtn, iTween.Hash("x",1f, "y",1f, "z",1f, "time",1f));
				iTween.ColorTo(raceBtn,iTween.Hash("a", 1f, "delay", 0f, "time", 1f, "easetype", "linear"));
				
			}else{
				// If the rater is shown, the return window and track are stored and the race flow
				// stops here.
				if(StandardRaterBase<RaterController>.Instance.Show("show_apprater_3")) {
					InstantVideo.instance.SetCanShow(false);
					Rater.instance.backWindow = 3;
					Rater.instance.track = trackNr;
					return;
				}
				MainMap.instance.isBonus = false;
				
				bool enoughCar = false;
				
				int activeCarNr = PrefsManager.prefsContainer.activeCarNr; 
				if(isBossRace){
					enoughCar = true;
				}else{
					// A single car tier must match exactly. Two entries form an inclusive range,
					// so a car with {2,4} accepts tier 3. Boss races skip the check.
					if(CarsData.instance.cars[activeCarNr].tier.Length == 1){ 
						if(CarsData.instance.cars[activeCarNr].tier[0] == tier){
							enoughCar = true;
						}
					}else if((tier >= CarsData.instance.cars[activeCarNr].tier[0] && tier <= CarsData.instance.cars[activeCarNr].tier[1])){
						enoughCar = true;
					}
				}
				
				if(enoughCar){
					if(isBossRace){
						MenuController2.instance.ShowBossStageInfo();
					}else{
						MenuController2.instance.ShowStageInfo();
					}
				}else{
					// Converts the 1-based suggested car to an index for the popup.
					MenuController2.instance.recommendetCar = TracksData.instance.stage[trackNr].suggestedCar - 1;
					MenuController2.instance.ShowNoCarPopup(tier);
				}
			}
		}
	}
	
	/// <summary>
	/// First step of the unlock chain. The grey effect fades from 1 to 0 over 0.3 s after a 0.3 s
	/// delay, and the lock pops to 1.9 and then calls LockScaleDown.
	/// </summary>
	public void PinUnlock(){
		SoundManager.instance.PlayUnlockPinSound();
		iTween.ValueTo(gameObject, iTween.Hash("from",1f, "to",0f, "time",0.3f, "delay",0.3f, "onupdate","OnColor", "easetype","linear"));
		lockSmall.SetActive(true);
		lockSmallOpen.SetActive(false);
		iTween.ScaleTo(lock_g, iTween.Hash("time",0.2f, "easetype","easeOutBack", "scale", new Vector3(1.9f, 1.9f, 1.9f), "oncomplete","LockScaleDown", "oncompletetarget",gameObject));
	}
	
	/// <summary>
	/// iTween update callback: boss pins fade their boss sprites, other pins fade the track screen.
	/// </summary>
	private void OnColor(float value){
		if(isBossRace){
			for (int i=0; i< bossObjects.Length; i++){
				bossSprites[i].renderer.material.SetFloat ("_EffectAmount", value);
			}
		}else{
			trackScreen.renderer.material.SetFloat ("_EffectAmount", value);
		}
	}
	
	private void LockScaleDown(){
		iTween.ScaleTo(lock_g, iTween.Hash("time",0.1f, "easetype","easeOutBack", "scale", new Vector3(1f, 1f, 1f), "oncomplete","BoomStarParticle", "oncompletetarget",gameObject));
	}
	
	/// <summary>
	/// Swaps the closed lock for the open one, bumps the plate (to 0.9 for normal pins), and
	/// LockAndPinPlate runs next.
	/// </summary>
	private void BoomStarParticle(){
		lockSmall.SetActive(false);
		lockSmallOpen.SetActive(true);
		if(isBossRace){
			iTween.ScaleTo(pinPlateBoss, iTween.Hash("time",0.15f, "easetype","easeOutBack", "scale", new Vector3(1.17779311880446f, 1.17779311880446f, 1.17779311880446f), "oncomplete","LockAndPinPlate", "oncompletetarget", gameObject));
		}else{
			iTween.ScaleTo(pinPlate, iTween.Hash("time",0.15f, "easetype","easeOutBack", "scale", new Vector3(0.9f, 0.9f, 0.9f), "oncomplete","LockAndPinPlate", "oncompletetarget", gameObject));
		}
		StartCoroutine("BoomParticles");
	}
	
	/// <summary>
	/// Waits one frame, toggles the object to restart the particles, emits at 350 for about 0.1 s,
	/// then stops.
	/// </summary>
	IEnumerator BoomParticles (){
		yield return null;
		particleUnlock.SetActive(false);
		particleUnlock.SetActive(true);

		float elapsed = 0;
		while(elapsed < 0.1f){
			yield return null;
			elapsed += 1*Time.deltaTime;
			particleUnlock.particleSystem.emissionRate = 350;
		}
		particleUnlock.particleSystem.emissionRate = 0;

	}
	
	private void LockAndPinPlate(){
		LockScaleFadeOut();
		if(isBossRace){
			iTween.ScaleTo(pinPlateBoss, iTween.Hash("time",0.25f, "easetype","easeOutBack", "scale", new Vector3(1.30865912414774f, 1.30865912414774f, 1.30865912414774f)));
		}else{
			iTween.ScaleTo(pinPlate, iTween.Hash("time",0.25f, "easetype","easeOutBack", "scale", new Vector3(1f, 1f, 1f)));
		}
	}
	
	/// <summary>
	/// The open lock grows to 3 and fades out, then the empty stars and race button come in.
	/// </summary>
	private void LockScaleFadeOut(){
		iTween.ScaleTo(lock_g, iTween.Hash("time",0.9f, "easetype","easeOutBack", "scale", new Vector3(3f, 3f, 3f)));
		
		lockSmallOpen.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1f, 1f, 1f, 1f));
		iTween.ColorTo(lockSmallOpen,iTween.Hash("a", 0f, "delay", 0.2f, "time", 0.3f, "easetype", "linear"));
		
		StarsEmptyOn();
	}
	
	/// <summary>
	/// Empty star outlines start transparent and fade in 0.1 s apart from 0.5 s. Boss pins activate
	/// only the middle outline.
	/// </summary>
	private void StarsEmptyOn(){		
		LateSelect();
		raceBtn.transform.localScale = new Vector3 (0f, 0f, 0f);
		raceBtn.SetActive(true);
		iTween.ScaleTo(raceBtn, iTween.Hash("time",0.7f, "delay", 0.7f, "easetype","easeOutElastic", "scale", new Vector3(1f, 1f, 1f)));
		iTween.ColorTo(raceBtn,iTween.Hash("a", 1f, "delay", 0f, "time", 1f, "easetype", "linear"));
		
		starEmpty1.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0f);
		starEmpty2.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0f);
		starEmpty3.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0f);
		if(isBossRace == false){
			starEmpty1.SetActive(true);
			starEmpty2.SetActive(true);
			starEmpty3.SetActive(true);
		}else{
			starEmpty2.SetActive(true);
		}
		starsEmpty.SetActive(true);		
		//Star1
		iTween.ValueTo(gameObject, iTween.Hash("from",new Color(1f,1f,1f,0f), "to",new Color(1f,1f,1f,1f), "time",0.3f, "delay",0.5f, "onupdate","OnColorUpdatedStar1", "easetype","linear"));		
		//Star2
		iTween.ValueTo(gameObject, iTween.Hash("from",new Color(1f,1f,1f,0f), "to",new Color(1f,1f,1f,1f), "time",0.3f, "delay",0.6f, "onupdate","OnColorUpdatedStar2", "easetype","linear"));
		//Star3
		iTween.ValueTo(gameObject, iTween.Hash("from",new Color(1f,1f,1f,0f), "to",new Color(1f,1f,1f,1f), "time",0.3f, "delay",0.7f, "onupdate","OnColorUpdatedStar3", "easetype","linear"));
	}
	
	private void LateSelect(){
		StartCoroutine("LateSelectCor");
	}
	
	/// <summary>
	/// Scales the pin up, shows the avatar and bob after 0.3 s, and re-enables buttons 1 s after
	/// the start.
	/// </summary>
	IEnumerator LateSelectCor(){
		PinScaleUp();
		yield return new WaitForSeconds(0.3f);
		AvatarOn();
		StartCoroutine("PinWave");
		yield return new WaitForSeconds(0.7f);
		ButtonController.instance.TrackPinUnlock();
	}
	
	private void OnColorUpdatedStar1(Color color) {
		starEmpty1.GetComponent<SpriteRenderer>().color = color;
	}
	private void OnColorUpdatedStar2(Color color) {
		starEmpty2.GetComponent<SpriteRenderer>().color = color;
	}
	private void OnColorUpdatedStar3(Color color) {
		starEmpty3.GetComponent<SpriteRenderer>().color = color;
	}
	
	/// <summary>
	/// Stops the bob, eases the pin back to startPosY, and hides the race button and avatar over
	/// about 1 s.
	/// </summary>
	public void UnselectTrack(){
		selected = false;
		StopCoroutine("PinWave");
		PinScaleDown();
		StartCoroutine("ResetPosition");
		iTween.ScaleTo(raceBtn, iTween.Hash("x",0f, "y",0f, "z",0f, "time",1f));
		iTween.ColorTo(raceBtn, iTween.Hash("a", 0f, "delay", 0f, "time", 1f, "easetype", "linear"));
		AvatarOff();
	}
	
	/// <summary>
	/// After 0.5 s the pin bobs forever: sin(5t)/2 stays within ±0.5, times 15 gives ±7.5 units
	/// around startPosY. It is started by name so StopCoroutine("PinWave") can end it.
	/// </summary>
	IEnumerator PinWave(){
		float tempPinTime = 0;
		
		yield return new WaitForSeconds(0.5f);
		
		while(true){
			yield return null;
			tempPinTime += 5*Time.deltaTime;
			float pinWave = Mathf.Sin(tempPinTime)/2;
			Vector3 pinPosTemp = pin.transform.localPosition;
			pinPosTemp.y = (startPosY+(pinWave*15));
			pin.transform.localPosition = pinPosTemp;
		}
	}
	
	/// <summary>
	/// Moves 1 unit every 0.01 s toward startPosY, then snaps exactly to it to remove any overshoot
	/// under one unit.
	/// </summary>
	IEnumerator ResetPosition()
	{
		if(pin.transform.localPosition.y > startPosY)
		{
			while(pin.transform.localPosition.y > startPosY)
			{
				pin.transform.localPosition = new Vector3(pin.transform.localPosition.x, pin.transform.localPosition.y-1, pin.transform.localPosition.z);
				yield return new WaitForSeconds(0.01f);
			}
		}
		else if(pin.transform.localPosition.y < startPosY)
		{
			while(pin.transform.localPosition.y < startPosY)
			{
				pin.transform.localPosition = new Vector3(pin.transform.localPosition.x, pin.transform.localPosition.y+1, pin.transform.localPosition.z);
				yield return new WaitForSeconds(0.01f);
			}
		}
		pin.transform.localPosition = new Vector3(pin.transform.localPosition.x, startPosY, pin.transform.localPosition.z);
		yield return null;
	}
	
	private void PinScaleUp(){
		// Elastic grow to 1.2 with the ring widening to 0.8, matching the selected sizes set in
		// CheckState.
		iTween.ScaleTo(gameObject, iTween.Hash("time",1.4f, "delay",0f, "easetype","easeOutElastic", "scale", new Vector3(1.2f, 1.2f, 1.2f)));
	 	iTween.ScaleTo(seletCircle, iTween.Hash("time",0.3f, "easetype","easeInBack", "islocal",true, "scale", new Vector3(0.8f, 0.8f, 0.8f)));
	}
	
	private void PinScaleDown(){
		iTween.ScaleTo(gameObject, iTween.Hash("time",0.5f, "easetype","easeOutBack", "scale", new Vector3(1f, 1f, 1f)));
		iTween.ScaleTo(seletCircle, iTween.Hash("time",0.3f, "easetype","easeInBack", "islocal",true, "scale", new Vector3(0.65f, 0.65f, 0.65f)));
	}
	
	private void AvatarOn(){
		iTween.ScaleTo(avatar, iTween.Hash("time",0.7f, "easetype","easeOutElastic", "delay",0f, "scale", new Vector3(0.45f, 0.45f, 0.45f)));
	}
	
	private void AvatarOff(){
		iTween.ScaleTo(avatar, iTween.Hash("time",0.5f, "easetype","easeInElastic", "delay",0f, "scale", new Vector3(0f, 0f, 0f)));
	}
	
	/// <summary>
	/// The star starts transparent at 50× scale and springs to 1. Its alpha fades in over 0.15 s,
	/// then that slot's particle burst plays. Slots outside 0–2 get only the scale.
	/// </summary>
	public void StarIn(int starNum){
		star[starNum].GetComponent<SpriteRenderer>().color = new Color(starColor.r, starColor.g, starColor.b, 0f);
		star[starNum].transform.localScale = new Vector3(50, 50, 50);
		star[starNum].SetActive(true);
	 	iTween.ScaleTo(star[starNum], iTween.Hash("time",0.45f, "easetype","easeOutElastic", "scale", new Vector3(1f, 1f, 1f)));
		
		PinStarInBackOut();
		
		if(starNum == 0){
			iTween.ValueTo(gameObject, iTween.Hash("from", new Color(starColor.r, starColor.g, starColor.b, 0f), "to",new Color(starColor.r, starColor.g, starColor.b,1f), "time",0.15f, "easetype","linear", "onupdate","StarAlphaUpdate1", "oncomplete","BoomStarParticles1", "oncompletetarget", gameObject));
		}else if(starNum == 1){
			iTween.ValueTo(gameObject, iTween.Hash("from", new Color(starColor.r, starColor.g, starColor.b, 0f), "to",new Color(starColor.r, starColor.g, starColor.b,1f), "time",0.15f, "easetype","linear", "onupdate","StarAlphaUpdate2", "oncomplete","BoomStarParticles2", "oncompletetarget", gameObject));
		}else if(starNum == 2){
			iTween.ValueTo(gameObject, iTween.Hash("from", new Color(starColor.r, starColor.g, starColor.b, 0f), "to",new Color(starColor.r, starColor.g, starColor.b,1f), "time",0.15f, "easetype","linear", "onupdate","StarAlphaUpdate3", "oncomplete","BoomStarParticles3", "oncompletetarget", gameObject));
		}
	}
	
	/// <summary>
	/// Runs after queued stars finish. If the next tier has just unlocked but is not yet saved, it
	/// is saved and the map swipes to it: a tier 1 pin checks TierUnlocked(2) and tierUnlocked[1].
	/// Otherwise it moves to the new track or re-enables buttons.
	/// </summary>
	public void LateStarIn(){
		if (Global.TierUnlocked (tier + 1) && PrefsManager.prefsContainer.tierUnlocked [(tier)] == 0) {
			PrefsManager.prefsContainer.tierUnlocked [(tier)] = 1;
			PrefsManager.instance.SavePrefs ();
			MainMap.instance.tierSwipe.MoveToTier (tier);
			if (Global.newTrack) {
				Invoke ("LateNewTrack", 3.5f);
			} else {
				ButtonController.instance.TrackPinUnlock ();
			}
		} else if (Global.newTrack) {
			NewTrack (false);
		} else {
			ButtonController.instance.TrackPinUnlock ();
		}
	}
	
	public void LateNewTrack(){
		NewTrack (true);
	}
	
	/// <summary>
	/// The immediate path re-checks the next pin. The late path waits 1 s and re-checks the pin at
	/// highestLevel.
	/// </summary>
	public void NewTrack(bool late){
		MainMap.instance.SetActivePin (trackNr);
		Global.newStar = false;
		MainMap.instance.CheckNewPin ();
		if (late) {
			Invoke ("MainMapCheckState", 1f);
		} else {
			MainMap.instance.track [trackNr + 1].CheckState ();
		}
	}
	
	public void MainMapCheckState(){
		MainMap.instance.track [PrefsManager.prefsContainer.highestLevel].CheckState ();
	}
	
	/// <summary>
	/// Same burst as BoomParticles for star slot 0, followed by the pin star sound.
	/// </summary>
	IEnumerator BoomStarParticles1(){
		yield return null;
		starParticle[0].SetActive(false);
		starParticle[0].SetActive(true);

		float elapsed = 0;
		while(elapsed < 0.1f){
			yield return null;
			elapsed += 1*Time.deltaTime;
			starParticle[0].particleSystem.emissionRate = 350;
		}
		starParticle[0].particleSystem.emissionRate = 0;
		SoundManager.instance.PlayPinStar();
	}
	IEnumerator BoomStarParticles2(){
		yield return null;
		starParticle[1].SetActive(false);
		starParticle[1].SetActive(true);

		float elapsed = 0;
		while(elapsed < 0.1f){
			yield return null;
			elapsed += 1*Time.deltaTime;
			starParticle[1].particleSystem.emissionRate = 350;
		}
		starParticle[1].particleSystem.emissionRate = 0;
		SoundManager.instance.PlayPinStar();
	}
	IEnumerator BoomStarParticles3(){
		yield return null;
		starParticle[2].SetActive(false);
		starParticle[2].SetActive(true);

		float elapsed = 0;
		while(elapsed < 0.1f){
			yield return null;
			elapsed += 1*Time.deltaTime;
			starParticle[2].particleSystem.emissionRate = 350;
		}
		starParticle[2].particleSystem.emissionRate = 0;
		SoundManager.instance.PlayPinStar();
	}
	
	private void StarAlphaUpdate1(Color color) {
		star[0].GetComponent<SpriteRenderer>().color = color;
	}
	
	private void StarAlphaUpdate2(Color color) {
		star[1].GetComponent<SpriteRenderer>().color = color;
	}
	
	private void StarAlphaUpdate3(Color color) {
		star[2].GetComponent<SpriteRenderer>().color = color;
	}
	
	/// <summary>
	/// After 0.2 s the pin grows to 1.05 in 0.05 s, then springs back to 1.2.
	/// </summary>
	private void PinStarInBackOut(){
		iTween.ScaleTo(gameObject, iTween.Hash("time",0.05f, "easetype","easeOutQuad", "scale", new Vector3(1.05f, 1.05f, 1.05f), "delay", 0.2f, "oncomplete","PinStarInBackIn", "oncompletetarget",gameObject));
	}
	
	private void PinStarInBackIn(){
		iTween.ScaleTo(gameObject, iTween.Hash("time",1.65f, "easetype","easeOutElastic", "scale", new Vector3(1.2f, 1.2f, 1.2f)));
	}

	void OnDisable() {
		NavigationManager.DeregisterItem (this);
	}

	public void NaviSelect() {
		if (gameObject.activeInHierarchy) {
			if (!selected) {
				SelectTrack ();
				// Scrolls so the previous track of the tier is in view: trackNr 17 gives 16, while
				// 15, the first of its tier, stays 15.
				int prevTrackNr = (trackNr % 15 >= 1) ? trackNr - 1 : trackNr;
				MainMap.instance.tierSwipe.MoveToTrack (Mathf.Max (prevTrackNr, 0), true);
			}
			MainMap.instance.SetSelectedTrackPin (trackNr);
		}
	}

	public void NaviDeselect() {
		if (gameObject.activeInHierarchy) {
			Vector2 direction = NavigationManager.LastInputDirection;
			// Only near-horizontal input (|y| < 0.1) jumps to the neighbouring pin. At either end
			// of the track list nothing happens.
			if (Mathf.Abs(direction.y) < 0.1f) {
				if (direction.x < 0) {
					if (trackNr >= 1)
						NavigationManager.ForceNavigateTo (MainMap.instance.track [trackNr - 1], true);
				} else if (direction.x > 0) {
					if (trackNr < MainMap.instance.track.Length-1)
						NavigationManager.ForceNavigateTo (MainMap.instance.track [trackNr + 1], true);
				}
			}
		}
	}
	
	public void NaviAccept() {
		SelectTrack();
	}
	
	/// <summary>
	/// Pins can be reached by navigation only while buttons are enabled.
	/// </summary>
	public bool IsNaviSelectable() {
		return ButtonController.instance.btnEnabled;
	}
	
	public Vector2 GetNaviPosition() {
		return transform.position;
	}
	
	public int GetNaviPriority() {
		return priority;
	}

}

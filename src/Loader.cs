using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Prime31;
using MoPubLib;

/// <summary>
/// Startup object that survives the scene load: it sets quality, waits for privacy consent and
/// saved data, loads the first scene and may show an entry interstitial before destroying itself.
/// </summary>
public class Loader : MonoBehaviour {
	
	public GameObject wheelObject;
	public GameObject loaderObject;
	public Transform loadingBar;
	public Renderer ScaleProgressPattern;
	public GameObject privacyBgr;
	public GameObject blackOverlay;
	
	public float adLoadTimeout = 5f;
	
	//Loader Scale Texture pattern time offset
	private float patternOffset;
	//Loading percentages for progress bar
	private float loadPercent;
	private bool gpsShowed;
	private bool policyReady = false;
	private bool interstitialWait = false;
	
	private int lowMemory; //in megabytes that are available
	
	void Awake() {
		Prime31.FacebookAndroid.init(true);
		
		// iCloudReady is set to 1 here, so the gpsShowed check in Load passes on its first pass.
		PlayerPrefs.SetInt("iCloudReady", 1);
		PlayerPrefs.SetInt("iCloudEnabled", 2);
		PlayerPrefs.SetInt("boostsSessionUsed", 0);
		PlayerPrefs.SetInt("sessionStart", 1);

		// Run at 60 fps
		Application.targetFrameRate = 60;
		
		//Disable sleep mode on idling
		Screen.sleepTimeout = -1;
		
		Notifications.Set();
		
		DontDestroyOnLoad(gameObject);
		// Memory is fixed to the low-memory path here instead of being measured.
		lowMemory = 1023;
		Global.lowMemory = true;
		
		// Set quality
		int graphicsQuality = PlayerPrefs.GetInt("graphics", 0);
		// Stored graphics 0, 1 and 2 map to quality levels 0, 2 and 4; any other stored value
		// leaves the current level unchanged.
		switch (graphicsQuality) {
		case 0:
			QualitySettings.SetQualityLevel(0, false);
			break;
		case 1:
			QualitySettings.SetQualityLevel(2, false);
			break;
		case 2:
			QualitySettings.SetQualityLevel(4, false);
			break;
		}
	}

	IEnumerator Start () {
		
		// If device has a low fillrate we set the resolution to enhance on device performance
		if (Device.HasLowFillrate()) {
			// The overlay hides the resolution switch, and the frame yields let the change reach
			// the screen before it is uncovered.
			blackOverlay.SetActive(true);
			yield return null;
			
			// Change the resolution
			Device.SetScreenHeight(720);
			yield return new WaitForSeconds(0.5f); // Wait for the cameras to change the screen resolution
			blackOverlay.SetActive(false);
			yield return null;
		} else {
			blackOverlay.SetActive(false);
		}
		
		// Subscribe Ad events
		MoPubEventListener.InterstitialDismissedEvent += InterstitialAdClosed;
		// Both events clear interstitialWait, so a failed ad cannot leave Load waiting forever;
		// OnDestroy removes them again.
		MoPubEventListener.InterstitialReceiveFailedEvent += InterstitialReceiveFailed;
		
		StartCoroutine("Load");
		StartCoroutine("CheckPolicyReadyState");
		
		// Preload entry video
		InstantVideo.CanShowPromo(false);
		
		// Create a singleton of the navigation manager
		MIVEFEN.ExtendedInput.Navigation.NavigationManager.Create(null);
	}
	
	private void OnDestroy() {
		// Unsubscribe Ad events
		MoPubEventListener.InterstitialDismissedEvent -= InterstitialAdClosed;
		MoPubEventListener.InterstitialReceiveFailedEvent -= InterstitialReceiveFailed;
	}
	
	/// <summary>
	/// Order matters: ads are initialised before consent, Play Games sign-in only after consent,
	/// and the scene choice only after Swrve and prefs are ready.
	/// </summary>
	IEnumerator Load() {
		yield return new WaitForSeconds(0.5f);
		
		// Init iCloud
		iCloudBinding.Init();
		
		// Initialize Mopub interstitial ad
		AdManager.Instance.Init();
		
		// Privacy policy
		while (!policyReady) {
			yield return 0;
		}
		
		// Authenticate the local player with the Google Play Games service.
		PlayGameServices.authenticate();
		
		// Wait for prefs to load
		while (!(SwrveController.IsReady() && Global.prefsLoaded)) {
			yield return 0;
		}
		
		AsyncOperation asyncOp;
		
		// If first run show a comic
		if(PrefsManager.prefsContainer.start == 0) {
			Global.firstSession = true;
			
			// Wait for TracksData to load
			while (!TracksData.instance.initialized) {
				yield return null;
			}
			
			if (GameParameters.instance.tutorialGameplay) {
				// Load the tutorial
				Global.tutorial = true;
				TutorialRace.StartTutorialRace();
				asyncOp = Application.LoadLevelAsync("Postapo_day_export");
			} else {
				if (GameParameters.instance.comics) {
					// Load the comics
					asyncOp = Application.LoadLevelAsync("Intro");
				} else {
					// Load the new garage
					asyncOp = Application.LoadLevelAsync("NewMainMenu");
				}
			}
		} else { // Otherwise load menu
			asyncOp = Application.LoadLevelAsync("NewMainMenu");
		}
		
		// Do not show the loading scene for mopub interstitial ad to load
		bool waitingForAd = AdManager.Instance.ShouldWaitForAd();
		
		// Loading finishes only when the scene is done, consent is given and the ad wait has
		// ended; adLoadTimeout is counted in unscaled time, so 5 seconds still pass when timeScale
		// is 0.
		while (!asyncOp.isDone ||
			!gpsShowed ||
			!policyReady ||
			waitingForAd) {
			if (waitingForAd) {
				adLoadTimeout -= Time.unscaledDeltaTime;
				if (adLoadTimeout <= 0f || AdManager.IsInterstitialReady()) {
					// Stop waiting once the ad is ready or the timeout has expired
					waitingForAd = false;
				}
			}
			
			if (!gpsShowed) {
				if (PlayerPrefs.GetInt("iCloudReady", 0) != 0) {
					gpsShowed = true;
				}
			}
			
			// Update load progress
			loadPercent = asyncOp.progress;
			yield return null;
		}
		
		// Runs once after loading; if no ad is shown, interstitialWait is false and the next loop
		// is skipped.
		ShowInterstitial();
		
		// Wait for the ad to been dismissed
		while (interstitialWait) {
			yield return null;
		}
		
		Global.loaderDone = true;
		
		//From here we continue running main menu scene
		//Object properties have to be dettached and sent to main menu scene
		//That's why we have an invoke method here instead of calling destroy
		Invoke("DestroyLoader", 0.1f);
	}
	
	void DestroyLoader() {
		Destroy(gameObject);
	}
	
	void ShowInterstitial() {
		// Give the control to an ad unit
		if (AdManager.Instance.AdsEnabled && AdManager.IsInterstitialReady()) {
			// interstitialWait stays true only when the show call reports success; the dismissed
			// or failed events clear it later.
			interstitialWait = AdManager.TryShowEntryInterstitial();
		} else {
			// Do not display ads
			AdManager.Instance.DisposeEntryInterstitial();
			interstitialWait = false;
		}
	}
	
	void LoadLevel() {
		Application.LoadLevel("MainMenu");
	}
	
	void Update() {
		loadingBar.localScale = new Vector3(loadPercent, 1f, 1f);
		// The pattern repeats 7 times across a full bar, so at 0.5 progress it is tiled 3.5 times
		// and stays the same size on screen.
		ScaleProgressPattern.renderer.material.SetTextureScale("_MainTex", new Vector2(loadPercent * 7f, 1f));
		patternOffset += 1f * Time.deltaTime;
		ScaleProgressPattern.renderer.material.SetTextureOffset("_MainTex", new Vector2(patternOffset * -1f, 1f));
	}
	
	bool IsPolicyAccepted() {
		// Any nonzero stored value counts as accepted; a missing key reads as 0.
		return !(PlayerPrefs.GetInt("smigielko") == 0);
	}
	
	IEnumerator CheckPolicyReadyState() {
		while (!IsPolicyAccepted()) {
			yield return null;
		}
		privacyBgr.SetActive(false);
		policyReady = true;
	}
	
	private void InterstitialAdClosed() {
		interstitialWait = false;
	}
	
	private void InterstitialReceiveFailed() {
		interstitialWait = false;
	}
	
	private void PlayerAuthenticated() {}
	private void PlayerFailedAuthenticate(string log) {}
	private void PlayerAuthenticationRequired() {}
	private void GameCenterDisabled() {}
}

/*
 * Sets up a MoPub-based ad manager using ad unit ids read from project parameters, then subscribes
 * its handlers to MoPub's static events. Rewarded video availability, closing and completion are
 * passed on to InstantVideo. A dismissed interstitial hides the game GUI blend. Init is the step
 * that subscribes the handlers, so events reach this class only after it runs.
 */
using UnityEngine;
public class AdManager : MoPubLib.AdManagerBase<AdManager> {


	#region vars
	static string logTag = "[AdManager]";
	public bool Initialized { get; private set; }

	#endregion vars

	public override void Init(){
		int _networkType = 2;
		string _entryId = MIVEFEN.ProjectPluginParameters.ParameterManager.Instance.Get("ads_mopub_fs_entry");
		string _ingameAndroid = MIVEFEN.ProjectPluginParameters.ParameterManager.Instance.Get("ads_mopub_fs_ingame");
		string _videosId = MIVEFEN.ProjectPluginParameters.ParameterManager.Instance.Get("ads_mopub_fs_video");
        // The iOS in-game id and the banner id are passed as empty strings.
        string _ingameIosId = string.Empty;
		string _bannerAppId = string.Empty; //we don't have a banner currently
		bool _issecure = true;
		bool _autoShow = false;

		//Call the base class AdManagerBase Init
		base.Init(_networkType, _entryId, _ingameAndroid, _videosId, _ingameIosId, _bannerAppId, _issecure, _autoShow);
		// Handlers are added with +=, so calling Init again would subscribe every handler a second
		// time and each event would then run it twice.
		ListenToRewardedVideoEvents();

		// Set only after the base setup and the event subscriptions have finished.
		Initialized = true;
	}

	private void ListenToRewardedVideoEvents() {

		// LISTEN TO ALL AD EVENTS
		MoPubLib.MoPubEventListener.InterstitialReceivedEvent += HandleInterstitialReceivedEvent;
		MoPubLib.MoPubEventListener.InterstitialExpiredEvent += HandleInterstitialExpiredEvent;
		MoPubLib.MoPubEventListener.InterstitialDismissedEvent += HandleInterstitialDismissedEvent;
		MoPubLib.MoPubEventListener.InterstitialReceiveFailedEvent += HandleInterstitialReceiveFailedEvent;


		//Video events
		MoPubLib.MoPubEventListener.VideoInterstitialReceivedEvent += HandleVideoAdReceived;
		MoPubLib.MoPubEventListener.VideoInterstitialReceiveFailedEvent += HandleVideoAdReceiveFailed;
		MoPubLib.MoPubEventListener.VideoInterstitialClosedEvent += HandleVideoInterstitialAdClosed;
		MoPubLib.MoPubEventListener.VideoAdFinishedEvent += HandleVideoAdFinished;
		MoPubLib.MoPubEventListener.RewardedVideoFailedToPlayEvent += HandleVideoInterstitialShowFailed;

		MoPubLib.MoPubEventListener.ConnectionStateChangedEvent += HandleConnectionStateChangedEvent;

	}
	#region prerollad
	public override bool AdsEnabled{ 
		// Ads count as enabled when the stored MoPubAdsEnabled value is 0, not 1.
		get{ return PrefsManager.prefsContainer.MoPubAdsEnabled == 0; }
	}

	private void HandleConnectionStateChangedEvent(bool available) {
		// Unity's bool conversion treats a destroyed instance the same as null.
		if(InstantVideo.instance){
			InstantVideo.instance.ConnectionStateChanged( available );
		}
	}
	//INTERSTITIALS
	private void HandleInterstitialReceivedEvent(){
	}

	private void HandleInterstitialExpiredEvent(){
	}

	private void HandleInterstitialDismissedEvent(){
        if (GameInterface.instance != null)
            GameInterface.instance.HideGuiBlend();
    }

	private void HandleInterstitialReceiveFailedEvent(){
	}

	//REWARDED VIDEO INTERSTITIALS
	private void HandleVideoAdReceived() {
		if(InstantVideo.instance){
			InstantVideo.instance.SetHasAd(true);
		}
    }



	private void HandleVideoAdReceiveFailed()	{
    }

	private void HandleVideoInterstitialAdClosed()	{
		if(InstantVideo.instance){
			InstantVideo.instance.SetHasAd(false);
		}
    }

	private void HandleVideoAdFinished()	{
		// This is a static call, so unlike the other handlers it does not check for an
		// InstantVideo instance.
		InstantVideo.HandleShowResult( true );
	}

	private void HandleVideoInterstitialShowFailed() {
    }

	public bool CameBackFromGame()	{
		// Returns whatever the base class's in-game interstitial attempt reports.
		return TryShowInGameInterstitial();
	}

	public void IncrementGameCounter(){
		// gameCount is inherited from the base class.
		gameCount++;
	}
	#endregion prerollad

}

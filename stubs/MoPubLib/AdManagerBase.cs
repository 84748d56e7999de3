// Stand-in for MoPubLib (the ad wrapper over MoPub): the ad manager base. No ad ever fills here: after Init
// every requested ad fails to load on the next frame. Only a test's own call (FillAdsForTest) fills them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoPubLib
{
	public class AdManagerBase<T> : MonoBehaviour where T : AdManagerBase<T>
	{
		static T instance;

		public int gameCount;

		bool connected;

		// The one in the scene; if the scene has none, one is made (kept across scene loads).
		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
					if (instance == null)
					{
						new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				return instance;
			}
		}

		protected void Awake()
		{
			instance = (T)this;
			connected = IsConnected();
			if (transform.parent == null)
			{
				DontDestroyOnLoad(gameObject);
			}
		}

		// Delivers the ad events due this frame, and tells when the connection comes or goes.
		protected void Update()
		{
			if (instance != this)
			{
				return;
			}
			List<Action> due = new List<Action>(AdState.nextFrame);
			AdState.nextFrame.Clear();
			foreach (Action a in due)
			{
				a();
			}
			bool now = IsConnected();
			if (now != connected)
			{
				connected = now;
				MoPubEventListener.RaiseConnectionStateChanged(now);
			}
		}

		public virtual bool AdsEnabled
		{
			get { return true; }
		}

		public virtual void Init()
		{
		}

		// Requests the ad units that have an id; none fills, so each fails on the next frame.
		public void Init(int networkType, string entryId, string ingameAndroidId, string videosId, string ingameIosId, string bannerAppId, bool isSecure, bool autoShow)
		{
			AdState.Write("init (network " + networkType + "): requesting ads");
			if (!string.IsNullOrEmpty(entryId) && AdState.entry != AdUnitState.Ready)
			{
				AdState.entry = AdUnitState.Loading;
				Later(delegate {
					if (AdState.entry != AdUnitState.Loading) return;
					AdState.entry = AdUnitState.Failed;
					AdState.Write("entry interstitial: no fill");
					MoPubEventListener.RaiseInterstitialReceiveFailed();
				});
			}
			if (!string.IsNullOrEmpty(ingameAndroidId) && AdState.ingame != AdUnitState.Ready)
			{
				AdState.ingame = AdUnitState.Loading;
				Later(delegate {
					if (AdState.ingame != AdUnitState.Loading) return;
					AdState.ingame = AdUnitState.Failed;
					AdState.Write("in-game interstitial: no fill");
					MoPubEventListener.RaiseInterstitialReceiveFailed();
				});
			}
			if (!string.IsNullOrEmpty(videosId) && AdState.video != AdUnitState.Ready)
			{
				AdState.video = AdUnitState.Loading;
				Later(delegate {
					if (AdState.video != AdUnitState.Loading) return;
					AdState.video = AdUnitState.Failed;
					AdState.Write("rewarded video: no fill");
					MoPubEventListener.RaiseVideoReceiveFailed();
				});
			}
		}

		// True while the entry interstitial is still loading (and ads are on).
		public bool ShouldWaitForAd()
		{
			return AdsEnabled && AdState.entry == AdUnitState.Loading;
		}

		public void DisposeEntryInterstitial()
		{
			AdState.entry = AdUnitState.None;
		}

		public static bool IsInterstitialReady()
		{
			return AdState.entry == AdUnitState.Ready;
		}

		// Shows the entry interstitial if one is loaded; it is dismissed on the next frame.
		public static bool TryShowEntryInterstitial()
		{
			if (AdState.entry != AdUnitState.Ready)
			{
				return false;
			}
			AdState.entry = AdUnitState.None;
			ShowInterstitial("entry");
			return true;
		}

		// Shows the in-game interstitial if ads are on and one is loaded; it is dismissed on the next frame.
		public bool TryShowInGameInterstitial()
		{
			if (!AdsEnabled || AdState.ingame != AdUnitState.Ready)
			{
				return false;
			}
			AdState.ingame = AdUnitState.None;
			ShowInterstitial("in-game");
			return true;
		}

		static void ShowInterstitial(string which)
		{
			AdState.Write(which + " interstitial shown");
			Later(delegate {
				AdState.Write(which + " interstitial dismissed");
				MoPubEventListener.RaiseInterstitialDismissed();
			});
		}

		// Due on the next frame; the manager (made if there is none) delivers it in its Update.
		static void Later(Action a)
		{
			AdState.nextFrame.Add(a);
			T runner = Instance;
		}

		public static bool IsConnected()
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		// Plays the rewarded video if one is loaded: on the next frame it finishes (the reward) and closes.
		// With none loaded it fails to play at once.
		public static void ShowRewardedVideo()
		{
			if (AdState.video != AdUnitState.Ready)
			{
				AdState.Write("rewarded video: none loaded, failed to play");
				MoPubEventListener.RaiseRewardedVideoFailedToPlay();
				return;
			}
			AdState.video = AdUnitState.None;
			AdState.Write("rewarded video shown");
			Later(delegate {
				AdState.Write("rewarded video finished");
				MoPubEventListener.RaiseVideoFinished();
				MoPubEventListener.RaiseVideoClosed();
			});
		}

		// Test only: the interstitials and the rewarded video are loaded now (their received events fire).
		public static void FillAdsForTest()
		{
			AdState.entry = AdUnitState.Ready;
			AdState.ingame = AdUnitState.Ready;
			AdState.video = AdUnitState.Ready;
			AdState.Write("ads filled by a test");
			MoPubEventListener.RaiseInterstitialReceived();
			MoPubEventListener.RaiseVideoReceived();
		}
	}
}

// Stand-in for MoPubLib (the ad wrapper over MoPub): the static ad events.
using System;
using System.Collections.Generic;

namespace MoPubLib
{
	public static class MoPubEventListener
	{
		public static event Action InterstitialReceivedEvent;
		public static event Action InterstitialExpiredEvent;
		public static event Action InterstitialDismissedEvent;
		public static event Action InterstitialReceiveFailedEvent;
		public static event Action VideoInterstitialReceivedEvent;
		public static event Action VideoInterstitialReceiveFailedEvent;
		public static event Action VideoInterstitialClosedEvent;
		public static event Action VideoAdFinishedEvent;
		public static event Action RewardedVideoFailedToPlayEvent;
		public static event Action<bool> ConnectionStateChangedEvent;

		// Forgets every handler and every ad (a fresh start of the app).
		public static void ResetState()
		{
			InterstitialReceivedEvent = null;
			InterstitialExpiredEvent = null;
			InterstitialDismissedEvent = null;
			InterstitialReceiveFailedEvent = null;
			VideoInterstitialReceivedEvent = null;
			VideoInterstitialReceiveFailedEvent = null;
			VideoInterstitialClosedEvent = null;
			VideoAdFinishedEvent = null;
			RewardedVideoFailedToPlayEvent = null;
			ConnectionStateChangedEvent = null;
			AdState.Reset();
		}

		internal static void RaiseInterstitialReceived() { if (InterstitialReceivedEvent != null) InterstitialReceivedEvent(); }
		internal static void RaiseInterstitialDismissed() { if (InterstitialDismissedEvent != null) InterstitialDismissedEvent(); }
		internal static void RaiseInterstitialReceiveFailed() { if (InterstitialReceiveFailedEvent != null) InterstitialReceiveFailedEvent(); }
		internal static void RaiseVideoReceived() { if (VideoInterstitialReceivedEvent != null) VideoInterstitialReceivedEvent(); }
		internal static void RaiseVideoReceiveFailed() { if (VideoInterstitialReceiveFailedEvent != null) VideoInterstitialReceiveFailedEvent(); }
		internal static void RaiseVideoClosed() { if (VideoInterstitialClosedEvent != null) VideoInterstitialClosedEvent(); }
		internal static void RaiseVideoFinished() { if (VideoAdFinishedEvent != null) VideoAdFinishedEvent(); }
		internal static void RaiseRewardedVideoFailedToPlay() { if (RewardedVideoFailedToPlayEvent != null) RewardedVideoFailedToPlayEvent(); }
		internal static void RaiseConnectionStateChanged(bool available) { if (ConnectionStateChangedEvent != null) ConnectionStateChangedEvent(available); }
	}

	internal enum AdUnitState { None, Loading, Ready, Failed }

	// The ads of the app: the entry and in-game interstitials and the rewarded video, and the events
	// due on the next frame.
	internal static class AdState
	{
		public static AdUnitState entry;
		public static AdUnitState ingame;
		public static AdUnitState video;
		public static List<Action> nextFrame = new List<Action>();

		public static void Reset()
		{
			entry = AdUnitState.None;
			ingame = AdUnitState.None;
			video = AdUnitState.None;
			nextFrame.Clear();
		}

		public static void Write(string text)
		{
			Console.Out.WriteLine("[mopub] " + text);
		}
	}
}

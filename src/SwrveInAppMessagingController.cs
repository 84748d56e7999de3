/*
 * Hooks Swrve in-app messages into the game: showing or dismissing a message calls
 * ButtonController's pin lock tracking, and custom button actions go to DeepLinkController.
 */
using UnityEngine;

public class SwrveInAppMessagingController : MonoBehaviour
{

	/// <summary>
	/// Sets the SDK's global listeners in Start, replacing any set earlier; messages shown before
	/// this point run without these hooks.
	/// </summary>
	void Start(){
		SwrveComponent.Instance.SDK.GlobalMessageListener = new SwrveMessageListener();
		SwrveComponent.Instance.SDK.GlobalCustomButtonListener = new SwrveButtonListener();
	}

	private class SwrveMessageListener : Swrve.Messaging.ISwrveMessageListener
	{
		public void OnShow(Swrve.Messaging.SwrveMessageFormat format)
		{
			ButtonController.instance.TrackPinLock ();
		}
		public void OnShowing(Swrve.Messaging.SwrveMessageFormat format)
		{

		}
		public void OnDismiss(Swrve.Messaging.SwrveMessageFormat format)
		{
			ButtonController.instance.TrackPinUnlock ();
		}
	}

	private class SwrveButtonListener : Swrve.Messaging.ISwrveCustomButtonListener
	{
		public void OnAction(string customAction)
		{
			DeepLinkController.RunAction(customAction);
			Debug.Log("Custom action triggered " + customAction);
		}
	}
}

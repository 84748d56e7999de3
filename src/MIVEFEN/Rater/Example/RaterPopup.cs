/*
 * Drives the rating popup's three buttons, which are later, low and high. Each button passes the
 * answer to the shared rater controller, sends an event, then closes the popup and returns to the
 * screen that Rater.instance.backWindow selects. While the popup is enabled, a coroutine spins two
 * ray sprites.
 */
using UnityEngine;
using MIVEFEN.Rater.Standard;
using System.Collections;

namespace MIVEFEN.Rater.Example
{
	public class RaterPopup : MonoBehaviour
	{
		public static RaterPopup instance;
		public Transform rays;
		public Transform rays2;

		void Start()
		{
			instance = this;
		}
		
		public void OnEnable(){
			StartCoroutine("RaysRotation");
		}
		
		public void OnDisable(){
			StopCoroutine("RaysRotation");
		}
		
		public void Later()
		{
			// The stored later count grows by one on each press.
			PlayerPrefs.SetInt("RaterLater", (PlayerPrefs.GetInt("RaterLater", 0) + 1));
			// The reported counter is capped at 99, so a 150th press still sends 99.
			if (PlayerPrefs.GetInt("RaterLater", 0) > 99)
			{
				SwrveEvents.instance.SendEvent("navigation.app_rater.not_now", "notNowCounter", 99);
			}
			else
			{
				SwrveEvents.instance.SendEvent("navigation.app_rater.not_now", "notNowCounter", PlayerPrefs.GetInt("RaterLater", 0));
			}
			StandardRaterBase<RaterController>.Instance.NoAction();
			ButtonClicked();
		}
		
		public void Low()
		{
			StandardRaterBase<RaterController>.Instance.LowAction();
			ButtonClicked();
		}

		public void High()
		{
			// With no network, the popup only hides. ButtonClicked is skipped, so backWindow keeps
			// its value and HighAction is not called.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				if (MenuController2.instance != null)
				{
					MenuController2.instance.ShowNoInternet();
				}
				else 
				{
					GamePopupsController.instance.ShowNoInternet();
					GamePopupsController.instance.raterActive = true;
				}

				gameObject.SetActive(false);
			}
			else
			{
				if (PlayerPrefs.GetInt("RaterLater", 0) > 99)
				{
					SwrveEvents.instance.SendEvent("navigation.app_rater.rate", "notNowCounter", 99);
				}
				else
				{
					SwrveEvents.instance.SendEvent("navigation.app_rater.rate", "notNowCounter", PlayerPrefs.GetInt("RaterLater", 0));
				}
				StandardRaterBase<RaterController>.Instance.HighAction();

				ButtonClicked();
			}
		}

		// Helper method

		public void ButtonClicked()
		{
			gameObject.SetActive(false);

			// Each target is reached only for its own code. backWindow is then reset to 0 so the
			// next close does not repeat the navigation.
			if (Rater.instance.backWindow == 1 && ResultWindow2.instance != null)
			{
				ResultWindow2.instance.GoToGarage();
			}
			else if (Rater.instance.backWindow == 2)
			{
				MenuController2.instance.ShowGarage();
			}
			else if (Rater.instance.backWindow == 3)
			{
				MainMap.instance.track[Rater.instance.track].SelectTrack();
			}
			Rater.instance.backWindow = 0;
		}

		
		private IEnumerator RaysRotation(){
			// Yielding first delays the rotation until the frame after enabling.
			yield return null;
			float angle = 0;
			while(gameObject.activeSelf)
			{
				yield return null;
				// The angle falls by 6 degrees per second. rays2 turns the other way at 1.5 times
				// that rate, which is 9 degrees per second.
				angle -= Time.deltaTime*6f;
				rays.eulerAngles = new Vector3(0,0, angle);
				rays2.eulerAngles = new Vector3(0,0, -1.5f*angle);
			}
		}
	}
}

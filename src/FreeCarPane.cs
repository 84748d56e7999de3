/*
 * Runs the free-car pane. Open rebuilds its state on every showing: it loads car info, chooses
 * between the car and the cash alternative, and switches between the key-entry and prize-received
 * UI by the number of used keys. Back closes the error popup first, then the key popup, and only
 * after that lets the pane close. A coroutine spins the background rays while the object is
 * enabled. ShowCar and ShowCash set carOwned, which Back reads to decide whether to hide the
 * garage's free car.
 */
using UnityEngine;
using System.Collections;
using System;

public class FreeCarPane : MonoBehaviour {
	public static FreeCarPane instance;

	// Main Objects
	public GameObject pane;
	public GameObject errorPopup;
	public GameObject newKeyPopup;
	public GameObject car;
	public GameObject cash;
	public TextMesh cashText;
	public TextMesh cashText2;
	/// <summary>
	/// True while the cash alternative is shown; Back hides the garage's free car only when this is
	/// false.
	/// </summary>
	public bool carOwned = false;
	public TextMesh howToGet;
	public Transform rays, rays2;
	public GameObject[] enterKeyObj;
	public GameObject[] allKeysObj;

	// Flags
	public bool btnNewKeyPressed;

	// Private variables
	private CarInfo[] carsInfo;
	
	void  Start (){
		instance = this;
		
		pane.SetActive(false);
	}

	void OnDestroy () {
		instance = null;
		
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}

	public void OnEnable () {
		// Started by name so that OnDisable can stop it with the same string.
		StartCoroutine ("RaysRotation");
	}

	public void OnDisable () {
		StopCoroutine ("RaysRotation");
	}

	// Free car pane open
	public void  Open () {
		SwrveEvents.instance.SendEvent ("navigation.freecar.enter");
		errorPopup.SetActive(false);
		newKeyPopup.SetActive(false);

		pane.SetActive(true);
		
		// Hide navigation panel
		if (MenuController2.instance != null)
			MenuController2.instance.ShowUpperBelt(false);

		PromoKeyPopup.instance.Refresh();

		// Check if the car is owned
		carsInfo = new CarInfo[CarsData.instance.cars.Length - 1];
		for (int i = 0; i < carsInfo.Length; i++)
			carsInfo[i] = CarInfo.Load (CarsData.instance.cars[i]);

		// freeCarID is one-based, so id 2 reads carsInfo[1]. The car is shown when it is not
		// available, or when 3 keys are used and the prize is the car; otherwise the cash offer is
		// shown.
		if (!(carsInfo [GameParameters.instance.freeCarID - 1].available) || (PrefsManager.prefsContainer.usedKeys == 3 && PrefsManager.prefsContainer.keysPrizeCar))
			ShowCar ();
		else
			ShowCash ();

		// Exactly 3 used keys switches the key slots to the all-keys view.
		if (PrefsManager.prefsContainer.usedKeys == 3)
			ShowPrizeReceived ();
		else
			HidePrizeReceived ();
	}
	
	// Free car pane close
	public void  Close () {
		pane.SetActive(false);	
		MenuController2.instance.HideUpperBelt ();
	}
	
	public void ShowPrizeReceived () {
		// Enable UI 
		for (int i = 0; i < enterKeyObj.Length; i++)
			enterKeyObj[i].SetActive (false);
		
		for (int i = 0; i < allKeysObj.Length; i++)
			allKeysObj[i].SetActive (true);
	}

	public void HidePrizeReceived () {
		// Disable UI
		for (int i = 0; i < enterKeyObj.Length; i++)
			enterKeyObj[i].SetActive (true);
		
		for (int i = 0; i < allKeysObj.Length; i++)
			allKeysObj[i].SetActive (false);
	}

	public void ShowNewKeyPopup () {
		SwrveEvents.instance.SendEvent ("navigation.freecar.enter_key.enter");
		MenuController2.instance.HideUpperBelt ();
		newKeyPopup.SetActive (true);
		btnNewKeyPressed = false;
	}

	/// <summary>
	/// Closes one layer per call and returns false when a popup was closed; true means no popup was
	/// open.
	/// </summary>
	public bool Back () {
		if (errorPopup.activeSelf)
		{
			errorPopup.SetActive (false);
			return false;
		}

		if (newKeyPopup.activeSelf)
		{
			if (!btnNewKeyPressed)
				SwrveEvents.instance.SendEvent ("navigation.freecar.enter_key.cancel");
			SwrveEvents.instance.SendEvent ("navigation.freecar.enter_key.exit");
			// Reopening hides both popups and recomputes the car or cash view.
			Open ();
			return false;
		}

		if (!carOwned)
			GaragePane.instance.HideFreeCar ();

		return true;
	}
	
	public void  ShowCar (){
		car.SetActive(false);
		cash.SetActive(false);
		cashText.gameObject.SetActive (false);
		
		carOwned = false;
		GaragePane.instance.ShowFreeCar ();
	}

	public void ShowCash () {
		GaragePane.instance.HideFreeCar ();

		car.SetActive(false);
		cash.SetActive(true);
		cashText.gameObject.SetActive (true);

		cashText.text = "You alredy own the car, so we will give you ";
		cashText2.text = Global.NumbersDivider (GameParameters.instance.freeCarAlternativePrize);
		// cashText2 shows the prize through NumbersDivider, while this sentence uses the raw
		// number.
		howToGet.text = "Enter 3 keys that you can obtain from your\nfriend and get " + GameParameters.instance.freeCarAlternativePrize + " cash for free!";

		carOwned = true;
	}

	public void ShowErrorPopup () {
		errorPopup.SetActive (true);
	}

	// Animate rays on the free car pane
	IEnumerator RaysRotation () {
		// Waits one frame before the loop starts.
		yield return null;
		
		float angle = 0;
		while (gameObject.activeSelf) {
			yield return null;
			// angle drops by 6 degrees per second, and rays2 turns 1.5 times as fast in the other
			// direction; after 10 seconds rays is at -60 and rays2 at 90.
			angle -= Time.deltaTime * 6;
			rays.eulerAngles = new Vector3(0,0,angle);
			rays2.eulerAngles = new Vector3(0,0, -1.5f * angle);
		}
	}
}

/*
 * Runs the countdown on the continue screen. Each enable resets the time to continueTime, hides
 * the video-continue option when it is not allowed and moves the premium button into its place,
 * then starts StartCounting. The coroutine ticks in 0.1 s steps only while no popup, shop or
 * police-catch animation is up. When a blocking popup closes, it may offer the buy-continue popup
 * once if the player can afford it. At zero it acts as a press of skipButton, and StopTimer lets
 * other code halt the count.
 */
using UnityEngine;
using System.Collections;

public class ContinueTimer : MonoBehaviour 
{
	public GameButton skipButton;
	public TextMesh timeText; 
	public GameObject videoContinue;
	public GameObject premiumContinue;
	/// <summary>
	/// Turned off once the countdown actually starts ticking.
	/// </summary>
	public GameObject buttonsColldier;
	public int continueTime = 3;
	private float currentTime;
	private bool wasPaused;
	private bool buyPopupShowed;
	/// <summary>
	/// Any value of 0 or below disables the video option.
	/// </summary>
	private int videoLimit = 1;
	/// <summary>
	/// World-space y given to the premium button when the video button is hidden.
	/// </summary>
	private float premiumPositionY = -241.677f;

	void Awake()
	{
		// Replaces the inspector value with the global setting before OnEnable reads it, so the
		// first countdown uses it too.
		continueTime = GameParameters.instance.cotinueTime;
	}

	void OnEnable()
	{
		wasPaused = false;
		currentTime = System.Convert.ToSingle(continueTime);
		timeText.text = System.Convert.ToInt32(currentTime).ToString();
		CheckVideoContinue();
		StartCoroutine("StartCounting");
	}
	
	void OnDisable()
	{
		StopCoroutine("StartCounting");
	}

	void CheckVideoContinue()
	{
		if(!CheckVideoAvailable())
		{
			videoContinue.SetActive(false);
			premiumContinue.transform.position = new Vector3(premiumContinue.transform.position.x, premiumPositionY, premiumContinue.transform.position.z);
		}
	}

	bool CheckVideoAvailable()
	{
		bool videoSupported = true;

		// Video needs a loaded ad, a positive videoLimit, no continue already taken this run and
		// room under the daily limit.
		if(!InstantVideo.instance.hasAd||videoLimit<=0||GameController.instance.continueCounter>0||!Global.CheckVideoDailyLimit())
		{
			videoSupported = false;
		}

		// The stage itself must also allow a video continue, looked up in the table for the
		// current mode.
		if(Global.playModeType == Global.PlayModeType.bonus)
		{
			if( !DailyRaceData.instance.stage[System.Convert.ToInt32(Global.currentMode)].videoContinue)
			{
				videoSupported = false;
			}
		}
		else
		{
			if( !TracksData.instance.stage[System.Convert.ToInt32(Global.currentMode)].videoContinue)
			{
				videoSupported = false;
			}
		}

		return videoSupported;
	}

	IEnumerator StartCounting()
	{		
		while(currentTime > 0)
		{
			if(	!GamePopupsController.instance.popupOneButton.gameObject.activeSelf &&
				!GamePopupsController.instance.popupTwoButtons.gameObject.activeSelf &&
				!GameInterface.instance.shop.activeSelf &&
				!GamePopupsController.instance.popupNoCash.gameObject.activeSelf &&
				!wasPaused)
			{
				if(!GameController.instance.policeCatch.anim.activeSelf)
				{	
					if(buttonsColldier.activeSelf)
					{
						buttonsColldier.SetActive(false);
					}
					yield return new WaitForSeconds(0.1f);					
					currentTime -= 0.1f;
					// Rounds up, so 2.9 shows "3" and 0.05 shows "1"; the loop ends once
					// currentTime reaches 0 or less.
					timeText.text = Mathf.CeilToInt(currentTime).ToString();
				}
				else
				{
					// The police-catch animation freezes the count without counting as a pause.
					yield return new WaitForSeconds(0.1f);
				}
			}
			else if(!wasPaused)
			{
				// The first blocked pass only records the pause.
				wasPaused = true;
				yield return new WaitForSeconds(0.01f);
			}
			else if(!GamePopupsController.instance.popupOneButton.gameObject.activeSelf &&
				!GamePopupsController.instance.popupTwoButtons.gameObject.activeSelf &&
				!GameInterface.instance.shop.activeSelf &&
				!GamePopupsController.instance.popupNoCash.gameObject.activeSelf && 
				!GameController.instance.policeCatch.anim.activeSelf && wasPaused)
			{
				// This branch does not yield; the next pass takes the first branch, which does.
				wasPaused = false;

				// buyPopupShowed is never reset in OnEnable, so the offer appears at most once per
				// component. Showing it blocks the countdown again until it closes.
				if(!buyPopupShowed && CheckCash())
				{
					buyPopupShowed = true;
					GamePopupsController.instance.ShowBuyContinue();
				}				
			}
			else
			{
				yield return new WaitForSeconds(0.01f);
			}
		}
		// Running out of time behaves like pressing skip.
		skipButton.ClickAction();
	}

	public void StopTimer()
	{
		StopCoroutine("StartCounting");
		timeText.text = "0";
	}

	public bool CheckCash()
	{
		bool hasCash = false;

		if(Global.playModeType == Global.PlayModeType.bonus)
		{
			// Price grows with each continue taken, continuePrice + continueCounter ×
			// continuePriceAdd, e.g. 10 + 2 × 5 = 20.
			if(ShopManager.instance.GetPremium() >= (decimal)(DailyRaceData.instance.stage[System.Convert.ToInt32(Global.currentMode)].continuePrice+GameController.instance.continueCounter*DailyRaceData.instance.stage[System.Convert.ToInt32(Global.currentMode)].continuePriceAdd))
			{
				hasCash = true;
			}
			else
			{
				hasCash = false;
			}
		}
		else
		{
			if(ShopManager.instance.GetPremium() >= (decimal)(TracksData.instance.stage[System.Convert.ToInt32(Global.currentMode)].continuePrice+GameController.instance.continueCounter*TracksData.instance.stage[System.Convert.ToInt32(Global.currentMode)].continuePriceAdd))
			{
				hasCash = true;
			}
			else
			{
				hasCash = false;
			}
		}

		return hasCash;
	}
}

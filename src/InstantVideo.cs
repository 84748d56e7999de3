/*
 * Slides a rewarded-video promo into view only while three flags hold together: showing is
 * allowed, an ad is available and a connection exists. Each setter updates its flag and calls
 * Refresh to re-check them. Show fills either the premium or the soft plate for the current tier
 * and tweens to an anchor offset from the start position, and Hide returns it there. PlayVideo
 * hides the promo, blocks showing and starts the ad. The static HandleShowResult then hands the
 * reward to GameController during gameplay, or credits it from the menu and re-rolls premium
 * versus soft at 50/50.
 */
using UnityEngine;
using System;
using MoPubLib;
using MIVEFEN.ExtendedInput.Navigation;

public class InstantVideo : MonoBehaviour {
	public static InstantVideo instance;

	public float xMoveOffset;
	public float yMoveOffset;
	public bool shown;
	public bool isMoving;

	GameObject targetAnchor;
	public float prizeValue = 1;
	Vector3 initPos;

	public bool canShow;
	public bool hasAd;
	public bool connectionAvailable;

	bool isVisible;

	public GameObject plate;
	public GameObject premiumPlate;
	public TextMesh prize;
	public TextMesh premiumPrize;
	
	public bool isPremium;
	
	public bool gameplay;

	public ButtonNew button;
	public Camera cam;

	void Awake() {
		instance = this;
		// Keeps the parent alive across scene loads so the static instance survives; the anchor
		// created next is parented under it too.
		DontDestroyOnLoad(transform.parent.gameObject);
		initPos = transform.localPosition;
		targetAnchor = new GameObject("TargetAnchor");
		targetAnchor.transform.parent = transform.parent.transform;
		// Show moves to this point, the start position shifted by the two offsets, and Hide moves
		// back to initPos.
		targetAnchor.transform.localPosition = new Vector3(transform.localPosition.x + xMoveOffset, transform.localPosition.y + yMoveOffset, transform.localPosition.z);

		// Starts hidden with its camera off until a caller allows showing.
		SetCanShow(false);
		
		if(UnityEngine.Random.Range(0,100) < 50) {
		    isPremium = true;
		} else {
		    isPremium = false;
		}
		
		
		connectionAvailable = AdManager.IsConnected();
	}

	public void ConnectionStateChanged(bool connectionAvailable) {
		this.connectionAvailable = connectionAvailable;
		Refresh();
	}

	public void SetCanShow(bool canShow) {
		if (!canShow) {
			// Cancels any pending call of that name so it cannot fire after showing is disallowed.
			CancelInvoke("CheckStateAfterClose");
		}
		
		this.canShow = canShow;
		cam.gameObject.SetActive(canShow);
		Refresh();
	}

	public void SetHasAd(bool hasAd) {
		this.hasAd = hasAd;
		Refresh();
	}

	/// <summary>
	/// Acts only on transitions: it shows when all three flags hold and the promo is not yet
	/// visible, and hides instantly when any flag fails while it is visible.
	/// </summary>
	public void Refresh() {
		if (canShow && hasAd && connectionAvailable) {
			if (!isVisible) {
				Show();
			}
		} else {
			if (isVisible) {
				Hide(true);
			}
		}
	}

	public void SetGameplay(bool isGameplay) {
		gameplay = isGameplay;
	}

	public void Show() {
        if(isPremium) {
            plate.SetActive(false);
            premiumPlate.SetActive(true);
            // Tier is 1-based, so tier 1 reads index 0 of the parameter arrays.
            premiumPrize.text = Mathf.CeilToInt(GameParameters.instance.premiumVideo[Global.GetCurrentTier() - 1]).ToString();
        } else {
            plate.SetActive(true);
            premiumPlate.SetActive(false);
            prize.text = GetRewardValue(GameParameters.instance.softVideo[Global.GetCurrentTier() - 1]).ToString(); 
        }


		isVisible = true;
		iTween.Stop(gameObject);
		// The slide-in is given zero duration, and on completion it calls SetVisibleState(true),
		// which enables navigation and starts the shines.
		iTween.MoveTo(gameObject, iTween.Hash("position", targetAnchor.transform.localPosition, "islocal", true, "time", 0f, 
			"easetype", iTween.EaseType.easeOutBack, "oncompletetarget", gameObject, "oncomplete", "SetVisibleState", "oncompleteparams", true));
		isMoving = true;
	}

	void SetVisibleState(bool state) {
		shown = state;
		isMoving = false;
		button.SetActiveForNavigation(state);
		if (shown) {
			ShineAdColony[] shines = GetComponentsInChildren<ShineAdColony>();
			for (int i = 0; i < shines.Length; i++) {
				if (!shines[i].started) {
					shines[i].StartShining();
				}
			}
		}
	}

	/// <summary>
	/// isVisible clears at once, while shown changes only in the tween callback; the instant path
	/// skips that callback and deregisters navigation directly.
	/// </summary>
	public void Hide(bool instant) {
		iTween.Stop(gameObject);
		isVisible = false;
		if (!instant) {
			iTween.Stop(gameObject);
			iTween.MoveTo(gameObject, iTween.Hash("position", initPos, "islocal", true, "time", 1f, 
				"easetype", iTween.EaseType.easeInBack, "oncompletetarget", gameObject, "oncomplete", "SetVisibleState", "oncompleteparams", false));
			isMoving = true;
		} else {
			gameObject.transform.localPosition = initPos;
			button.SetActiveForNavigation(false);
		}
	}

	public void PlayVideo() {
		// Hides first and blocks reshowing until CanShowPromo or SetCanShow enables it again.
		Hide(true);
		SetCanShow(false);

		if ((MenuController2.instance != null)) {
		    if(instance.isPremium) {
			SwrveEvents.instance.SendEvent("navigation.video_slider.tap", "currency", "premium");
	        } else {
			    SwrveEvents.instance.SendEvent("navigation.video_slider.tap", "currency", "soft");
	        }
		}

		AdManager.ShowRewardedVideo();
	}

	public static void CanShowPromo(bool canShow) {
		if (instance) {
			instance.SetCanShow(canShow);
		}
	}

	/// <summary>
	/// Does nothing on a failed result except clear the gameplay flag, which is cleared on every
	/// path.
	/// </summary>
	public static void HandleShowResult(bool result) {
		if (result) {
			if (GameController.instance != null) {
				GameController.instance.VideoWatched();
			} else {
			    if(instance.isPremium) {
		            ShopManager.instance.CreditPremiumBalance(Mathf.CeilToInt(GameParameters.instance.premiumVideo[Global.GetCurrentTier() - 1]));
			        MenuController2.instance.ShowVideoPopup(true, Mathf.CeilToInt(GameParameters.instance.premiumVideo[Global.GetCurrentTier() - 1]));

                    SwrveEvents.instance.SendEvent("navigation.video_slider.watched", "currency", "premium"); 
                    SwrveEvents.instance.SendItemVirtual("Slider_Pack_Premium(" + Global.GetCurrentTier() + ")", "video", 1, 1);
                } else {
				    ShopManager.instance.CreditBalance((decimal)InstantVideo.GetRewardValue(GameParameters.instance.softVideo[Global.GetCurrentTier() - 1]));
			        MenuController2.instance.ShowVideoPopup(false, InstantVideo.GetRewardValue(GameParameters.instance.softVideo[Global.GetCurrentTier() - 1]));

                    SwrveEvents.instance.SendEvent("navigation.video_slider.watched", "currency", "soft"); 
                    SwrveEvents.instance.SendItemVirtual("Slider_Pack_Soft(" + Global.GetCurrentTier() + ")", "video", 1, 1);
                }
                
		        // Picks the reward type for the next showing; this happens only on the menu path.
		        if(UnityEngine.Random.Range(0,100) < 50) {
		            instance.isPremium = true;
		        } else {
		            instance.isPremium = false;
		        }
		        
				UserProperties.instance.SendUserProperties("monetization_soft_balance", PrefsManager.prefsContainer.moneyBalance);
				UserProperties.instance.SendUserProperties("monetization_hard_balance", PrefsManager.prefsContainer.premiumBalance);
				if (GaragePane.instance != null) GaragePane.instance.CanAffordNextCar();
			}
		}

		instance.SetGameplay(false);
	}

	/// <summary>
	/// Values above 100 are rounded up so that only the two leading digits remain. For 1234.5, the
	/// length of 1234 is 4, so the multiplier is 100, 12.345 rounds up to 13, and the result is
	/// 1300. For 150, the multiplier is 10 and the result is 150. Values of 100 or less are simply
	/// rounded up, so 42.1 gives 43.
	/// </summary>
	public static int GetRewardValue(float value) {
		int wholeValue = (int)value;
		int valueLength = wholeValue.ToString().Length;
		int multiplier = 1;
		int result = 0;

		if (value > 100) {
			for (int i = 0; i < valueLength - 2; i++) {
				multiplier *= 10;
			}
			value /= multiplier;
			result = Mathf.CeilToInt(value);
			result *= multiplier;
		} else {
			result = Mathf.CeilToInt(value);
		}

		return result;
	}
}

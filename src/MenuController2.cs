/*
 * Runs the menu scene's navigation: it tracks which full-screen pane is open, stacks overlays
 * (shop, profile, stage info, popups) above it, and resolves Back by closing the topmost layer
 * first. Start resets per-session star data and waits for the loader, and LateStart then picks the
 * first pane: the first-run screen, the daily reward, the garage or the map. Popups are generic:
 * the Show*Popup methods fill in texts and store callbacks in delegate fields, which the private
 * button handlers call later. Purchase and cancel paths also send analytics events through
 * SwrveEvents, with premium amounts capped at 199 and balance-to-price ratios capped at 49.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using MIVEFEN.ExtendedInput;
using MIVEFEN.ExtendedInput.Navigation;
using MIVEFEN.Rater.Example;
using MIVEFEN.Rater.Standard;
using UnityEngine;

/// <summary>
/// Scene-level singleton. The static instance is set in Start and cleared in OnDestroy, so it is
/// null before Start has run and after the object is destroyed.
/// </summary>
public class MenuController2 : MonoBehaviour
{
	/// <summary>
	/// Signature shared by every popup button callback and by the buy-confirm action stored below.
	/// </summary>
	public delegate void EmptyDelegate();

	/// <summary>
	/// The full-screen panes the controller switches between. The value none is the start value of
	/// currentPane and also marks lastPane as "nothing to return to".
	/// </summary>
	public enum Pane
	{
		firstScreen,
		dailyReward,
		mainMap,
		achievements,
		garage,
		customize,
		options,
		freeCar,
		levelUp,
		none
	}

	/// <summary>
	/// Car index handed to GaragePane.Open by ShowGarageFromBelt, which then puts it back to -1. So
	/// -1 is the resting value, and it is also the value passed everywhere else the garage is
	/// opened.
	/// </summary>
	[HideInInspector]
	public int recommendetCar = -1;

	public static MenuController2 instance;

	public GameObject upperBelt;

	public GameObject shop;

	public GameObject profile;

	public GameObject stageInfo;

	public GameObject bossStageInfo;

	public GameObject tempCamera;

	public BuyPopupController popupBuy;

	public BuyPopupController popupBuy2;

	public TwoButtonsPopupController popupTwoButtons;

	public OneButtonPopupController popupOneButton;

	public NoCashPopup popupNoCash;

	public SpriteRenderer avatar;

	public GameObject freeCar;

	public GameObject levelUp;

	public Sprite[] playerAvatar;

	public Sprite[] playerSmallAvatar;

	public Sprite[] bossAvatar;

	public Sprite[] bossSmallAvatar;

	/// <summary>
	/// The pane the player is on now. Back, RefreshUpperBelt and the analytics branches all key off
	/// this value, so every method that opens a pane must set it.
	/// </summary>
	private Pane currentPane = Pane.none;

	/// <summary>
	/// Set only when the garage is opened from the belt over another pane. While it is not none,
	/// Back returns to that pane through BackToPane instead of going back to the map.
	/// </summary>
	private Pane lastPane = Pane.none;

	/// <summary>
	/// Callback for the confirm button of either buy popup. Each ShowBuyPopup call overwrites it.
	/// </summary>
	private EmptyDelegate buyConfirmAction;

	private EmptyDelegate twoButtonsLeftAction;

	private EmptyDelegate twoButtonsRightAction;

	private EmptyDelegate oneButtonAction;

	private EmptyDelegate noCashButtonsLeftAction;

	private EmptyDelegate noCashButtonsRightAction;

	/// <summary>
	/// Premium amount carried from a "can't afford" prompt to its follow-up actions.
	/// ShowNoMoneyPopup sets it to the Gold needed, and ShowNoPremiumPopup sets it to the
	/// shortfall. The purchase, cancel and shop events read it later.
	/// </summary>
	public int transferValue;

	/// <summary>
	/// Filled by CheckDaily from the saved daily-reward string.
	/// </summary>
	private DateTime lastRewardDate;

	/// <summary>
	/// These two flags record which two-button popup is showing. Closing the popup then sends the
	/// matching cancel event and clears the flag.
	/// </summary>
	private bool noCarPopupActive;

	private bool quitPopupActive;

	/// <summary>
	/// Price of the item behind the current buy or no-cash popup. The cancel and confirm events
	/// divide a balance by it to get their ratios.
	/// </summary>
	private int swrvePrice;

	/// <summary>
	/// True when swrvePrice is in premium currency. The no-cash cancel path reads it to choose
	/// between the premium and soft ratio events.
	/// </summary>
	private bool swrveIsPremium;

	private void Start()
	{
		// Assigned before anything else, because LateStart and SetAvatar read their sprites
		// through instance, not through this.
		instance = this;
		global::Global.starsCollected = 0;
		// Clears the per-session star count, and the star and unlocked-track entries. Both arrays
		// are indexed over the length of stars, so tracksUnlocked is assumed to be at least that
		// long.
		for (int i = 0; i < global::Global.stars.Length; i++)
		{
			global::Global.stars[i] = 0;
			global::Global.tracksUnlocked[i] = 0;
		}
		// Started by name, which lets Unity look up the WaitForLoader coroutine. LateStart then
		// runs 3.01 seconds after the loader reports it is done.
		StartCoroutine("WaitForLoader");
		global::Global.tutorial = false;
		// Counts returns to the menu. Once the count equals GameParameters.checkNewContent, it is
		// reset and a new-content check runs. With checkNewContent 5, every fifth visit triggers
		// it.
		global::Global.backToMenuCounter++;
		if (global::Global.backToMenuCounter == GameParameters.instance.checkNewContent)
		{
			global::Global.backToMenuCounter = 0;
			SwrveController.instance.CheckNewContent();
		}
		NavigationManager.Create();
	}

	private void OnDestroy()
	{
		if ((bool)SoundManager.instance)
		{
			SoundManager.instance.StopMenuMusic();
		}
		// Clears the singleton first, then destroys the physics components, the GameObject and
		// this component.
		instance = null;
		UnityEngine.Object.Destroy(base.gameObject.GetComponent<Rigidbody>());
		UnityEngine.Object.Destroy(base.gameObject.GetComponent<Collider>());
		UnityEngine.Object.Destroy(base.gameObject);
		UnityEngine.Object.Destroy(this);
	}

	/// <summary>
	/// Polls once per frame until Global.loaderDone becomes true, then schedules LateStart.
	/// </summary>
	private IEnumerator WaitForLoader()
	{
		while (!global::Global.loaderDone)
		{
			yield return null;
		}
		Invoke("LateStart", 3.01f);
	}

	/// <summary>
	/// Three outcomes: with no network, a popup is shown; if the player is signed out, sign-in
	/// starts and the leaderboard is not opened on this call; otherwise an event is sent and the
	/// leaderboards open.
	/// </summary>
	public void ShowLeaderboards()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			ShowNoInternet();
		}
		else if (!PlayGameServices.isSignedIn())
		{
			PlayGameServices.authenticate();
		}
		else
		{
			SwrveEvents.instance.SendEvent("navigation.leaderboards.enter");
			PlayGameServices.showLeaderboards();
		}
	}

	/// <summary>
	/// Applies the chosen player avatar to the belt avatar and to the avatar sprite of every track
	/// on the main map. The avatar index in prefs must be within playerAvatar.
	/// </summary>
	public void SetAvatar()
	{
		avatar.sprite = instance.playerAvatar[PrefsManager.prefsContainer.avatar];
		for (int i = 0; i < MainMap.instance.track.Length; i++)
		{
			MainMap.instance.track[i].avatarSprite.sprite = instance.playerAvatar[PrefsManager.prefsContainer.avatar];
		}
	}

	/// <summary>
	/// Runs once after the loader delay. It removes the temporary camera, then opens exactly one
	/// starting pane and records it in currentPane.
	/// </summary>
	private void LateStart()
	{
		UnityEngine.Object.Destroy(tempCamera);
		avatar.sprite = instance.playerAvatar[PrefsManager.prefsContainer.avatar];
		// The screenInchCheck flag is set so the screen size property is sent only once per
		// install.
		if (PlayerPrefs.GetInt("screenInchCheck") == 0)
		{
			PlayerPrefs.SetInt("screenInchCheck", 1);
			UserProperties.instance.SendUserProperties("screen_size", Device.GetScreenInchSize().ToString());
		}
		// When start is 0 the game is on its first run. The player gets the starting soft and hard
		// balances, and the first screen opens. BackFromFirstScreen later sets start to 1.
		if (PrefsManager.prefsContainer.start == 0)
		{
			ShopManager.instance.CreditBalance(GameParameters.instance.softStartAmount);
			ShopManager.instance.CreditPremiumBalance(GameParameters.instance.hardStartAmount);
			currentPane = Pane.firstScreen;
			FirstScreen.instance.Open();
		}
		else if (CheckDaily())
		{
			DailyRewardPane.instance.Open();
			currentPane = Pane.dailyReward;
		}
		else
		{
			SoundManager.instance.PlayMenuMusic();
			// Back from a race's result window by "garage" (GameInterface.OpenGarage): the garage, not the map.
			if (global::Global.garageFirst)
			{
				global::Global.garageFirst = false;
				GaragePane.instance.Open(-1);
				currentPane = Pane.garage;
			}
			else
			{
				ShowMainMap();
			}
			// A pending level-up shows on top of the opened pane. It appears only if the levelUp
			// pref is 1 and the player level differs from the level last recorded.
			if (PrefsManager.prefsContainer.levelUp == 1 && global::Global.playerLevel != PlayerLevelController.instance.lastLvl)
			{
				ShowLevelUp();
			}
			if ((bool)GaragePane.instance)
			{
				GaragePane.instance.CanAffordNextCar();
			}
		}
		// The sessionStart flag makes the selected_car property and the popular-car check run once
		// per session, then it is put back to 0.
		if (PlayerPrefs.GetInt("sessionStart") == 1)
		{
			PlayerPrefs.SetInt("sessionStart", 0);
			UserProperties.instance.SendUserProperties("selected_car", CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId);
			GaragePane.instance.CheckPopularCarPropertie();
		}
		// Both balances are reported on every menu start, whichever pane opened.
		UserProperties.instance.SendUserProperties("monetization_soft_balance", PrefsManager.prefsContainer.moneyBalance);
		UserProperties.instance.SendUserProperties("monetization_hard_balance", PrefsManager.prefsContainer.premiumBalance);
	}

	/// <summary>
	/// Closes exactly one layer per call, in a fixed priority order: rater window, the three
	/// generic popups, the two buy popups, shop, profile, stage info, boss stage info, and finally
	/// the pane itself. Moving a branch changes which layer a Back press closes when several are
	/// open at once.
	/// </summary>
	public void Back()
	{
		if (Rater.instance.raterWindow.activeSelf)
		{
			RaterPopup.instance.Later();
		}
		else if (popupTwoButtons.gameObject.activeSelf)
		{
			CloseTwoButtonPopup();
		}
		else if (popupOneButton.gameObject.activeSelf)
		{
			CloseOneButtonPopup();
		}
		else if (popupNoCash.gameObject.activeSelf)
		{
			CloseNoCashPopup();
		}
		else if (popupBuy.gameObject.activeSelf)
		{
			popupBuy.gameObject.SetActive(false);
		}
		else if (popupBuy2.gameObject.activeSelf)
		{
			popupBuy2.gameObject.SetActive(false);
		}
		else if (shop.activeSelf)
		{
			shop.SetActive(false);
			// Promo videos are allowed again only when closing the shop leaves the bare map, with
			// no stage info panel still showing.
			if (currentPane == Pane.mainMap && !stageInfo.activeSelf && !bossStageInfo.activeSelf)
			{
				InstantVideo.CanShowPromo(true);
			}
			RefreshUpperBelt();
		}
		else if (profile.activeSelf)
		{
			profile.SetActive(false);
			RefreshUpperBelt();
		}
		else if (stageInfo.activeSelf)
		{
			stageInfo.SetActive(false);
			InstantVideo.CanShowPromo(true);
			RefreshUpperBelt();
		}
		else if (bossStageInfo.activeSelf)
		{
			bossStageInfo.SetActive(false);
			InstantVideo.CanShowPromo(true);
			RefreshUpperBelt();
		}
		else if (lastPane != Pane.none)
		{
			BackToPane();
		}
		else
		{
			BackFromPane();
		}
	}

	/// <summary>
	/// Calls Back repeatedly, each call closing the topmost layer, until currentPane becomes
	/// mainMap.
	/// </summary>
	public void BackToMainMap()
	{
		while (currentPane != Pane.mainMap)
		{
			Back();
		}
	}

	/// <summary>
	/// Ends the first-run flow. Saving start = 1 makes later launches skip the first screen. The
	/// avatar index is reported starting from 1.
	/// </summary>
	public void BackFromFirstScreen()
	{
		UserProperties.instance.SendUserProperties("chosen_avatar", PrefsManager.prefsContainer.avatar + 1);
		PrefsManager.prefsContainer.start = 1;
		PrefsManager.instance.SavePrefs();
		FirstScreen.instance.Close();
		SoundManager.instance.PlayMenuMusic();
		ShowMainMap();
		if (PrefsManager.prefsContainer.levelUp == 1 && global::Global.playerLevel != PlayerLevelController.instance.lastLvl)
		{
			ShowLevelUp();
		}
		FirstScreen.instance.Close();
	}

	/// <summary>
	/// Handles Back when no overlay is open and there is no pane to return to. Panes with their own
	/// inner navigation (daily reward, garage, options, free car) leave the pane only when their
	/// CanClose or Back call returns true. On the first screen, Back does nothing.
	/// </summary>
	private void BackFromPane()
	{
		switch (currentPane)
		{
		case Pane.firstScreen:
			break;
		case Pane.dailyReward:
			if (DailyRewardPane.instance.CanClose())
			{
				DailyRewardPane.instance.Close();
				currentPane = Pane.mainMap;
				MainMap.instance.Open();
				SoundManager.instance.PlayMenuMusic();
			}
			break;
		// On the map, Back does not leave. It asks for confirmation with a quit popup whose left
		// button quits and whose right button cancels.
		case Pane.mainMap:
			InstantVideo.CanShowPromo(false);
			ShowTwoButtonsPopup("QUIT", "Are you sure you want to quit?", "QUIT", "CANCEL", CloseApp, CloseTwoButtonPopup);
			SwrveEvents.instance.SendEvent("navigation.pop_up_exit");
			quitPopupActive = true;
			break;
		case Pane.achievements:
			AchievementsPane.instance.Close();
			MainMap.instance.Open();
			currentPane = Pane.mainMap;
			break;
		case Pane.garage:
			if (GaragePane.instance.Back())
			{
				GaragePane.instance.Close();
				MainMap.instance.Open();
				currentPane = Pane.mainMap;
			}
			break;
		case Pane.customize:
			GaragePane.instance.Close();
			MainMap.instance.Open();
			currentPane = Pane.mainMap;
			break;
		case Pane.options:
			if (OptionsPane.instance.Back())
			{
				OptionsPane.instance.Close();
				MainMap.instance.Open();
				currentPane = Pane.mainMap;
			}
			break;
		case Pane.freeCar:
			if (FreeCarPane.instance.Back())
			{
				FreeCarPane.instance.Close();
				MainMap.instance.Open();
				currentPane = Pane.mainMap;
			}
			break;
		// The level-up panel is an overlay above the map, so closing it only returns currentPane
		// to mainMap without reopening the map.
		case Pane.levelUp:
			levelUp.SetActive(false);
			InstantVideo.CanShowPromo(true);
			currentPane = Pane.mainMap;
			break;
		}
	}

	/// <summary>
	/// Returns to the pane saved in lastPane. If ClosePane refuses, the method returns early and
	/// keeps lastPane, so the next Back tries again.
	/// </summary>
	private void BackToPane()
	{
		if (!ClosePane())
		{
			return;
		}
		switch (lastPane)
		{
		case Pane.firstScreen:
			FirstScreen.instance.Open();
			currentPane = Pane.firstScreen;
			break;
		case Pane.dailyReward:
			DailyRewardPane.instance.Open();
			currentPane = Pane.dailyReward;
			break;
		case Pane.mainMap:
			MainMap.instance.Open();
			currentPane = Pane.mainMap;
			break;
		case Pane.achievements:
			AchievementsPane.instance.Open();
			currentPane = Pane.achievements;
			break;
		case Pane.garage:
			GaragePane.instance.Open(-1);
			currentPane = Pane.garage;
			break;
		case Pane.customize:
			GaragePane.instance.Open(-1);
			currentPane = Pane.customize;
			break;
		case Pane.options:
			OptionsPane.instance.Open();
			currentPane = Pane.options;
			break;
		case Pane.freeCar:
			FreeCarPane.instance.Open();
			currentPane = Pane.freeCar;
			break;
		}
		// Cleared after the return, so later Back presses go through BackFromPane.
		lastPane = Pane.none;
	}

	/// <summary>
	/// Closes the current pane without opening another one, and reports whether it closed. It
	/// returns false only when the daily reward, garage, options or free car pane refuses.
	/// </summary>
	private bool ClosePane()
	{
		// Only one of shop or profile is closed here, the shop taking precedence.
		if (shop.activeSelf)
		{
			shop.SetActive(false);
		}
		else if (profile.activeSelf)
		{
			profile.SetActive(false);
		}
		switch (currentPane)
		{
		case Pane.firstScreen:
			FirstScreen.instance.Close();
			return true;
		case Pane.dailyReward:
			if (DailyRewardPane.instance.CanClose())
			{
				DailyRewardPane.instance.Close();
				return true;
			}
			return false;
		case Pane.mainMap:
			MainMap.instance.Close();
			return true;
		case Pane.achievements:
			AchievementsPane.instance.Close();
			return true;
		case Pane.garage:
			if (GaragePane.instance.Back())
			{
				GaragePane.instance.Close();
				return true;
			}
			return false;
		case Pane.customize:
			GaragePane.instance.Close();
			return true;
		case Pane.options:
			if (OptionsPane.instance.Back())
			{
				OptionsPane.instance.Close();
				return true;
			}
			return false;
		case Pane.freeCar:
			if (FreeCarPane.instance.Back())
			{
				FreeCarPane.instance.Close();
				return true;
			}
			return false;
		default:
			return true;
		}
	}

	/// <summary>
	/// Sets the upper belt for the current pane. It shows the options button only on the bare map
	/// and on the options pane, and a back button elsewhere. Levels up and none leave the belt as
	/// it is.
	/// </summary>
	private void RefreshUpperBelt()
	{
		switch (currentPane)
		{
		case Pane.firstScreen:
			HideUpperBelt();
			break;
		case Pane.dailyReward:
			HideUpperBelt();
			break;
		case Pane.mainMap:
			if (stageInfo.activeSelf)
			{
				ShowUpperBelt(false);
			}
			else if (bossStageInfo.activeSelf)
			{
				ShowUpperBelt(false);
			}
			else if (shop.activeSelf)
			{
				ShowUpperBelt(false);
			}
			else
			{
				ShowUpperBelt(true);
			}
			break;
		case Pane.achievements:
			ShowUpperBelt(false);
			break;
		case Pane.garage:
			ShowUpperBelt(false);
			break;
		case Pane.customize:
			ShowUpperBelt(false);
			break;
		case Pane.options:
			ShowUpperBelt(true);
			break;
		case Pane.freeCar:
			ShowUpperBelt(false);
			break;
		}
	}

	public void CloseApp()
	{
		SwrveEvents.instance.SendEvent("navigation.pop_up_exit.exit");
		Application.Quit();
	}

	/// <summary>
	/// Shows the level-up panel over whatever is open and makes levelUp the current pane, so the
	/// next Back closes it.
	/// </summary>
	public void ShowLevelUp()
	{
		levelUp.SetActive(true);
		currentPane = Pane.levelUp;
	}

	public void ShowMainMap()
	{
		MainMap.instance.Open();
		currentPane = Pane.mainMap;
	}

	/// <summary>
	/// Makes the belt visible. When optionsBtn is true its button shows options; when false, back.
	/// </summary>
	public void ShowUpperBelt(bool optionsBtn)
	{
		upperBelt.SetActive(true);
		if (optionsBtn)
		{
			UpperBelt.instance.SetOptionsBtn();
		}
		else
		{
			UpperBelt.instance.SetBackBtn();
		}
	}

	public void HideUpperBelt()
	{
		upperBelt.SetActive(false);
	}

	public void ShowAchievements()
	{
		MainMap.instance.Close();
		AchievementsPane.instance.Open();
		currentPane = Pane.achievements;
	}

	public void ShowCustomize()
	{
		MainMap.instance.Close();
		GaragePane.instance.OpenCustomize();
		currentPane = Pane.customize;
	}

	/// <summary>
	/// If the rater dialog is shown instead, the garage does not open on this call. Promo videos
	/// are turned off, and the rater's backWindow is set to 2.
	/// </summary>
	public void ShowGarage()
	{
		if (StandardRaterBase<RaterController>.Instance.Show("show_apprater_2"))
		{
			InstantVideo.instance.SetCanShow(canShow: false);
			Rater.instance.backWindow = 2;
		}
		else
		{
			MainMap.instance.Close();
			GaragePane.instance.Open(-1);
			currentPane = Pane.garage;
		}
	}

	/// <summary>
	/// Opens the garage from any context. It first closes a no-car popup (sending its garage event)
	/// and any stage info panel. It saves the current pane in lastPane so Back can return there. If
	/// the garage or customize pane is already open, nothing more happens.
	/// </summary>
	public void ShowGarageFromBelt()
	{
		if (popupTwoButtons.gameObject.activeSelf)
		{
			CloseTwoButtonPopup();
			SwrveEvents.instance.SendEvent("navigation.normal_race.pre_race_popup.dont_own_car.garage");
			noCarPopupActive = false;
		}
		if (stageInfo.activeSelf)
		{
			stageInfo.SetActive(false);
			InstantVideo.CanShowPromo(true);
		}
		if (bossStageInfo.activeSelf)
		{
			bossStageInfo.SetActive(false);
			InstantVideo.CanShowPromo(true);
		}
		if (currentPane != Pane.garage && currentPane != Pane.customize)
		{
			lastPane = currentPane;
			ClosePane();
			GaragePane.instance.Open(recommendetCar);
			recommendetCar = -1;
			currentPane = Pane.garage;
		}
	}

	/// <summary>
	/// The shop opens unless a garage tutorial blocks it. It opens when GarageTutorial exists and
	/// neither tutorial is running, when on the garage with no garage tutorial, when on customize
	/// with no customize tutorial, or when on any pane other than garage and customize.
	/// </summary>
	public void ShowShop()
	{
		if (((bool)GarageTutorial.instance && !GarageTutorial.instance.isGarageTutorial && !GarageTutorial.instance.isCustomizeTutorial) || (currentPane == Pane.garage && !GarageTutorial.instance.isGarageTutorial) || (currentPane == Pane.customize && !GarageTutorial.instance.isCustomizeTutorial) || (currentPane != Pane.garage && currentPane != Pane.customize))
		{
			// The shop trigger is recorded only if nothing has set one yet. So a trigger set by an
			// earlier caller is kept.
			if (currentPane == Pane.mainMap && global::Global.shopTrigger == string.Empty)
			{
				global::Global.shopTrigger = "topBarMap";
			}
			else if (currentPane == Pane.garage && !GaragePane.instance.customize.activeSelf && global::Global.shopTrigger == string.Empty)
			{
				global::Global.shopTrigger = "topBarGarage";
			}
			else if (currentPane == Pane.customize && global::Global.shopTrigger == string.Empty)
			{
				global::Global.shopTrigger = "topBarCustomize";
			}
			if (currentPane == Pane.garage && !GaragePane.instance.customize.activeSelf)
			{
				// The missing-premium value in the event is capped: 350 is sent as 199, and 120 as
				// 120.
				if (transferValue > 199)
				{
					SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.go_to_shop", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", 199.ToString());
				}
				else
				{
					SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.go_to_shop", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", transferValue.ToString());
				}
			}
			if (profile.activeSelf)
			{
				profile.SetActive(false);
			}
			if (popupTwoButtons.gameObject.activeSelf)
			{
				CloseTwoButtonPopup();
			}
			// A shop that is already open is closed and reopened below, with the trigger set to
			// topBarShop. When the no-cash popup is open, it is closed first along with the shop.
			if (shop.activeSelf && !popupNoCash.gameObject.activeSelf)
			{
				shop.SetActive(false);
				global::Global.shopTrigger = "topBarShop";
			}
			if (popupNoCash.gameObject.activeSelf)
			{
				popupNoCash.gameObject.SetActive(false);
				if (shop.activeSelf)
				{
					shop.SetActive(false);
				}
			}
			// Promo videos stay off while the shop is open, and the belt switches to its back
			// button.
			InstantVideo.CanShowPromo(false);
			shop.SetActive(true);
			ShowUpperBelt(false);
		}
	}

	public void ShowProfile()
	{
		if (shop.activeSelf)
		{
			shop.SetActive(false);
		}
		profile.SetActive(true);
		ShowUpperBelt(false);
	}

	public void ShowStageInfo()
	{
		InstantVideo.CanShowPromo(false);
		stageInfo.SetActive(true);
	}

	public void ShowBossStageInfo()
	{
		InstantVideo.CanShowPromo(false);
		bossStageInfo.SetActive(true);
	}

	public void ShowOptions()
	{
		MainMap.instance.Close();
		OptionsPane.instance.Open();
		currentPane = Pane.options;
	}

	public void ShowFreeCar()
	{
		MainMap.instance.Close();
		FreeCarPane.instance.Open();
		currentPane = Pane.freeCar;
	}

	/// <summary>
	/// Returns true when the daily reward pane should open. It never opens in the first session. A
	/// stored day exactly one before today keeps the streak, for example day 120 then 121, or day
	/// 365 or 366 then day 1. An empty saved value also opens the pane. Any other day difference
	/// resets dailyDay to 0 and still opens the pane. The same day returns false. Only DayOfYear is
	/// compared.
	/// </summary>
	private bool CheckDaily()
	{
		bool result = false;
		string dailyReward = PrefsManager.prefsContainer.dailyReward;
		// On a failed parse lastRewardDate keeps its default value, whose DayOfYear is 1. The
		// result then rests on the dailyReward == string.Empty check and the day comparison below.
		DateTime.TryParse(dailyReward, out lastRewardDate);
		if ((lastRewardDate.DayOfYear + 1 == DateTime.Now.DayOfYear || (lastRewardDate.DayOfYear == 365 && DateTime.Now.DayOfYear == 1) || (lastRewardDate.DayOfYear == 366 && DateTime.Now.DayOfYear == 1) || dailyReward == string.Empty) && !global::Global.firstSession)
		{
			result = true;
		}
		else if (lastRewardDate.DayOfYear != DateTime.Now.DayOfYear && !global::Global.firstSession)
		{
			// A gap of more than one day restarts the reward sequence from day 0 and saves it
			// right away.
			PrefsManager.prefsContainer.dailyDay = 0;
			PrefsManager.instance.SavePrefs();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// The back key acts only while ButtonController allows button input.
	/// </summary>
	private void Update()
	{
		if (GameInput.IsKeyDown(GameKey.Back) && ButtonController.instance.btnEnabled)
		{
			Back();
		}
	}

	/// <summary>
	/// Asks the player to pick a car for the given tier. The right button goes through
	/// ShowGarageFromBelt, which closes this popup and clears noCarPopupActive.
	/// </summary>
	public void ShowNoCarPopup(int tier)
	{
		SwrveEvents.instance.SendEvent("navigation.normal_race.pre_race_popup.dont_own_car.enter");
		noCarPopupActive = true;
		InstantVideo.CanShowPromo(false);
		string text = "You need a car for Tier " + tier + ". Go to garage and pick it!";
		ShowTwoButtonsPopup("CHANGE CAR", text, "CANCEL", "GO TO GARAGE", CloseTwoButtonPopup, ShowGarageFromBelt);
	}

	/// <summary>
	/// Offers to convert Gold to cash for a shortfall of value cash. The Gold needed is rounded up.
	/// With value 250 and premiumToSoft 100, 2.5 becomes 3, and the text offers 300 cash for 3
	/// Gold.
	/// </summary>
	public void ShowNoMoneyPopup(int value, int price)
	{
		swrvePrice = price;
		// The float division followed by CeilToInt is what rounds any fraction of a Gold up, not
		// down.
		transferValue = Mathf.CeilToInt((float)value / Convert.ToSingle(GameParameters.instance.premiumToSoft));
		ShowTwoButtonsPopup("You can't afford it!", "You need more Cash. Do you want to buy " + transferValue * GameParameters.instance.premiumToSoft + " for " + transferValue + " Gold?", "CANCEL", "BUY (" + Mathf.CeilToInt((float)value / Convert.ToSingle(GameParameters.instance.premiumToSoft)) + " Gold)", CloseTwoButtonPopup, TryBuyPremium);
		GaragePane.instance.eventPremiumPrice = transferValue;
	}

	/// <summary>
	/// Confirms the conversion offered by ShowNoMoneyPopup. If the premium balance covers
	/// transferValue, that much Gold is debited and transferValue × premiumToSoft cash is credited.
	/// Otherwise the shortfall is recorded and the player is sent to the no-cash popup.
	/// </summary>
	public void TryBuyPremium()
	{
		if ((decimal)transferValue <= ShopManager.instance.GetPremium())
		{
			if (currentPane == Pane.garage && GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
			{
				if (transferValue > 199)
				{
					SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.enough_premium.buy", "premiumPrice", 199);
				}
				else
				{
					SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.enough_premium.buy", "premiumPrice", transferValue);
				}
			}
			else if (currentPane == Pane.garage && !GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
			{
				if (transferValue > 199)
				{
					SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.enough_premium.buy", "premiumPrice", 199);
				}
				else
				{
					SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.enough_premium.buy", "premiumPrice", transferValue);
				}
			}
			// The popup is closed without its cancel events, because this path is a purchase, not
			// a cancel.
			CloseTwoButtonPopupNoEvents();
			ShopManager.instance.DebitPremiumBalance(transferValue);
			ShopManager.instance.CreditBalance(transferValue * GameParameters.instance.premiumToSoft);
			GaragePane.instance.eventMissingPremium = 0;
			return;
		}
		if (currentPane == Pane.garage && GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
		{
			if (transferValue > 199)
			{
				SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy", "premiumPrice", 199);
			}
			else
			{
				SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy", "premiumPrice", transferValue);
			}
		}
		CloseTwoButtonPopupNoEvents();
		// Records the missing Gold. With transferValue 3 and a balance of 1, it stores 2.
		GaragePane.instance.eventMissingPremium = Convert.ToInt32((decimal)transferValue - ShopManager.instance.GetPremium());
		ShowNoCashPopup(transferValue, "You can't afford it!", "You need more Gold.\nGo to shop and buy more!", "CANCEL", "GO TO SHOP", CloseNoCashPopup, ShowShop);
	}

	/// <summary>
	/// Here value is the Gold shortfall, so swrvePrice is rebuilt as the full price. For example,
	/// value 30 with a balance of 20 gives 50.
	/// </summary>
	public void ShowNoPremiumPopup(int value)
	{
		transferValue = value;
		swrvePrice = value + Convert.ToInt32(ShopManager.instance.GetPremium());
		swrveIsPremium = true;
		ShowNoCashPopup(value, "You can't afford it!", "You need more Gold.\nGo to shop and buy more!", "CANCEL", "GO TO SHOP", CloseNoCashPopup, ShowShop);
	}

	/// <summary>
	/// Offers the pack at index 1 of the store data. Its Buy button buys premium1 and then calls
	/// Back.
	/// </summary>
	public void ShowNoPremiumDaily()
	{
		ShowTwoButtonsPopup("You can't afford it!", "Do you want to buy " + StoreData.instance.storePurchase[1].currency_amount + " Gold?", "Back", "Buy", CloseTwoButtonPopup, BuyPremium);
	}

	public void ShowDoubleCashPopup()
	{
		InstantVideo.CanShowPromo(false);
		ShowOneButtonPopup("Double cash activated!", "Great! Now you will earn twice as much money!", "OK", Back);
	}

	public void ShowNoInternet()
	{
		InstantVideo.CanShowPromo(false);
		ShowOneButtonPopup("No internet connection", "Please check your internet connection.", "OK", Back);
	}

	public void BuyPremium()
	{
		ShopManager.instance.Buy(ShopManager.PurchaseType.premium1);
		Back();
	}

	/// <summary>
	/// Closes the two-button popup and sends a cancel event for the context it was opened in. The
	/// context is the no-car prompt, the quit prompt, a garage upgrade (which is also cancelled),
	/// or a car in the garage.
	/// </summary>
	private void CloseTwoButtonPopup()
	{
		popupTwoButtons.gameObject.SetActive(false);
		RefreshUpperBelt();
		if (currentPane == Pane.mainMap && !stageInfo.activeSelf && !bossStageInfo.activeSelf)
		{
			InstantVideo.CanShowPromo(true);
		}
		if (noCarPopupActive)
		{
			noCarPopupActive = false;
			SwrveEvents.instance.SendEvent("navigation.normal_race.pre_race_popup.dont_own_car.cancel");
		}
		else if (quitPopupActive)
		{
			quitPopupActive = false;
			SwrveEvents.instance.SendEvent("navigation.pop_up_exit.cancel");
		}
		// An upgrade cancel is reported as enough or not enough premium by comparing the balance
		// with transferValue at the time of closing.
		if (currentPane == Pane.garage && GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
		{
			GaragePane.instance.CancelUpgrade();
			if (ShopManager.instance.GetPremium() >= (decimal)transferValue)
			{
				if (transferValue > 199)
				{
					SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.enough_premium.cancel", "premiumPrice", 199);
				}
				else
				{
					SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.enough_premium.cancel", "premiumPrice", transferValue);
				}
			}
			if (ShopManager.instance.GetPremium() < (decimal)transferValue)
			{
				if (transferValue > 199)
				{
					SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.cancel", "premiumPrice", 199);
				}
				else
				{
					SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.cancel", "premiumPrice", transferValue);
				}
			}
		}
		else
		{
			// Outside the garage car view there is nothing more to report.
			if (currentPane != Pane.garage || GaragePane.instance.upgrades.activeSelf || GaragePane.instance.customize.activeSelf)
			{
				return;
			}
			// For soft-currency cars the ratio is cash balance over car price, capped at 49. A
			// balance of 10000 for a 100 price gives 100, sent as 49.
			if (CarsData.instance.cars[GaragePane.instance.activeCarNr].premiumCar == 0)
			{
				float priceRatio = Convert.ToSingle(ShopManager.instance.GetMoney()) / Convert.ToSingle(CarsData.instance.cars[GaragePane.instance.activeCarNr].price);
				if (priceRatio > 49f)
				{
					priceRatio = 49f;
				}
				SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".cancelled", "haveToPriceSoftRatio", priceRatio.ToString());
			}
			if (ShopManager.instance.GetPremium() >= (decimal)transferValue)
			{
				if (transferValue > 199)
				{
					SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.enoughPremium.cancel", "premiumPrice", 199);
				}
				else
				{
					SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.enoughPremium.cancel", "premiumPrice", transferValue);
				}
			}
		}
	}

	/// <summary>
	/// Does the same hiding, belt refresh and flag clearing as CloseTwoButtonPopup, but sends no
	/// events. TryBuyPremium uses it so a purchase is not logged as a cancel.
	/// </summary>
	private void CloseTwoButtonPopupNoEvents()
	{
		popupTwoButtons.gameObject.SetActive(false);
		RefreshUpperBelt();
		if (currentPane == Pane.mainMap && !stageInfo.activeSelf && !bossStageInfo.activeSelf)
		{
			InstantVideo.CanShowPromo(true);
		}
		if (noCarPopupActive)
		{
			noCarPopupActive = false;
		}
		else if (quitPopupActive)
		{
			quitPopupActive = false;
		}
	}

	/// <summary>
	/// Promo videos resume only on the map with the shop closed.
	/// </summary>
	private void CloseOneButtonPopup()
	{
		popupOneButton.gameObject.SetActive(false);
		RefreshUpperBelt();
		if (currentPane == Pane.mainMap && !shop.activeSelf)
		{
			InstantVideo.CanShowPromo(true);
		}
	}

	/// <summary>
	/// Closes the no-cash popup and logs a cancel. Upgrades are also cancelled. For cars, the ratio
	/// event uses the premium or soft balance according to swrveIsPremium. A missing-premium cancel
	/// event is sent in every context.
	/// </summary>
	public void CloseNoCashPopup()
	{
		popupNoCash.gameObject.SetActive(false);
		RefreshUpperBelt();
		if (currentPane == Pane.garage && GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
		{
			GaragePane.instance.CancelUpgrade();
			if (transferValue > 199)
			{
				SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.cancel", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", 199.ToString());
			}
			else
			{
				SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.cancel", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", transferValue.ToString());
			}
		}
		else if (currentPane == Pane.garage && !GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
		{
			if (swrveIsPremium)
			{
				float priceRatio = Convert.ToSingle(ShopManager.instance.GetPremium()) / Convert.ToSingle(CarsData.instance.cars[GaragePane.instance.activeCarNr].price);
				if (priceRatio > 49f)
				{
					priceRatio = 49f;
				}
				SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".cancelled", "haveToPricePremiumRatio", priceRatio.ToString());
			}
			else
			{
				float priceRatio = Convert.ToSingle(ShopManager.instance.GetMoney()) / Convert.ToSingle(CarsData.instance.cars[GaragePane.instance.activeCarNr].price);
				if (priceRatio > 49f)
				{
					priceRatio = 49f;
				}
				SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".cancelled", "haveToPriceSoftRatio", priceRatio.ToString());
			}
			if (transferValue > 199)
			{
				SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.cancel", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", 199.ToString());
			}
			else
			{
				SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.cancel", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", transferValue.ToString());
			}
		}
		if (NoCashPopup.missingPremium > 199)
		{
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.cancel", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", 199.ToString());
		}
		else
		{
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.cancel", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", NoCashPopup.missingPremium.ToString());
		}
	}

	/// <summary>
	/// Hides the popup and refreshes the belt with no events or upgrade cancel.
	/// </summary>
	public void CloseNoCashPopup2()
	{
		popupNoCash.gameObject.SetActive(false);
		RefreshUpperBelt();
	}

	/// <summary>
	/// Buy popup for soft-currency prices. The price is shown through Global.NumbersDivider, and
	/// the action runs only on confirm.
	/// </summary>
	public void ShowBuyPopup(string headline, string name, int price, EmptyDelegate completeAction)
	{
		swrvePrice = price;
		swrveIsPremium = false;
		popupBuy.gameObject.SetActive(true);
		popupBuy.SetTexts(headline, name, global::Global.NumbersDivider(price));
		buyConfirmAction = completeAction;
	}

	/// <summary>
	/// Cancel handler for the soft buy popup. It logs car or upgrade ratios (capped at 49), cancels
	/// a pending upgrade, and hides the popup last.
	/// </summary>
	private void BuyPopupBack()
	{
		if (currentPane == Pane.garage && !GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
		{
			float priceRatio = Convert.ToSingle(ShopManager.instance.GetMoney()) / Convert.ToSingle(swrvePrice);
			if (priceRatio > 49f)
			{
				priceRatio = 49f;
			}
			SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".cancelled", "haveToPriceSoftRatio", priceRatio.ToString());
			SwrveEvents.instance.SendEvent("navigation.garage.car.can_afford.cancel", "haveToPriceSoftRatio", priceRatio.ToString());
		}
		if (currentPane == Pane.garage && GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
		{
			GaragePane.instance.CancelUpgrade();
			float priceRatio = Convert.ToInt32(ShopManager.instance.GetMoney()) / Convert.ToSingle(swrvePrice);
			if (priceRatio > 49f)
			{
				priceRatio = 49f;
			}
			SwrveEvents.instance.SendEvent("navigation.garage.upgrades.can_afford.cancel", "haveToPriceRatio", priceRatio.ToString());
		}
		// The quit-cancel event here carries the price minus the cash balance, such as 500 − 300 =
		// 200.
		if (currentPane == Pane.mainMap && quitPopupActive)
		{
			SwrveEvents.instance.SendEvent("navigation.pop_up_exit.cancel", "haveToPriceDifference", swrvePrice - Convert.ToInt32(ShopManager.instance.GetMoney()));
		}
		popupBuy.gameObject.SetActive(false);
	}

	private void BuyPopupFinish()
	{
		popupBuy.gameObject.SetActive(false);
	}

	/// <summary>
	/// Logs the car purchase ratio when in the garage car view, runs the stored action if there is
	/// one, and then hides the popup.
	/// </summary>
	private void BuyPopupConfirm()
	{
		if (currentPane == Pane.garage && !GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
		{
			float priceRatio = Convert.ToSingle(ShopManager.instance.GetMoney()) / Convert.ToSingle(swrvePrice);
			if (priceRatio > 49f)
			{
				priceRatio = 49f;
			}
			SwrveEvents.instance.SendEvent("navigation.garage.car.can_afford.ok", "haveToPriceSoftRatio", priceRatio.ToString());
		}
		if (buyConfirmAction != null)
		{
			buyConfirmAction();
		}
		BuyPopupFinish();
	}

	/// <summary>
	/// Premium counterpart of ShowBuyPopup. Setting swrveIsPremium makes the later events use the
	/// premium balance.
	/// </summary>
	public void ShowBuyPopup2(string headline, string name, int price, EmptyDelegate completeAction)
	{
		swrvePrice = price;
		swrveIsPremium = true;
		popupBuy2.gameObject.SetActive(true);
		popupBuy2.SetTexts(headline, name, global::Global.NumbersDivider(price));
		buyConfirmAction = completeAction;
	}

	/// <summary>
	/// Hides the premium buy popup first, then logs premium ratio events for the garage car view.
	/// </summary>
	private void BuyPopup2Back()
	{
		popupBuy2.gameObject.SetActive(false);
		if (currentPane == Pane.garage && !GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
		{
			float priceRatio = Convert.ToSingle(ShopManager.instance.GetPremium()) / Convert.ToSingle(swrvePrice);
			if (priceRatio > 49f)
			{
				priceRatio = 49f;
			}
			SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".cancelled", "haveToPricePremiumRatio", priceRatio.ToString());
			SwrveEvents.instance.SendEvent("navigation.garage.car.can_afford.cancel", "haveToPricePremiumRatio", priceRatio.ToString());
		}
	}

	private void BuyPopup2Confirm()
	{
		if (currentPane == Pane.garage && !GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
		{
			float priceRatio = Convert.ToSingle(ShopManager.instance.GetPremium()) / Convert.ToSingle(swrvePrice);
			if (priceRatio > 49f)
			{
				priceRatio = 49f;
			}
			SwrveEvents.instance.SendEvent("navigation.garage.car.can_afford.ok", "haveToPricePremiumRatio", priceRatio.ToString());
		}
		if (buyConfirmAction != null)
		{
			buyConfirmAction();
		}
		// Closing goes through BuyPopup2Back, so the garage events in that method also run here.
		BuyPopup2Back();
	}

	/// <summary>
	/// Hides the belt, lets the popup prepare for the value, shows it, fills the texts, and stores
	/// both callbacks. Closing it must refresh the belt again.
	/// </summary>
	public void ShowNoCashPopup(int value, string headline, string popupText, string leftButton, string rightButton, EmptyDelegate leftAction, EmptyDelegate rightAction)
	{
		HideUpperBelt();
		popupNoCash.ShowPopup(value);
		popupNoCash.gameObject.SetActive(true);
		popupNoCash.headline.text = headline;
		popupNoCash.text.text = popupText;
		popupNoCash.left.text = leftButton;
		popupNoCash.right.text = rightButton;
		noCashButtonsLeftAction = leftAction;
		noCashButtonsRightAction = rightAction;
	}

	/// <summary>
	/// Button handlers of the no-cash popup. Each runs its stored callback and does nothing if the
	/// callback is null.
	/// </summary>
	private void NoCashButtonPopupLeft()
	{
		if (noCashButtonsLeftAction != null)
		{
			noCashButtonsLeftAction();
		}
	}

	private void NoCashButtonPopupRight()
	{
		if (noCashButtonsRightAction != null)
		{
			noCashButtonsRightAction();
			// Events are sent after the callback, so they read transferValue and NoCashPopup
			// fields as the callback left them.
			if ((bool)GaragePane.instance && GaragePane.instance.upgrades.activeSelf)
			{
				if (transferValue > 199)
				{
					SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.go_to_shop", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", 199.ToString());
				}
				else
				{
					SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.go_to_shop", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", transferValue.ToString());
				}
			}
			if (NoCashPopup.missingPremium > 199)
			{
				SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.go_to_shop", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", 199.ToString());
			}
			else
			{
				SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.go_to_shop", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", NoCashPopup.missingPremium.ToString());
			}
		}
	}

	/// <summary>
	/// Hides the belt because the popup covers it. CloseOneButtonPopup restores it through
	/// RefreshUpperBelt.
	/// </summary>
	public void ShowOneButtonPopup(string headline, string popupText, string button, EmptyDelegate buttonAction)
	{
		HideUpperBelt();
		popupOneButton.gameObject.SetActive(true);
		popupOneButton.text.text = popupText;
		popupOneButton.button.text = button;
		popupOneButton.headline.text = headline;
		oneButtonAction = buttonAction;
	}

	/// <summary>
	/// A new call overwrites both callbacks, so only the last two-button popup's actions are kept.
	/// </summary>
	public void ShowTwoButtonsPopup(string headline, string popupText, string leftButton, string rightButton, EmptyDelegate leftAction, EmptyDelegate rightAction)
	{
		HideUpperBelt();
		popupTwoButtons.gameObject.SetActive(true);
		popupTwoButtons.headline.text = headline;
		popupTwoButtons.text.text = popupText;
		popupTwoButtons.left.text = leftButton;
		popupTwoButtons.right.text = rightButton;
		twoButtonsLeftAction = leftAction;
		twoButtonsRightAction = rightAction;
	}

	/// <summary>
	/// Two-button popup handlers. Each runs its side's callback when one is stored.
	/// </summary>
	private void TwoButtonPopupRight()
	{
		if (twoButtonsRightAction != null)
		{
			twoButtonsRightAction();
		}
	}

	private void TwoButtonPopupLeft()
	{
		if (twoButtonsLeftAction != null)
		{
			twoButtonsLeftAction();
		}
	}

	/// <summary>
	/// Does the same as ShowOneButtonPopup, with the text fields set in a different order.
	/// </summary>
	public void ShowOneButtonsPopup(string headline, string popupText, string midButton, EmptyDelegate midAction)
	{
		HideUpperBelt();
		popupOneButton.gameObject.SetActive(true);
		popupOneButton.headline.text = headline;
		popupOneButton.text.text = popupText;
		popupOneButton.button.text = midButton;
		oneButtonAction = midAction;
	}

	/// <summary>
	/// Single-button handler. Most callers pass Back, which closes this popup through
	/// CloseOneButtonPopup.
	/// </summary>
	private void OneButtonPopupMid()
	{
		if (oneButtonAction != null)
		{
			oneButtonAction();
		}
	}

	/// <summary>
	/// Reports a video reward and shows a congratulation popup. The text uses "coin" for a value of
	/// 1 and "coins" otherwise. The soft event name depends on whether doubleMoney is active.
	/// </summary>
	public void ShowVideoPopup(bool premium, int value)
	{
		if (premium)
		{
			SwrveEvents.instance.SendCurrencyGiven("premium+Video", value);
			if (value == 1)
			{
				instance.ShowOneButtonsPopup("CONGRATULATIONS", "You receive " + value + " premium coin!", "OK", Back);
			}
			else
			{
				instance.ShowOneButtonsPopup("CONGRATULATIONS", "You receive " + value + " premium coins!", "OK", Back);
			}
		}
		else
		{
			if (PrefsManager.prefsContainer.doubleMoney == 0)
			{
				SwrveEvents.instance.SendCurrencyGiven("soft+Video", value);
			}
			else
			{
				SwrveEvents.instance.SendCurrencyGiven("soft+Video po x2", value);
			}
			if (value == 1)
			{
				instance.ShowOneButtonsPopup("CONGRATULATIONS", "You receive " + value + " coin!", "OK", Back);
			}
			else
			{
				instance.ShowOneButtonsPopup("CONGRATULATIONS", "You receive " + value + " coins!", "OK", Back);
			}
		}
	}

	/// <summary>
	/// True when any popup is active and enabled, or when the level-up, stage info or boss stage
	/// info panel is active in the hierarchy.
	/// </summary>
	public bool IsAnyPopupEnabled()
	{
		if (!popupBuy.isActiveAndEnabled && !popupBuy2.isActiveAndEnabled && !popupTwoButtons.isActiveAndEnabled && !popupOneButton.isActiveAndEnabled && !popupNoCash.isActiveAndEnabled && !levelUp.activeInHierarchy && !stageInfo.activeInHierarchy)
		{
			return bossStageInfo.activeInHierarchy;
		}
		return true;
	}
}

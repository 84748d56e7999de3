/*
 * Shows and answers the game's popups (confirm, one-button, two-button, no-cash and shop) and
 * handles in-race purchases of continues and boosts. Each Show method fills a popup's texts and
 * stores the callbacks in delegate fields, and the button handlers later run the stored callback
 * and hide the popup. Purchase methods check the premium (gold) or soft (cash) balance on
 * ShopManager. When the balance is enough they debit it, set the matching GameController flag and
 * send analytics events; otherwise they open a no-money popup. The Back key closes whichever popup
 * is on top in a fixed order.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using MIVEFEN.ExtendedInput;

using MIVEFEN.Rater.Example;

public class GamePopupsController : MonoBehaviour
{
	/// <summary>
	/// Static access point, assigned in Start and cleared in OnDestroy, so it is null before the
	/// first Start runs.
	/// </summary>
	public static GamePopupsController instance;

	public delegate void EmptyDelegate();

	/// <summary>
	/// Popup views wired in the scene; every Show and Back path reads these without null checks, so
	/// all of them must be assigned.
	/// </summary>
	public ShopPaneController shopPaneController;
	public BuyPopupController popupBuy;
	public BuyPopupController popupBuy2;
	public TwoButtonsPopupController popupTwoButtons;
	public OneButtonPopupController popupOneButton;
	public NoCashPopup popupNoCash;
	public GameObject animationSkip;
	/// <summary>
	/// When true, closing the one-button popup with Back reopens the rater window.
	/// </summary>
	public bool raterActive;

	/// <summary>
	/// Callbacks captured by the Show methods and run by the matching button handlers; a later Show
	/// of the same popup overwrites them.
	/// </summary>
	EmptyDelegate backAction;
	EmptyDelegate buyConfirmAction;
	EmptyDelegate twoButtonsLeftAction;
	EmptyDelegate twoButtonsRightAction;
	EmptyDelegate oneButtonAction;
	EmptyDelegate noCashButtonsLeftAction;
	EmptyDelegate noCashButtonsRightAction;
	bool gpsPopup;
	/// <summary>
	/// Gold amount worked out by ShowNoMoneyPopup and spent by TryBuyPremium; the two must run in
	/// that order.
	/// </summary>
	int transferValue;
	/// <summary>
	/// Not read or written by any method of this class.
	/// </summary>
	bool skipping;



	void Start()
	{
		instance = this;
	}

	void Update()
	{
		// Polled every frame, so the hardware Back key routes through the same priority chain as
		// the Back button.
		if (GameInput.IsKeyDown(GameKey.Back))
		{
			Back();
		}
	}

	void OnDestroy()
	{


		instance = null;

		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);

		Destroy(gameObject);
		Destroy(this);
	}

	/// <summary>
	/// Closes only the top-most popup, in this order: rater, no-cash, one-button, shop pane,
	/// two-button. The buy popups are not handled here.
	/// </summary>
	public void Back()
	{
		if (Rater.instance.raterWindow.activeSelf)
		{
			// The rater window is checked first and is answered with Later instead of being
			// hidden.
			RaterPopup.instance.Later();
		}
		else if (popupNoCash.gameObject.activeSelf)
		{
			popupNoCash.gameObject.SetActive(false);
		}
		else if (popupOneButton.gameObject.activeSelf)
		{
			popupOneButton.gameObject.SetActive(false);

			if (raterActive == true)
			{
				raterActive = false;
				Rater.instance.raterWindow.SetActive(true);
			}
		}
		else if (shopPaneController.gameObject.activeSelf)
		{
			shopPaneController.gameObject.SetActive(false);
		}
		else if (popupTwoButtons.gameObject.activeSelf)
		{
			popupTwoButtons.gameObject.SetActive(false);
		}
	}

	public void ShowNoMoneyPopup(int value)
	{
		// Converts missing cash to whole gold, rounding up. With value 250 and premiumToSoft 100
		// the result is ceil(2.5) = 3 gold, and the popup offers 300 cash for 3 Gold.
		transferValue = Mathf.CeilToInt(value / Convert.ToSingle(GameParameters.instance.premiumToSoft));
		// The button label recomputes the same rounded figure that is stored in transferValue.
		ShowTwoButtonsPopup("You can't afford it!", "You need more Cash. Do you want to buy " + transferValue * GameParameters.instance.premiumToSoft + " for " + transferValue + " Gold?", "CANCEL", "BUY (" + Mathf.CeilToInt(value / Convert.ToSingle(GameParameters.instance.premiumToSoft)) + " Gold)", new EmptyDelegate(CloseTwoButtonPopup), new EmptyDelegate(TryBuyPremium));
	}

	public void TryBuyPremium()
	{
		// Needs transferValue from the last ShowNoMoneyPopup; with too little gold it swaps to the
		// no-cash popup for the same amount.
		if (ShopManager.instance.GetPremium() >= transferValue)
		{
			CloseTwoButtonPopup();
			//Gold full to buy cach
			if (PlayerPrefs.GetInt("newPurchase", 0) != 0)
			{
				SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + PlayerPrefs.GetInt("newPurchase", 0), "usedToBuy", "convert");
				PlayerPrefs.SetInt("newPurchase", 0);
			}
			// The exchange debits transferValue gold and credits transferValue times premiumToSoft
			// cash, e.g. 3 gold becomes 300 cash.
			ShopManager.instance.DebitPremiumBalance(transferValue);
			ShopManager.instance.CreditBalance(transferValue * GameParameters.instance.premiumToSoft);
		}
		else
		{
			CloseTwoButtonPopup();
			ShowNoCashPopup(transferValue, "You can't afford it!", "You need more Gold.\nGo to shop and buy more!", "CANCEL", "GO TO SHOP", new EmptyDelegate(CloseNoCashPopup), new EmptyDelegate(ShowShop));
		}
	}

	public void ShowNoPremiumPopup(int value)
	{
		ShowNoCashPopup(value, "You can't afford it!", "You need more Gold.\nGo to shop and buy more!", "CANCEL", "GO TO SHOP", new EmptyDelegate(CloseNoCashPopup), new EmptyDelegate(ShowShop));
	}

	public void ShowShop()
	{
		// Closing the no-cash popup first keeps it from staying over the shop screen that
		// OpenResultShop opens.
		if (popupNoCash.gameObject.activeSelf)
		{
			popupNoCash.gameObject.SetActive(false);
		}

		GameInterface.instance.OpenResultShop();
	}

	public void ShowNoInternet()
	{
		InstantVideo.CanShowPromo(false);
		// The OK callback is Back, so pressing it closes whatever popup is on top, normally this
		// one.
		ShowOneButtonPopup("No internet connection", "Please check your internet connection.", "OK", new EmptyDelegate(Back));
	}

	public void CloseNoCashPopup()
	{
		popupNoCash.gameObject.SetActive(false);

		//Check event missing premium
		if (NoCashPopup.missingPremium > 199)
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.cancel", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", "199");
		else
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.cancel", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", NoCashPopup.missingPremium.ToString());
	}


	public void CloseOneButtonPopup()
	{
		popupOneButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets backAction and buyConfirmAction. BuyPopupConfirm runs the stored callback and then
	/// hides the popup.
	/// </summary>
	public void ShowBuyPopup(string headline, string name, int price, EmptyDelegate completeAction)
	{
		popupBuy.gameObject.SetActive(true);
		popupBuy.SetTexts(headline, name, price.ToString());
		backAction = BuyPopupBack;
		buyConfirmAction = completeAction;
	}

	void BuyPopupBack()
	{
		popupBuy.gameObject.SetActive(false);
	}

	void BuyPopupConfirm()
	{
		// A null completeAction is allowed; the popup still closes.
		if (buyConfirmAction != null)
			buyConfirmAction();

		BuyPopupBack();
	}

	public void ShowNoCashPopup(int value, string headline, string popupText, string leftButton, string rightButton, EmptyDelegate leftAction, EmptyDelegate rightAction)
	{

		// The popup is given the missing value before it is activated and its texts and button
		// labels are set.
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
	/// Same as ShowBuyPopup but uses the second buy popup view; both share the buyConfirmAction
	/// field.
	/// </summary>
	public void ShowBuyPopup2(string headline, string name, int price, EmptyDelegate completeAction)
	{
		popupBuy2.gameObject.SetActive(true);
		popupBuy2.SetTexts(headline, name, price.ToString());
		backAction = BuyPopup2Back;
		buyConfirmAction = completeAction;

	}

	void BuyPopup2Back()
	{
		popupBuy2.gameObject.SetActive(false);
	}


	void BuyPopup2Confirm()
	{
		if (buyConfirmAction != null)
			buyConfirmAction();

		BuyPopup2Back();
	}

	/// <summary>
	/// Runs the stored left action without hiding the popup itself; the usual CloseNoCashPopup
	/// action does the hiding.
	/// </summary>
	void NoCashButtonPopupLeft()
	{



		if (noCashButtonsLeftAction != null)
			noCashButtonsLeftAction();



	}

	void NoCashButtonPopupRight()
	{
		// The go-to-shop event, with missingPremium capped at "199", is sent only when a right
		// action is stored, just before it runs.
		if (noCashButtonsRightAction != null)
		{
			//shop event
			if (NoCashPopup.missingPremium > 199)
				SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.go_to_shop", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", "199");
			else
				SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.go_to_shop", "purchaseID", "id_" + NoCashPopup.purchaseSwrveId, "missingPremium", NoCashPopup.missingPremium.ToString());

			noCashButtonsRightAction();


		}
	}

	/// <summary>
	/// The callback runs before the popup is hidden. A callback that opens a new two-button popup,
	/// as TryBuyPremium's no-money path does, would therefore be hidden straight away; those
	/// callbacks open the separate no-cash popup instead.
	/// </summary>
	void TwoButtonPopupRight()
	{
		if (twoButtonsRightAction != null)
			twoButtonsRightAction();


		popupTwoButtons.gameObject.SetActive(false);



	}

	void TwoButtonPopupLeft()
	{
		if (twoButtonsLeftAction != null)
			twoButtonsLeftAction();


		popupTwoButtons.gameObject.SetActive(false);

	}


	/// <summary>
	/// Runs the callback and then hides the popup. OneButtonPopupMid below runs the callback but
	/// leaves the popup open.
	/// </summary>
	void OneButtonPopup()
	{
		if (oneButtonAction != null)
			oneButtonAction();

		popupOneButton.gameObject.SetActive(false);

	}

	void OneButtonPopupMid()
	{
		if (oneButtonAction != null)
			oneButtonAction();
	}

	/// <summary>
	/// Private entry point for every two-button prompt; it activates the view before writing the
	/// texts and callbacks.
	/// </summary>
	void ShowTwoButtonsPopup(string headline, string popupText, string leftButton, string rightButton, EmptyDelegate leftAction, EmptyDelegate rightAction)
	{
		popupTwoButtons.gameObject.SetActive(true);

		popupTwoButtons.text.text = popupText;
		popupTwoButtons.headline.text = headline;
		popupTwoButtons.left.text = leftButton;
		popupTwoButtons.right.text = rightButton;
		twoButtonsLeftAction = leftAction;
		twoButtonsRightAction = rightAction;

		backAction = backAction;
	}

	public void ShowOneButtonPopup(string headline, string popupText, string button, EmptyDelegate buttonAction)
	{
		popupOneButton.gameObject.SetActive(true);

		popupOneButton.text.text = popupText;
		popupOneButton.button.text = button;
		popupOneButton.headline.text = headline;
		oneButtonAction = buttonAction;

		// The button callback is also kept as backAction.
		backAction = buttonAction;
	}

	void CloseTwoButtonPopup()
	{
		popupTwoButtons.gameObject.SetActive(false);

		// When the gpsPopup flag is set, closing this popup clears the flag and stores gpsLogin =
		// 1 in PlayerPrefs.
		if (gpsPopup)
		{
			gpsPopup = false;
			PlayerPrefs.SetInt("gpsLogin", 1);
		}
	}

	public void ShowFailedPurchase()
	{
		ShowOneButtonPopup("PURCHASE FAILED", "PURCHASE FAILED. PLEASE TRY AGAIN.", "BACK", new EmptyDelegate(CloseOneButtonPopup));
	}

	/// <summary>
	/// The continue price grows with each continue: continuePrice + continueCounter *
	/// continuePriceAdd. For example, 10 + 2 * 5 = 20 gold on the third continue. The daily (bonus)
	/// mode reads DailyRaceData and other modes read TracksData, in both cases at index
	/// currentMode.
	/// </summary>
	public void TryToBuyContinue()
	{
		// Closes the confirm prompt first so the no-premium popup, if needed, appears on its own.
		CloseTwoButtonPopup();

		if (Global.playModeType == Global.PlayModeType.bonus)
		{
			if (ShopManager.instance.GetPremium() >= (DailyRaceData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePrice + GameController.instance.continueCounter * DailyRaceData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePriceAdd))
			{
				BuyContinue();
			}
			else
			{
				// Passes the shortfall, e.g. price 20 with 12 gold gives 8, and tags shopTrigger
				// so the shop knows why it was opened.
				ShowNoPremiumPopup(Convert.ToInt32((DailyRaceData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePrice + GameController.instance.continueCounter * DailyRaceData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePriceAdd) - ShopManager.instance.GetPremium()));
				Global.shopTrigger = "continueMissing";
			}
		}
		else
		{
			if (ShopManager.instance.GetPremium() >= (TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePrice + GameController.instance.continueCounter * TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePriceAdd))
			{
				BuyContinue();
			}
			else
			{
				ShowNoPremiumPopup(Convert.ToInt32((TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePrice + GameController.instance.continueCounter * TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePriceAdd) - ShopManager.instance.GetPremium()));
				Global.shopTrigger = "continueMissing";
			}
		}
	}

	/// <summary>
	/// Charges gold for a continue and resumes the race only if the debit succeeds. It does not
	/// recheck the balance, so it relies on TryToBuyContinue having done that.
	/// </summary>
	public void BuyContinue()
	{
		//Premium Id of continue
		if (PlayerPrefs.GetInt("newPurchase", 0) != 0)
		{
			SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + PlayerPrefs.GetInt("newPurchase", 0), "usedToBuy", "continue");
			PlayerPrefs.SetInt("newPurchase", 0);
		}

		//revive event
		string deathType;
		// The first matching condition names the end type, checked in order: fuel, EMP hit,
		// busted, otherwise crash.
		if (GameController.instance.gasFinished)
			deathType = "end_of_fuel";
		else if (GameController.instance.playerObj.empHit)
			deathType = "emp";
		else if (GameController.instance.bustedResult)
			deathType = "busted";
		else
			deathType = "crash";

		if (Global.playModeType == Global.PlayModeType.bonus)
		{
			// In daily mode the continuation event is sent only after a successful debit, and the
			// race id is currentDailyRace + 1.
			if (ShopManager.instance.DebitPremiumBalance(DailyRaceData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePrice + GameController.instance.continueCounter * DailyRaceData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePriceAdd))
			{
				//Swrve event revive
				SwrveEvents.instance.SendEvent("gameplay.daily.continuation", "currency", "premium", "raceID", (PrefsManager.prefsContainer.currentDailyRace + 1).ToString(), "endType", deathType);

				//Swrve event item virtual
				SwrveEvents.instance.SendItemVirtual("Continue(P)", "premium", DailyRaceData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePrice + GameController.instance.continueCounter * DailyRaceData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePriceAdd, 1);

				GameController.instance.ContinueGame();
			}
		}
		else
		{
			//Swrve event revive
			if (Global.isBoss)
				SwrveEvents.instance.SendEvent("gameplay.boss.continuation", "currency", "premium", "raceID", (Global.currentMode + 1).ToString(), "endType", deathType);
			else
				SwrveEvents.instance.SendEvent("gameplay.normal.continuation", "currency", "premium", "raceID", (Global.currentMode + 1).ToString(), "endType", deathType);

			if (ShopManager.instance.DebitPremiumBalance(TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePrice + GameController.instance.continueCounter * TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePriceAdd))
			{
				//Swrve event item virtual
				SwrveEvents.instance.SendItemVirtual("Continue(P)", "premium", TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePrice + GameController.instance.continueCounter * TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].continuePriceAdd, 1);

				GameController.instance.ContinueGame();
			}
		}
	}

	//BUY MAGNET
	public void TryToBuyMagnet()
	{
		// While Boosts is locked during the random-boost animation, every TryToBuy boost method
		// does nothing.
		if (!Boosts.instance.locked)
		{
			// Either enough gold or a free copy from daily rewards is enough to buy.
			if (ShopManager.instance.GetPremium() >= TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].coinMagnetPrice || DailyRewardData.instance.coinMagnetCount > 0)
			{
				BuyMagnet();
			}
			else
			{
				ShowNoPremiumPopup(Convert.ToInt32(TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].coinMagnetPrice - ShopManager.instance.GetPremium()));
				Global.shopTrigger = "buyBoostMissing";
			}
		}
	}

	public void BuyMagnet()
	{
		SoundManager.instance.PlayBuyCarSound();

		// Free daily-reward copies are used before gold; gold is debited only when the count is 0
		// or less.
		if (DailyRewardData.instance.coinMagnetCount <= 0)
		{
			if (PlayerPrefs.GetInt("newPurchase", 0) != 0)
			{
				SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + PlayerPrefs.GetInt("newPurchase", 0), "usedToBuy", "boost");
				PlayerPrefs.SetInt("newPurchase", 0);
			}

			//Swrve event item virtual
			SwrveEvents.instance.SendItemVirtual("coinMgnet", "premium", TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].coinMagnetPrice, 1);

			ShopManager.instance.DebitPremiumBalance(TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].coinMagnetPrice);
		}
		else
		{
			DailyRewardData.instance.DecreaseCoinMagnet();
		}

		// Sets the GameController flag that BuyRandom reads to exclude boosts already active.
		GameController.instance.coinMagnetBoost = true;

		BoostBought("coin_magnet");

		Boosts.instance.CoinMagnet();
		// The SelectBoost index per boost is turbo 1, coin magnet 2, cash multiplier 3, faster
		// nitro refill 4, the same numbers ContinueBuyRandom uses.
		Boosts.instance.animations.SelectBoost(2);
	}

	// CASH
	public void TryToBuyCashMultiplier()
	{
		if (!Boosts.instance.locked)

		{
			if (ShopManager.instance.GetPremium() >= TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].cashMultiplierPrice || DailyRewardData.instance.cashMultiplierCount > 0)
			{
				BuyCashMultiplier();
			}
			else
			{
				ShowNoPremiumPopup(Convert.ToInt32(TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].cashMultiplierPrice - ShopManager.instance.GetPremium()));
				Global.shopTrigger = "buyBoostMissing";
			}
		}
	}

	public void BuyCashMultiplier()
	{
		SoundManager.instance.PlayBuyCarSound();

		if (DailyRewardData.instance.cashMultiplierCount <= 0)
		{
			if (PlayerPrefs.GetInt("newPurchase", 0) != 0)
			{
				SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + PlayerPrefs.GetInt("newPurchase", 0), "usedToBuy", "boost");
				PlayerPrefs.SetInt("newPurchase", 0);
			}

			//Swrve event item virtual
			SwrveEvents.instance.SendItemVirtual("casMltipie", "premium", TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].cashMultiplierPrice, 1);

			ShopManager.instance.DebitPremiumBalance(TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].cashMultiplierPrice);
		}
		else
		{
			DailyRewardData.instance.DecreaseCashMultiplier();
		}

		GameController.instance.cashMultiplier = true;

		BoostBought("cash_multiplier");

		Boosts.instance.DoubleCombo();
		Boosts.instance.animations.SelectBoost(3);
	}

	//TURBO
	public void TryToBuyTurbo()
	{
		if (!Boosts.instance.locked)

		{
			if (ShopManager.instance.GetPremium() >= TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].turboPrice || DailyRewardData.instance.turboCount > 0)
			{
				BuyTurbo();
			}
			else
			{
				ShowNoPremiumPopup(Convert.ToInt32(TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].turboPrice - ShopManager.instance.GetPremium()));
				Global.shopTrigger = "buyBoostMissing";
			}
		}
	}

	public void BuyTurbo()
	{
		SoundManager.instance.PlayBuyCarSound();

		if (DailyRewardData.instance.turboCount <= 0)
		{
			if (PlayerPrefs.GetInt("newPurchase", 0) != 0)
			{
				SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + PlayerPrefs.GetInt("newPurchase", 0), "usedToBuy", "boost");
				PlayerPrefs.SetInt("newPurchase", 0);
			}

			//Swrve event item virtual
			SwrveEvents.instance.SendItemVirtual("Turbo", "premium", TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].turboPrice, 1);

			ShopManager.instance.DebitPremiumBalance(TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].turboPrice);
		}
		else
		{
			DailyRewardData.instance.DecreaseTurbo();
		}

		GameController.instance.turbo = true;

		BoostBought("turbo");

		Boosts.instance.LessTraffic();
		Boosts.instance.animations.SelectBoost(1);
	}

	//EASIER COMBO  NITRO
	public void TryToBuyFasterNitroRefill()
	{
		if (!Boosts.instance.locked)

		{
			// This boost is paid in soft cash, so it checks GetMoney and falls back to the
			// cash-to-gold exchange popup.
			if (ShopManager.instance.GetMoney() >= TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].fasterNitroRefillPrice || DailyRewardData.instance.fasterNitroRefillCount > 0)
			{
				BuyFasterNitroRefill();
			}
			else
			{
				ShowNoMoneyPopup(Convert.ToInt32(TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].fasterNitroRefillPrice - ShopManager.instance.GetMoney()));
				Global.shopTrigger = "buyBoostMissing";
			}
		}
	}

	public void BuyFasterNitroRefill()
	{
		SoundManager.instance.PlayBuyCarSound();

		if (DailyRewardData.instance.fasterNitroRefillCount <= 0)
		{
			// Soft purchases use their own newPurchaseSoft pref, reported once and reset like
			// newPurchase.
			if (PlayerPrefs.GetInt("newPurchaseSoft", 0) != 0)
			{
				SwrveEvents.instance.SendEvent("navigation.shop.soft.used" + PlayerPrefs.GetInt("newPurchaseSoft", 0), "usedToBuy", "boost");
				PlayerPrefs.SetInt("newPurchaseSoft", 0);
			}

			//Swrve event item virtual
			SwrveEvents.instance.SendItemVirtual("fstrNoRfil", "soft", TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].fasterNitroRefillPrice, 1);

			ShopManager.instance.DebitBalance(TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].fasterNitroRefillPrice);
		}
		else
		{
			DailyRewardData.instance.DecreaseFasterNitroRefill();
		}

		GameController.instance.fasterNitroRefill = true;

		BoostBought("faster_nitro_refill");

		Boosts.instance.EasyCombo();
		Boosts.instance.animations.SelectBoost(4);
	}

	public void TryToBuyRandom()
	{
		if (!Boosts.instance.locked)
		{
			// The check is always against gold, even when BuyRandom later charges the soft
			// balance.
			if (ShopManager.instance.GetPremium() >= TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].randomBoostPrice)
			{
				BuyRandom();
			}
			else
			{
				ShowNoPremiumPopup(Convert.ToInt32(TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].randomBoostPrice - ShopManager.instance.GetPremium()));
				Global.shopTrigger = "buyBoostMissing";
			}

		}
	}

	public void BuyRandom()
	{
		SoundManager.instance.PlayBuyCarSound();
		// Stops a pending hide from an earlier random buy so the skip button shown now is not
		// hidden early.
		StopCoroutine("HideAnimationsSkip");
		animationSkip.SetActive(true);

		float[] boostsChance = new float[4];

		// Sums the first-time weights of boosts that are not active yet, to see whether a
		// first-time roll can land on an unowned boost.
		float sumChanceFirst = 0;
		if (!GameController.instance.coinMagnetBoost)
		{
			sumChanceFirst += BoostsData.instance.coinMagnet.boostChanceFirst;
		}

		if (!GameController.instance.cashMultiplier)
		{
			sumChanceFirst += BoostsData.instance.cashMultiplier.boostChanceFirst;
		}

		if (!GameController.instance.turbo)
		{
			sumChanceFirst += BoostsData.instance.turbo.boostChanceFirst;
		}

		if (!GameController.instance.fasterNitroRefill)
		{
			sumChanceFirst += BoostsData.instance.fasterNitroRefill.boostChanceFirst;
		}

		// The first random purchase uses the boostChanceFirst weights when any unowned boost has
		// first-time weight. The saved firstRandomBoost flag is set to 1 either way, so this
		// happens at most once.
		if (PrefsManager.prefsContainer.firstRandomBoost == 0 && sumChanceFirst > 0)
		{
			PrefsManager.prefsContainer.firstRandomBoost = 1;
			PrefsManager.instance.SavePrefs();

			boostsChance[0] = BoostsData.instance.coinMagnet.boostChanceFirst;
			boostsChance[1] = BoostsData.instance.cashMultiplier.boostChanceFirst;
			boostsChance[2] = BoostsData.instance.turbo.boostChanceFirst;
			boostsChance[3] = BoostsData.instance.fasterNitroRefill.boostChanceFirst;
		}
		else
		{
			if (PrefsManager.prefsContainer.firstRandomBoost == 0)
			{
				PrefsManager.prefsContainer.firstRandomBoost = 1;
				PrefsManager.instance.SavePrefs();
			}

			boostsChance[0] = BoostsData.instance.coinMagnet.boostChance;
			boostsChance[1] = BoostsData.instance.cashMultiplier.boostChance;
			boostsChance[2] = BoostsData.instance.turbo.boostChance;
			boostsChance[3] = BoostsData.instance.fasterNitroRefill.boostChance;
		}

		// boostCurrency 0 charges the soft balance; any other value charges gold.
		if (BoostsData.instance.randomBoost.boostCurrency == 0)
		{
			if (ShopManager.instance.DebitBalance(TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].randomBoostPrice))
			{
				ContinueBuyRandom(boostsChance);
			}

			//Swrve event item virtual
			SwrveEvents.instance.SendItemVirtual("randomBost", "soft", TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].randomBoostPrice, 1);
		}
		else
		{
			if (PlayerPrefs.GetInt("newPurchase", 0) != 0)
			{
				SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + PlayerPrefs.GetInt("newPurchase", 0), "usedToBuy", "boost");
				PlayerPrefs.SetInt("newPurchase", 0);
			}

			//Swrve event item virtual
			SwrveEvents.instance.SendItemVirtual("randomBost", "premium", TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].randomBoostPrice, 1);

			if (ShopManager.instance.DebitPremiumBalance(TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].randomBoostPrice))
			{
				ContinueBuyRandom(boostsChance);
			}
		}
	}



	/// <summary>
	/// Sends a boost-used event whose raceID is mode plus 1-based race, e.g. normal mode with
	/// currentMode 4 gives "normal_5".
	/// </summary>
	public void BoostBought(string boostName)
	{
		string raceMode = string.Empty;
		string raceId = string.Empty;


		//Sending swrve event
		if (Global.playModeType == Global.PlayModeType.bonus)
		{
			raceMode = "daily";
			raceId = (PrefsManager.prefsContainer.currentDailyRace + 1).ToString();
		}
		else
		{
			if (Global.isBoss)
			{
				//If current level is boss

				raceMode = "boss";
				raceId = (Global.currentMode + 1).ToString();
			}
			else
			{
				raceMode = "normal";
				raceId = (Global.currentMode + 1).ToString();
			}
		}

		SwrveEvents.instance.SendEvent("gameplay.boosts." + boostName + ".used", "raceID", raceMode + "_" + raceId);
	}
	/// <summary>
	/// Called by Invoke three seconds after a random pick. It shows the chosen boost and clears the
	/// lock that ContinueBuyRandom set.
	/// </summary>
	public void SelectCoinMagnet()
	{
		Boosts.instance.CoinMagnet();

		Boosts.instance.locked = false;
	}

	public void SelectDoubleCombo()
	{
		Boosts.instance.DoubleCombo();

		Boosts.instance.locked = false;
	}

	public void SelectLessTraffic()
	{
		Boosts.instance.LessTraffic();

		Boosts.instance.locked = false;
	}

	public void SelectEasyCombo()
	{
		Boosts.instance.EasyCombo();

		Boosts.instance.locked = false;
	}

	public void SkipAnims()
	{
		Boosts.instance.animations.StopAnims();
		animationSkip.SetActive(false);
	}

	/// <summary>
	/// Started by name so BuyRandom can cancel it with StopCoroutine; it hides the skip button
	/// three seconds later.
	/// </summary>
	public IEnumerator HideAnimationsSkip()
	{
		yield return new WaitForSeconds(3);

		animationSkip.SetActive(false);
	}

	/// <summary>
	/// Chooses one inactive boost by weighted roll over the cumulative ranges. With weights [10,
	/// 20, 30, 40] the sum is 100, and a roll of 25 lands in [10, 30) and picks the cash
	/// multiplier. A roll that lands on an already active boost is rolled again.
	/// </summary>
	public void ContinueBuyRandom(float[] boostsChance)
	{
		bool boostPicked = false;
		float roll;
		float sumChance = 0;
		int currentIconAnimation = 1;

		Boosts.instance.Random();
		StartCoroutine("HideAnimationsSkip");

		// SUMA PROBABILIDADES
		for (int i = 0; i < boostsChance.Length; i++)
		{
			sumChance += boostsChance[i];
		}

		while (!boostPicked)
		{
			roll = UnityEngine.Random.Range(0, sumChance);
			// Locks boost buying until the delayed Select call unlocks it.
			Boosts.instance.locked = true;

			if (roll < boostsChance[0])
			{
				if (!GameController.instance.coinMagnetBoost)
				{
					GameController.instance.coinMagnetBoost = true;
					BoostBought("coin_magnet");
					Invoke("SelectCoinMagnet", 3);
					boostPicked = true;
					currentIconAnimation = 2;
				}
			}
			else if (roll >= boostsChance[0] && roll < boostsChance[0] + boostsChance[1])
			{
				if (!GameController.instance.cashMultiplier)
				{
					GameController.instance.cashMultiplier = true;
					BoostBought("cash_multiplier");
					Invoke("SelectDoubleCombo", 3);
					boostPicked = true;
					currentIconAnimation = 3;
				}
			}
			else if (roll >= boostsChance[0] + boostsChance[1] && roll < boostsChance[0] + boostsChance[1] + boostsChance[2])
			{
				if (!GameController.instance.turbo)
				{
					GameController.instance.turbo = true;
					BoostBought("turbo");
					Invoke("SelectLessTraffic", 3);
					boostPicked = true;
					currentIconAnimation = 1;
				}
			}
			else if (roll >= boostsChance[0] + boostsChance[1] + boostsChance[2] && roll < boostsChance[0] + boostsChance[1] + boostsChance[2] + boostsChance[3])
			{
				if (!GameController.instance.fasterNitroRefill)
				{
					GameController.instance.fasterNitroRefill = true;
					BoostBought("faster_nitro_refill");
					Invoke("SelectEasyCombo", 3);
					boostPicked = true;
					currentIconAnimation = 4;
				}
			}
		}

		// Plays the reel animation ending on the chosen icon index, using the same numbering as
		// SelectBoost.
		Boosts.instance.animations.RandomClick(currentIconAnimation);
	}

	public void ShowNoVideoPopup()
	{
		ShowOneButtonPopup("ERROR", "Sorry, currently there is no video for your region", "OK", new EmptyDelegate(Back));
	}

	public void ShowDoubleCashPopup()
	{
		ShowOneButtonPopup("Double cash activated!", "Great! Now you will earn twice as much money!", "OK", new EmptyDelegate(Back));
	}

	public void ShowNoGyroPopup()
	{
		// Left, YES, switches to button steering and right, NO, keeps tilt; both handlers close
		// the popup first.
		ShowTwoButtonsPopup("No move detected!", "We have not detected any move! Do you want to\n<<<color=#ffa400ff>change the steering</color>>> ?",
							"YES (Buttons)", "NO (Tilt)", new EmptyDelegate(SetTutorialSteeringButtons),
							new EmptyDelegate(SetTutorialSteeringTilt)
						   );
	}

	public void ShowBuyContinue()
	{
		// YES runs TryToBuyContinue, which closes this prompt before checking the balance.
		ShowTwoButtonsPopup("CONFIRM", "Do you want to spend gold and continue your race?", "YES", "NO", new EmptyDelegate(TryToBuyContinue), new EmptyDelegate(CloseTwoButtonPopup));
	}

	public void SetTutorialSteeringButtons()
	{
		CloseTwoButtonPopup();

		TutorialController.instance.SetSteeringKeys();
		TutorialController.instance.LateSteeringChange();
	}

	public void SetTutorialSteeringTilt()
	{
		CloseTwoButtonPopup();

		TutorialController.instance.LateHideSteeringPopup();
	}

	public void ShowQuitPopup()
	{
		ShowTwoButtonsPopup("QUIT", "Are you sure you want to quit?",
							"CANCEL", "QUIT", new EmptyDelegate(CloseTwoButtonPopup),
							new EmptyDelegate(CloseApp)
						   );
	}

	public void CloseApp()
	{
		Application.Quit();
	}
}

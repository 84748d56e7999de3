/*
 * Runs a shop screen with two panes. MoneyPane turns premium balance into soft currency, and
 * PremiumPane starts real-money purchases through ShopManager. OnEnable chooses a pane from
 * softPriority, fills the price labels and double-cash buttons, and sends analytics events.
 * OnDisable reports balances and clears Global.shopTrigger. TryBuy2 to TryBuy7 branch on the
 * active pane: on MoneyPane they open a confirmation popup that calls the matching LateBuy method;
 * on PremiumPane they call ShopManager.Buy. The methods share the static instance,
 * Global.shopTrigger, and the PlayerPrefs keys "newPurchase" and "newPurchaseSoft".
 */
using UnityEngine;

/// <summary>
/// Button handlers follow one numbering. TryBuyN uses StoreData.instance.storePurchase[N + 6] on
/// the money pane and PurchaseType.premium(N - 1) on the premium pane. For example, TryBuy4 uses
/// entry 10 or premium3.
/// </summary>
public class ShopPaneController : MonoBehaviour 
{			
	// Property
	public static ShopPaneController instance;
	
	// GameObjects
	public GameObject MoneyPane;
	public GameObject PremiumPane;
	/// <summary>
	/// Filled by index in UpdatePrices. Slots 0 and 1 both show the double-money price, and slots 2
	/// to 7 show premium1 to premium6, so at least eight labels are needed when online.
	/// </summary>
	public TextMesh[] price;
	/// <summary>
	/// Paired by index with doubleCashBtnDark. UpdateButtons indexes both arrays with the same i,
	/// so the two arrays must have equal length.
	/// </summary>
	public GameObject[] doubleCashBtnGold;
	public GameObject[] doubleCashBtnDark;
	/// <summary>
	/// Scroller that ItemSelected repositions.
	/// </summary>
	public ShopSwipe swipe;

	/// <summary>
	/// Set to true before enabling the object to open on the money pane. OnEnable resets it to
	/// false, so it affects one opening only.
	/// </summary>
	public bool softPriority = false;
	
	private void Start()
	{
		// Set property
		instance = this;
	}
	
	/// <summary>
	/// Clears the static so later lookups see null instead of a destroyed component.
	/// </summary>
	private void OnDestroy()
	{
		// Set property
		instance = null;
		
		// Remove
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}
	
	/// <summary>
	/// Order on each opening: choose the pane, refresh prices, refresh the double-cash buttons,
	/// send the entry event, then reset softPriority.
	/// </summary>
	private void OnEnable()
	{
		// Set panes
		if(!softPriority)
		{
			// The default opening shows the premium pane. The soft pane is shown only when
			// softPriority was set beforehand.
			MoneyPane.SetActive(false);
			PremiumPane.SetActive(true);
		}
		else
		{
			MoneyPane.SetActive(true);
			PremiumPane.SetActive(false);
			// The soft-pane entry event is sent here and by ShowMoneyPane, and nowhere else in
			// this class.
			SwrveEvents.instance.SendEvent("navigation.shop.soft.enter");
		}

		// Update prices
		UpdatePrices();

		// Update doublecash button
		UpdateButtons();
		
		// Check if shop was opened
		if(Global.shopTrigger != string.Empty)
		{
			// Sent whenever a trigger string is set, whichever pane was chosen above. The trigger
			// is attached as the value of "goToShopButton".
			SwrveEvents.instance.SendEvent("navigation.shop.premium.enter", 
				                               "goToShopButton", Global.shopTrigger);
		}
		
		// Reset status
		softPriority = false;
	}
	
	/// <summary>
	/// Runs whenever the shop closes, including when the object is destroyed.
	/// </summary>
	private void OnDisable()
	{
		// Set values
		if(Boosts.instance == null)
		{
			// Balances are reported only when no Boosts instance exists. With Boosts present,
			// neither the properties nor the garage are updated here.
			UserProperties.instance.SendUserProperties("monetization_soft_balance", PrefsManager.prefsContainer.moneyBalance, false);
			UserProperties.instance.SendUserProperties("monetization_hard_balance", PrefsManager.prefsContainer.premiumBalance, false);
			
			// Update garage
			if(GaragePane.instance != null)
			{
				// Balances may have changed while the shop was open, so the garage re-checks
				// whether the next car is affordable.
				GaragePane.instance.CanAffordNextCar();
			}
		}
		
		// Set params
		if(Global.shopTrigger != "buySoftMissing")
		{
			// Every trigger except "buySoftMissing" is cleared on close. TryBuy2 to TryBuy7 set
			// that value when premium falls short, so it survives this close and is still set when
			// OnEnable next reads it.
			Global.shopTrigger = string.Empty;
		}
	}
	
	/// <summary>
	/// Shows one of two button states for every double-cash slot, based on the saved doubleMoney
	/// flag.
	/// </summary>
	public void UpdateButtons()
	{
		// Zero means double money is not owned; TryBuy1 buys only in that case. Zero shows the
		// gold buttons and any other value shows the dark ones.
		if(PrefsManager.prefsContainer.doubleMoney == 0)
		{
			for(int i = 0; i < doubleCashBtnGold.Length; i++)
			{
				doubleCashBtnGold[i].SetActive(true);
				doubleCashBtnDark[i].SetActive(false);
			}
		}
		else
		{
			// This branch bounds the loop by the dark array's length while the other branch uses
			// the gold array, so mismatched lengths throw in one of them.
			for(int i = 0; i < doubleCashBtnDark.Length; i++)
			{
				doubleCashBtnGold[i].SetActive(false);
				doubleCashBtnDark[i].SetActive(true);
			}
		}
	}
	
	// Show shop panes
	public void ShowMoneyPane()
	{
		// Unlike ShowPremiumPane, switching to the money pane also logs an entry event.
		SwrveEvents.instance.SendEvent("navigation.shop.soft.enter");
		MoneyPane.SetActive(true);
		PremiumPane.SetActive(false);
	}

	public void ShowPremiumPane()
	{
		MoneyPane.SetActive(false);
		PremiumPane.SetActive(true);
	}
	
	// Update prices
	public void UpdatePrices()
	{
		// Only device reachability is checked, not whether ShopManager has prices loaded. GetPrice
		// is trusted to return a displayable string.
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{					
			// Slots 0 and 1 both show the double-money product, so its price can appear in two
			// places.
			price[0].text = ShopManager.instance.GetPrice(ShopManager.PurchaseType.doubleMoney);
			price[1].text = ShopManager.instance.GetPrice(ShopManager.PurchaseType.doubleMoney);
			price[2].text = ShopManager.instance.GetPrice(ShopManager.PurchaseType.premium1);
			price[3].text = ShopManager.instance.GetPrice(ShopManager.PurchaseType.premium2);
			price[4].text = ShopManager.instance.GetPrice(ShopManager.PurchaseType.premium3);
			price[5].text = ShopManager.instance.GetPrice(ShopManager.PurchaseType.premium4);
			price[6].text = ShopManager.instance.GetPrice(ShopManager.PurchaseType.premium5);
			price[7].text = ShopManager.instance.GetPrice(ShopManager.PurchaseType.premium6);
		}
		else
		{
			// Offline, every label in the array shows the same placeholder, whatever its length.
			for(int i = 0; i < price.Length; i++)
			{
				price[i].text = "BUY";
			}
		}
	}
	
	// Set position on select
	public void ItemSelected(GameObject item)
	{
		// The item's local x is negated so the strip moves the opposite way and brings that item
		// to the start position. For example, an item at local x 400 gives SetStartPos(-400),
		// which puts the strip at world x -400 plus startPosOffset.x.
		swipe.SetStartPos(-item.transform.localPosition.x);
	}

	/// <summary>
	/// Returns true when the device reports any reachability. When it does not, it also shows a
	/// no-internet popup, so call it only when a purchase is about to start.
	/// </summary>
	public bool IsInternet()
	{
		bool haveInternet = false;

		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			// MenuController2 takes precedence. Otherwise GamePopupsController.instance is used
			// without a null check, so one of the two must exist whenever the device is offline.
			if(MenuController2.instance != null)
			{
				MenuController2.instance.ShowNoInternet();
			}
			else
			{
				GamePopupsController.instance.ShowNoInternet();
			}
		}
		else
		{
			haveInternet = true;
		}

		return haveInternet;
	}

	public void TryBuy1()
	{
		// IsInternet runs first. Offline, the popup appears even if double money is already owned;
		// online and owned, nothing happens.
		if(IsInternet() && 
		   PrefsManager.prefsContainer.doubleMoney == 0)
		{
			ShopManager.instance.Buy(ShopManager.PurchaseType.doubleMoney);
		}
	}

	/// <summary>
	/// One button serves both panes. The active pane decides whether this converts premium into
	/// storePurchase[8]'s currency or buys the premium1 product for real money.
	/// </summary>
	public void TryBuy2()
	{
		// MoneyPane.activeSelf is the only switch. If both panes are inactive, the else branch
		// runs.
		if(MoneyPane.activeSelf == true)
		{
			// The "buy" event is logged before the affordability check, so it is sent even when
			// the player cannot pay. It carries the current soft balance and the highest unlocked
			// car and race ids.
			SwrveEvents.instance.SendEvent("navigation.shop.soft.buy" + StoreData.instance.storePurchase[8].swrve_id,
				                               "softBalance", ShopManager.instance.GetMoney().ToString(),
				                               "highestCarUnlocked", "id_" + UserProperties.instance.propertieValue[
						                       UserProperties.instance.GetPropertiesId("highest_car_unlocked")].
						                       ToString(),
				                               "highestRaceUnlocked", "id_" + UserProperties.instance.propertieValue[
						                       UserProperties.instance.GetPropertiesId("highest_race_unlocked")].
						                       ToString());			

			// An equal balance passes. For example, premium 50 against a hard_cost of 50 opens the
			// confirmation.
			if(ShopManager.instance.GetPremium() >= StoreData.instance.storePurchase[8].hard_cost)
			{
				// Nothing is debited here. The balance changes only if the popup calls LateBuy2.
				// If neither popup controller exists, the click does nothing beyond the log.
				if(MenuController2.instance != null)
				{
					MenuController2.instance.ShowBuyPopup2("Confirmation required", "buy cash", 
			                                               StoreData.instance.storePurchase[8].hard_cost, LateBuy2);
				}
				else if(GamePopupsController.instance != null)
				{
					GamePopupsController.instance.ShowBuyPopup2("Confirmation required", "buy cash", 
					                                            StoreData.instance.storePurchase[8].hard_cost, LateBuy2);
				}
			}
			else
			{
				// Set shop trigger
				Global.shopTrigger = "buySoftMissing";

				// The shortfall is hard_cost minus the current premium balance. For example, a
				// cost of 50 with 35 owned asks for 15. Convert.ToInt32 rounds a floating
				// difference to the nearest integer rather than truncating it.
				if(MenuController2.instance != null)
				{
					MenuController2.instance.ShowNoPremiumPopup(
		                System.Convert.ToInt32(StoreData.instance.storePurchase[8].hard_cost - 
		                                       ShopManager.instance.GetPremium()));
				}
				else if(GamePopupsController.instance != null)
				{
					GamePopupsController.instance.ShowNoPremiumPopup(
						System.Convert.ToInt32(StoreData.instance.storePurchase[8].hard_cost - 
						                       ShopManager.instance.GetPremium()));
				}
			}
		}
		else
		{
			// Premium-pane purchases go to the store only after the connectivity check, which
			// shows its own popup when offline.
			if(IsInternet())
			{
				ShopManager.instance.Buy(ShopManager.PurchaseType.premium1);
			}
		}
	}
	
	/// <summary>
	/// Confirmation callback passed to ShowBuyPopup2 by TryBuy2. Affordability is not checked again
	/// here, so the balance is assumed unchanged since the popup opened.
	/// </summary>
	public void LateBuy2()
	{
		// Logs
		SwrveEvents.instance.SendEvent("navigation.shop.soft.bought" + StoreData.instance.storePurchase[8].swrve_id,
		                               "softBalance", ShopManager.instance.GetMoney().ToString(),
		                               "highestCarUnlocked", "id_" + UserProperties.instance.propertieValue[
				                       UserProperties.instance.GetPropertiesId("highest_car_unlocked")].
				                       ToString(),
		                               "highestRaceUnlocked", "id_" + UserProperties.instance.propertieValue[
				                       UserProperties.instance.GetPropertiesId("highest_race_unlocked")].
				                       ToString());
		
		// Save new purchase
		PlayerPrefs.SetInt("newPurchaseSoft", StoreData.instance.storePurchase[8].swrve_id);			
		
		// Check new purchase
		if(PlayerPrefs.GetInt("newPurchase", 0) != 0)
		{
			// Reports the last recorded real-money purchase id as spent on a conversion.
			SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + 
			                               PlayerPrefs.GetInt("newPurchase", 0),
			                               "usedToBuy", "convert");
			// Resetting the key to zero makes the "used" event fire at most once per recorded
			// purchase.
			PlayerPrefs.SetInt("newPurchase", 0);
		}
		
		// Send virtual item purchase event
		SwrveEvents.instance.SendItemVirtual("S_PACK(" + StoreData.instance.storePurchase[8].swrve_id + ")",
		                                     "premium", StoreData.instance.storePurchase[8].hard_cost, 1);
		
		// Update balance
		ShopManager.instance.DebitPremiumBalance(StoreData.instance.storePurchase[8].hard_cost);
		// The debit comes before the credit. Because the "bought" event above read GetMoney before
		// this credit, its softBalance is the pre-purchase value.
		ShopManager.instance.CreditBalance(StoreData.instance.storePurchase[8].currency_amount);
	}
	
	/// <summary>
	/// Same flow as TryBuy2, using storePurchase[9] and the premium2 product.
	/// </summary>
	public void TryBuy3()
	{
		if(MoneyPane.activeSelf == true)
		{
			// Log event
			SwrveEvents.instance.SendEvent("navigation.shop.soft.buy" + StoreData.instance.storePurchase[9].swrve_id,
			                               "softBalance", ShopManager.instance.GetMoney().ToString(),
			                               "highestCarUnlocked", "id_" + UserProperties.instance.propertieValue[
					                       UserProperties.instance.GetPropertiesId("highest_car_unlocked")].
					                       ToString(),
			                               "highestRaceUnlocked", "id_" + UserProperties.instance.propertieValue[
					                       UserProperties.instance.GetPropertiesId("highest_race_unlocked")].
					                       ToString());													   
			
			// Same inclusive check as TryBuy2, against entry 9's hard_cost.
			if(ShopManager.instance.GetPremium() >= StoreData.instance.storePurchase[9].hard_cost)
			{
				if(MenuController2.instance != null)
				{
					MenuController2.instance.ShowBuyPopup2("Confirmation required", "buy cash", 
					                                       StoreData.instance.storePurchase[9].hard_cost, LateBuy3);
				}
				else if(GamePopupsController.instance != null)
				{
					GamePopupsController.instance.ShowBuyPopup2("Confirmation required", "buy cash", 
					                                            StoreData.instance.storePurchase[9].hard_cost, LateBuy3);
				}
			}
			else
			{
				// Set before the popup so the value survives OnDisable when the shop closes.
				Global.shopTrigger = "buySoftMissing";

				if(MenuController2.instance != null)
				{
					MenuController2.instance.ShowNoPremiumPopup(
						System.Convert.ToInt32(StoreData.instance.storePurchase[9].hard_cost - 
						                       ShopManager.instance.GetPremium()));
				}
				else if(GamePopupsController.instance != null)
				{
					GamePopupsController.instance.ShowNoPremiumPopup(
						System.Convert.ToInt32(StoreData.instance.storePurchase[9].hard_cost - 
						                       ShopManager.instance.GetPremium()));
				}
			}
		}
		else
		{
			if(IsInternet())
			{
				ShopManager.instance.Buy(ShopManager.PurchaseType.premium2);
			}
		}
	}
	
	/// <summary>
	/// Callback for TryBuy3. Same steps and order as LateBuy2, applied to storePurchase[9].
	/// </summary>
	public void LateBuy3()
	{
		// Log event
		SwrveEvents.instance.SendEvent("navigation.shop.soft.bought" + StoreData.instance.storePurchase[9].swrve_id, 
		                               "softBalance", ShopManager.instance.GetMoney().ToString(), 
		                               "highestCarUnlocked", "id_" + UserProperties.instance.propertieValue[
				                       UserProperties.instance.GetPropertiesId("highest_car_unlocked")].
				                       ToString(), 
		                               "highestRaceUnlocked", "id_" + UserProperties.instance.propertieValue[
				                       UserProperties.instance.GetPropertiesId("highest_race_unlocked")].
				                       ToString());	
		
		// Save new purchase
		PlayerPrefs.SetInt("newPurchaseSoft", StoreData.instance.storePurchase[9].swrve_id);			
		
		// Check new purchase
		if(PlayerPrefs.GetInt("newPurchase", 0) != 0)
		{
			SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + 
			                               PlayerPrefs.GetInt("newPurchase", 0),
			                               "usedToBuy", "convert");
			PlayerPrefs.SetInt("newPurchase", 0);
		}
		
		// Send virtual item purchase event
		SwrveEvents.instance.SendItemVirtual("S_PACK(" + StoreData.instance.storePurchase[9].swrve_id + ")",
		                                     "premium", StoreData.instance.storePurchase[9].hard_cost, 1);
		
		// Update balance
		ShopManager.instance.DebitPremiumBalance(StoreData.instance.storePurchase[9].hard_cost);
		// Credits entry 9's currency_amount after its hard_cost has been debited.
		ShopManager.instance.CreditBalance(StoreData.instance.storePurchase[9].currency_amount);
	}
	
	/// <summary>
	/// Same flow as TryBuy2, using storePurchase[10] and the premium3 product.
	/// </summary>
	public void TryBuy4()
	{
		if(MoneyPane.activeSelf == true)
		{
			// Log event
			SwrveEvents.instance.SendEvent("navigation.shop.soft.buy" + StoreData.instance.storePurchase[10].swrve_id,
			                               "softBalance", ShopManager.instance.GetMoney().ToString(),
			                               "highestCarUnlocked", "id_" + UserProperties.instance.propertieValue[
					                       UserProperties.instance.GetPropertiesId("highest_car_unlocked")].
					                       ToString(),
			                               "highestRaceUnlocked", "id_" + UserProperties.instance.propertieValue[
					                       UserProperties.instance.GetPropertiesId("highest_race_unlocked")].
					                       ToString());													   

			if(ShopManager.instance.GetPremium() >= StoreData.instance.storePurchase[10].hard_cost)
			{
				if(MenuController2.instance != null)
				{
					MenuController2.instance.ShowBuyPopup2("Confirmation required", "buy cash", 
					                                       StoreData.instance.storePurchase[10].hard_cost, LateBuy4);
				}
				else if(GamePopupsController.instance != null)
				{
					GamePopupsController.instance.ShowBuyPopup2("Confirmation required", "buy cash", 
					                                            StoreData.instance.storePurchase[10].hard_cost, LateBuy4);
				}
			}
			else
			{
				// Entry 10 is unaffordable, so the trigger that OnDisable keeps is recorded.
				Global.shopTrigger = "buySoftMissing";

				if(MenuController2.instance != null)
				{
					MenuController2.instance.ShowNoPremiumPopup(
						System.Convert.ToInt32(StoreData.instance.storePurchase[10].hard_cost - 
						                       ShopManager.instance.GetPremium()));
				}
				else if(GamePopupsController.instance != null)
				{
					GamePopupsController.instance.ShowNoPremiumPopup(
						System.Convert.ToInt32(StoreData.instance.storePurchase[10].hard_cost - 
						                       ShopManager.instance.GetPremium()));
				}
			}
		}
		else
		{
			if(IsInternet())
			{
				ShopManager.instance.Buy(ShopManager.PurchaseType.premium3);
			}
		}
	}
	
	/// <summary>
	/// Callback for TryBuy4. Logs, records entry 10 in "newPurchaseSoft", reports any pending
	/// "newPurchase", then debits and credits.
	/// </summary>
	public void LateBuy4()
	{
		// Log
		SwrveEvents.instance.SendEvent("navigation.shop.soft.bought" + StoreData.instance.storePurchase[10].swrve_id, 
		                               "softBalance", ShopManager.instance.GetMoney().ToString(), 
		                               "highestCarUnlocked", "id_" + UserProperties.instance.propertieValue[
				                       UserProperties.instance.GetPropertiesId("highest_car_unlocked")].
				                       ToString(), 
		                               "highestRaceUnlocked", "id_" + UserProperties.instance.propertieValue[
				                       UserProperties.instance.GetPropertiesId("highest_race_unlocked")].
				                       ToString());

		// Save new purchase
		PlayerPrefs.SetInt("newPurchaseSoft", StoreData.instance.storePurchase[10].swrve_id);			
		
		// Check new purchase
		if(PlayerPrefs.GetInt("newPurchase", 0) != 0)
		{
			SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + 
			                               PlayerPrefs.GetInt("newPurchase", 0),
			                               "usedToBuy", "convert");
			PlayerPrefs.SetInt("newPurchase", 0);
		}
		
		// Send virtual item purchase event
		SwrveEvents.instance.SendItemVirtual("S_PACK(" + StoreData.instance.storePurchase[10].swrve_id + ")",
		                                     "premium", StoreData.instance.storePurchase[10].hard_cost, 1);
		
		// Update balance
		ShopManager.instance.DebitPremiumBalance(StoreData.instance.storePurchase[10].hard_cost);
		// Soft currency from entry 10 is added only after its premium cost is removed.
		ShopManager.instance.CreditBalance(StoreData.instance.storePurchase[10].currency_amount);
	}
	
	/// <summary>
	/// Same flow as TryBuy2, using storePurchase[11] and the premium4 product.
	/// </summary>
	public void TryBuy5()
	{
		if(MoneyPane.activeSelf == true)
		{
			// Log event
			SwrveEvents.instance.SendEvent("navigation.shop.soft.buy" + StoreData.instance.storePurchase[11].swrve_id,
			                               "softBalance", ShopManager.instance.GetMoney().ToString(),
			                               "highestCarUnlocked", "id_" + UserProperties.instance.propertieValue[
					                       UserProperties.instance.GetPropertiesId("highest_car_unlocked")].
					                       ToString(),
			                               "highestRaceUnlocked", "id_" + UserProperties.instance.propertieValue[
					                       UserProperties.instance.GetPropertiesId("highest_race_unlocked")].
					                       ToString());													   			
			
			if(ShopManager.instance.GetPremium() >= StoreData.instance.storePurchase[11].hard_cost)
			{
				if(MenuController2.instance != null)
				{
					MenuController2.instance.ShowBuyPopup2("Confirmation required", "buy cash", 
					                                       StoreData.instance.storePurchase[11].hard_cost, LateBuy5);
				}
				else if(GamePopupsController.instance != null)
				{
					GamePopupsController.instance.ShowBuyPopup2("Confirmation required", "buy cash", 
					                                            StoreData.instance.storePurchase[11].hard_cost, LateBuy5);
				}
			}
			else
			{
				// Entry 11 is unaffordable, so the trigger is recorded before the shortfall popup.
				Global.shopTrigger = "buySoftMissing";

				if(MenuController2.instance != null)
				{
					MenuController2.instance.ShowNoPremiumPopup(
						System.Convert.ToInt32(StoreData.instance.storePurchase[11].hard_cost - 
						                       ShopManager.instance.GetPremium()));
				}
				else if(GamePopupsController.instance != null)
				{
					GamePopupsController.instance.ShowNoPremiumPopup(
						System.Convert.ToInt32(StoreData.instance.storePurchase[11].hard_cost - 
						                       ShopManager.instance.GetPremium()));
				}
			}

		}
		else
		{
			if(IsInternet())
			{
				ShopManager.instance.Buy(ShopManager.PurchaseType.premium4);
			}
		}
	}

	/// <summary>
	/// Callback for TryBuy5. Same order as LateBuy2 on storePurchase[11].
	/// </summary>
	public void LateBuy5()
	{
		// Log event
		SwrveEvents.instance.SendEvent("navigation.shop.soft.bought" + StoreData.instance.storePurchase[11].swrve_id, 
		                               "softBalance", ShopManager.instance.GetMoney().ToString(), 
		                               "highestCarUnlocked", "id_" + UserProperties.instance.propertieValue[
				                       UserProperties.instance.GetPropertiesId("highest_car_unlocked")].
				                       ToString(), 
		                               "highestRaceUnlocked", "id_" + UserProperties.instance.propertieValue[
				                       UserProperties.instance.GetPropertiesId("highest_race_unlocked")].
				                       ToString());

		// Save new purchase
		PlayerPrefs.SetInt("newPurchaseSoft", StoreData.instance.storePurchase[11].swrve_id);			
		
		// Check new purchase
		if(PlayerPrefs.GetInt("newPurchase", 0) != 0)
		{
			SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + 
			                               PlayerPrefs.GetInt("newPurchase", 0),
			                               "usedToBuy", "convert");
			PlayerPrefs.SetInt("newPurchase", 0);
		}
		
		// Send virtual item purchase event
		SwrveEvents.instance.SendItemVirtual("S_PACK(" + StoreData.instance.storePurchase[11].swrve_id + ")",
		                                     "premium", StoreData.instance.storePurchase[11].hard_cost, 1);
		
		// Update balance
		ShopManager.instance.DebitPremiumBalance(StoreData.instance.storePurchase[11].hard_cost);
		// Completes the conversion for entry 11: hard_cost out, currency_amount in.
		ShopManager.instance.CreditBalance(StoreData.instance.storePurchase[11].currency_amount);
	}
	
	/// <summary>
	/// Same flow as TryBuy2, using storePurchase[12] and the premium5 product.
	/// </summary>
	public void TryBuy6()
	{
		if(MoneyPane.activeSelf == true)
		{
			// Log event
			SwrveEvents.instance.SendEvent("navigation.shop.soft.buy" + StoreData.instance.storePurchase[12].swrve_id,
			                               "softBalance", ShopManager.instance.GetMoney().ToString(),
			                               "highestCarUnlocked", "id_" + UserProperties.instance.propertieValue[
					                       UserProperties.instance.GetPropertiesId("highest_car_unlocked")].
					                       ToString(),
			                               "highestRaceUnlocked", "id_" + UserProperties.instance.propertieValue[
					                       UserProperties.instance.GetPropertiesId("highest_race_unlocked")].
					                       ToString());													   			
			
			if(ShopManager.instance.GetPremium() >= StoreData.instance.storePurchase[12].hard_cost)
			{
				if(MenuController2.instance != null)
				{
					MenuController2.instance.ShowBuyPopup2("Confirmation required", "buy cash", 
					                                       StoreData.instance.storePurchase[12].hard_cost, LateBuy6);
				}
				else if(GamePopupsController.instance != null)
				{
					GamePopupsController.instance.ShowBuyPopup2("Confirmation required", "buy cash", 
					                                            StoreData.instance.storePurchase[12].hard_cost, LateBuy6);
				}
			}
			else
			{
				// Entry 12 is unaffordable, so the trigger is recorded before the shortfall popup.
				Global.shopTrigger = "buySoftMissing";

				if(MenuController2.instance != null)
				{
					MenuController2.instance.ShowNoPremiumPopup(
						System.Convert.ToInt32(StoreData.instance.storePurchase[12].hard_cost - 
						                       ShopManager.instance.GetPremium()));
				}
				else if(GamePopupsController.instance != null)
				{
					GamePopupsController.instance.ShowNoPremiumPopup(
						System.Convert.ToInt32(StoreData.instance.storePurchase[12].hard_cost - 
						                       ShopManager.instance.GetPremium()));
				}
			}
		}
		else
		{
			if(IsInternet())
			{
				ShopManager.instance.Buy(ShopManager.PurchaseType.premium5);
			}
		}
	}

	/// <summary>
	/// Callback for TryBuy6. Same order as LateBuy2 on storePurchase[12].
	/// </summary>
	public void LateBuy6()
	{
		// Log event
		SwrveEvents.instance.SendEvent("navigation.shop.soft.bought" + StoreData.instance.storePurchase[12].swrve_id, 
		                               "softBalance", ShopManager.instance.GetMoney().ToString(), 
		                               "highestCarUnlocked", "id_" + UserProperties.instance.propertieValue[
				                       UserProperties.instance.GetPropertiesId("highest_car_unlocked")].
				                       ToString(), 
		                               "highestRaceUnlocked", "id_" + UserProperties.instance.propertieValue[
				                       UserProperties.instance.GetPropertiesId("highest_race_unlocked")].
				                       ToString());

		// Save new purchase
		PlayerPrefs.SetInt("newPurchaseSoft", StoreData.instance.storePurchase[12].swrve_id);			
		
		// Check new purchase
		if(PlayerPrefs.GetInt("newPurchase", 0) != 0)
		{
			SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + 
			                               PlayerPrefs.GetInt("newPurchase", 0),
			                               "usedToBuy", "convert");
			PlayerPrefs.SetInt("newPurchase", 0);
		}
		
		// Send virtual item purchase event
		SwrveEvents.instance.SendItemVirtual("S_PACK(" + StoreData.instance.storePurchase[12].swrve_id + ")",
		                                     "premium", StoreData.instance.storePurchase[12].hard_cost, 1);
		
		// Update balance
		ShopManager.instance.DebitPremiumBalance(StoreData.instance.storePurchase[12].hard_cost);
		// Completes the conversion for entry 12 after the debit above.
		ShopManager.instance.CreditBalance(StoreData.instance.storePurchase[12].currency_amount);
	}
	
	/// <summary>
	/// Same flow as TryBuy2, using storePurchase[13] and the premium6 product.
	/// </summary>
	public void TryBuy7()
	{
		if(MoneyPane.activeSelf == true)
		{
			// Log event
			SwrveEvents.instance.SendEvent("navigation.shop.soft.buy" + StoreData.instance.storePurchase[13].swrve_id,
			                               "softBalance", ShopManager.instance.GetMoney().ToString(),
			                               "highestCarUnlocked", "id_" + UserProperties.instance.propertieValue[
					                       UserProperties.instance.GetPropertiesId("highest_car_unlocked")].
					                       ToString(),
			                               "highestRaceUnlocked", "id_" + UserProperties.instance.propertieValue[
					                       UserProperties.instance.GetPropertiesId("highest_race_unlocked")].
					                       ToString());													   						
			
			if(ShopManager.instance.GetPremium() >= StoreData.instance.storePurchase[13].hard_cost)
			{
				if(MenuController2.instance != null)
				{
					MenuController2.instance.ShowBuyPopup2("Confirmation required", "buy cash", 
					                                       StoreData.instance.storePurchase[13].hard_cost, LateBuy7);
				}
				else if(GamePopupsController.instance != null)
				{
					GamePopupsController.instance.ShowBuyPopup2("Confirmation required", "buy cash", 
					                                            StoreData.instance.storePurchase[13].hard_cost, LateBuy7);
				}
			}
			else
			{
				// Entry 13 is unaffordable, so the trigger is recorded before the shortfall popup.
				Global.shopTrigger = "buySoftMissing";

				if(MenuController2.instance != null)
				{
					MenuController2.instance.ShowNoPremiumPopup(
						System.Convert.ToInt32(StoreData.instance.storePurchase[13].hard_cost - 
						                       ShopManager.instance.GetPremium()));
				}
				else if(GamePopupsController.instance != null)
				{
					GamePopupsController.instance.ShowNoPremiumPopup(
						System.Convert.ToInt32(StoreData.instance.storePurchase[13].hard_cost - 
						                       ShopManager.instance.GetPremium()));
				}
			}
		}
		else
		{
			if(IsInternet())
			{
				ShopManager.instance.Buy(ShopManager.PurchaseType.premium6);
			}
		}
	}
	
	/// <summary>
	/// Callback for TryBuy7. Same order as LateBuy2 on storePurchase[13].
	/// </summary>
	public void LateBuy7()
	{
		// Log event
		SwrveEvents.instance.SendEvent("navigation.shop.soft.bought" + StoreData.instance.storePurchase[13].swrve_id, 
		                               "softBalance", ShopManager.instance.GetMoney().ToString(), 
		                               "highestCarUnlocked", "id_" + UserProperties.instance.propertieValue[
				                       UserProperties.instance.GetPropertiesId("highest_car_unlocked")].
				                       ToString(), 
		                               "highestRaceUnlocked", "id_" + UserProperties.instance.propertieValue[
				                       UserProperties.instance.GetPropertiesId("highest_race_unlocked")].
				                       ToString());

		// Save new purchase
		PlayerPrefs.SetInt("newPurchaseSoft", StoreData.instance.storePurchase[13].swrve_id);			
		
		// Check new purchase
		if(PlayerPrefs.GetInt("newPurchase", 0) != 0)
		{
			SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + 
			                               PlayerPrefs.GetInt("newPurchase", 0),
			                               "usedToBuy", "convert");
			// Cleared so a later conversion does not report the same real-money purchase again.
			PlayerPrefs.SetInt("newPurchase", 0);
		}
		
		// Send virtual item purchase event
		SwrveEvents.instance.SendItemVirtual("S_PACK(" + StoreData.instance.storePurchase[13].swrve_id + ")",
		                                     "premium", StoreData.instance.storePurchase[13].hard_cost, 1);
		
		// Update balance
		ShopManager.instance.DebitPremiumBalance(StoreData.instance.storePurchase[13].hard_cost);
		// Completes the conversion for entry 13: premium debited first, then soft currency
		// credited.
		ShopManager.instance.CreditBalance(StoreData.instance.storePurchase[13].currency_amount);
	}
}

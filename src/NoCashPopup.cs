/*
 * Shows a top-up offer when the player lacks premium currency, choosing one of six store packs by
 * how much is missing, and reports what happens to the Swrve analytics service. ShowPopup stores
 * the missing amount, hides every pack panel and lets SetPurchasePopup show the first pack whose
 * currency_amount covers it. SetPurchasePopup also records the chosen Swrve id in a static field
 * and flags GaragePane when one exists. Each BuyN handler requests pack N through ShopManager and
 * sends events, or shows a no-internet notice. StoreData packs are read at index 1 to 6, while the
 * panel, price and amount arrays use 0 to 5.
 */
using UnityEngine;

public class NoCashPopup : MonoBehaviour {

	public TextMesh headline;
	public TextMesh text;
	public TextMesh left;
	public TextMesh right;
	/// <summary>
	/// One panel per pack tier, indexed 0 to 5 for packs 1 to 6; after CloseAllPurchases hides them
	/// all, SetPurchasePopup activates exactly one.
	/// </summary>
	public GameObject[] purchasePopup;
	/// <summary>
	/// Price labels, indexed like purchasePopup; only the entry of the chosen tier is refreshed on
	/// each show.
	/// </summary>
	public TextMesh[] price;
	public TextMesh[] amount;
	/// <summary>
	/// Missing amount from the last ShowPopup; SetPurchasePopup and every Buy handler read this for
	/// the analytics value, not their own arguments.
	/// </summary>
	public int premiumValue;
	/// <summary>
	/// Swrve id of the pack last offered, static so it can be read through the class without a
	/// reference to the popup.
	/// </summary>
	public static int purchaseSwrveId;
	/// <summary>
	/// Missing amount of the last ShowPopup, static like purchaseSwrveId, and assigned only after
	/// the pack has been chosen.
	/// </summary>
	public static int missingPremium;

	void Start () {
	
	}

	public void ShowPopup(int value){
		// Assigned before SetPurchasePopup runs, because that method reports premiumValue rather
		// than its own parameter in the show event.
		premiumValue = value;
		// Hides panels left on by an earlier show, so only the tier picked below stays visible.
		CloseAllPurchases ();
		SetPurchasePopup (value);
		missingPremium = value;
	}

	/// <summary>
	/// Deactivates every pack panel; a null entry in purchasePopup would throw here.
	/// </summary>
	public void CloseAllPurchases(){
		for (int i = 0; i < purchasePopup.Length; i++) {
			purchasePopup[i].SetActive(false);
		}
	}

	/// <summary>
	/// Tests packs 1 to 5 in rising index order, so a pack is reached only when every earlier pack
	/// is smaller than value. For example, with amounts 100 and 500 for packs 1 and 2, a value of
	/// 250 fails the first test and passes the second, so purchasePopup[1] is shown and
	/// purchaseIndex becomes 2.
	/// </summary>
	public void SetPurchasePopup(int value){
		bool hasGaragePane;
		int purchaseIndex;
		// The analytics value is capped at 199, so a shortfall of 350 is reported as 199; the tier
		// choice below still uses the full value.
		int missingPremiumForSwrve = premiumValue;
		if (missingPremiumForSwrve > 199)
						missingPremiumForSwrve = 199;
				
		// Whether a garage pane exists is checked once and reused at the end of the method.
		if(GaragePane.instance != null){
			hasGaragePane = true;
		}
		else{
			hasGaragePane = false;
		}
		
		// Tells the garage pane that a purchase offer has been shown.
		if(hasGaragePane)
			GaragePane.instance.eventPurchaseShowed = true;
		
		if (value <= StoreData.instance.storePurchase [1].currency_amount) {
			price [0].text = ShopManager.instance.GetPrice (ShopManager.PurchaseType.premium1);
			amount [0].text = ShopManager.instance.GetReward (ShopManager.PurchaseType.premium1).ToString();
			purchasePopup[0].SetActive(true);
			purchaseIndex = 1;
			// Each branch writes the chosen pack's Swrve id to the static field and also sends it
			// in the show event as "id_" plus the id.
			purchaseSwrveId = StoreData.instance.storePurchase[1].swrve_id;
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.show", "purchaseID", "id_" + StoreData.instance.storePurchase[1].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
		} else if (value <= StoreData.instance.storePurchase [2].currency_amount) {
			price [1].text = ShopManager.instance.GetPrice (ShopManager.PurchaseType.premium2);
			amount [1].text = ShopManager.instance.GetReward (ShopManager.PurchaseType.premium2).ToString();
			purchasePopup[1].SetActive(true);
			purchaseIndex = 2;
			purchaseSwrveId = StoreData.instance.storePurchase[2].swrve_id;
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.show", "purchaseID", "id_" + StoreData.instance.storePurchase[2].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
		} else if (value <= StoreData.instance.storePurchase [3].currency_amount) {
			price [2].text = ShopManager.instance.GetPrice (ShopManager.PurchaseType.premium3);
			amount [2].text = ShopManager.instance.GetReward (ShopManager.PurchaseType.premium3).ToString();
			purchasePopup[2].SetActive(true);
			purchaseIndex = 3;
			purchaseSwrveId = StoreData.instance.storePurchase[3].swrve_id;
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.show", "purchaseID", "id_" + StoreData.instance.storePurchase[3].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
		} else if (value <= StoreData.instance.storePurchase [4].currency_amount) {
			price [3].text = ShopManager.instance.GetPrice (ShopManager.PurchaseType.premium4);
			amount [3].text = ShopManager.instance.GetReward (ShopManager.PurchaseType.premium4).ToString();
			purchasePopup[3].SetActive(true);
			purchaseIndex = 4;
			purchaseSwrveId = StoreData.instance.storePurchase[4].swrve_id;
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.show", "purchaseID", "id_" + StoreData.instance.storePurchase[4].swrve_id, "missingPremium",missingPremiumForSwrve.ToString());
		} else if (value <= StoreData.instance.storePurchase [5].currency_amount) {
			price [4].text = ShopManager.instance.GetPrice (ShopManager.PurchaseType.premium5);
			amount [4].text = ShopManager.instance.GetReward (ShopManager.PurchaseType.premium5).ToString();
			purchasePopup[4].SetActive(true);
			purchaseIndex = 5;
			purchaseSwrveId = StoreData.instance.storePurchase[5].swrve_id;
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.show", "purchaseID", "id_" + StoreData.instance.storePurchase[5].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
		} else {
			price [5].text = ShopManager.instance.GetPrice (ShopManager.PurchaseType.premium6);
			amount [5].text = ShopManager.instance.GetReward (ShopManager.PurchaseType.premium6).ToString();
			purchasePopup[5].SetActive(true);
			purchaseIndex = 6;
			purchaseSwrveId = StoreData.instance.storePurchase[6].swrve_id;
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.show", "purchaseID", "id_" + StoreData.instance.storePurchase[6].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
		}
		
		// The garage gets the offered pack id only while its upgrades view is active;
		// purchaseIndex is assigned in every branch above.
		if(hasGaragePane && GaragePane.instance.upgrades.activeSelf)
			GaragePane.instance.eventPurchaseID = StoreData.instance.storePurchase [purchaseIndex].swrve_id;
	}

	/// <summary>
	/// Closing goes through the menu controller when one exists, otherwise through the in-game
	/// popup controller; with neither present nothing happens.
	/// </summary>
	public void ClosePopup(){
		if (MenuController2.instance != null) {
			MenuController2.instance.CloseNoCashPopup();
		} else if (GamePopupsController.instance != null) {
			GamePopupsController.instance.CloseNoCashPopup();
		}
	}

	/// <summary>
	/// Buys pack 1. With a network, the purchase is requested first and the events follow in the
	/// same call. Offline, only a no-internet notice is shown, and the menu controller is preferred
	/// over the in-game one.
	/// </summary>
	public void Buy1(){
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			ShopManager.instance.Buy (ShopManager.PurchaseType.premium1);
			// Capped at 199 as in SetPurchasePopup.
			int missingPremiumForSwrve = premiumValue;
			if (missingPremiumForSwrve > 199)
				missingPremiumForSwrve = 199;
			
			// At most one garage event is sent: the upgrades event while upgrades is open, the car
			// event while neither upgrades nor customize is open, and none in the customize view
			// or without a garage.
			if(GaragePane.instance != null && GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
				SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium_buy", "purchaseID", "id_" + StoreData.instance.storePurchase[1].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
			else if(GaragePane.instance != null && !GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
				SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.buy", "purchaseID", "id_" + StoreData.instance.storePurchase[1].swrve_id.ToString(), "missingPremium", missingPremiumForSwrve.ToString());
			
			// The popup buy event is sent in every online case, with or without a garage.
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.buy" , "purchaseID", "id_" + StoreData.instance.storePurchase[1].swrve_id.ToString(), "missingPremium", missingPremiumForSwrve.ToString());
		} else {
			if(MenuController2.instance != null){
				MenuController2.instance.ShowNoInternet();
			}else if(GamePopupsController.instance != null ){
				GamePopupsController.instance.ShowNoInternet();
			}	
		}
	}

	/// <summary>
	/// Same flow as Buy1 for pack 2, reading storePurchase[2] for every event.
	/// </summary>
	public void Buy2(){
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			ShopManager.instance.Buy (ShopManager.PurchaseType.premium2);
			int missingPremiumForSwrve = premiumValue;
			if (missingPremiumForSwrve > 199)
				missingPremiumForSwrve = 199;
			
			if(GaragePane.instance != null && GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
				SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium_buy", "purchaseID", "id_" + StoreData.instance.storePurchase[2].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
			else if(GaragePane.instance != null && !GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
				SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.buy", "purchaseID", "id_" + StoreData.instance.storePurchase[2].swrve_id.ToString(), "missingPremium", missingPremiumForSwrve.ToString());
			
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.buy", "purchaseID", "id_" + StoreData.instance.storePurchase[2].swrve_id.ToString(), "missingPremium", missingPremiumForSwrve.ToString());
		}  else {
			if(MenuController2.instance != null){
				MenuController2.instance.ShowNoInternet();
			}else if(GamePopupsController.instance != null ){
				GamePopupsController.instance.ShowNoInternet();
			}	
		}
	}

	/// <summary>
	/// Same flow as Buy1 for pack 3, reading storePurchase[3].
	/// </summary>
	public void Buy3(){
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			ShopManager.instance.Buy (ShopManager.PurchaseType.premium3);
			int missingPremiumForSwrve = premiumValue;
			if (missingPremiumForSwrve > 199)
				missingPremiumForSwrve = 199;
			
			if(GaragePane.instance != null && GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
				SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium_buy", "purchaseID", "id_" + StoreData.instance.storePurchase[3].swrve_id.ToString(), "missingPremium", missingPremiumForSwrve.ToString());
			else if(GaragePane.instance != null && !GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
				SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.buy", "purchaseID", "id_" + StoreData.instance.storePurchase[3].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
			
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.buy", "purchaseID", "id_" + StoreData.instance.storePurchase[3].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
		}  else {
			if(MenuController2.instance != null){
				MenuController2.instance.ShowNoInternet();
			}else if(GamePopupsController.instance != null ){
				GamePopupsController.instance.ShowNoInternet();
			}	
		}
	}

	/// <summary>
	/// Same flow as Buy1 for pack 4, reading storePurchase[4].
	/// </summary>
	public void Buy4(){
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			ShopManager.instance.Buy (ShopManager.PurchaseType.premium4);
			int missingPremiumForSwrve = premiumValue;
			if (missingPremiumForSwrve > 199)
				missingPremiumForSwrve = 199;
			
			if(GaragePane.instance != null && GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
				SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium_buy", "purchaseID", "id_" + StoreData.instance.storePurchase[4].swrve_id.ToString(), "missingPremium", missingPremiumForSwrve.ToString());
			else if(GaragePane.instance != null && !GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
				SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.buy", "purchaseID", "id_" + StoreData.instance.storePurchase[4].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
			
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.buy", "purchaseID", "id_" + StoreData.instance.storePurchase[4].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
		}  else {
			if(MenuController2.instance != null){
				MenuController2.instance.ShowNoInternet();
			}else if(GamePopupsController.instance != null ){
				GamePopupsController.instance.ShowNoInternet();
			}	
		}
	}

	/// <summary>
	/// Same flow as Buy1 for pack 5, reading storePurchase[5].
	/// </summary>
	public void Buy5(){
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			ShopManager.instance.Buy (ShopManager.PurchaseType.premium5);
			int missingPremiumForSwrve = premiumValue;
			if (missingPremiumForSwrve > 199)
				missingPremiumForSwrve = 199;
			
			if(GaragePane.instance != null && GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
				SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium_buy", "purchaseID", "id_" + StoreData.instance.storePurchase[5].swrve_id.ToString(), "missingPremium", missingPremiumForSwrve.ToString());
			else if(GaragePane.instance != null && !GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
				SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.buy", "purchaseID", "id_" + StoreData.instance.storePurchase[5].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
			
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.buy", "purchaseID", "id_" + StoreData.instance.storePurchase[5].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
		}  else {
			if(MenuController2.instance != null){
				MenuController2.instance.ShowNoInternet();
			}else if(GamePopupsController.instance != null ){
				GamePopupsController.instance.ShowNoInternet();
			}	
		}
	}

	/// <summary>
	/// Same flow as Buy1 for the largest pack 6, reading storePurchase[6].
	/// </summary>
	public void Buy6(){
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			ShopManager.instance.Buy (ShopManager.PurchaseType.premium6);
			int missingPremiumForSwrve = premiumValue;
			if (missingPremiumForSwrve > 199)
				missingPremiumForSwrve = 199;
			
			if(GaragePane.instance != null && GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
				SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium_buy", "purchaseID", "id_" + StoreData.instance.storePurchase[6].swrve_id.ToString(), "missingPremium", missingPremiumForSwrve.ToString());
			else if(GaragePane.instance != null && !GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf)
				SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.buy", "purchaseID", "id_" + StoreData.instance.storePurchase[6].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
			
			SwrveEvents.instance.SendEvent("navigation.missing_premium_pop_up.buy", "purchaseID", "id_" + StoreData.instance.storePurchase[6].swrve_id, "missingPremium", missingPremiumForSwrve.ToString());
		}  else {
			if(MenuController2.instance != null){
				MenuController2.instance.ShowNoInternet();
			}else if(GamePopupsController.instance != null ){
				GamePopupsController.instance.ShowNoInternet();
			}	
		}
	}
}

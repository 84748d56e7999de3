/*
 * Wraps the Unibill billing library in a shop singleton that survives scene loads. Start attaches
 * the event handlers and initialises the biller, and the ready handler then looks up seven
 * purchasable items by product id. Buy starts a purchase whose outcome arrives later in the
 * complete or failed handler. A completed purchase either sets the doubleMoney flag or credits
 * premium currency from StoreData.instance.storePurchase, then sends analytics events, closes any
 * no-cash popup and saves prefs. Both balances live in PrefsManager.prefsContainer, and every
 * debit or credit writes there, saves, and refreshes the UI through UpdateValues.
 */
using System;
using UnityEngine;
using Prime31;

public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// The numeric values matter: each premium value equals the storePurchase index that Buy,
    /// GetReward and the purchase handlers use for that pack. Reordering or renumbering these
    /// entries silently changes which pack size and analytics id each button maps to.
    /// </summary>
    public enum PurchaseType
    {
        doubleMoney = 0,
        premium1 = 1,
        premium2 = 2, 
		premium3 = 3,
		premium4 = 4,
		premium5 = 5,
		premium6 = 6,
    }
	
	private const string money = "Money";
	private const string premium = "Premium";
	
	/// <summary>
	/// These item handles stay null until HandleonBillerReady fills them. Until then GetPrice
	/// answers "Buy" for every type.
	/// </summary>
	private PurchasableItem purchaseDoubleMoney;
	private PurchasableItem purchasePremium1;
	private PurchasableItem purchasePremium2;
	private PurchasableItem purchasePremium3;
	private PurchasableItem purchasePremium4;
	private PurchasableItem purchasePremium5;
	private PurchasableItem purchasePremium6;
	
	public Action succesAction;
	
    public static ShopManager instance;

    /// <summary>
    /// The first ShopManager to wake claims instance and is kept across scene loads. Any later copy
    /// destroys its own GameObject and returns before touching instance, so static callers keep
    /// reaching the first one.
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The reference is cleared only when this object is the registered instance. A duplicate torn
    /// down by Awake therefore does not wipe the live singleton reference.
    /// </summary>
    void OnDestroy()
    {
        if (instance == this)
            instance = null;
		Destroy (gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy (gameObject);
		Destroy (this);
    }

    /// <summary>
    /// The handlers are attached before Initialise is called, so a ready, restore or purchase event
    /// raised during initialisation already has a listener.
    /// </summary>
    void Start() {
		// listen for events
		Unibiller.onBillerReady += HandleonBillerReady;
		Unibiller.onPurchaseComplete += HandleonPurchaseComplete;
		Unibiller.onPurchaseCompleteEvent += HandleonPurchaseCompleteEvent;
		Unibiller.onTransactionsRestored += HandleonTransactionsRestored;
		Unibiller.onPurchaseFailed += HandleonPurchaseFailed;
		
		// Initialise Unibill.
    	Unibiller.Initialise(null);
    }
	
	/// <summary>
	/// Runs when the biller reports ready and resolves each product id to a PurchasableItem. Buy,
	/// GetPrice and both purchase handlers compare against these fields by Id, so nothing can be
	/// matched before this runs. The passed state value is not read.
	/// </summary>
	private void HandleonBillerReady(UnibillState obj)
	{
		purchaseDoubleMoney		= Unibiller.GetPurchasableItemById("com.syrivex.and.fast_car_racing.iap.cashx2");
		purchasePremium1		= Unibiller.GetPurchasableItemById ("com.syrivex.and.fast_car_racing.iap.premium1");
		purchasePremium2		= Unibiller.GetPurchasableItemById ("com.syrivex.and.fast_car_racing.iap.premium2");
		purchasePremium3		= Unibiller.GetPurchasableItemById ("com.syrivex.and.fast_car_racing.iap.premium3");
		purchasePremium4		= Unibiller.GetPurchasableItemById ("com.syrivex.and.fast_car_racing.iap.premium4");
		purchasePremium5		= Unibiller.GetPurchasableItemById ("com.syrivex.and.fast_car_racing.iap.premium5");
		purchasePremium6		= Unibiller.GetPurchasableItemById ("com.syrivex.and.fast_car_racing.iap.premium6");
	}
	
	/// <summary>
	/// Only an analytics event is sent; the bool result is not read, and no balance or flag changes
	/// here.
	/// </summary>
	private void HandleonTransactionsRestored(bool obj)
	{
		SwrveEvents.instance.SendEvent ("restore_purchases");
	}
	
	/// <summary>
	/// The handler has two paths. An AlreadyOwned failure for the double-money item is treated as a
	/// restore: the flag is granted, saved and shown, just like a successful double-money purchase.
	/// Any other failure only sends a "cancelled" analytics event for a premium pack, and only when
	/// the garage purchase prompt was showing.
	/// </summary>
	private void HandleonPurchaseFailed (Unibill.PurchaseFailedEvent purchaseFailed)
	{
		if(purchaseFailed.Reason == Unibill.PurchaseFailureReason.AlreadyOwned && purchaseFailed.PurchasedItem.Id == purchaseDoubleMoney.Id)
		{
			SwrveEvents.instance.SendEvent ("restore_purchases");
			PrefsManager.prefsContainer.doubleMoney = 1;
			PrefsManager.instance.SavePrefs();
			
			if(ShopPaneController.instance != null)
			{
				ShopPaneController.instance.UpdateButtons();
			}
			// The player counts as in a game when the result window or either repair popup is
			// open. In that case the popup opens in game; otherwise it opens on the menu, if there
			// is one.
			if(GameInterface.instance != null && (GameInterface.instance.resultWindow.activeSelf || GameController.instance.repairPopup.activeSelf || GameController.instance.bossRepairPopup.activeSelf))
			{
				// Over a continue popup there is no result yet: it is doubled when it comes (doubleMoney).
				if(ResultWindow2.instance != null) ResultWindow2.instance.ShowDoubleCash();
				GamePopupsController.instance.ShowDoubleCashPopup();
			}
			else if(MenuController2.instance != null)
			{
				MenuController2.instance.ShowDoubleCashPopup();
			}
			
			// This flag is set after SavePrefs has already run, so it reaches storage only when a
			// later SavePrefs call writes the container.
			PrefsManager.prefsContainer.MoPubAdsEnabled = 1;
		}
		else
		{
			// For any failure other than the double-money restore, only the premium branches below
			// react. A failed double-money purchase for another reason sends nothing.
			PurchasableItem productBought = purchaseFailed.PurchasedItem;
			
			// missingAmount defaults to 0 when no menu exists; otherwise it takes the menu's
			// transferValue.
			int missingAmount = 0;
			
			if(MenuController2.instance != null)
			{
				missingAmount = MenuController2.instance.transferValue;
			}
			// The missing premium reported to analytics is capped at 199. For example, a
			// transferValue of 350 is reported as 199, while 80 stays 80.
			if(missingAmount >199){ missingAmount = 199; }
			
			// The six premium branches are identical except for the storePurchase index, which
			// always equals the pack number matched here.
			if(productBought.Id == purchasePremium1.Id)
			{
				if(GaragePane.instance != null)
				{
					// The upgrades tab open, customize closed and eventPurchaseShowed set gives
					// the upgrades event. Upgrades and customize both closed with the prompt shown
					// gives the car event. With customize open, or the prompt not shown, nothing
					// is sent.
					if(GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.purchase.cancelled", "purchaseID", "id_"+StoreData.instance.storePurchase[1].swrve_id, "missingPremium", missingAmount.ToString());
					}
					else if(!GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.purchase.cancelled", "purchaseID", "id_"+StoreData.instance.storePurchase[1].swrve_id, "missingPremium", missingAmount.ToString());
					}
				}
			}
			else if(productBought.Id == purchasePremium2.Id)
			{
				if(GaragePane.instance != null)
				{
					if(GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.purchase.cancelled", "purchaseID", "id_"+StoreData.instance.storePurchase[2].swrve_id, "missingPremium", missingAmount.ToString());
					}
					else if(!GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.purchase.cancelled", "purchaseID", "id_"+StoreData.instance.storePurchase[2].swrve_id, "missingPremium", missingAmount.ToString());
					}
				}
			}
			else if(productBought.Id == purchasePremium3.Id)
			{
				if(GaragePane.instance != null)
				{
					if(GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.purchase.cancelled", "purchaseID", "id_"+StoreData.instance.storePurchase[3].swrve_id, "missingPremium", missingAmount.ToString());
					}
					else if(!GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.purchase.cancelled", "purchaseID", "id_"+StoreData.instance.storePurchase[3].swrve_id, "missingPremium", missingAmount.ToString());
					}
				}
			}
			else if(productBought.Id == purchasePremium4.Id)
			{
				if(GaragePane.instance != null)
				{
					if(GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.purchase.cancelled", "purchaseID", "id_"+StoreData.instance.storePurchase[4].swrve_id, "missingPremium", missingAmount.ToString());
					}
					else if(!GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.purchase.cancelled", "purchaseID", "id_"+StoreData.instance.storePurchase[4].swrve_id, "missingPremium", missingAmount.ToString());
					}
				}
			}
			else if(productBought.Id == purchasePremium5.Id)
			{
				if(GaragePane.instance != null)
				{
					if(GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.purchase.cancelled", "purchaseID", "id_"+StoreData.instance.storePurchase[5].swrve_id, "missingPremium", missingAmount.ToString());
					}
					else if(!GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.purchase.cancelled", "purchaseID", "id_"+StoreData.instance.storePurchase[5].swrve_id, "missingPremium", missingAmount.ToString());
					}
				}
			}
			else if(productBought.Id == purchasePremium6.Id)
			{
				if(GaragePane.instance != null)
				{
					if(GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.purchase.cancelled", "purchaseID", "id_"+StoreData.instance.storePurchase[6].swrve_id, "missingPremium", missingAmount.ToString());
					}
					else if(!GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.purchase.cancelled", "purchaseID", "id_"+StoreData.instance.storePurchase[6].swrve_id, "missingPremium", missingAmount.ToString());
					}
				}
			}
		}
	}
	
	/// <summary>
	/// This stays empty on purpose in practice: all purchase handling happens in
	/// HandleonPurchaseCompleteEvent, which also carries the receipt and transaction id.
	/// </summary>
	private void HandleonPurchaseComplete(PurchasableItem obj)
	{
	}
	
	/// <summary>
	/// Does nothing unless Global.loaderDone is set. Otherwise it grants the item, sends analytics,
	/// closes a no-cash popup and saves prefs, in that order.
	/// </summary>
	private void HandleonPurchaseCompleteEvent(Unibill.PurchaseEvent purchaseEvent)
	{
		if(Global.loaderDone)
		{
			PurchasableItem productBought	= purchaseEvent.PurchasedItem;
			string transactionID			= purchaseEvent.TransactionId;
			
			// The receipt string is parsed as JSON and read as a dictionary. Its "signature" and
			// "json" entries are cast to string and passed on to the consumable analytics call.
			var receipt = SwrveMiniJSON.Json.Deserialize(purchaseEvent.Receipt); 
			
			string signature 	= (string)((System.Collections.IDictionary)receipt)["signature"];
			string json 		= (string)((System.Collections.IDictionary)receipt)["json"];
			
			int missingAmount = 0;
			
			if(MenuController2.instance != null)
			{
				missingAmount = MenuController2.instance.transferValue;
			}
			
			// purchaseNumber stays 0 for double money and for any Id matching no field. In that
			// case the shared tail below reads storePurchase[0].
			int purchaseNumber = 0;
			
			// The same cap of 199 is used as in the failed handler.
			if(missingAmount >199){ missingAmount = 199; }
			
			if(productBought.Id == purchaseDoubleMoney.Id)
			{
				// Setting the doubleMoney flag and saving at once makes the grant persist even if
				// a later step throws.
				PrefsManager.prefsContainer.doubleMoney = 1;
				PrefsManager.instance.SavePrefs();
				
				if(ShopPaneController.instance != null)
				{
					ShopPaneController.instance.UpdateButtons();
				}
				
				if(GameInterface.instance != null && (GameInterface.instance.resultWindow.activeSelf || GameController.instance.repairPopup.activeSelf || GameController.instance.bossRepairPopup.activeSelf))
				{
					// Over a continue popup there is no result yet: it is doubled when it comes (doubleMoney).
					if(ResultWindow2.instance != null) ResultWindow2.instance.ShowDoubleCash();
					GamePopupsController.instance.ShowDoubleCashPopup();
				}
				else if(MenuController2.instance != null)
				{
					MenuController2.instance.ShowDoubleCashPopup();
				}
				
				// Double money is logged as a non-consumable at a fixed USD price.
				SwrveEvents.instance.SendItemNonConsumable (1, "D_Cash", 2.99, "USD");
				
				PrefsManager.prefsContainer.MoPubAdsEnabled = 1;
			}
			else if(productBought.Id == purchasePremium1.Id)
			{
				// The pack size comes from StoreData and is cast to decimal; CreditPremiumBalance
				// saves and refreshes the belt itself.
				CreditPremiumBalance ((decimal)StoreData.instance.storePurchase[1].currency_amount);
				purchaseNumber = 1;
				
				if(GaragePane.instance != null)
				{
					if(GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						// The garage branches mirror the failed handler's conditions but send
						// "bought" events.
						SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.purchase.bought", "purchaseID", "id_"+StoreData.instance.storePurchase[1].swrve_id, "missingPremium", missingAmount.ToString());
					}
					else if(!GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.purchase.bought", "purchaseID", "id_"+StoreData.instance.storePurchase[1].swrve_id, "missingPremium", missingAmount.ToString());
					}
				}
				
				// The consumable event carries the item name "H_PACK(<swrve_id>)", a fixed USD
				// price per pack, the currency name "premium" and the amount credited. It also
				// carries the receipt signature, the transaction id and the receipt json.
				SwrveEvents.instance.SendItemConsumable (1,
					"H_PACK(" + StoreData.instance.storePurchase[1].swrve_id + ")",
					0.99,																				// Cost was 0.99
					"USD",																				// Currency of purchase was USD
					"premium",
					StoreData.instance.storePurchase[1].currency_amount,
					signature,			// Signature a string
					transactionID,		// transaction_id a string
					json				// Receipt a string
					);
			}
			else if(productBought.Id == purchasePremium2.Id)
			{
				CreditPremiumBalance ((decimal)StoreData.instance.storePurchase[2].currency_amount);
				purchaseNumber = 2;
				
				if(GaragePane.instance != null)
				{
					if(GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.purchase.bought", "purchaseID", "id_"+StoreData.instance.storePurchase[2].swrve_id, "missingPremium", missingAmount.ToString());
					}
					else if(!GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.purchase.bought", "purchaseID", "id_"+StoreData.instance.storePurchase[2].swrve_id, "missingPremium", missingAmount.ToString());
					}
				}
				
				SwrveEvents.instance.SendItemConsumable (1,
					"H_PACK(" + StoreData.instance.storePurchase[2].swrve_id + ")",
					2.99,
					"USD",																				// Currency of purchase was USD
					"premium",
					StoreData.instance.storePurchase[2].currency_amount,
					signature,			// Signature a string
					transactionID,		// transaction_id a string
					json				// Receipt a string
					);
				
				// Packs 2 to 6 and double money set this flag; the pack 1 branch does not.
				PrefsManager.prefsContainer.MoPubAdsEnabled = 1;
			}
			else if(productBought.Id == purchasePremium3.Id)
			{
				CreditPremiumBalance ((decimal)StoreData.instance.storePurchase[3].currency_amount);
				purchaseNumber = 3;
				
				if(GaragePane.instance != null)
				{
					if(GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.purchase.bought", "purchaseID", "id_"+StoreData.instance.storePurchase[3].swrve_id, "missingPremium", missingAmount.ToString());
					}
					else if(!GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.purchase.bought", "purchaseID", "id_"+StoreData.instance.storePurchase[3].swrve_id, "missingPremium", missingAmount.ToString());
					}
				}
				
				SwrveEvents.instance.SendItemConsumable (1,
					"H_PACK(" + StoreData.instance.storePurchase[3].swrve_id + ")",
					3.99,
					"USD",																				// Currency of purchase was USD
					"premium",
					StoreData.instance.storePurchase[3].currency_amount,
					signature,			// Signature a string
					transactionID,		// transaction_id a string
					json				// Receipt a string
					);
				
				PrefsManager.prefsContainer.MoPubAdsEnabled = 1;
			}
			else if(productBought.Id == purchasePremium4.Id)
			{
				CreditPremiumBalance ((decimal)StoreData.instance.storePurchase[4].currency_amount);
				purchaseNumber = 4;
				
				if(GaragePane.instance != null)
				{
					if(GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.purchase.bought", "purchaseID", "id_"+StoreData.instance.storePurchase[4].swrve_id, "missingPremium", missingAmount.ToString());
					}
					else if(!GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.purchase.bought", "purchaseID", "id_"+StoreData.instance.storePurchase[4].swrve_id, "missingPremium", missingAmount.ToString());
					}
				}
				
				SwrveEvents.instance.SendItemConsumable (1,
					"H_PACK(" + StoreData.instance.storePurchase[4].swrve_id + ")",
					9.99,
					"USD",																				// Currency of purchase was USD
					"premium",
					StoreData.instance.storePurchase[4].currency_amount,
					signature,			// Signature a string
					transactionID,		// transaction_id a string
					json				// Receipt a string
					);
				
				PrefsManager.prefsContainer.MoPubAdsEnabled = 1;
			}
			else if(productBought.Id == purchasePremium5.Id)
			{
				CreditPremiumBalance ((decimal)StoreData.instance.storePurchase[5].currency_amount);
				purchaseNumber = 5;
				
				if(GaragePane.instance != null)
				{
					if(GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.purchase.bought", "purchaseID", "id_"+StoreData.instance.storePurchase[5].swrve_id, "missingPremium", missingAmount.ToString());
					}
					else if(!GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.purchase.bought", "purchaseID", "id_"+StoreData.instance.storePurchase[5].swrve_id, "missingPremium", missingAmount.ToString());
					}
				}
				
				SwrveEvents.instance.SendItemConsumable (1,
					"H_PACK(" + StoreData.instance.storePurchase[5].swrve_id + ")",
					14.99,
					"USD",																				// Currency of purchase was USD
					"premium",
					StoreData.instance.storePurchase[5].currency_amount,
					signature,			// Signature a string
					transactionID,		// transaction_id a string
					json				// Receipt a string
					);
				
				PrefsManager.prefsContainer.MoPubAdsEnabled = 1;
			}
			else if(productBought.Id == purchasePremium6.Id)
			{
				CreditPremiumBalance ((decimal)StoreData.instance.storePurchase[6].currency_amount);
				purchaseNumber = 6;
				
				if(GaragePane.instance != null)
				{
					if(GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.upgrades.cannot_afford.not_enough_premium.buy_premium.purchase.bought", "purchaseID", "id_"+StoreData.instance.storePurchase[6].swrve_id, "missingPremium", missingAmount.ToString());
					}
					else if(!GaragePane.instance.upgrades.activeSelf && !GaragePane.instance.customize.activeSelf && GaragePane.instance.eventPurchaseShowed)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car.cannot_afford.not_enough_premium.purchase.bought", "purchaseID", "id_"+StoreData.instance.storePurchase[6].swrve_id, "missingPremium", missingAmount.ToString());
					}
				}
				
				SwrveEvents.instance.SendItemConsumable (1,
					"H_PACK(" + StoreData.instance.storePurchase[6].swrve_id + ")",
					19.99,
					"USD",																				// Currency of purchase was USD
					"premium",
					StoreData.instance.storePurchase[6].currency_amount,
					signature,			// Signature a string
					transactionID,		// transaction_id a string
					json				// Receipt a string
					);
				
				PrefsManager.prefsContainer.MoPubAdsEnabled = 1;
			}
			
			// Records the bought pack's swrve_id under "newPurchase" in PlayerPrefs.
			PlayerPrefs.SetInt ("newPurchase", StoreData.instance.storePurchase[purchaseNumber].swrve_id);
			// The reported premiumBalance is the balance before this credit, found by subtracting
			// the pack amount from the current balance. For example, a balance of 150 right after
			// crediting 100 is reported as 50. The event name appends the swrve_id directly after
			// "bought".
			SwrveEvents.instance.SendEvent("navigation.shop.premium.bought"+StoreData.instance.storePurchase[purchaseNumber].swrve_id, "premiumBalance", (instance.GetPremium()-StoreData.instance.storePurchase[purchaseNumber].currency_amount).ToString(), "highestCarUnlocked", "id_"+UserProperties.instance.propertieValue[UserProperties.instance.GetPropertiesId("highest_car_unlocked")], "highestRaceUnlocked", "id_"+UserProperties.instance.propertieValue[UserProperties.instance.GetPropertiesId("highest_race_unlocked")], "highestPremiumCarOwned","id_"+PlayerPrefs.GetInt("highestPremiumCarOwned", -1));
			
			// A no-cash popup is closed in game when a GameController exists; otherwise the menu's
			// popup is closed when it is open.
			if(GameController.instance != null && GamePopupsController.instance.popupNoCash.gameObject.activeSelf)
			{
				GamePopupsController.instance.CloseNoCashPopup();
			}
			else if(MenuController2.instance != null && MenuController2.instance.popupNoCash.gameObject.activeSelf)
			{
				MenuController2.instance.CloseNoCashPopup2();
			}
			
			// This final save persists the MoPubAdsEnabled flag set in the branches above.
			PrefsManager.instance.SavePrefs();
		}
	}
	
	private void HandleonPurchaseCancelled(PurchasableItem obj)
	{
	}
	
	/// <summary>
	/// Starts the store purchase and immediately sends a "buy" analytics event, whatever the later
	/// outcome. Credits happen only when the complete handler fires. purchaseNumber picks the
	/// storePurchase entry for the event and stays 0 for double money.
	/// </summary>
	public void Buy (PurchaseType type) 
    {
		int purchaseNumber = 0;
		
        switch (type)
        {
            case PurchaseType.doubleMoney:
				Unibiller.initiatePurchase(purchaseDoubleMoney, string.Empty);
                break;

            case PurchaseType.premium1:
				Unibiller.initiatePurchase(purchasePremium1, string.Empty);
				purchaseNumber = 1;
                break;

            case PurchaseType.premium2:
				Unibiller.initiatePurchase(purchasePremium2, string.Empty);
				purchaseNumber = 2;
                break;
            case PurchaseType.premium3:
				Unibiller.initiatePurchase(purchasePremium3, string.Empty);
				purchaseNumber = 3;
                break;
            case PurchaseType.premium4:
				Unibiller.initiatePurchase(purchasePremium4, string.Empty);
				purchaseNumber = 4;
                break;
            case PurchaseType.premium5:
				Unibiller.initiatePurchase(purchasePremium5, string.Empty);
				purchaseNumber = 5;
                break;
            case PurchaseType.premium6:
				Unibiller.initiatePurchase(purchasePremium6, string.Empty);
				purchaseNumber = 6;
                break;
        }
		
		float highestCar = UserProperties.instance.propertieValue[UserProperties.instance.GetPropertiesId("highest_car_unlocked")];
		// The event name is "navigation.shop.premium.buy" followed directly by the pack's
		// swrve_id. Its properties are the current premium balance, the highest car and race
		// unlocked with an "id_" prefix, and highestPremiumCarOwned from PlayerPrefs, which
		// defaults to -1.
		SwrveEvents.instance.SendEvent("navigation.shop.premium.buy" + StoreData.instance.storePurchase[purchaseNumber].swrve_id, "premiumBalance", instance.GetPremium().ToString(), "highestCarUnlocked", "id_" + UserProperties.instance.propertieValue[UserProperties.instance.GetPropertiesId("highest_car_unlocked")], "highestRaceUnlocked", "id_" + UserProperties.instance.propertieValue[UserProperties.instance.GetPropertiesId("highest_race_unlocked")], "highestPremiumCarOwned", "id_" + PlayerPrefs.GetInt("highestPremiumCarOwned", -1));
    }

    /// <summary>
    /// Returns the store's localized price string when the item is loaded and has one. An unloaded
    /// item, a null price string or an unlisted type all give "Buy".
    /// </summary>
    public string GetPrice(PurchaseType type)
    {
        switch (type)
        {
            case PurchaseType.doubleMoney:
				return (purchaseDoubleMoney != null) ? (purchaseDoubleMoney.localizedPriceString != null) ? purchaseDoubleMoney.localizedPriceString : "Buy" : "Buy";
            case PurchaseType.premium1:
				return (purchasePremium1 != null) ? (purchasePremium1.localizedPriceString != null) ? purchasePremium1.localizedPriceString : "Buy" : "Buy";
            case PurchaseType.premium2:
				return (purchasePremium2 != null) ? (purchasePremium2.localizedPriceString != null) ? purchasePremium2.localizedPriceString : "Buy" : "Buy";
            case PurchaseType.premium3:
				return (purchasePremium3 != null) ? (purchasePremium3.localizedPriceString != null) ? purchasePremium3.localizedPriceString : "Buy" : "Buy";
            case PurchaseType.premium4:
				return (purchasePremium4 != null) ? (purchasePremium4.localizedPriceString != null) ? purchasePremium4.localizedPriceString : "Buy" : "Buy";
            case PurchaseType.premium5:
				return (purchasePremium5 != null) ? (purchasePremium5.localizedPriceString != null) ? purchasePremium5.localizedPriceString : "Buy" : "Buy";
            case PurchaseType.premium6:
				return (purchasePremium6 != null) ? (purchasePremium6.localizedPriceString != null) ? purchasePremium6.localizedPriceString : "Buy" : "Buy";
			default:
				return "Buy";
        }
    }

	/// <summary>
	/// Returns the premium pack size from StoreData for premium1 to premium6. Double money and any
	/// other value give 0.
	/// </summary>
	public int GetReward(PurchaseType type)
	{
		switch (type)
		{
			case PurchaseType.premium1:
				return StoreData.instance.storePurchase[1].currency_amount;
			case PurchaseType.premium2:
				return StoreData.instance.storePurchase[2].currency_amount;
			case PurchaseType.premium3:
				return StoreData.instance.storePurchase[3].currency_amount;
			case PurchaseType.premium4:
				return StoreData.instance.storePurchase[4].currency_amount;
			case PurchaseType.premium5:
				return StoreData.instance.storePurchase[5].currency_amount;
			case PurchaseType.premium6:
				return StoreData.instance.storePurchase[6].currency_amount;
			default:
				return 0;
		}
	}

	/// <summary>
	/// The balances are stored as int and widened to decimal here.
	/// </summary>
	public decimal GetMoney()
    {
		return PrefsManager.prefsContainer.moneyBalance;
    }

    public decimal GetPremium()
    {
		return PrefsManager.prefsContainer.premiumBalance;
    }

    /// <summary>
    /// Callers must check affordability first: nothing here compares amount with the balance, and
    /// the method returns true in every case. Convert.ToInt32 rounds a fractional amount to the
    /// nearest integer, with ties going to the even one, so 2.5 debits 2 and 3.5 debits 4.
    /// </summary>
    public bool DebitBalance (decimal amount)
    {
		int balance = PrefsManager.prefsContainer.moneyBalance;
		balance -= Convert.ToInt32(amount);
		PrefsManager.prefsContainer.moneyBalance = balance;
        PrefsManager.instance.SavePrefs();
        UpdateValues();
        return true;
    }

    /// <summary>
    /// Premium currency follows the same rules as DebitBalance: there is no balance check, the
    /// result is always true, and rounding goes to even.
    /// </summary>
    public bool DebitPremiumBalance (decimal amount)
    {
		int balance = PrefsManager.prefsContainer.premiumBalance;
		balance -= Convert.ToInt32(amount);
		PrefsManager.prefsContainer.premiumBalance = balance;
        PrefsManager.instance.SavePrefs();
        UpdateValues();
        return true;
    }

    /// <summary>
    /// Adds the rounded amount to the cash balance, saves, then refreshes the belt.
    /// </summary>
    public void CreditBalance (decimal amount)
    {
		int balance = PrefsManager.prefsContainer.moneyBalance;
		balance += Convert.ToInt32(amount);
		PrefsManager.prefsContainer.moneyBalance = balance;
        PrefsManager.instance.SavePrefs();
        UpdateValues();
    }

    /// <summary>
    /// Used by the purchase handler to grant premium packs. It rounds like the debits and saves
    /// immediately, so a credit persists even if later steps fail.
    /// </summary>
    public void CreditPremiumBalance (decimal amount)
    {
		int balance = PrefsManager.prefsContainer.premiumBalance;
		balance += Convert.ToInt32(amount);
		PrefsManager.prefsContainer.premiumBalance = balance;
        PrefsManager.instance.SavePrefs();
        UpdateValues();
    }

    /// <summary>
    /// Refreshes the upper belt's displayed balances when the belt exists. The game-side branch
    /// performs no action.
    /// </summary>
    public void UpdateValues()
    {
		if(UpperBelt.instance != null)
		{
        	UpperBelt.instance.UpdateBelt();
		}
		
        if (GameController.instance != null)
        {
            if (GameInterface.instance != null && GameInterface.instance.resultWindow.activeSelf)
            {
            }
        }

    }
	
	/// <summary>
	/// Asks the biller to restore earlier transactions. HandleonTransactionsRestored reports the
	/// completion, and grants for restored items come through the purchase handlers.
	/// </summary>
	public void Restore()
	{
		Unibiller.restoreTransactions();
	}
}

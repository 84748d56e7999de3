/*
 * Handles "swrve" deep-link URIs by parsing their query into the shared static query collection
 * and acting on the keys it recognises: starting a store purchase, buying items with soft and
 * premium currency, granting gifts, crediting currency, opening menu panes, sending analytics
 * events and registering notifications. RunAction is static but routes its work through the single
 * scene instance, so Start must have run first. Start subscribes to the billing purchase events.
 * Once Global.loaderDone is true and three more seconds pass, LateStart loads one CarInfo per car
 * for the car, decal and upgrade grants. A purchase_id link sets purchaseLock and lockId, so gifts
 * in the same link are held back until HandleonPurchaseCompleteEvent sees the matching item; a
 * failure only clears the lock.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using UnityEngine;

public class DeepLinkController : MonoBehaviour
{
    /// <summary>
    /// Per-car saved state, indexed like CarsData.instance.cars; LateStart fills it and grants
    /// write entries back with Save(index).
    /// </summary>
    private CarInfo[] carsInfo;

    /// <summary>
    /// True while a deep-link store purchase is pending; it is reset at the start of every
    /// RunAction call and by either billing handler.
    /// </summary>
    public static bool purchaseLock = false;
    /// <summary>
    /// Product id of the pending purchase, compared with the completed item's Id.
    /// </summary>
    public static string lockId;
	/// <summary>
	/// Parsed query of the latest link; the purchase-complete handler reads its gift keys from
	/// here, so a newer link replaces what a pending purchase will grant.
	/// </summary>
	public static NameValueCollection query;
    
    /// <summary>
    /// Set in Start; RunAction and the purchase handler route through it.
    /// </summary>
    private static DeepLinkController instance = null;

    void Start()
    {
        instance = this;

        Unibiller.onPurchaseCompleteEvent += HandleonPurchaseCompleteEvent;
        Unibiller.onPurchaseFailed += HandleonPurchaseFailed;
        StartCoroutine("WaitForLoader");
    }

    private IEnumerator WaitForLoader()
    {
        // Polls once per frame until the loader finishes, then defers LateStart by three seconds.
        while(!Global.loaderDone)
        {
            yield return null;
        }
        Invoke("LateStart",3f);
    }

    void LateStart()
    {
        carsInfo = new CarInfo[CarsData.instance.cars.Length];

        for(int i = 0;i<carsInfo.Length;i++)
        {
            carsInfo[i] = CarInfo.Load(CarsData.instance.cars[i]);
        }
    }

    public static void RunAction(string msg)
    {
        Uri uri = new Uri(msg);
        // Clearing the lock first means a link without purchase_id lets its gifts through, even if
        // an earlier purchase is still pending.
        DeepLinkController.purchaseLock = false;
        if (uri.Scheme == "swrve")
        {
            DeepLinkController.query = new NameValueCollection();
            // Splits the query after its leading '?' on '&'; values are not URL-decoded, so keys
            // and values are taken literally.
            string[] pairs = Regex.Split(uri.Query.TrimStart(new char[]
            {
                '?'
            }), "&");
            for (int i = 0; i < pairs.Length; i++)
            {
                string[] pair = Regex.Split(pairs[i], "=");
                // Any token without exactly one '=' is stored with an empty value, which the
                // IsNullOrEmpty checks below treat like a missing key; a bare flag such as
                // "permission" therefore needs a value, e.g. "permission=1".
                if (pair.Length == 2)
                {
                    DeepLinkController.query.Add(pair[0], pair[1]);
                }
                else
                {
                    DeepLinkController.query.Add(pair[0], string.Empty);
                }
            }



            if (!string.IsNullOrEmpty(DeepLinkController.query.Get("purchase_id")))
            {
                DeepLinkController.purchaseLock = true;
                DeepLinkController.lockId = DeepLinkController.query.Get("purchase_id");
                instance.Purchase(DeepLinkController.query.Get("purchase_id"));
            }
            if (!string.IsNullOrEmpty(DeepLinkController.query.Get("purchase_item")))
            {
                // Missing numeric keys pass null to Convert.ToInt32, which yields 0, so absent
                // prices cost 0 and an absent item_amount makes the counted grants run zero times.
                instance.PurchaseItem(DeepLinkController.query.Get("purchase_item"), DeepLinkController.query.Get("item_parameters"), Convert.ToInt32(DeepLinkController.query.Get("item_amount")), Convert.ToInt32(DeepLinkController.query.Get("currency_soft")), Convert.ToInt32(DeepLinkController.query.Get("currency_hard")), DeepLinkController.query.Get("no_currency_event"));
            }
            // Gifts are applied here only for links without a purchase; with one,
            // HandleonPurchaseCompleteEvent applies them after payment.
            if (!string.IsNullOrEmpty(DeepLinkController.query.Get("gift_item")) && (string.IsNullOrEmpty(DeepLinkController.query.Get("purchase_id")) && !DeepLinkController.purchaseLock))
            {
                instance.GiftItem(DeepLinkController.query.Get("gift_item"), DeepLinkController.query.Get("item_parameters"), Convert.ToInt32(DeepLinkController.query.Get("item_amount")));
            }
            // Both currencies are credited when gift_currency_hard is present; gift_currency_soft
            // on its own is ignored, and a missing soft value credits 0.
            if (!string.IsNullOrEmpty(DeepLinkController.query.Get("gift_currency_hard")) && (string.IsNullOrEmpty(DeepLinkController.query.Get("purchase_id")) && !DeepLinkController.purchaseLock))
            {
                ShopManager.instance.CreditBalance((decimal) Convert.ToInt32(DeepLinkController.query.Get("gift_currency_soft")));
                ShopManager.instance.CreditPremiumBalance((decimal) Convert.ToInt32(DeepLinkController.query.Get("gift_currency_hard")));
            }
            // One link can trigger several actions, run in this order: purchase, buy, gift,
            // currency, navigation, event, permission.
            if (!string.IsNullOrEmpty(DeepLinkController.query.Get("goto")))
            {
                instance.Goto(DeepLinkController.query.Get("goto"));
            }
            if (!string.IsNullOrEmpty(DeepLinkController.query.Get("event")))
            {
                SwrveEvents.instance.SendEvent(DeepLinkController.query.Get("event"));
            }
            if (!string.IsNullOrEmpty(DeepLinkController.query.Get("permission")))
            {
                Notifications.NotificationsRegister();
            }
        }
    }

    /// <summary>
    /// Looks the SKU up among the billing catalogue's items and starts the purchase of the first
    /// match; an unknown SKU starts nothing.
    /// </summary>
    private void Purchase(string sku)
    {
        for (int i = 0; i < Unibiller.AllPurchasableItems.Length; i++)
        {
            if (Unibiller.AllPurchasableItems[i].Id == sku)
            {
                Unibiller.initiatePurchase(Unibiller.AllPurchasableItems[i], string.Empty);
                return;
            }
        }
    }

    private void PurchaseItem(string item, string parameters, int amount, int soft, int premium, string noCurrencyEvent)
    {
        // parameters is a ';'-separated list. Its first entry is a 1-based car number and, for
        // "upgrade", its second entry is N, T or S; entries that are not integers parse as 0.
        string[] values = parameters.Split(new char[]
        {
            ';'
        });
        int[] numbers = new int[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            int.TryParse(values[i], out numbers[i]);
        }
        // Both prices must be affordable together; otherwise nothing is debited and
        // noCurrencyEvent is sent instead.
        if (ShopManager.instance.GetMoney() >= (decimal) soft && ShopManager.instance.GetPremium() >= (decimal) premium)
        {
            ShopManager.instance.DebitBalance((decimal) soft);
            ShopManager.instance.DebitPremiumBalance((decimal) premium);
            // Item names must match these exact strings.
            switch (item)
            {
                case "coinMgnet":
                    for (int j = 0; j < amount; j++)
                    {
                        DailyRewardData.instance.IncreaseCoinMagnet();
                    }
                    break;
                case "turbo":
                    for (int k = 0; k < amount; k++)
                    {
                        DailyRewardData.instance.IncreaseTurbo();
                    }
                    break;
                case "fstrNoRfil":
                    for (int l = 0; l < amount; l++)
                    {
                        DailyRewardData.instance.IncreaseFasterNitroRefill();
                    }
                    break;
                case "casMltipie":
                    for (int m = 0; m < amount; m++)
                    {
                        DailyRewardData.instance.IncreaseCashMultiplier();
                    }
                    break;
                case "car":
                    // Car number n maps to carsInfo[n - 1]; for example, parameters "3" unlocks
                    // and saves entry 2.
                    carsInfo[numbers[0]-1].available = true;
                    carsInfo[numbers[0]-1].Save(numbers[0]-1);
                    break;
                case "decal":
                    // A decal purchase marks the same carsInfo entry available, as the car case
                    // does.
                    carsInfo[numbers[0]-1].available = true;
                    carsInfo[numbers[0]-1].Save(numbers[0] - 1);
                    break;
                case "upgrade":
                    // Example: parameters "3;N" with amount 2 raises car 3's nitro by up to two
                    // levels, one per pass, and stops at that car's upgradeCounts; each level is
                    // saved as it is added.
                    switch (values[1])
                    {
                        case "N":
                            for (int n = 0; n < amount; n++)
                            {
                                if(carsInfo[numbers[0]-1].nitro < CarsData.instance.cars[numbers[0]-1].upgradeCounts)
                                {
                                    carsInfo[numbers[0]-1].nitro += 1;
                                    carsInfo[numbers[0]-1].Save(numbers[0]-1);
                                }
                                
                            }
                            break;
                        case "T":
                            for (int n = 0; n < amount; n++)
                            {
                                if (carsInfo[numbers[0]-1].tankCapacity < CarsData.instance.cars[numbers[0]-1].upgradeCounts)
                                {
                                    carsInfo[numbers[0]-1].tankCapacity += 1;
                                    carsInfo[numbers[0]-1].Save(numbers[0]-1);
                                }

                            }
                            break;
                        case "S":
                            for (int n = 0; n < amount; n++)
                            {
                                if (carsInfo[numbers[0]-1].speed < CarsData.instance.cars[numbers[0]-1].upgradeCounts)
                                {
                                    carsInfo[numbers[0]-1].speed += 1;
                                    carsInfo[numbers[0]-1].Save(numbers[0]-1);
                                }

                            }
                            break;
                    }
                    break;
                case "freeUpgrade":
                    for (int n = 0; n < amount; n++)
                    {
                        DailyRewardData.instance.IncreaseFreeUpgrade();
                    }
                    break;
            }
        }
        else
        {
            SwrveEvents.instance.SendEvent(noCurrencyEvent);
        }
    }

    /// <summary>
    /// Grants the same items as PurchaseItem, using the same parameter format, but charges nothing
    /// and has no decal case; RunAction calls it directly, and the purchase handler calls it after
    /// a locked purchase completes.
    /// </summary>
    private void GiftItem(string item, string parameters, int amount)
    {
        string[] values = parameters.Split(new char[]
        {
            ';'
        });
        int[] numbers = new int[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            int.TryParse(values[i], out numbers[i]);
        }
        switch (item)
        {
            case "coinMgnet":
                for (int j = 0; j < amount; j++)
                {
                    DailyRewardData.instance.IncreaseCoinMagnet();
                }
                break;
            case "turbo":
                for (int k = 0; k < amount; k++)
                {
                    DailyRewardData.instance.IncreaseTurbo();
                }
                break;
            case "fstrNoRfil":
                for (int l = 0; l < amount; l++)
                {
                    DailyRewardData.instance.IncreaseFasterNitroRefill();
                }
                break;
            case "casMltipie":
                for (int m = 0; m < amount; m++)
                {
                    DailyRewardData.instance.IncreaseCashMultiplier();
                }
                break;
            case "car":
                carsInfo[numbers[0]-1].available = true;
                carsInfo[numbers[0]-1].Save(numbers[0]-1);
                break;
            case "upgrade":
                switch (values[1])
                {
                    case "N":
                        for (int n = 0; n < amount; n++)
                        {                         
                            if(carsInfo[numbers[0]-1].nitro < CarsData.instance.cars[numbers[0]-1].upgradeCounts)
                            {
                                carsInfo[numbers[0]-1].nitro += 1;
                                carsInfo[numbers[0]-1].Save(numbers[0]-1);
                            }
                        }
                        break;
                    case "T":
                        for (int n = 0; n < amount; n++)
                        {
                            if (carsInfo[numbers[0]-1].tankCapacity < CarsData.instance.cars[numbers[0]-1].upgradeCounts)
                            {
                                carsInfo[numbers[0]-1].tankCapacity += 1;
                                carsInfo[numbers[0]-1].Save(numbers[0]-1);
                            }
                        }
                        break;
                    case "S":
                        for (int n = 0; n < amount; n++)
                        {
                            if (carsInfo[numbers[0]-1].speed < CarsData.instance.cars[numbers[0]-1].upgradeCounts)
                            {
                                carsInfo[numbers[0]-1].speed += 1;
                                carsInfo[numbers[0]-1].Save(numbers[0]-1);
                            }
                        }
                        break;
                }
                break;
            case "freeUpgrade":
                for (int n = 0; n < amount; n++)
                {
                    DailyRewardData.instance.IncreaseFreeUpgrade();
                }
                break;
        }
    }

    /// <summary>
    /// Does nothing while MenuController2.instance is null or for an unknown pane name; each known
    /// pane returns to the main map before it opens.
    /// </summary>
    private void Goto(string paneName)
    {
        if(MenuController2.instance != null)
        {            
            switch (paneName)
            {
                case "premium_shop":
                    MenuController2.instance.BackToMainMap();
                    MenuController2.instance.ShowShop();
                    break;
                case "soft_shop":
                    // Setting softPriority before ShowShop is the only difference from
                    // premium_shop.
                    MenuController2.instance.shop.GetComponent<ShopPaneController>().softPriority = true;
                    MenuController2.instance.BackToMainMap();
                    MenuController2.instance.ShowShop();
                    break;
                case "customize":
                    MenuController2.instance.BackToMainMap();
                    MenuController2.instance.ShowCustomize();
                    break;
                case "garage":
                    MenuController2.instance.BackToMainMap();
                    MenuController2.instance.ShowGarage();
                    break;
                case "options":
                    MenuController2.instance.BackToMainMap();
                    MenuController2.instance.ShowOptions();
                    break;
                case "choose_steerings":
                    // Likewise, only the chooseSteeringFirst flag sets this apart from options.
                    OptionsPane.instance.chooseSteeringFirst = true;
                    MenuController2.instance.BackToMainMap();
                    MenuController2.instance.ShowOptions();
                    break;
                case "highest_unlocked":
                    MenuController2.instance.BackToMainMap();
                    // Selects the track indexed by the saved highestLevel before showing its stage
                    // info.
                    MainMap.instance.track[PrefsManager.prefsContainer.highestLevel].SelectTrack();
                    MenuController2.instance.ShowStageInfo();
                    break;
                case "leaderboards":
                    MenuController2.instance.BackToMainMap();
                    MenuController2.instance.ShowLeaderboards();
                    break;
            }
        }
        
    }

    /// <summary>
    /// Any completed purchase clears the lock, but the link's gifts and currency are granted only
    /// when the item Id equals lockId; they are read from the current query.
    /// </summary>
    void HandleonPurchaseCompleteEvent(Unibill.PurchaseEvent purchaseEvent)
    {
        if (DeepLinkController.purchaseLock)
        {
            DeepLinkController.purchaseLock = false;
            if (purchaseEvent.PurchasedItem.Id == DeepLinkController.lockId)
            {
                if (!String.IsNullOrEmpty(DeepLinkController.query.Get("gift_item")))
                {
                    instance.GiftItem(DeepLinkController.query.Get("gift_item"), DeepLinkController.query.Get("item_parameters"), Convert.ToInt32(DeepLinkController.query.Get("item_amount")));
                }

                if (!String.IsNullOrEmpty(DeepLinkController.query.Get("gift_currency_hard")))
                {
                    ShopManager.instance.CreditBalance((decimal) Convert.ToInt32(DeepLinkController.query.Get("gift_currency_soft")));
                    ShopManager.instance.CreditPremiumBalance((decimal) Convert.ToInt32(DeepLinkController.query.Get("gift_currency_hard")));
                }
            }
        }
    }

    /// <summary>
    /// A failed purchase only clears the lock, so the gifts held back for it are never granted.
    /// </summary>
    void HandleonPurchaseFailed(Unibill.PurchaseFailedEvent purchaseFailed)
    {
        if (purchaseLock)
        {
            purchaseLock = false;
        }
    }
}

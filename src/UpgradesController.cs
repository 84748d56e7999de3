/*
 * Drives the garage upgrade panel for the active car, where speed, nitro and tank capacity each
 * rise one level at a time. UpdateStats reloads every car's saved levels into carsInfo, caches the
 * free-upgrade count and redraws percentages, bars, level sprites, prices, stars and skill icons.
 * OnEnable resets the level sprites, calls UpdateStats and reports whether any upgrade is
 * affordable. Each TryUpgrade method either spends a free upgrade at once or opens a buy popup
 * whose confirm callback is the matching Upgrade method, which debits money, raises and saves the
 * level and starts the Show animation, and that animation reruns UpdateStats through Invoke after
 * a short delay. Panel entry, buy presses and purchases also send analytics events built from the
 * car's swrveId.
 */
using System;
using UnityEngine;

public class UpgradesController : MonoBehaviour
{
    /// <summary>
    /// Current stat percentages as whole numbers, written by UpdateStats.
    /// </summary>
    public TextMesh speedText;
    public TextMesh nitroText;
    public TextMesh tankText;

    /// <summary>
    /// Gain the next level would add, shown as "+ n"; UpdateStats leaves these unchanged once a
    /// stat is maxed.
    /// </summary>
    public TextMesh speedUpgrade;
    public TextMesh nitroUpgrade;
    public TextMesh tankUpgrade;

    /// <summary>
    /// Next-level price labels, or FREE ! text while free upgrades remain.
    /// </summary>
    public TextMesh speedUpgradePrice;
    public TextMesh nitroUpgradePrice;
    public TextMesh tankUpgradePrice;
    
    /// <summary>
    /// Current percent plus the next-level gain; equal to the current percent once a stat is maxed.
    /// </summary>
    public TextMesh speedWithUpgrade;
    public TextMesh nitroWithUpgrade;
    public TextMesh tankWithUpgrade;
    
    /// <summary>
    /// Bars whose x scale is set to percent / 100.
    /// </summary>
    public GameObject speedBar;
    public GameObject nitroBar;
    public GameObject tankBar;

    /// <summary>
    /// One sprite per level, indexed by level; OnEnable and the Show methods need at least four
    /// entries in each array.
    /// </summary>
    public GameObject[] speedSprites;
    public GameObject[] nitroSprites;
    public GameObject[] tankSprites;

    /// <summary>
    /// Objects shown while a stat can still be upgraded versus after it is maxed; UpdateStats
    /// switches each pair to opposite states, and OnEnable reads element 0 of the Upgrade arrays to
    /// decide affordability.
    /// </summary>
    public GameObject[] speedUIUpgrade;
    public GameObject[] speedUIUpgraded;
    public GameObject[] nitroUIUpgrade;
    public GameObject[] nitroUIUpgraded;
    public GameObject[] tankUIUpgrade;
    public GameObject[] tankUIUpgraded;

    /// <summary>
    /// Buy buttons, hidden by the Show methods once a level reaches 3.
    /// </summary>
    public GameObject buySpeedBtn;
    public GameObject buyNitroBtn;
    public GameObject buyTankBtn;

    /// <summary>
    /// Level stars; UpdateStats works with the first three of each array.
    /// </summary>
    public GameObject[] speedStar;
    public GameObject[] nitroStar;
    public GameObject[] tankStar;

    /// <summary>
    /// Skill icons copied from GaragePane on each UpdateStats.
    /// </summary>
    public SpriteRenderer decalSkill;
    public SpriteRenderer[] carSkill;
    /// <summary>
    /// Special skill icon, chosen from SpritesContainer by the car's specialType.
    /// </summary>
    public SpriteRenderer upgradeSkill;

    /// <summary>
    /// Cash icons on the buy buttons, hidden while free upgrades remain.
    /// </summary>
    public GameObject[] btnCashIcon;

    /// <summary>
    /// Copy of DailyRewardData.freeUpgradeCount taken by CheckFreeUpgrades; a value above zero
    /// makes the next TryUpgrade free.
    /// </summary>
    private int freeUpgradeCount;
    
    /// <summary>
    /// Saved upgrade levels for every car, indexed like CarsData.instance.cars; null until the
    /// first UpdateStats.
    /// </summary>
    private CarInfo[] carsInfo;

    private void Start()
    {
    }

    private void OnEnable()
    {
        // Stops running tweens on the first four sprites of each level set and restores full scale
        // and alpha instantly, so an animation left half done when the panel was hidden does not
        // carry over.
        for (var i = 0; i < 4; i++)
        {
            iTween.Stop(speedSprites[i]);
            iTween.Stop(nitroSprites[i]);
            iTween.Stop(tankSprites[i]);

            speedSprites[i].transform.localScale = new Vector3(1f, 1f, 1f);
            iTween.FadeTo(speedSprites[i], iTween.Hash("alpha", 1f, "time", 0f));
            nitroSprites[i].transform.localScale = new Vector3(1f, 1f, 1f);
            iTween.FadeTo(nitroSprites[i], iTween.Hash("alpha", 1f, "time", 0f));
            tankSprites[i].transform.localScale = new Vector3(1f, 1f, 1f);
            iTween.FadeTo(tankSprites[i], iTween.Hash("alpha", 1f, "time", 0f));
        }
        // Must run before the affordability check below, because UpdateStats fills carsInfo and
        // sets the active state of the upgrade UI that the check reads.
        UpdateCarInfo();
        
        // True when at least one stat is below level 3, its next-level price (compared as decimal)
        // is within current money, and its first upgrade UI object is active, which UpdateStats
        // only allows while the stat is not maxed. && binds tighter than ||, so the three stat
        // groups are alternatives. Example: speed 1, upgradeSpeedPrice[1] 500, money 800 and speed
        // UI shown gives true whatever nitro and tank are.
        if (carsInfo[GaragePane.instance.activeCarNr].speed < 3 && (decimal) CarsData.instance.cars[GaragePane.instance.activeCarNr]
                .upgradeSpeedPrice[carsInfo[GaragePane.instance.activeCarNr].speed] <= ShopManager.instance.GetMoney() &&
            speedUIUpgrade[0].activeSelf ||
            carsInfo[GaragePane.instance.activeCarNr].nitro < 3 && (decimal) CarsData.instance.cars[GaragePane.instance.activeCarNr]
                .upgradeNitroPrice[carsInfo[GaragePane.instance.activeCarNr].nitro] <=
            ShopManager.instance.GetMoney() && nitroUIUpgrade[0].activeSelf ||
            carsInfo[GaragePane.instance.activeCarNr].tankCapacity < 3 &&
            (decimal) CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeTankPrice[
                carsInfo[GaragePane.instance.activeCarNr].tankCapacity] <= ShopManager.instance.GetMoney() &&
            tankUIUpgrade[0].activeSelf)
        {
            // Reports the same flag twice, once as a general event and once under a per-car event
            // name built from swrveId.
            SwrveEvents.instance.SendEvent("navigation.garage.upgrades.enter", "canAffordAny", 1);
            SwrveEvents.instance.SendEvent(
                "navigation.garage.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".upgrades.enter",
                "canAffordAny", 1);
        }
        else
        {
            // Same pair of events with canAffordAny 0 when nothing is affordable or every stat is
            // maxed.
            SwrveEvents.instance.SendEvent("navigation.garage.upgrades.enter", "canAffordAny", 0);
            SwrveEvents.instance.SendEvent(
                "navigation.garage.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".upgrades.enter",
                "canAffordAny", 0);
        }

    }

    /// <summary>
    /// Caches the daily-reward free upgrade count into freeUpgradeCount, which the TryUpgrade
    /// methods and price labels read, then hides the cash icons while any free upgrades remain and
    /// shows them again at zero.
    /// </summary>
    public void CheckFreeUpgrades()
    {
        freeUpgradeCount = DailyRewardData.instance.freeUpgradeCount;
        if (freeUpgradeCount > 0)
        {
            for (var i = 0; i < btnCashIcon.Length; i++)
            {
                btnCashIcon[i].SetActive(false);
            }
        }
        else
        {
            for (var i = 0; i < btnCashIcon.Length; i++)
            {
                btnCashIcon[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Public entry point that redraws the panel through UpdateStats, which also reloads carsInfo.
    /// </summary>
    public void UpdateCarInfo()
    {
        UpdateStats();
    }

    /// <summary>
    /// Starts a speed upgrade for the active car and does nothing once the level reaches the car's
    /// upgradeCounts. It relies on carsInfo and freeUpgradeCount from the last UpdateStats.
    /// </summary>
    private void TryUpgradeSpeed()
    {
        if (carsInfo[GaragePane.instance.activeCarNr].speed < CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeCounts)
        {
            // Resets shared GaragePane purchase state and tags the upgrade as speed (1; nitro uses
            // 2 and tank 3) before any popup opens.
            GaragePane.instance.eventPurchaseShowed = false;
            GaragePane.instance.eventPremiumPrice = 0;
            GaragePane.instance.upgradeType = 1;
            
            // A free upgrade skips the popup: isFreeUpgrade is set first so UpgradeSpeed skips the
            // debit, and the daily reward counter drops before the level rises.
            if (freeUpgradeCount > 0)
            {
                GaragePane.instance.isFreeUpgrade = true;
                DailyRewardData.instance.DecreaseFreeUpgrade();
                UpgradeSpeed();
                SwrveEvents.instance.SendEvent("navigation.upgrades.free_upgrade_made", "upgradeID", "car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + "_speed_" + (carsInfo[GaragePane.instance.activeCarNr].speed + 1),
                    "upgradeType", "speed", "carID", "id_" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId, "upgradeNr", "nr_" + (carsInfo[GaragePane.instance.activeCarNr].speed + 1));
            }
            else
            {
                // Price of the next level, indexed by the current level; level 0 reads
                // upgradeSpeedPrice[0].
                var price = CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeSpeedPrice[carsInfo[GaragePane.instance.activeCarNr].speed];
                if (ShopManager.instance.GetMoney() >= price)
                {
                    // UpgradeSpeed is passed as the confirm callback, so money is only debited if
                    // the player confirms.
                    MenuController2.instance.ShowBuyPopup("Confirmation required", "upgrade speed", price,
                        UpgradeSpeed);
                }
                else
                {
                    // The shortfall passed to the popup is price minus money; price 500 and money
                    // 320 give 180.
                    MenuController2.instance.ShowNoMoneyPopup(Convert.ToInt32(price - ShopManager.instance.GetMoney()), price);
                    Global.shopTrigger = "buyUpgradeMissing";
                }
                
                // These analytics are sent as soon as the button is pressed, before any popup
                // answer. The difference is money minus price, so it is negative when the player
                // is short.
                SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".upgrades.speed.buy_button","haveToPriceDifference", Convert.ToInt32(ShopManager.instance.GetMoney() - price));
                // Money over price as a float, capped at 49; money 1000 and price 300 give about
                // 3.33, while money 60000 and price 1000 give 60, stored as 49.
                var haveToPriceRatio = Convert.ToInt32(ShopManager.instance.GetMoney()) / Convert.ToSingle(price);
                if (haveToPriceRatio > 49)
                {
                    haveToPriceRatio = 49;
                }

                // canAfford is worked out again from the int-converted money against the float
                // price, separately from the popup branch above.
                if (Convert.ToInt32(ShopManager.instance.GetMoney()) >= Convert.ToSingle(price))
                {
                    SwrveEvents.instance.SendEvent("navigation.garage.upgrades.buy_button", "haveToPriceRatio", haveToPriceRatio.ToString(), "canAfford", "1");
                }
                else
                {
                    SwrveEvents.instance.SendEvent("navigation.garage.upgrades.buy_button", "haveToPriceRatio", haveToPriceRatio.ToString(), "canAfford", "0");
                }
            }
        }
    }

    /// <summary>
    /// Applies a speed upgrade, either as the buy-popup confirm callback or directly on the free
    /// path. The ratio is taken before the debit and before the level rises, so it uses the price
    /// being paid now.
    /// </summary>
    void UpgradeSpeed()
    {
        var haveToPriceRatio = Convert.ToInt32(ShopManager.instance.GetMoney()) / Convert.ToSingle(CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeSpeedPrice[carsInfo[GaragePane.instance.activeCarNr].speed]);
        if (haveToPriceRatio > 49)
        {
            haveToPriceRatio = 49;
        }

        // Paid path only: sends the stored newPurchaseSoft value once and clears the pref so later
        // purchases do not repeat it, then debits the current-level price.
        if (!GaragePane.instance.isFreeUpgrade)
        {
            if (PlayerPrefs.GetInt("newPurchaseSoft") != 0)
            {
                SwrveEvents.instance.SendEvent("navigation.shop.soft.used" + PlayerPrefs.GetInt("newPurchaseSoft"),
                    "usedToBuy", "upgrade");
                PlayerPrefs.SetInt("newPurchaseSoft", 0);
            }
            ShopManager.instance.DebitBalance(CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeSpeedPrice[carsInfo[GaragePane.instance.activeCarNr].speed]);
            SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".upgrades.speed.bought","haveToPriceRatio", Convert.ToString(haveToPriceRatio));
        }
        // The new level is saved before ShowSpeedUpgrade, whose delayed UpdateStats rebuilds
        // carsInfo with CarInfo.Load instead of keeping this in-memory change.
        UpperBelt.instance.UpdateBelt();
        carsInfo[GaragePane.instance.activeCarNr].speed++;
        carsInfo[GaragePane.instance.activeCarNr].Save();
        ShowSpeedUpgrade();
        // Cleared here so the next purchase defaults to the paid path.
        GaragePane.instance.isFreeUpgrade = false;
        SwrveEvents.instance.SendEvent("navigation.garage.upgrades.can_afford.ok", "haveToPriceRatio", Convert.ToString(haveToPriceRatio));
        // Logs the item with the new level and the price at level minus one, the price of the step
        // just taken; going from 1 to 2 logs up(id)(S)(2) at upgradeSpeedPrice[1]. The free path
        // logs that price too.
        SwrveEvents.instance.SendItemVirtual("up(" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ")(S)(" + carsInfo[GaragePane.instance.activeCarNr].speed + ")", "soft", CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeSpeedPrice[carsInfo[GaragePane.instance.activeCarNr].speed-1], 1);
    }

    /// <summary>
    /// Same flow as TryUpgradeSpeed for nitro: upgradeType 2, upgradeNitroPrice, and UpgradeNitro
    /// as the popup callback.
    /// </summary>
    private void TryUpgradeNitro()
    {
        if (carsInfo[GaragePane.instance.activeCarNr].nitro < CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeCounts)
        {
            GaragePane.instance.eventPurchaseShowed = false;
            GaragePane.instance.eventPremiumPrice = 0;
            GaragePane.instance.upgradeType = 2;
            
            if (freeUpgradeCount > 0)
            {
                GaragePane.instance.isFreeUpgrade = true;
                DailyRewardData.instance.DecreaseFreeUpgrade();
                UpgradeNitro();
                SwrveEvents.instance.SendEvent("navigation.upgrades.free_upgrade_made", "upgradeID", "car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + "_nitro_" + (carsInfo[GaragePane.instance.activeCarNr].nitro + 1),
                    "upgradeType", "nitro", "carID", "id_" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId, "upgradeNr", "nr_" + (carsInfo[GaragePane.instance.activeCarNr].nitro + 1));
            }
            else
            {
                var price = CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeNitroPrice[carsInfo[GaragePane.instance.activeCarNr].nitro];
                if (ShopManager.instance.GetMoney() >= price)
                {
                    MenuController2.instance.ShowBuyPopup("Confirmation required", "upgrade nitro", price,
                        UpgradeNitro);
                }
                else
                {
                    MenuController2.instance.ShowNoMoneyPopup(Convert.ToInt32(price - ShopManager.instance.GetMoney()), price);
                    Global.shopTrigger = "buyUpgradeMissing";
                }
                
                SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".upgrades.nitro.buy_button","haveToPriceDifference", Convert.ToInt32(ShopManager.instance.GetMoney() - price));
                var haveToPriceRatio = Convert.ToInt32(ShopManager.instance.GetMoney()) / Convert.ToSingle(price);
                if (haveToPriceRatio > 49)
                {
                    haveToPriceRatio = 49;
                }

                if (Convert.ToInt32(ShopManager.instance.GetMoney()) >= Convert.ToSingle(price))
                {
                    SwrveEvents.instance.SendEvent("navigation.garage.upgrades.buy_button", "haveToPriceRatio", haveToPriceRatio.ToString(), "canAfford", "1");
                }
                else
                {
                    SwrveEvents.instance.SendEvent("navigation.garage.upgrades.buy_button", "haveToPriceRatio", haveToPriceRatio.ToString(), "canAfford", "0");
                }
            }
        }
    }

    /// <summary>
    /// Nitro counterpart of UpgradeSpeed, with the same order of ratio, debit, level raise, save
    /// and animation, and N in the logged item name.
    /// </summary>
    void UpgradeNitro()
    {
        var haveToPriceRatio = Convert.ToInt32(ShopManager.instance.GetMoney()) / Convert.ToSingle(CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeNitroPrice[carsInfo[GaragePane.instance.activeCarNr].nitro]);
        if (haveToPriceRatio > 49)
        {
            haveToPriceRatio = 49;
        }

        if (!GaragePane.instance.isFreeUpgrade)
        {
            if (PlayerPrefs.GetInt("newPurchaseSoft") != 0)
            {
                SwrveEvents.instance.SendEvent("navigation.shop.soft.used" + PlayerPrefs.GetInt("newPurchaseSoft"),
                    "usedToBuy", "upgrade");
                PlayerPrefs.SetInt("newPurchaseSoft", 0);
            }
            ShopManager.instance.DebitBalance(CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeNitroPrice[carsInfo[GaragePane.instance.activeCarNr].nitro]);
            SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".upgrades.nitro.bought","haveToPriceRatio", Convert.ToString(haveToPriceRatio));
        }
        UpperBelt.instance.UpdateBelt();
        carsInfo[GaragePane.instance.activeCarNr].nitro++;
        carsInfo[GaragePane.instance.activeCarNr].Save();
        ShowNitroUpgrade();
        GaragePane.instance.isFreeUpgrade = false;
        SwrveEvents.instance.SendEvent("navigation.garage.upgrades.can_afford.ok", "haveToPriceRatio", Convert.ToString(haveToPriceRatio));
        SwrveEvents.instance.SendItemVirtual("up(" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ")(N)(" + carsInfo[GaragePane.instance.activeCarNr].nitro + ")", "soft", CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeNitroPrice[carsInfo[GaragePane.instance.activeCarNr].nitro - 1], 1);
    }

    /// <summary>
    /// Tank version of TryUpgradeSpeed: upgradeType 3, upgradeTankPrice and UpgradeTank, with the
    /// level held in the tankCapacity field of CarInfo.
    /// </summary>
    private void TryUpgradeTank()
    {
        if (carsInfo[GaragePane.instance.activeCarNr].tankCapacity < CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeCounts)
        {
            GaragePane.instance.eventPurchaseShowed = false;
            GaragePane.instance.eventPremiumPrice = 0;
            GaragePane.instance.upgradeType = 3;
            
            if (freeUpgradeCount > 0)
            {
                GaragePane.instance.isFreeUpgrade = true;
                DailyRewardData.instance.DecreaseFreeUpgrade();
                UpgradeTank();
                SwrveEvents.instance.SendEvent("navigation.upgrades.free_upgrade_made", "upgradeID", "car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + "_tank_" + (carsInfo[GaragePane.instance.activeCarNr].tankCapacity + 1),
                    "upgradeType", "tank", "carID", "id_" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId, "upgradeNr", "nr_" + (carsInfo[GaragePane.instance.activeCarNr].tankCapacity + 1));
            }
            else
            {
                var price = CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeTankPrice[carsInfo[GaragePane.instance.activeCarNr].tankCapacity];
                if (ShopManager.instance.GetMoney() >= price)
                {
                    MenuController2.instance.ShowBuyPopup("Confirmation required", "upgrade gas tank",
                        price, UpgradeTank);
                }
                else
                {
                    MenuController2.instance.ShowNoMoneyPopup(Convert.ToInt32(price - ShopManager.instance.GetMoney()), price);
                    Global.shopTrigger = "buyUpgradeMissing";
                }

                SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".upgrades.tank.buy_button","haveToPriceDifference", Convert.ToInt32(ShopManager.instance.GetMoney() - price));
                var haveToPriceRatio = Convert.ToInt32(ShopManager.instance.GetMoney()) / Convert.ToSingle(price);
                if (haveToPriceRatio > 49)
                {
                    haveToPriceRatio = 49;
                }
                
                if (Convert.ToInt32(ShopManager.instance.GetMoney()) >= Convert.ToSingle(price))
                {
                    SwrveEvents.instance.SendEvent("navigation.garage.upgrades.buy_button", "haveToPriceRatio", haveToPriceRatio.ToString(), "canAfford", "1");
                }
                else
                {
                    SwrveEvents.instance.SendEvent("navigation.garage.upgrades.buy_button", "haveToPriceRatio", haveToPriceRatio.ToString(), "canAfford", "0");
                }
            }
        }
    }

    /// <summary>
    /// Tank counterpart of UpgradeSpeed, logging T in the item name.
    /// </summary>
    void UpgradeTank()
    {
        var haveToPriceRatio = Convert.ToInt32(ShopManager.instance.GetMoney()) / Convert.ToSingle(CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeTankPrice[carsInfo[GaragePane.instance.activeCarNr].tankCapacity]);
        if (haveToPriceRatio > 49)
        {
            haveToPriceRatio = 49;
        }

        if (!GaragePane.instance.isFreeUpgrade)
        {
            if (PlayerPrefs.GetInt("newPurchaseSoft") != 0)
            {
                SwrveEvents.instance.SendEvent("navigation.shop.soft.used" + PlayerPrefs.GetInt("newPurchaseSoft"),
                    "usedToBuy", "upgrade");
                PlayerPrefs.SetInt("newPurchaseSoft", 0);
            }
            ShopManager.instance.DebitBalance(CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeTankPrice[carsInfo[GaragePane.instance.activeCarNr].tankCapacity]);
            SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".upgrades.tank.bought","haveToPriceRatio", Convert.ToString(haveToPriceRatio));
        }
        UpperBelt.instance.UpdateBelt();
        // This is the saved upgrade level, separate from the car data's base tankCapacity that
        // UpdateStats uses for tankPercent.
        carsInfo[GaragePane.instance.activeCarNr].tankCapacity++;
        carsInfo[GaragePane.instance.activeCarNr].Save();
        ShowTankUpgrade();
        GaragePane.instance.isFreeUpgrade = false;
        SwrveEvents.instance.SendEvent("navigation.garage.upgrades.can_afford.ok", "haveToPriceRatio", Convert.ToString(haveToPriceRatio));
        SwrveEvents.instance.SendItemVirtual("up(" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ")(T)(" + carsInfo[GaragePane.instance.activeCarNr].tankCapacity + ")", "soft", CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeTankPrice[carsInfo[GaragePane.instance.activeCarNr].tankCapacity - 1], 1);
    }

    /// <summary>
    /// Plays the level-change animation after the level has been raised. The sprite for the
    /// previous level (index level - 1) grows to double size and fades out over 0.6s, while the new
    /// level's sprite pops from 0.01 scale to full size in 1s. The level must be at least 1, and
    /// the array needs an entry at the new level index: four sprites for level 3.
    /// </summary>
    public void ShowSpeedUpgrade()
    {
        // At level 3 the buy button is hidden, and nothing in this class turns it back on.
        if (carsInfo[GaragePane.instance.activeCarNr].speed >= 3)
        {
            buySpeedBtn.SetActive(false);
        }
        var fadeOutSprite = speedSprites[carsInfo[GaragePane.instance.activeCarNr].speed - 1];
        var showInSprite = speedSprites[carsInfo[GaragePane.instance.activeCarNr].speed];
        iTween.ScaleTo(fadeOutSprite, iTween.Hash("x", 2f, "y", 2f, "z", fadeOutSprite.transform.localScale.z, "time", 1f));
        iTween.FadeTo(fadeOutSprite, iTween.Hash("alpha", 0f, "time", 0.6f));
        showInSprite.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        iTween.FadeTo(showInSprite, iTween.Hash("alpha", 1f, "time", 0f));
        iTween.ScaleTo(showInSprite, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", 1f));
        // Invoke takes the method name as a string, so renaming UpdateStats silently stops this
        // redraw. It runs 0.5s into the 1s tween, when UpdateStats resets sprite scale and alpha.
        Invoke("UpdateStats", 0.5f);
    }

    /// <summary>
    /// Nitro version of ShowSpeedUpgrade, with the same timings.
    /// </summary>
    public void ShowNitroUpgrade()
    {
        if (carsInfo[GaragePane.instance.activeCarNr].nitro >= 3)
        {
            buyNitroBtn.SetActive(false);
        }
        var fadeOutSprite = nitroSprites[carsInfo[GaragePane.instance.activeCarNr].nitro - 1];
        var showInSprite = nitroSprites[carsInfo[GaragePane.instance.activeCarNr].nitro];
        iTween.ScaleTo(fadeOutSprite, iTween.Hash("x", 2f, "y", 2f, "z", fadeOutSprite.transform.localScale.z, "time", 1f));
        iTween.FadeTo(fadeOutSprite, iTween.Hash("alpha", 0f, "time", 0.6f));
        showInSprite.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        iTween.FadeTo(showInSprite, iTween.Hash("alpha", 1f, "time", 0f));
        iTween.ScaleTo(showInSprite, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", 1f));
        Invoke("UpdateStats", 0.5f);
    }

    /// <summary>
    /// Tank version of ShowSpeedUpgrade.
    /// </summary>
    public void ShowTankUpgrade()
    {
        if (carsInfo[GaragePane.instance.activeCarNr].tankCapacity >= 3)
        {
            buyTankBtn.SetActive(false);
        }
        var fadeOutSprite = tankSprites[carsInfo[GaragePane.instance.activeCarNr].tankCapacity - 1];
        var showInSprite = tankSprites[carsInfo[GaragePane.instance.activeCarNr].tankCapacity];
        iTween.ScaleTo(fadeOutSprite, iTween.Hash("x", 2f, "y", 2f, "z", fadeOutSprite.transform.localScale.z, "time", 1f));
        iTween.FadeTo(fadeOutSprite, iTween.Hash("alpha", 0f, "time", 0.6f));
        showInSprite.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        iTween.FadeTo(showInSprite, iTween.Hash("alpha", 1f, "time", 0f));
        iTween.ScaleTo(showInSprite, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", 1f));
        // Tank waits 0.6s rather than 0.5s before the redraw.
        Invoke("UpdateStats", 0.6f);
    }

    /// <summary>
    /// Rebuilds the whole panel for GaragePane.instance.activeCarNr. The order matters: free
    /// upgrade count first so the price labels reflect it, then carsInfo for every car, then the
    /// stat sums that everything below depends on.
    /// </summary>
    public void UpdateStats()
    {
        CheckFreeUpgrades();
        
        // carsInfo is replaced on every call, so an unsaved change to any entry is lost here.
        carsInfo = new CarInfo[CarsData.instance.cars.Length];
        for (var i = 0; i < carsInfo.Length; i++)
        {
            carsInfo[i] = CarInfo.Load(CarsData.instance.cars[i]);
        }
        
        // Each delta sums the per-level add values for levels already bought; speed level 2 gives
        // upgradeSpeedAdd[0] + upgradeSpeedAdd[1], and level 0 leaves the delta at 0.
        var deltaSpeed = 0f;
        var deltaNitro = 0f;
        var deltaTank = 0f;
        for (var i = 0; i < carsInfo[GaragePane.instance.activeCarNr].speed; i++)
        {
            deltaSpeed += CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeSpeedAdd[i];
        }
        for (var i = 0; i < carsInfo[GaragePane.instance.activeCarNr].nitro; i++)
        {
            deltaNitro += CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeNitroAdd[i];
        }
        for (var i = 0; i < carsInfo[GaragePane.instance.activeCarNr].tankCapacity; i++)
        {
            deltaTank += CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeTankAdd[i];
        }

        // Only the car matching highestActiveCar reports its total upgrade count, the sum of its
        // three levels.
        if (GaragePane.instance.activeCarNr == PrefsManager.prefsContainer.highestActiveCar)
        {
            UserProperties.instance.SendUserProperties("current_car_upgrade_count", carsInfo[GaragePane.instance.activeCarNr].speed + carsInfo[GaragePane.instance.activeCarNr].nitro + carsInfo[GaragePane.instance.activeCarNr].tankCapacity);
        }
        
        // Speed and nitro are multiplied by (1 + delta) and divided by the constants 196 and 9.7;
        // tank instead adds its delta to the base capacity and divides by Global.maxTankCapacity.
        // Example: maxSpeed 150 with delta 0.1 gives 165 / 196 = 0.842, floored to 84. Nothing
        // here clamps the results to 100.
        var speedPercent = Mathf.Floor((CarsData.instance.cars[GaragePane.instance.activeCarNr].maxSpeed * (1f + deltaSpeed) / 196f) * 100);
        var nitroPercent = Mathf.Floor((CarsData.instance.cars[GaragePane.instance.activeCarNr].nitroTime * (1f + deltaNitro) / 9.7f) * 100);
        var tankPercent = Mathf.Floor(((CarsData.instance.cars[GaragePane.instance.activeCarNr].tankCapacity + deltaTank) / Global.maxTankCapacity) * 100);
        
        speedText.text = speedPercent.ToString();
        nitroText.text = nitroPercent.ToString();
        tankText.text = tankPercent.ToString();
        
        // Bars are scaled on x by percent / 100, so 84 gives 0.84 of full width.
        speedBar.transform.localScale = new Vector3(speedPercent/100, speedBar.transform.localScale.y, speedBar.transform.localScale.z);
        nitroBar.transform.localScale = new Vector3(nitroPercent/100, speedBar.transform.localScale.y, speedBar.transform.localScale.z);
        tankBar.transform.localScale = new Vector3(tankPercent/100, speedBar.transform.localScale.y, speedBar.transform.localScale.z);
        
        // Resets every level sprite to unit scale, keeping z, and instantly shows only the one
        // whose index equals the current level.
        for (var i = 0; i < speedSprites.Length; i++)
        {
            speedSprites[i].transform.localScale = new Vector3(1f, 1f, speedSprites[i].transform.localScale.z);
            if (carsInfo[GaragePane.instance.activeCarNr].speed == i)
            {
                iTween.FadeTo(speedSprites[i], iTween.Hash("alpha", 1f, "time", 0f));
            }
            else
            {
                iTween.FadeTo(speedSprites[i], iTween.Hash("alpha", 0f, "time", 0f));   
            }
        }

        // If the level is past the last sprite index, the last sprite is shown so one sprite still
        // appears.
        if (carsInfo[GaragePane.instance.activeCarNr].speed >= speedSprites.Length)
        {
            for (var i = 0; i < speedSprites.Length; i++)
            {
                iTween.FadeTo(speedSprites[i], iTween.Hash("alpha", 0f, "time", 0f));
            }
            iTween.FadeTo(speedSprites[speedSprites.Length - 1], iTween.Hash("alpha", 1f, "time", 0f));
        }

        // The maxed state here uses upgradeCounts from car data rather than the constant 3. It
        // swaps the upgrade UI for the upgraded UI and shows the current percent as the
        // with-upgrade value.
        if (carsInfo[GaragePane.instance.activeCarNr].speed >= CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeCounts)
        {
            iTween.FadeTo(speedSprites[speedSprites.Length - 1], iTween.Hash("alpha", 1f, "time", 0f));
            for (var i = 0; i < speedUIUpgrade.Length; i++)
            {
                speedUIUpgrade[i].SetActive(false);
            }
            for (var i = 0; i < speedUIUpgraded.Length; i++)
            {
                speedUIUpgraded[i].SetActive(true);
            }
            speedWithUpgrade.text = (speedPercent).ToString();
        }
        else
        {
            // Free upgrades replace the price label, and the count is appended only when more than
            // one remains.
            if (freeUpgradeCount > 0)
            {
                if (DailyRewardData.instance.freeUpgradeCount > 1)
                {
                    speedUpgradePrice.text = "FREE ! (" + freeUpgradeCount + ")";
                }
                else
                {
                    speedUpgradePrice.text = "FREE !";
                }
            }
            else
            {
                // The paid label shows the next level's price, formatted by Global.NumbersDivider.
                speedUpgradePrice.text = Global.NumbersDivider(CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeSpeedPrice[carsInfo[GaragePane.instance.activeCarNr].speed]);
            }
            // Gain of the next level in the same percent units: maxSpeed × add[level] / 196 × 100,
            // rounded. Example: maxSpeed 150 and add 0.1 give 7.65, shown as + 8.
            speedUpgrade.text = "+ " + Mathf.Round((CarsData.instance.cars[GaragePane.instance.activeCarNr].maxSpeed * CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeSpeedAdd[carsInfo[GaragePane.instance.activeCarNr].speed] / 196) * 100);
            for (var i = 0; i < speedUIUpgrade.Length; i++)
            {
                speedUIUpgrade[i].SetActive(true);
            }
            for (var i = 0; i < speedUIUpgraded.Length; i++)
            {
                speedUIUpgraded[i].SetActive(false);
            }
            // The preview adds that rounded gain to the floored current percent: 84 + 8 shows 92.
            speedWithUpgrade.text = (speedPercent + Mathf.Round((CarsData.instance.cars[GaragePane.instance.activeCarNr].maxSpeed * CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeSpeedAdd[carsInfo[GaragePane.instance.activeCarNr].speed] / 196) * 100)).ToString();
        }
        
        // Nitro repeats the speed steps using nitroSprites, nitroTime and 9.7.
        for (var i = 0; i < nitroSprites.Length; i++)
        {
            nitroSprites[i].transform.localScale = new Vector3(1f, 1f, nitroSprites[i].transform.localScale.z);
            if (carsInfo[GaragePane.instance.activeCarNr].nitro == i)
            {
                iTween.FadeTo(nitroSprites[i], iTween.Hash("alpha", 1f, "time", 0f));
            }
            else
            {
                iTween.FadeTo(nitroSprites[i], iTween.Hash("alpha", 0f, "time", 0f));   
            }
        }
        if (carsInfo[GaragePane.instance.activeCarNr].nitro >= nitroSprites.Length)
        {
            for (var i = 0; i < nitroSprites.Length; i++)
            {
                iTween.FadeTo(nitroSprites[i], iTween.Hash("alpha", 0f, "time", 0f));
            }
            iTween.FadeTo(nitroSprites[nitroSprites.Length - 1], iTween.Hash("alpha", 1f, "time", 0f));
        }
        if (carsInfo[GaragePane.instance.activeCarNr].nitro >= CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeCounts)
        {
            // Unlike speed and tank, the nitro maxed branch also activates the last sprite object
            // before fading it in.
            nitroSprites[nitroSprites.Length - 1].SetActive(true);
            iTween.FadeTo(nitroSprites[nitroSprites.Length - 1], iTween.Hash("alpha", 1f, "time", 0f));
            for (var i = 0; i < nitroUIUpgrade.Length; i++)
            {
                nitroUIUpgrade[i].SetActive(false);
            }
            for (var i = 0; i < nitroUIUpgraded.Length; i++)
            {
                nitroUIUpgraded[i].SetActive(true);
            }
            nitroWithUpgrade.text = (nitroPercent).ToString();
        }
        else
        {
            if (freeUpgradeCount > 0)
            {
                if (DailyRewardData.instance.freeUpgradeCount > 1)
                {
                    nitroUpgradePrice.text = "FREE ! (" + freeUpgradeCount + ")";
                }
                else
                {
                    nitroUpgradePrice.text = "FREE !";
                }
            }
            else
            {
                nitroUpgradePrice.text = Global.NumbersDivider(CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeNitroPrice[carsInfo[GaragePane.instance.activeCarNr].nitro]);
            }
            // Nitro gain: nitroTime × upgradeNitroAdd[level] / 9.7 × 100, rounded.
            nitroUpgrade.text = "+ " + Mathf.Round((CarsData.instance.cars[GaragePane.instance.activeCarNr].nitroTime * CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeNitroAdd[carsInfo[GaragePane.instance.activeCarNr].nitro] / 9.7f) * 100);
            for (var i = 0; i < nitroUIUpgrade.Length; i++)
            {
                nitroUIUpgrade[i].SetActive(true);
            }
            for (var i = 0; i < nitroUIUpgraded.Length; i++)
            {
                nitroUIUpgraded[i].SetActive(false);
            }
            nitroWithUpgrade.text = (nitroPercent + Mathf.Round((CarsData.instance.cars[GaragePane.instance.activeCarNr].nitroTime * CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeNitroAdd[carsInfo[GaragePane.instance.activeCarNr].nitro] / 9.7f) * 100)).ToString();
        }
        
        // Tank repeats the same steps using tankSprites.
        for (var i = 0; i < tankSprites.Length; i++)
        {
            tankSprites[i].transform.localScale = new Vector3(1f, 1f, tankSprites[i].transform.localScale.z);
            if (carsInfo[GaragePane.instance.activeCarNr].tankCapacity == i)
            {
                iTween.FadeTo(tankSprites[i], iTween.Hash("alpha", 1f, "time", 0f));
            }
            else
            {
                iTween.FadeTo(tankSprites[i], iTween.Hash("alpha", 0f, "time", 0f));   
            }
        }
        
        if (carsInfo[GaragePane.instance.activeCarNr].tankCapacity >= tankSprites.Length)
        {
            for (var i = 0; i < tankSprites.Length; i++)
            {
                iTween.FadeTo(tankSprites[i], iTween.Hash("alpha", 0f, "time", 0f));
            }
            iTween.FadeTo(tankSprites[tankSprites.Length - 1], iTween.Hash("alpha", 1f, "time", 0f));
        }

        if (carsInfo[GaragePane.instance.activeCarNr].tankCapacity >= CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeCounts)
        {
            iTween.FadeTo(tankSprites[tankSprites.Length - 1], iTween.Hash("alpha", 1f, "time", 0f));
            for (var i = 0; i < tankUIUpgrade.Length; i++)
            {
                tankUIUpgrade[i].SetActive(false);
            }
            for (var i = 0; i < tankUIUpgraded.Length; i++)
            {
                tankUIUpgraded[i].SetActive(true);
            }
            tankWithUpgrade.text = (tankPercent).ToString();
        }
        else
        {
            if (freeUpgradeCount > 0)
            {
                if (DailyRewardData.instance.freeUpgradeCount > 1)
                {
                    tankUpgradePrice.text = "FREE ! (" + freeUpgradeCount + ")";
                }
                else
                {
                    tankUpgradePrice.text = "FREE !";
                }
            }
            else
            {
                tankUpgradePrice.text = Global.NumbersDivider(CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeTankPrice[carsInfo[GaragePane.instance.activeCarNr].tankCapacity]);
            }
            // The tank gain is the raw add value over Global.maxTankCapacity, not scaled by the
            // base capacity, which matches the additive tankPercent above.
            tankUpgrade.text = "+ " + Mathf.Round((CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeTankAdd[carsInfo[GaragePane.instance.activeCarNr].tankCapacity] / Global.maxTankCapacity) * 100);
            for (var i = 0; i < tankUIUpgrade.Length; i++)
            {
                tankUIUpgrade[i].SetActive(true);
            }
            for (var i = 0; i < tankUIUpgraded.Length; i++)
            {
                tankUIUpgraded[i].SetActive(false);
            }
            tankWithUpgrade.text = (tankPercent + Mathf.Round((CarsData.instance.cars[GaragePane.instance.activeCarNr].upgradeTankAdd[carsInfo[GaragePane.instance.activeCarNr].tankCapacity] / Global.maxTankCapacity) * 100)).ToString();
        }

        // Stars show one per level bought: all three are hidden, then the first level-many are
        // shown, so nitro 2 shows nitroStar[0] and nitroStar[1]. The loops index by level, so each
        // star array needs at least as many entries as the level.
        for (var i = 0; i < 3; i++)
        {
            speedStar[i].SetActive(false);
            nitroStar[i].SetActive(false);
            tankStar[i].SetActive(false);
        }
        for (var i = 0; i < carsInfo[GaragePane.instance.activeCarNr].speed; i++)
        {
            speedStar[i].SetActive(true);
        }
        for (var i = 0; i < carsInfo[GaragePane.instance.activeCarNr].nitro; i++)
        {
            nitroStar[i].SetActive(true);
        }
        for (var i = 0; i < carsInfo[GaragePane.instance.activeCarNr].tankCapacity; i++)
        {
            tankStar[i].SetActive(true);
        }

        // Copies the current skill sprites from GaragePane. carSkill is walked by this class's
        // array length, so GaragePane.carSkill needs at least that many entries.
        decalSkill.sprite = GaragePane.instance.decalSkill.sprite;
        for (var i = 0; i < carSkill.Length; i++)
        {
            carSkill[i].sprite = GaragePane.instance.carSkill[i].sprite;
        }
        
        // A locked special skill shows the unknown icon. Once it is unlocked, specialType picks
        // the icon, and a string that matches no case leaves the previous sprite in place.
        if (!CarsData.instance.cars[GaragePane.instance.activeCarNr].specialUnlocked)
        {
            upgradeSkill.sprite = SpritesContainer.instance.unknownSkill;
        }
        else
        {
            switch (CarsData.instance.cars[GaragePane.instance.activeCarNr].specialType)
            {
                case "Reduced_Slow_Down":
                    upgradeSkill.sprite = SpritesContainer.instance.reducedSlowDown;
                    break;
                case "Cash_Multiplier":
                    upgradeSkill.sprite = SpritesContainer.instance.cashMultiplier;
                    break;
                case "Points_Multiplier":
                    upgradeSkill.sprite = SpritesContainer.instance.pointsMultiplier;
                    break;
                case "More_Coins":
                    upgradeSkill.sprite = SpritesContainer.instance.moreCoins;
                    break;
                case "More_Stars":
                    upgradeSkill.sprite = SpritesContainer.instance.moreStars;
                    break;
                case "Head_Start":
                    upgradeSkill.sprite = SpritesContainer.instance.headStart;
                    break;
                case "Easy_Near_Miss":
                    upgradeSkill.sprite = SpritesContainer.instance.easyNearMiss;
                    break;
                case "Easy_Combo":
                    upgradeSkill.sprite = SpritesContainer.instance.easyCombo;
                    break;
                case "Extra_Life":
                    upgradeSkill.sprite = SpritesContainer.instance.extraLife;
                    break;
            }
        }
    }
}

/*
 * Runs a garage screen that shows one car model at a time, lets the player step through the cars,
 * and shows each car's stats, skills, decal bonus, tier and buy, select or upgrade buttons. The
 * screen is reached through the static instance. The field activeCarNr is the shared cursor: it
 * indexes cars, pagination, carsInfo and CarsData.instance.cars in parallel. carsInfo holds
 * per-car saved state from CarInfo.Load and must be loaded before any method that indexes it.
 * Purchases go through a confirmation popup whose callback (BuyCar or BuyCar2) debits ShopManager,
 * saves ownership, selects the car and reports analytics events and user properties. Per-car
 * viewing time builds up in PlayerPrefs while the pane is open and is reported when it closes.
 */
using System;
using UnityEngine;
using System.Collections;

public class GaragePane : MonoBehaviour
{
	/// <summary>
	/// Set in Start and cleared in OnDestroy. UpdateGarage and the buy callbacks check it for null
	/// before calling CanAffordNextCar through it.
	/// </summary>
	public static GaragePane instance;

	/// <summary>
	/// Root of the whole screen. Update only counts watch time and reads arrow keys while it is
	/// active.
	/// </summary>
	public GameObject pane;
	/// <summary>
	/// Sub-panels switched as a group by Open, OpenCustomize, UpdateGarage and OpenUpgrades to pick
	/// browsing, customizing or upgrading mode.
	/// </summary>
	public GameObject customize;
	public GameObject upgrades;
	public GameObject changeCar;
	public GameObject carInfo;
	public GameObject stats;
	public GameObject lArrow;
	public GameObject rArrow;

	/// <summary>
	/// One scene object per car, in the same order as CarsData.instance.cars. The methods that
	/// switch cars keep exactly one of them active.
	/// </summary>
	public GameObject[] cars;

	/// <summary>
	/// Per-car saved state read here: ownership, upgrade levels, color, decal and decal color. It
	/// has one entry fewer than CarsData.instance.cars, so the last data entry has no CarInfo.
	/// </summary>
	private CarInfo[] carsInfo;

	/// <summary>
	/// Stat values as whole percentages of the global maxima, written by UpdateStats.
	/// </summary>
	public TextMesh speedText;
	public TextMesh nitroText;
	public TextMesh tankText;
	
	public TextMesh price;
	public TextMesh premium;
	
	/// <summary>
	/// Bars whose x scale is set to the matching percentage divided by 100. For example, 76 gives
	/// 0.76.
	/// </summary>
	public GameObject speedBar;
	public GameObject nitroBar;
	public GameObject tankBar;

	/// <summary>
	/// Action buttons that SetAvailable turns on or off from the car's ownership and unlock state.
	/// </summary>
	public GameObject buyBtn;
	public GameObject buyPremiumBtn;
	public GameObject selectBtn;
	public GameObject selectedBtn;
	public GameObject upgradeBtn;
	public GameObject upgradeMaxBtn;
	
	public int tierNumber;

	/// <summary>
	/// Pagination dot sprites as used by the car-switching code: 0 is the current normal car, 1
	/// another normal car, 2 another premium car, and 3 the current premium car.
	/// </summary>
	public Sprite[] paginationSprite;
	/// <summary>
	/// One dot per car. Open indexes CarsData.instance.cars with the same index, so this array must
	/// not be longer than the car data.
	/// </summary>
	public SpriteRenderer[] pagination;
	public SpriteRenderer decalSkill;
	public TextMesh decalSkillText;
	/// <summary>
	/// Skill icon slots filled in a fixed order by UpdateStats. Slots up to index 3 that have no
	/// skill are reset to the empty sprite.
	/// </summary>
	public SpriteRenderer[] carSkill;
	public SpriteRenderer upgradeSkill;

	public TextMesh tierShort;
	public TextMesh carTier;
	public TextMesh carName;

	public SpriteRenderer carTierSprite;

	public GameObject lockBelt;
	public TextMesh lockBeltText;

	/// <summary>
	/// GarageCar on the car being shown. Its renderer's material gets the saved color, specular
	/// color and decal.
	/// </summary>
	public GarageCar selectedCar;
	/// <summary>
	/// Decal index of the car being shown. A negative value means no decal.
	/// </summary>
	public int carDecal;
	public string carSpecial;

	/// <summary>
	/// Index of the car on display. This can differ from PrefsManager.prefsContainer.activeCarNr,
	/// which is the car the player has selected to drive.
	/// </summary>
	public int activeCarNr;

	public GameObject indicator;
	/// <summary>
	/// Set by CheckIndicator to the highest-index car that is newly unlocked but not yet seen, or 0
	/// when there is none. Open jumps to it.
	/// </summary>
	public int indicatorCar;

	/// <summary>
	/// Context for the analytics events sent by CancelUpgrade. The values are read there but not
	/// set in this class.
	/// </summary>
	public bool eventPurchaseShowed;
	public int eventPurchaseID;
	public int eventMissingPremium;
	public int eventPremiumPrice;

	public bool isFreeUpgrade;

	/// <summary>
	/// The upgrade being cancelled, as CancelUpgrade's switch reads it: 1 speed, 2 nitro, 3 tank.
	/// Any other value sends nothing.
	/// </summary>
	public int upgradeType;

	void Start()
	{
		// Other scripts reach the garage through this static field. They find it null until Start
		// has run.
		instance = this;
		pane.SetActive(false);
		// The coroutine is started by its name as a string, so renaming WaitForLoader without
		// changing this string would stop carsInfo from being loaded here.
		StartCoroutine("WaitForLoader");
	}

	/// <summary>
	/// Waits one frame at a time until Global.loaderDone becomes true, then schedules LateStart.
	/// </summary>
	private IEnumerator WaitForLoader()
	{
		while (!Global.loaderDone)
		{
			yield return null;
		}
		// carsInfo is first filled 3 seconds after the loader reports done. Anything that reads
		// carsInfo before then finds it null, unless it calls LateStart itself, as
		// CanAffordNextCar, CancelUpgrade and RefreshCarInfo do.
		Invoke("LateStart", 3f);
	}

	/// <summary>
	/// Builds a new carsInfo array with one CarInfo.Load result per car data entry. It skips the
	/// last entry. CanAffordNextCar and CancelUpgrade call it directly to reload the data before
	/// reading it.
	/// </summary>
	private void LateStart()
	{
		carsInfo = new CarInfo[CarsData.instance.cars.Length - 1];
		for (int i = 0; i < carsInfo.Length; i++)
		{
			carsInfo[i] = CarInfo.Load(CarsData.instance.cars[i]);
		}
	}

	void Update()
	{
		// Watch time is only counted while the garage is open and the upgrades panel is closed.
		if (pane.activeSelf && !upgrades.activeSelf)
		{
			// Adds this frame's time to the PlayerPrefs key "carWatchTime" plus the car index. For
			// example, car 3 adds to "carWatchTime3". CheckPopularCarPropertie reads these totals.
			PlayerPrefs.SetFloat("carWatchTime" + activeCarNr, PlayerPrefs.GetFloat("carWatchTime" + activeCarNr, 0f) + Time.deltaTime);

			if (!customize.activeSelf)
			{
				// The keyboard works only while the matching on-screen arrow is shown. Because the
				// arrows are hidden at each end of the list, the keys cannot step past the first
				// or last car. Left wins if both keys go down in the same frame.
				if (MIVEFEN.ExtendedInput.GameInput.IsKeyDown(MIVEFEN.ExtendedInput.GameKey.MenuLeft) && lArrow.activeSelf)
				{
					if (CanSwitchViaButtons())
					{
						PreviousCar();
					}
				}
				else if (MIVEFEN.ExtendedInput.GameInput.IsKeyDown(MIVEFEN.ExtendedInput.GameKey.MenuRight) && rArrow.activeSelf)
				{
					if (CanSwitchViaButtons())
					{
						NextCar();
					}
				}
			}
		}
	}

	bool CanSwitchViaButtons()
	{
		// Car switching from keys is blocked while any menu popup is open or the free car pane is
		// showing.
		return !MenuController2.instance.IsAnyPopupEnabled() && !FreeCarPane.instance.pane.activeSelf;
	}

	/// <summary>
	/// Recomputes the "new car" indicator and reports the highest unlocked car to user properties.
	/// </summary>
	public void CheckIndicator()
	{
		indicator.SetActive(false);
		indicatorCar = 0;
		// Scans from index 1 to two below the data length, so car 0 and the last data entry are
		// never checked. The loop does not stop early, so indicatorCar ends at the highest index
		// that qualifies, and the user properties are sent once for every car that qualifies.
		for (int i = 1; i < CarsData.instance.cars.Length - 1; i++)
		{
			// A car qualifies when its first tier is unlocked, the player's stars in that tier
			// reach its starsLock, it is not a premium car and it has not been seen. Global.stars
			// is indexed by tier minus 1, so tier 1 reads slot 0.
			if (Global.TierUnlocked(CarsData.instance.cars[i].tier[0]) && Global.stars[CarsData.instance.cars[i].tier[0] - 1] >= CarsData.instance.cars[i].starsLock && CarsData.instance.cars[i].premiumCar == 0 && !PrefsManager.prefsContainer.carSeen[i])
			{
				indicator.SetActive(true);
				indicatorCar = i;
				UserProperties.instance.SendUserProperties("highest_car_unlocked", CarsData.instance.cars[i].swrveId);
				UserProperties.instance.SendUserProperties("car_bought_and_unlocked", -1, false);
			}
		}
	}

	/// <summary>
	/// Reloads carsInfo first, then sets each flag to 1 if any unowned car of that kind costs no
	/// more than the matching balance. A car with a premiumCar value other than 0 or 1 counts
	/// toward neither flag. It then calls MissingMoney, which relies on the carsInfo just loaded.
	/// </summary>
	public void CanAffordNextCar()
	{
		int canAffordSoftCar = 0;
		int canAffordPremiumCar = 0;
		LateStart();
		for (int i = 1; i < CarsData.instance.cars.Length - 1; i++)
		{
			if (CarsData.instance.cars[i].premiumCar == 0)
			{
				if (PrefsManager.prefsContainer.moneyBalance >= CarsData.instance.cars[i].price && !carsInfo[i].available)
				{
					canAffordSoftCar = 1;
				}
			}
			else
			{
				if (CarsData.instance.cars[i].premiumCar == 1)
				{
					if (PrefsManager.prefsContainer.premiumBalance >= CarsData.instance.cars[i].premium && !carsInfo[i].available)
					{
						canAffordPremiumCar = 1;
					}
				}
			}
		}
		UserProperties.instance.SendUserProperties("can_afford_next_car", canAffordSoftCar, false);
		UserProperties.instance.SendUserProperties("can_afford_next_premium_car", canAffordPremiumCar, false);
		MissingMoney();
	}

	/// <summary>
	/// Works out three gaps for user properties. The first is the soft and premium currency still
	/// missing for the first unlocked, unowned soft car. The second is the premium currency missing
	/// for the next premium car.
	/// </summary>
	public void MissingMoney()
	{
		bool softCarFound = false;
		bool premiumCarFound = false;
		int missMoney = 0;
		int missPremium = 0;
		int missingPremiumForSoftCar = 0;
		for (int i = 1; i < CarsData.instance.cars.Length - 1; i++)
		{
			if (Global.TierUnlocked(CarsData.instance.cars[i].tier[0]) && Global.stars[CarsData.instance.cars[i].tier[0] - 1] >= CarsData.instance.cars[i].starsLock && CarsData.instance.cars[i].premiumCar == 0 && !carsInfo[i].available)
			{
				// Example: price 5000 with a balance of 3200 gives 1800 missing. A balance of 6000
				// gives -1000, which is clamped to 0.
				missMoney = CarsData.instance.cars[i].price - PrefsManager.prefsContainer.moneyBalance;
				missingPremiumForSoftCar = CarsData.instance.cars[i].premium - PrefsManager.prefsContainer.premiumBalance;
				if (missMoney < 0)
				{
					missMoney = 0;
				}
				if (missingPremiumForSoftCar < 0)
				{
					missingPremiumForSoftCar = 0;
				}
				// Setting i to the loop limit ends the scan, so only the first qualifying soft car
				// is used.
				i = CarsData.instance.cars.Length - 1;
				softCarFound = true;
			}
		}
		// Looks only at the highest-index premium car. If it is already owned, missPremium becomes
		// -1 to report that there is no next premium car, and the later searches are skipped.
		// Setting i to 0 ends the scan at the first premium car found.
		for (int i = CarsData.instance.cars.Length - 2; i > 0; i--)
		{
			if (CarsData.instance.cars[i].premiumCar == 1)
			{
				if (carsInfo[i].available)
				{
					missPremium = -1;
				}
				i = 0;
			}
		}
		if (missPremium != -1)
		{
			// Finds the highest-index owned premium car, then the first unowned premium car above
			// it. premiumCarFound records that such a car was found, even when the clamped gap is 0.
			for (int i = CarsData.instance.cars.Length - 2; i > 0; i--)
			{
				if (CarsData.instance.cars[i].premiumCar == 1 && carsInfo[i].available)
				{
					for (int n = i + 1; n < CarsData.instance.cars.Length - 1; n++)
					{
						if (CarsData.instance.cars[n].premiumCar == 1 && !carsInfo[n].available)
						{
							missPremium = CarsData.instance.cars[n].premium - PrefsManager.prefsContainer.premiumBalance;
							
							if (missPremium < 0)
							{
								missPremium = 0;
							}
							n = CarsData.instance.cars.Length - 1;
							premiumCarFound = true;
						}
					}
					i = 0;
				}
			}
		}
		// Runs when no owned premium car has an unowned one above it. It falls back to the first
		// unowned premium car in index order. A gap already clamped to 0 has premiumCarFound set, so it
		// is not recomputed.
		if (missPremium == 0 && !premiumCarFound)
		{
			for (int i = 1; i < CarsData.instance.cars.Length - 1; i++)
			{
				if (CarsData.instance.cars[i].premiumCar == 1 && !carsInfo[i].available)
				{
					missPremium = CarsData.instance.cars[i].premium - PrefsManager.prefsContainer.premiumBalance;
					if (missPremium < 0)
					{
						missPremium = 0;
					}
					i = CarsData.instance.cars.Length - 1;
				}
			}
		}
		// When no qualifying soft car exists, both soft-car properties are reported as -1.
		if (softCarFound)
		{
			if (missMoney < 0)
			{
				missMoney = 0;
			}
			if (missingPremiumForSoftCar < 0)
			{
				missingPremiumForSoftCar = 0;
			}
			UserProperties.instance.SendUserProperties("missing_X_soft_for_next_unlocked_car", missMoney, false);
			UserProperties.instance.SendUserProperties("missing_X_premium_for_next_unlocked_car", missingPremiumForSoftCar, false);
		}
		else
		{
			UserProperties.instance.SendUserProperties("missing_X_soft_for_next_unlocked_car", -1, false);
			UserProperties.instance.SendUserProperties("missing_X_premium_for_next_unlocked_car", -1, false);
		}

		// Sent in every case: -1 when the top premium car is owned, otherwise the clamped gap, or
		// 0 when no unowned premium car was found.
		UserProperties.instance.SendUserProperties("missing_X_premium_for_next_premium_car", missPremium, false);		
	}

	private void OnDestroy()
	{
		// Clearing the static reference makes the instance null checks in UpdateGarage, BuyCar and
		// BuyCar2 skip the CanAffordNextCar call.
		instance = null;
		Destroy(gameObject.GetComponent<Rigidbody>());
		Destroy(gameObject.GetComponent<Collider>());
		Destroy(gameObject);
		Destroy(this);
	}

	/// <summary>
	/// Shows the garage in browsing mode. recommendedCar is used only when it is not negative and
	/// the garage tutorial is over. While the tutorial is running (garageTutorial is 0) car 0 is
	/// always shown. Otherwise the indicator car is shown, and without one the player's selected
	/// car. Example: recommendedCar -1, tutorial done, indicatorCar 4 shows car 4.
	/// </summary>
	public void Open(int recommendedCar)
	{
		SwrveEvents.instance.SendEvent("navigation.garage.enter");
		MenuController2.instance.ShowUpperBelt(false);
		pane.SetActive(true);
		customize.SetActive(false);
		upgrades.SetActive(false);
		changeCar.SetActive(true);
		carInfo.SetActive(true);
		stats.SetActive(true);
		if (recommendedCar >= 0 && PrefsManager.prefsContainer.garageTutorial != 0)
		{
			activeCarNr = recommendedCar;
		}
		else
		{
			if (PrefsManager.prefsContainer.garageTutorial == 0)
			{
				activeCarNr = 0;
			}
			else
			{
				if (indicatorCar > 0)
				{
					activeCarNr = indicatorCar;
				}
				else
				{
					activeCarNr = PrefsManager.prefsContainer.activeCarNr;
				}
			}
		}
		selectedCar = cars[activeCarNr].GetComponent<GarageCar>();
		for (int i = 0; i < cars.Length; i++)
		{
			cars[i].SetActive(false);
		}
		cars[activeCarNr].SetActive(true);
		// Sets every dot to its inactive normal or premium sprite, then gives the shown car its
		// active sprite.
		for (int i = 0; i < pagination.Length; i++)
		{
			if (CarsData.instance.cars[i].premiumCar == 1)
			{
				pagination[i].sprite = paginationSprite[2];
			}
			else
			{
				pagination[i].sprite = paginationSprite[1];
			}
		}
		if (CarsData.instance.cars[activeCarNr].premiumCar == 1)
		{
			pagination[activeCarNr].sprite = paginationSprite[3];
		}
		else
		{
			pagination[activeCarNr].sprite = paginationSprite[0];
		}
		// RefreshCarInfo loads carsInfo if it is still null, sets the button state and arrows and
		// calls UpdateStats itself.
		RefreshCarInfo();
		UpdateStats();
		GarageTutorial.instance.CheckTutorials();
	}

	/// <summary>
	/// Shows the free car without its stats, info or car-switching controls.
	/// GameParameters.instance.freeCarID counts from 1, so 1 is subtracted to index cars and
	/// carsInfo. Unlike RefreshCarInfo, this method does not load carsInfo, so carsInfo must
	/// already be filled.
	/// </summary>
	public void ShowFreeCar()
	{
		pane.SetActive(true);
		stats.SetActive(false);
		carInfo.SetActive(false);
		customize.SetActive(false);
		for (int i = 0; i < cars.Length; i++)
		{
			cars[i].SetActive(false);
		}
		cars[GameParameters.instance.freeCarID - 1].SetActive(true);
		changeCar.SetActive(false);
		lockBelt.SetActive(false);
		selectedCar = cars[GameParameters.instance.freeCarID - 1].GetComponent<GarageCar>();
		// The free car is shown without a decal, in its saved body color.
		selectedCar.carRenderer.material.SetTexture("_Decal", null);
		selectedCar.carRenderer.material.SetColor("_Color", CarsData.instance.colors[carsInfo[GameParameters.instance.freeCarID - 1].color]);
		selectedCar.carRenderer.material.SetColor("_SpecColor", CarsData.instance.specularColors[carsInfo[GameParameters.instance.freeCarID - 1].color]);

		GarageTutorial.instance.HideAllHints();
		GarageTutorial.instance.HideTutorialArrow();
	}

	public void HideFreeCar()
	{
		pane.SetActive(false);
	}

	/// <summary>
	/// Returns the pane to browsing mode for the current car and redraws it. It then reports both
	/// balances and recomputes the can-afford and missing-money properties.
	/// </summary>
	public void UpdateGarage()
	{
		customize.SetActive(false);
		upgrades.SetActive(false);
		changeCar.SetActive(true);
		carInfo.SetActive(true);
		stats.SetActive(true);
		RefreshCarInfo();
		UpdateStats();
		UserProperties.instance.SendUserProperties("monetization_soft_balance", PrefsManager.prefsContainer.moneyBalance, false);
		UserProperties.instance.SendUserProperties("monetization_hard_balance", PrefsManager.prefsContainer.premiumBalance, false);
		if (instance != null)
		{
			instance.CanAffordNextCar();
		}
	}

	/// <summary>
	/// Always shows the car the player has selected to drive, not the car being browsed, with only
	/// the customize and car info panels visible.
	/// </summary>
	public void OpenCustomize()
	{
		SwrveEvents.instance.SendEvent("navigation.customize.enter");
		MenuController2.instance.ShowUpperBelt(false);
		pane.SetActive(true);
		customize.SetActive(true);
		upgrades.SetActive(false);
		changeCar.SetActive(false);
		carInfo.SetActive(true);
		stats.SetActive(false);
		activeCarNr = PrefsManager.prefsContainer.activeCarNr;
		selectedCar = cars[activeCarNr].GetComponent<GarageCar>();
		for (int i = 0; i < cars.Length; i++)
		{
			cars[i].SetActive(false);
		}
		cars[activeCarNr].SetActive(true);
		RefreshCarInfo();
		UpdateStats();
		GarageTutorial.instance.CheckTutorials();
	}

	/// <summary>
	/// Switches to the upgrades panel. While the garage tutorial runs it does nothing.
	/// </summary>
	private void OpenUpgrades()
	{
		if (!GarageTutorial.instance.isGarageTutorial)
		{
			upgrades.SetActive(true);
			changeCar.SetActive(false);
			stats.SetActive(false);
		}
	}

	/// <summary>
	/// Sends a cancelled-upgrade analytics event for the current car, with an event name that
	/// depends on upgradeType. carsInfo is reloaded first so the current upgrade level picks the
	/// price of the next level.
	/// </summary>
	public void CancelUpgrade()
	{
		LateStart();

		switch (upgradeType)
		{
			case 1:
				// The ratio is money divided by the next speed level's price. Example: 2500 money
				// and a price of 1000 give 2.5. The ratio is capped at 49, and the two premium
				// values are capped at 199 before sending.
				float priceRatio = Convert.ToInt32(ShopManager.instance.GetMoney())/ Convert.ToSingle(CarsData.instance.cars[instance.activeCarNr].upgradeSpeedPrice[carsInfo[instance.activeCarNr].speed]);
				int missingPremium = instance.eventMissingPremium;
				int premiumPrice = instance.eventPremiumPrice;
				if (priceRatio > 49f)
				{
					priceRatio = 49f;
				}
				if (missingPremium > 199)
				{
					missingPremium = 199;
				}
				if (premiumPrice > 199)
				{
					premiumPrice = 199;
				}
				// Three event shapes. With the purchase offer shown and both premium values
				// positive, all fields are sent. With the offer not shown and a premium price, the
				// ratio and price are sent. With the offer not shown and no price, only the ratio
				// is sent. If the offer was shown but a premium value is not positive, nothing is
				// sent.
				if (instance.eventPurchaseShowed == true && instance.eventMissingPremium > 0 && instance.eventPremiumPrice > 0)
				{
					SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[instance.activeCarNr].swrveId + ".upgrades.speed.cancelled", "haveToPriceRatio", Convert.ToString(priceRatio), "purchaseID", "id_" + instance.eventPurchaseID, "missingPremium", missingPremium, "premiumPrice", premiumPrice);
				}	
				else
				{
					if (instance.eventPurchaseShowed == false && instance.eventPremiumPrice > 0)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[instance.activeCarNr].swrveId + ".upgrades.speed.cancelled", "haveToPriceRatio", Convert.ToString(priceRatio), "premiumPrice", premiumPrice.ToString());
					}
					else
					{
						if (instance.eventPurchaseShowed == false)
						{
							SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[instance.activeCarNr].swrveId + ".upgrades.speed.cancelled", "haveToPriceRatio", Convert.ToString(priceRatio));
						}
					}

				}
				break;
			case 2:
				// The same as the speed case, using the nitro level and nitro upgrade prices.
				priceRatio = Convert.ToInt32(ShopManager.instance.GetMoney())/ Convert.ToSingle(CarsData.instance.cars[instance.activeCarNr].upgradeNitroPrice[carsInfo[instance.activeCarNr].nitro]);
				missingPremium = instance.eventMissingPremium;
				premiumPrice = instance.eventPremiumPrice;
				if (priceRatio > 49f)
				{
					priceRatio = 49f;
				}
				if (missingPremium > 199)
				{
					missingPremium = 199;
				}
				if (premiumPrice > 199)
				{
					premiumPrice = 199;
				}
				if (instance.eventPurchaseShowed == true && instance.eventMissingPremium > 0 && instance.eventPremiumPrice > 0)
				{
					SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[instance.activeCarNr].swrveId + ".upgrades.nitro.cancelled", "haveToPriceRatio", Convert.ToString(priceRatio), "purchaseID", "id_" + instance.eventPurchaseID, "missingPremium", missingPremium, "premiumPrice", premiumPrice);
				}
				else
				{
					if (instance.eventPurchaseShowed == false && instance.eventPremiumPrice > 0)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[instance.activeCarNr].swrveId + ".upgrades.nitro.cancelled", "haveToPriceRatio", Convert.ToString(priceRatio), "premiumPrice", premiumPrice.ToString());
					}
					else
					{
						if (instance.eventPurchaseShowed == false)
						{
							SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[instance.activeCarNr].swrveId + ".upgrades.nitro.cancelled", "haveToPriceRatio", Convert.ToString(priceRatio));
						}
					}
				}
				break;
			case 3:
				// The same as the speed case, using the tank capacity level and tank upgrade
				// prices.
				priceRatio = Convert.ToInt32(ShopManager.instance.GetMoney())/ Convert.ToSingle(CarsData.instance.cars[instance.activeCarNr].upgradeTankPrice[carsInfo[instance.activeCarNr].tankCapacity]);
				missingPremium = instance.eventMissingPremium;
				premiumPrice = instance.eventPremiumPrice;
				if (priceRatio > 49f)
				{
					priceRatio = 49f;
				}
				if (missingPremium > 199)
				{
					missingPremium = 199;
				}
				if (premiumPrice > 199)
				{
					premiumPrice = 199;
				}
				if (instance.eventPurchaseShowed == true && instance.eventMissingPremium > 0 && instance.eventPremiumPrice > 0)
				{
					SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[instance.activeCarNr].swrveId + ".upgrades.tank.cancelled", "haveToPriceRatio", Convert.ToString(priceRatio), "purchaseID", "id_" + instance.eventPurchaseID, "missingPremium", missingPremium, "premiumPrice", premiumPrice);
				}
				else
				{
					if (instance.eventPurchaseShowed == false && instance.eventPremiumPrice > 0)
					{
						SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[instance.activeCarNr].swrveId + ".upgrades.tank.cancelled", "haveToPriceRatio", Convert.ToString(priceRatio), "premiumPrice", premiumPrice.ToString());
					}
					else
					{
						if (instance.eventPurchaseShowed == false)
						{
							SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[instance.activeCarNr].swrveId + ".upgrades.tank.cancelled", "haveToPriceRatio", Convert.ToString(priceRatio));
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// Returns false when it handled the back action itself by leaving the upgrades panel for the
	/// browsing view. Returns true to let the caller handle back.
	/// </summary>
	public bool Back()
	{
		if (upgrades.activeSelf)
		{
			UpdateGarage();
			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Picks the unowned car with the longest watch time. Meeting an owned car with a new longer
	/// time resets longestWatchTime to 0, so any later unowned car with time above 0 wins.
	/// </summary>
	public void CheckPopularCarPropertie()
	{
		// car starts at 1, but it is only reported when longestWatchTime is not zero, which means
		// some unowned car set it.
		int car = 1;
		float longestWatchTime = 0f;
		int anomalyCar = -1;

		// Example: owned car 0 watched 10 s, unowned car 1 watched 20 s, unowned car 2 watched 5
		// s. Car 0 resets the leader to 0, car 1 becomes the leader with 20, car 2 does not beat
		// it, and car 1 is reported. Car 1 is not an anomaly, because the car before it is owned.
		for (int i = 0; i < CarsData.instance.cars.Length - 1; i++)
		{
			if (PlayerPrefs.GetFloat("carWatchTime" + i, 0f) > longestWatchTime)
			{
				if (carsInfo[i].available == true)
				{
					longestWatchTime = 0f;
					anomalyCar = -1;
				}
				else
				{
					longestWatchTime = PlayerPrefs.GetFloat("carWatchTime" + i, 0f);
					car = i;

					// anomalyCar is the first unowned car that sets a new maximum and has at least
					// anomalyDetectingLevel times the watch time of the car before it, which must
					// also be unowned. Example: with a level of 3, 30 s after 10 s qualifies.
					if (i > 0 && anomalyCar == -1 && PlayerPrefs.GetFloat("carWatchTime" + i, 0f) >= GameParameters.instance.anomalyDetectingLevel * PlayerPrefs.GetFloat("carWatchTime" + (i - 1), 0f) && carsInfo[i - 1].available == false)
					{
						anomalyCar = i;
					}
				}
			}
		}

		// longestWatchTime of 0 means no unowned car was watched after the last owned leader, so -1 is
		// reported.
		if (longestWatchTime != 0f)
		{
			UserProperties.instance.SendUserProperties("most_popular_car_simple", CarsData.instance.cars[car].swrveId, false);
		}
		else
		{
			UserProperties.instance.SendUserProperties("most_popular_car_simple", -1, false);
		}

		// anomalyCar is always at least 1 when set, because the check needs i > 0.
		if (anomalyCar > 0)
		{
			UserProperties.instance.SendUserProperties("most_popular_car_advanced", CarsData.instance.cars[anomalyCar].swrveId, false);
		}
		else
		{
			UserProperties.instance.SendUserProperties("most_popular_car_advanced", -1, false);
		}

		// The car the player has selected to drive is reported on every call.
		UserProperties.instance.SendUserProperties("selected_car", CarsData.instance.cars[PrefsManager.prefsContainer.activeCarNr].swrveId, false);
	}

	/// <summary>
	/// Hides the garage and reports the watch-time properties collected while it was open.
	/// </summary>
	public void Close()
	{
		MenuController2.instance.HideUpperBelt();
		pane.SetActive(false);
		CheckPopularCarPropertie();
	}

	/// <summary>
	/// Steps to the next car. This must not be called on the last car, because cars[activeCarNr +
	/// 1] is not bounds-checked. During the garage tutorial it works only at tutorial step 4.
	/// </summary>
	public void NextCar()
	{
		if (!GarageTutorial.instance.isGarageTutorial || GarageTutorial.instance.step == 4)
		{
			if (GarageTutorial.instance.isGarageTutorial)
			{
				GarageTutorial.instance.ShowNextCar();
			}
			cars[activeCarNr].SetActive(false);
			// The dot being left gets the inactive normal sprite if the car has a price or is car
			// 0. Any other free car gets the inactive premium sprite.
			if (CarsData.instance.cars[activeCarNr].price > 0 || activeCarNr == 0)
			{
				pagination[activeCarNr].sprite = paginationSprite[1];
			}
			else
			{
				pagination[activeCarNr].sprite = paginationSprite[2];
			}
			cars[activeCarNr + 1].SetActive(true);
			activeCarNr++;
			selectedCar = cars[activeCarNr].GetComponent<GarageCar>();
			if (CarsData.instance.cars[activeCarNr].premiumCar == 1)
			{
				pagination[activeCarNr].sprite = paginationSprite[3];
			}
			else
			{
				pagination[activeCarNr].sprite = paginationSprite[0];
			}
			// With a decal, the decal texture and its color are applied along with the body
			// colors. Without one, the decal texture is cleared so the previous car's decal does
			// not show.
			if (carsInfo[activeCarNr].decal >= 0)
			{
				selectedCar.carRenderer.material.SetTexture("_Decal", CarsData.instance.decals[carsInfo[activeCarNr].decal]);
				selectedCar.carRenderer.material.SetColor("_Color", CarsData.instance.colors[carsInfo[activeCarNr].color]);
				selectedCar.carRenderer.material.SetColor("_SpecColor", CarsData.instance.specularColors[carsInfo[activeCarNr].color]);
				selectedCar.carRenderer.material.SetColor("_DecalColor", CarsData.instance.decalColors[carsInfo[activeCarNr].decalColor]);
			}
			else
			{
				selectedCar.carRenderer.material.SetTexture("_Decal", null);
				selectedCar.carRenderer.material.SetColor("_Color", CarsData.instance.colors[carsInfo[activeCarNr].color]);
				selectedCar.carRenderer.material.SetColor("_SpecColor", CarsData.instance.specularColors[carsInfo[activeCarNr].color]);
			}
			// Hides the right arrow at the last car, which also blocks the keyboard shortcut in
			// Update. The left arrow is always shown after stepping forward.
			if (activeCarNr == cars.Length - 1)
			{
				rArrow.SetActive(false);
			}
			lArrow.SetActive(true);
			UpdateStats();
			if (carsInfo[activeCarNr].available == false)
			{
				SetAvailable(false);
			}
			else
			{
				SetAvailable(true);
			}
		}
	}

	/// <summary>
	/// Steps to the previous car, the mirror of NextCar. It is blocked for the whole garage
	/// tutorial and must not be called at car 0.
	/// </summary>
	public void PreviousCar()
	{
		if (!GarageTutorial.instance.isGarageTutorial)
		{
			cars[activeCarNr].SetActive(false);
			// Cars with a price get the inactive normal sprite. Free cars, including car 0, get
			// the inactive premium sprite.
			if (CarsData.instance.cars[activeCarNr].price > 0)
			{
				pagination[activeCarNr].sprite = paginationSprite[1];
			}
			else
			{
				pagination[activeCarNr].sprite = paginationSprite[2];
			}
			cars[activeCarNr - 1].SetActive(true);
			activeCarNr--;
			selectedCar = cars[activeCarNr].GetComponent<GarageCar>();
			if (CarsData.instance.cars[activeCarNr].premiumCar == 1)
			{
				pagination[activeCarNr].sprite = paginationSprite[3];
			}
			else
			{
				pagination[activeCarNr].sprite = paginationSprite[0];
			}
			if (carsInfo[activeCarNr].decal >= 0)
			{
				selectedCar.carRenderer.material.SetTexture("_Decal", CarsData.instance.decals[carsInfo[activeCarNr].decal]);
				selectedCar.carRenderer.material.SetColor("_Color", CarsData.instance.colors[carsInfo[activeCarNr].color]);
				selectedCar.carRenderer.material.SetColor("_SpecColor", CarsData.instance.specularColors[carsInfo[activeCarNr].color]);
				selectedCar.carRenderer.material.SetColor("_DecalColor", CarsData.instance.decalColors[carsInfo[activeCarNr].decalColor]);
			}
			else
			{
				selectedCar.carRenderer.material.SetTexture("_Decal", null);
				selectedCar.carRenderer.material.SetColor("_Color", CarsData.instance.colors[carsInfo[activeCarNr].color]);
				selectedCar.carRenderer.material.SetColor("_SpecColor", CarsData.instance.specularColors[carsInfo[activeCarNr].color]);
			}
			// Hides the left arrow at car 0 and always shows the right arrow after stepping back.
			if (activeCarNr == 0)
			{
				lArrow.SetActive(false);
			}
			rArrow.SetActive(true);
			UpdateStats();
			if (carsInfo[activeCarNr].available == false)
			{
				SetAvailable(false);
			}
			else
			{
				SetAvailable(true);
			}
		}
	}

	/// <summary>
	/// Recomputes everything shown for the current car: stat percentages and bars, prices, skill
	/// icons, the special skill icon, the decal bonus and the tier text.
	/// </summary>
	public void UpdateStats()
	{
		float addedSpeed = 0.0f;
		float addedNitro = 0.0f;
		float addedTank = 0.0f;
		// Each loop adds the bonuses for the upgrade levels already bought. Example: speed level 2
		// with upgradeSpeedAdd starting 0.05, 0.10 gives 0.15.
		for (int i = 0; i < carsInfo[activeCarNr].speed; i++)
		{
			addedSpeed += CarsData.instance.cars[activeCarNr].upgradeSpeedAdd[i];
		}
		for (int i = 0; i < carsInfo[activeCarNr].nitro; i++)
		{
			addedNitro += CarsData.instance.cars[activeCarNr].upgradeNitroAdd[i];
		}
		for (int i = 0; i < carsInfo[activeCarNr].tankCapacity; i++)
		{
			addedTank += CarsData.instance.cars[activeCarNr].upgradeTankAdd[i];
		}

		// Speed and nitro bonuses are fractions applied to the base value, while the tank bonus is
		// added as an absolute amount. Example: maxSpeed 200 with a bonus of 0.15 and a global
		// maximum of 300 gives floor(76.67) = 76. Tank 40 plus 10 out of 100 gives 50.
		float speedValue = Mathf.Floor((((float)CarsData.instance.cars[activeCarNr].maxSpeed * (1.0f + addedSpeed)) / Global.maxSpeed) * 100.0f);
		float nitroValue = Mathf.Floor(((CarsData.instance.cars[activeCarNr].nitroTime * (1.0f + addedNitro)) / Global.maxNitro) * 100.0f);
		float tankValue = Mathf.Floor((((float)CarsData.instance.cars[activeCarNr].tankCapacity + addedTank) / Global.maxTankCapacity) * 100.0f);

		speedText.text = speedValue.ToString();
		nitroText.text = nitroValue.ToString();
		tankText.text = tankValue.ToString();

		if (carsInfo[activeCarNr].decal >= 0)
		{
			selectedCar.carRenderer.material.SetTexture("_Decal", CarsData.instance.decals[carsInfo[activeCarNr].decal]);
			selectedCar.carRenderer.material.SetColor("_Color", CarsData.instance.colors[carsInfo[activeCarNr].color]);
			selectedCar.carRenderer.material.SetColor("_SpecColor", CarsData.instance.specularColors[carsInfo[activeCarNr].color]);
			selectedCar.carRenderer.material.SetColor("_DecalColor", CarsData.instance.decalColors[carsInfo[activeCarNr].decalColor]);
		}
		else
		{
			selectedCar.carRenderer.material.SetTexture("_Decal", null);
			selectedCar.carRenderer.material.SetColor("_Color", CarsData.instance.colors[carsInfo[activeCarNr].color]);
			selectedCar.carRenderer.material.SetColor("_SpecColor", CarsData.instance.specularColors[carsInfo[activeCarNr].color]);
		}

		speedBar.transform.localScale = new Vector3(speedValue / 100, speedBar.transform.localScale.y, speedBar.transform.localScale.z);
		// The nitro and tank bars take their y and z scale from the speed bar, so all three stay
		// the same height.
		nitroBar.transform.localScale = new Vector3(nitroValue / 100, speedBar.transform.localScale.y, speedBar.transform.localScale.z);
		tankBar.transform.localScale = new Vector3(tankValue / 100, speedBar.transform.localScale.y, speedBar.transform.localScale.z);
		
		price.text = Global.NumbersDivider(CarsData.instance.cars[activeCarNr].price);
		premium.text = Global.NumbersDivider(CarsData.instance.cars[activeCarNr].premium);

		carSpecial = CarsData.instance.cars[activeCarNr].specialType;

		// Built-in skills fill the slots in a fixed order. The skill that is the car's special
		// type is skipped here because it is shown in upgradeSkill.
		int skillSlot = 0;
		if (CarsData.instance.cars[activeCarNr].bonusLife > 0 && carSpecial != "Extra_Life")
		{
			carSkill[skillSlot].sprite = SpritesContainer.instance.extraLife;
			skillSlot++;
		}
		if (CarsData.instance.cars[activeCarNr].cashModifier != 1.0f && carSpecial != "Cash_Multiplier")
		{
			carSkill[skillSlot].sprite = SpritesContainer.instance.cashMultiplier;
			skillSlot++;
		}
		if (CarsData.instance.cars[activeCarNr].easyCombo > 0 && carSpecial != "Easy_Combo")
		{
			carSkill[skillSlot].sprite = SpritesContainer.instance.easyCombo;
			skillSlot++;
		}
		if (CarsData.instance.cars[activeCarNr].easyNearMiss != 1.0f && carSpecial != "Easy_Near_Miss")
		{
			carSkill[skillSlot].sprite = SpritesContainer.instance.easyNearMiss;
			skillSlot++;
		}
		if (CarsData.instance.cars[activeCarNr].headStart > 0 && carSpecial != "Head_Start")
		{
			carSkill[skillSlot].sprite = SpritesContainer.instance.headStart;
			skillSlot++;
		}
		if (CarsData.instance.cars[activeCarNr].moreCoins > 0 && carSpecial != "More_Coins")
		{
			carSkill[skillSlot].sprite = SpritesContainer.instance.moreCoins;
			skillSlot++;
		}
		if (CarsData.instance.cars[activeCarNr].moreStars > 0 && carSpecial != "More_Stars")
		{
			carSkill[skillSlot].sprite = SpritesContainer.instance.moreStars;
			skillSlot++;
		}
		if (CarsData.instance.cars[activeCarNr].oilBraking > 0 && carSpecial != "Reduced_Slow_Down")
		{
			carSkill[skillSlot].sprite = SpritesContainer.instance.reducedSlowDown;
			skillSlot++;
		}
		if (CarsData.instance.cars[activeCarNr].pointsModifier != 1.0f && carSpecial != "Points_Multiplier")
		{
			carSkill[skillSlot].sprite = SpritesContainer.instance.pointsMultiplier;
			skillSlot++;
		}

		// Slots from skillSlot up to index 3 are reset to the empty sprite, so no icon from the previous
		// car lingers.
		for (int i = skillSlot; i < 4; i++)
		{
			carSkill[i].sprite = SpritesContainer.instance.emptySkill;
		}

		// A locked special shows the unknown-skill icon. A special type string that matches no
		// case leaves the previous sprite in place.
		if (!CarsData.instance.cars[activeCarNr].specialUnlocked)
		{
			upgradeSkill.sprite = SpritesContainer.instance.unknownSkill;
		}
		else
		{
			switch (carSpecial)
			{
				case "Reduced_Slow_Down":
					{
						upgradeSkill.sprite = SpritesContainer.instance.reducedSlowDown;
						break;
					}
				case "Cash_Multiplier":
					{
						upgradeSkill.sprite = SpritesContainer.instance.cashMultiplier;
						break;
					}
				case "Points_Multiplier":
					{
						upgradeSkill.sprite = SpritesContainer.instance.pointsMultiplier;
						break;
					}
				case "More_Coins":
					{
						upgradeSkill.sprite = SpritesContainer.instance.moreCoins;
						break;
					}
				case "More_Stars":
					{
						upgradeSkill.sprite = SpritesContainer.instance.moreStars;
						break;
					}
				case "Head_Start":
					{
						upgradeSkill.sprite = SpritesContainer.instance.headStart;
						break;
					}
				case "Easy_Near_Miss":
					{
						upgradeSkill.sprite = SpritesContainer.instance.easyNearMiss;
						break;
					}
				case "Easy_Combo":
					{
						upgradeSkill.sprite = SpritesContainer.instance.easyCombo;
						break;
					}
				case "Extra_Life":
					{
						upgradeSkill.sprite = SpritesContainer.instance.extraLife;
						break;
					}
			}
		}

		carDecal = carsInfo[activeCarNr].decal;

		// An extra-time decal takes precedence over a cash decal. Example: a cashModifier of 1.25
		// shows "+25% cash". A decal with neither bonus shows the same buy hint as having no
		// decal.
		if (carDecal >= 0)
		{
			if (DecalsData.instance.extraTime[carDecal] > 0)
			{
				decalSkill.sprite = SpritesContainer.instance.extraTime;
				decalSkillText.text = ("Fuel for extra\n" + DecalsData.instance.extraTime[carDecal] + " seconds!");
			}
			else
			{
				if (DecalsData.instance.cashModifier[carDecal] > 1.0f)
				{
					decalSkill.sprite = SpritesContainer.instance.cashMultiplier;
					decalSkillText.text = ("+" + System.Convert.ToInt32((DecalsData.instance.cashModifier[carDecal] - 1.0f) * 100.0f) + "% cash\nin every race");
				}
				else
				{
					decalSkill.sprite = SpritesContainer.instance.emptySkill;
					decalSkillText.text = ("BUY DECAL FOR CAR\nTO UNLOCK BONUS");
				}
			}
		}
		else
		{
			decalSkill.sprite = SpritesContainer.instance.emptySkill;
			decalSkillText.text = ("BUY DECAL FOR CAR\nTO UNLOCK BONUS");
		}

		UpdateCarText();

		// Hints are closed and their texts refreshed, so they describe the car now shown.
		GarageSkillsHints.instance.CloseAllHints();
		GarageSkillsHints.instance.SetTexts();
	}

	/// <summary>
	/// Writes the tier label, tier sprite and garage name for the current car.
	/// </summary>
	public void UpdateCarText()
	{
		int firstTier = CarsData.instance.cars[activeCarNr].tier[0];

		// A car spanning several tiers shows a range and sprite 7 with no short tier. A single
		// tier shows its Roman numeral and sprite firstTier - 1.
		if (CarsData.instance.cars[activeCarNr].tier.Length > 1)
		{
			tierShort.text = "";
			carTier.text = "CAR FOR TIERS " + firstTier + " - " + CarsData.instance.cars[activeCarNr].tier[1];
			// A two-tier car such as tiers 2 and 4 reads "CAR FOR TIERS 2 - 4". A single tier 1
			// uses tier sprite 0.
			carTierSprite.sprite = SpritesContainer.instance.tier[7];
		}
		else
		{
			tierShort.text = Global.IntToRom(firstTier);
			carTier.text = "CAR FOR TIER " + firstTier;
			carTierSprite.sprite = SpritesContainer.instance.tier[firstTier - 1];
		}
		carName.text = CarsData.instance.cars[activeCarNr].garageName;
	}

	/// <summary>
	/// Sets the action buttons for the current car. An owned car gets select or selected, and
	/// upgrade or upgrade-max. An unlocked, unowned car gets buy buttons. A locked car gets the
	/// lock belt with its requirement.
	/// </summary>
	public void SetAvailable(bool available)
	{
		if (available == true)
		{
			buyPremiumBtn.SetActive(false);
			buyBtn.SetActive(false);
			
			// The regular upgrade button shows while the car's special is still locked. Once it is
			// unlocked, the max button shows instead.
			if (!CarsData.instance.cars[activeCarNr].specialUnlocked)
			{
				upgradeBtn.SetActive(true);
				upgradeMaxBtn.SetActive(false);
			}
			else
			{
				upgradeBtn.SetActive(false);
				upgradeMaxBtn.SetActive(true);
			}
			lockBelt.SetActive(false);
			if (PrefsManager.prefsContainer.activeCarNr == activeCarNr)
			{
				selectBtn.SetActive(false);
				selectedBtn.SetActive(true);
			}
			else
			{
				selectBtn.SetActive(true);
				selectedBtn.SetActive(false);
			}
		}
		else
		{
			if (Global.TierUnlocked(CarsData.instance.cars[activeCarNr].tier[0]) && Global.stars[CarsData.instance.cars[activeCarNr].tier[0] - 1] >= CarsData.instance.cars[activeCarNr].starsLock)
			{
				// The premium buy button is always offered. The soft buy button appears only when
				// the soft price is not zero.
				buyPremiumBtn.SetActive(true);
				lockBelt.SetActive(false);
				if (CarsData.instance.cars[activeCarNr].price != 0)
				{
					buyBtn.SetActive(true);
				}
				else
				{
					buyBtn.SetActive(false);
				}
				selectBtn.SetActive(false);
				selectedBtn.SetActive(false);
				upgradeBtn.SetActive(false);
				upgradeMaxBtn.SetActive(false);
				// Marks the car as seen and saves. This is the flag CheckIndicator reads, so
				// viewing an unlocked car clears it from the new-car indicator.
				PrefsManager.prefsContainer.carSeen[activeCarNr] = true;
				PrefsManager.instance.SavePrefs();
			}
			else
			{
				lockBelt.SetActive(true);
				buyBtn.SetActive(false);
				buyPremiumBtn.SetActive(false);
				selectBtn.SetActive(false);
				selectedBtn.SetActive(false);
				upgradeBtn.SetActive(false);
				upgradeMaxBtn.SetActive(false);
				// With starsLock 0 only the tier is required. Otherwise the text reads, for
				// example, "COLLECT 12 STARS" on one line and "IN TIER 3 TO UNLOCK" on the next.
				if (CarsData.instance.cars[activeCarNr].starsLock == 0)
				{
					lockBeltText.text = "REACH TIER " + CarsData.instance.cars[activeCarNr].tier[0] + "\n TO UNLOCK";
				}
				else
				{
					lockBeltText.text = "COLLECT " + CarsData.instance.cars[activeCarNr].starsLock + " STARS\nIN TIER " + CarsData.instance.cars[activeCarNr].tier[0] + " TO UNLOCK";
				}
			}
		}
	}

	/// <summary>
	/// Redraws the current car from carsInfo and sets its buttons and arrows. carsInfo is loaded
	/// first if it is still null and reloaded at the end.
	/// </summary>
	public void RefreshCarInfo()
	{
		int temp = PrefsManager.prefsContainer.tempModeNr;
		if (carsInfo == null)
		{
			LateStart();
		}
		// When the car's first tier differs from tempModeNr, deactivating and reactivating the car
		// object triggers its OnDisable and OnEnable handlers.
		if (CarsData.instance.cars[activeCarNr].tier[0] != temp)
		{
			cars[activeCarNr].SetActive(false);
			cars[activeCarNr].SetActive(true);
		}
		selectedCar = cars[activeCarNr].GetComponent<GarageCar>();
		if (carsInfo[activeCarNr].decal >= 0)
		{
			selectedCar.carRenderer.material.SetTexture("_Decal", CarsData.instance.decals[carsInfo[activeCarNr].decal]);
			selectedCar.carRenderer.material.SetColor("_Color", CarsData.instance.colors[carsInfo[activeCarNr].color]);
			selectedCar.carRenderer.material.SetColor("_SpecColor", CarsData.instance.specularColors[carsInfo[activeCarNr].color]);
			selectedCar.carRenderer.material.SetColor("_DecalColor", CarsData.instance.decalColors[carsInfo[activeCarNr].decalColor]);
		}
		else
		{
			selectedCar.carRenderer.material.SetTexture("_Decal", null);
			selectedCar.carRenderer.material.SetColor("_Color", CarsData.instance.colors[carsInfo[activeCarNr].color]);
			selectedCar.carRenderer.material.SetColor("_SpecColor", CarsData.instance.specularColors[carsInfo[activeCarNr].color]);
		}
		UpdateStats();
		if (carsInfo[activeCarNr].available == false)
		{
			SetAvailable(false);
		}
		else
		{
			SetAvailable(true);
			PrefsManager.instance.SavePrefs();
		}
		// Arrow visibility comes from the position alone, so it is correct however activeCarNr was
		// set, for example by Open.
		if (activeCarNr == cars.Length - 1)
		{
			rArrow.SetActive(false);
		}
		else
		{
			rArrow.SetActive(true);
		}
		if (activeCarNr == 0)
		{
			lArrow.SetActive(false);
		}
		else
		{
			lArrow.SetActive(true);
		}
		// Rebuilds carsInfo from saved data, so later reads see what was just saved, such as a
		// purchase.
		carsInfo = new CarInfo[CarsData.instance.cars.Length - 1];
		for (int i = 0; i < carsInfo.Length; i++)
		{
			carsInfo[i] = CarInfo.Load(CarsData.instance.cars[i]);
		}
	}

	/// <summary>
	/// Makes the browsed car the one the player drives and saves it. It does nothing during the
	/// garage tutorial.
	/// </summary>
	public void SelectCar()
	{
		if (!GarageTutorial.instance.isGarageTutorial)
		{
			PrefsManager.prefsContainer.activeCarNr = activeCarNr;
			PrefsManager.instance.SavePrefs();
			selectBtn.SetActive(false);
			selectedBtn.SetActive(true);
			UpperBelt.instance.UpdateBelt();
			SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[activeCarNr].swrveId + ".select");

			// isHighest is 1 only when the selected car is the highest-index car ever bought, as
			// recorded in highestCarBoughtGlobal.
			if (activeCarNr == PrefsManager.prefsContainer.highestCarBoughtGlobal)
			{
				SwrveEvents.instance.SendEvent("navigation.garage.car.select", "carID", "id_" + CarsData.instance.cars[activeCarNr].swrveId, "isHighest", 1.ToString());
			}
			else
			{
				SwrveEvents.instance.SendEvent("navigation.garage.car.select", "carID", "id_" + CarsData.instance.cars[activeCarNr].swrveId, "isHighest", 0.ToString());
			}
		}
	}

	/// <summary>
	/// Handles the soft-currency buy button. With enough money it opens a confirmation popup that
	/// calls BuyCar. Otherwise it shows a shortfall popup; for example, a price of 5000 with 3200
	/// money gives 1800.
	/// </summary>
	private void TryBuyCar()
	{
		if (!GarageTutorial.instance.isGarageTutorial)
		{
			int carPrice = CarsData.instance.cars[activeCarNr].price;
			if (ShopManager.instance.GetMoney() >= (decimal)carPrice)
			{
				MenuController2.instance.ShowBuyPopup("Confirmation required", "buy car", carPrice, BuyCar);
			}
			else
			{
				MenuController2.instance.ShowNoMoneyPopup(Convert.ToInt32((decimal)carPrice - ShopManager.instance.GetMoney()), carPrice);
				Global.shopTrigger = "buyCarMissing";
			}

			// The money-to-price ratio, capped at 49, is reported whether or not the car can be
			// afforded.
			float priceRatio = Convert.ToSingle(ShopManager.instance.GetMoney())/ Convert.ToSingle(carPrice);
			if (priceRatio > 49f)
			{
				priceRatio = 49f;
			}

			if (ShopManager.instance.GetMoney() >= (decimal)carPrice)
			{
				SwrveEvents.instance.SendEvent("navigation.garage.car.buy_button", "haveToPriceSoftRatio", priceRatio.ToString(), "canAfford", "1");
			}
			else
			{
				SwrveEvents.instance.SendEvent("navigation.garage.car.buy_button", "haveToPriceSoftRatio", priceRatio.ToString(), "canAfford", "0");
			}
		}
	}

	/// <summary>
	/// The same flow as TryBuyCar, using premium currency, the premium price, and BuyCar2 as the
	/// confirmation callback.
	/// </summary>
	private void TryBuyCarPremium()
	{
		if (!GarageTutorial.instance.isGarageTutorial)
		{
			int carPrice = CarsData.instance.cars[activeCarNr].premium;
			if (ShopManager.instance.GetPremium() >= (decimal)carPrice)
			{
				MenuController2.instance.ShowBuyPopup2("Confirmation required", "buy car", carPrice, BuyCar2);
			}
			else
			{
				MenuController2.instance.ShowNoPremiumPopup(Convert.ToInt32((decimal)carPrice - ShopManager.instance.GetPremium()));
				Global.shopTrigger = "buyCarMissing";
			}

			float priceRatio = Convert.ToSingle(ShopManager.instance.GetPremium())/ Convert.ToSingle(carPrice);
			if (priceRatio > 49f)
			{
				priceRatio = 49f;
			}

			if (ShopManager.instance.GetPremium() >= (decimal)carPrice)
			{
				SwrveEvents.instance.SendEvent("navigation.garage.car.buy_button", "haveToPricePremiumRatio", priceRatio.ToString(), "canAfford", "1");
			}
			else
			{
				SwrveEvents.instance.SendEvent("navigation.garage.car.buy_button", "haveToPricePremiumRatio", priceRatio.ToString(), "canAfford", "0");
			}
		}
	}

	/// <summary>
	/// Confirmation callback for a soft-currency purchase. Nothing changes except the analytics and
	/// boss-grind flag steps unless DebitBalance succeeds.
	/// </summary>
	private void BuyCar()
	{
		// A pending shop purchase marker is reported once as used for a car and then reset to 0.
		if (PlayerPrefs.GetInt("newPurchaseSoft", 0) != 0)
		{
			SwrveEvents.instance.SendEvent("navigation.shop.soft.used" + PlayerPrefs.GetInt("newPurchaseSoft", 0), "usedToBuy", "car");
			PlayerPrefs.SetInt("newPurchaseSoft", 0);
		}
		// Buying the car that the boss grind flag is locked on clears that flag.
		if (PrefsManager.prefsContainer.bossGrind && PrefsManager.prefsContainer.lockSwrveId == CarsData.instance.cars[activeCarNr].swrveId)
		{
			PrefsManager.prefsContainer.bossGrind = false;
			PrefsManager.instance.SavePrefs();
		}
		if (ShopManager.instance.DebitBalance(CarsData.instance.cars[activeCarNr].price))
		{
			UpperBelt.instance.UpdateBelt();
			// Ownership is saved before SetAvailable and SelectCar run, so the button state and
			// selection see the car as owned.
			carsInfo[activeCarNr].available = true;
			carsInfo[activeCarNr].Save();
			SetAvailable(true);
			if (activeCarNr > PrefsManager.prefsContainer.highestCarBought)
			{
				PrefsManager.prefsContainer.highestCarBought = activeCarNr;
				PrefsManager.instance.SavePrefs();
			}
			if (activeCarNr > PrefsManager.prefsContainer.highestCarBoughtGlobal)
			{
				PrefsManager.prefsContainer.highestCarBoughtGlobal = activeCarNr;
				PrefsManager.instance.SavePrefs();
			}
			SelectCar();
			// Reports 0 for car_bought_and_unlocked when the car bought is the one last reported
			// as the highest car unlocked.
			if (CarsData.instance.cars[activeCarNr].swrveId == UserProperties.instance.propertieValue[UserProperties.instance.GetPropertiesId("highest_car_unlocked")])
			{
				UserProperties.instance.SendUserProperties("car_bought_and_unlocked", 0, false);
			}
			SoundManager.instance.PlayBuyCarSound();
			UserProperties.instance.SendUserProperties("highest_car_bought", CarsData.instance.cars[activeCarNr].swrveId);
			UserProperties.instance.SendUserProperties("races_before_last_car", PlayerPrefs.GetInt("raceNum", 0), false);
			UserProperties.instance.SendUserProperties("highest_non_premium_car_bought", CarsData.instance.cars[activeCarNr].swrveId);
			SwrveEvents.instance.SendItemVirtual("Car(" + CarsData.instance.cars[activeCarNr].swrveId + ")", "soft", CarsData.instance.cars[activeCarNr].price, 1);

			// Grind seconds become minutes through Convert.ToInt32, which rounds halves to even:
			// 150 s gives 2 and 90 s gives 2. Minutes are capped at 199 and counts at 99.
			int grindMinutes = Convert.ToInt32(PlayerPrefs.GetInt("car_grind_time" + PrefsManager.prefsContainer.lockStage, 0) / 60f);
			int grindCount = PlayerPrefs.GetInt("car_grind_count" + PrefsManager.prefsContainer.lockStage, 0);
			// The price is added back to the balance to get the balance from before the debit.
			// Example: 1000 left after paying 5000 gives 6000 / 5000 = 1.2.
			float priceRatio = Convert.ToSingle(ShopManager.instance.GetMoney() + (decimal)CarsData.instance.cars[activeCarNr].price)/ Convert.ToSingle(CarsData.instance.cars[activeCarNr].price);

			if (grindMinutes > 199)
			{
				grindMinutes = 199;
			}
			if (grindCount > 99)
			{
				grindCount = 99;
			}
			if (priceRatio > 49f)
			{
				priceRatio = 49f;
			}

			// A stored car_grind_optimal value of 0 for this car sends only the ratio. A missing
			// key (-1) or any other value also sends the grind time and count.
			if (PlayerPrefs.GetInt("car_grind_optimal" + activeCarNr, -1) == 0)
			{
				SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[activeCarNr].swrveId + ".bought", "haveToPriceSoftRatio", priceRatio.ToString());
			}
			else
			{
				SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[activeCarNr].swrveId + ".bought", "grindTime", grindMinutes.ToString(), "grindCount", grindCount.ToString(), "haveToPriceSoftRatio", priceRatio.ToString());	
			}

			UserProperties.instance.SendUserProperties("monetization_soft_balance", PrefsManager.prefsContainer.moneyBalance, false);
			UserProperties.instance.SendUserProperties("monetization_hard_balance", PrefsManager.prefsContainer.premiumBalance, false);
			if (instance != null)
			{
				instance.CanAffordNextCar();
			}
		}
	}

	/// <summary>
	/// Confirmation callback for a premium purchase. It follows BuyCar but does not update
	/// highestCarBought. It reports car_bought_and_unlocked as 1 when the car's id is above the
	/// highest car unlocked.
	/// </summary>
	private void BuyCar2()
	{
		if (PlayerPrefs.GetInt("newPurchase", 0) != 0)
		{
			SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + PlayerPrefs.GetInt("newPurchase", 0), "usedToBuy", "car");
			PlayerPrefs.SetInt("newPurchase", 0);
		}
		if (PrefsManager.prefsContainer.bossGrind && PrefsManager.prefsContainer.lockSwrveId == CarsData.instance.cars[activeCarNr].swrveId)
		{
			PrefsManager.prefsContainer.bossGrind = false;
			PrefsManager.instance.SavePrefs();
		}
		if (ShopManager.instance.DebitPremiumBalance(CarsData.instance.cars[activeCarNr].premium))
		{
			if (activeCarNr > PrefsManager.prefsContainer.highestCarBoughtGlobal)
			{
				PrefsManager.prefsContainer.highestCarBoughtGlobal = activeCarNr;
				PrefsManager.instance.SavePrefs();
			}
			UpperBelt.instance.UpdateBelt();
			carsInfo[activeCarNr].available = true;
			carsInfo[activeCarNr].Save();
			SetAvailable(true);
			SelectCar();
			SoundManager.instance.PlayBuyCarSound();
			UserProperties.instance.SendUserProperties("highest_car_bought", CarsData.instance.cars[activeCarNr].swrveId);
			if (CarsData.instance.cars[activeCarNr].swrveId > UserProperties.instance.propertieValue[UserProperties.instance.GetPropertiesId("highest_car_unlocked")])
			{
				UserProperties.instance.SendUserProperties("car_bought_and_unlocked", 1, false);
			}
			// A non-premium car bought with premium currency updates the highest non-premium
			// property. A premium car raises the highestPremiumCarOwned value in PlayerPrefs when
			// its id is higher.
			if (CarsData.instance.cars[activeCarNr].premiumCar == 0)
			{
				UserProperties.instance.SendUserProperties("highest_non_premium_car_bought", CarsData.instance.cars[activeCarNr].swrveId);
			}
			else
			{
				if (PlayerPrefs.GetInt("highestPremiumCarOwned", -1) < CarsData.instance.cars[activeCarNr].swrveId)
				{
					PlayerPrefs.SetInt("highestPremiumCarOwned", CarsData.instance.cars[activeCarNr].swrveId);
				}
			}
			SwrveEvents.instance.SendItemVirtual("Car(" + CarsData.instance.cars[activeCarNr].swrveId + ")", "premium", CarsData.instance.cars[activeCarNr].premium, 1);

			int grindMinutes = Convert.ToInt32(PlayerPrefs.GetInt("car_grind_time" + PrefsManager.prefsContainer.lockStage, 0) / 60f);
			int grindCount = PlayerPrefs.GetInt("car_grind_count" + PrefsManager.prefsContainer.lockStage, 0);
			// Same as BuyCar's ratio, but from the premium balance and premium price.
			float priceRatio = Convert.ToSingle(ShopManager.instance.GetPremium() + (decimal)CarsData.instance.cars[activeCarNr].premium)/ Convert.ToSingle(CarsData.instance.cars[activeCarNr].premium);
			if (grindMinutes > 199)
			{
				grindMinutes = 199;
			}
			if (grindCount > 99)
			{
				grindCount = 99;
			}
			if (priceRatio > 49f)
			{
				priceRatio = 49f;
			}

			if (PlayerPrefs.GetInt("car_grind_optimal" + activeCarNr, -1) == 0)
			{
				SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[activeCarNr].swrveId + ".bought", "haveToPriceSoftRatio", priceRatio.ToString());
			}
			else
			{
				SwrveEvents.instance.SendEvent("navigation.garage.car" + CarsData.instance.cars[activeCarNr].swrveId + ".bought", "grindTime", grindMinutes.ToString(), "grindCount", grindCount.ToString(), "haveToPricePremiumRatio", priceRatio.ToString());
			}
			
			UserProperties.instance.SendUserProperties("monetization_soft_balance", PrefsManager.prefsContainer.moneyBalance, false);
			UserProperties.instance.SendUserProperties("monetization_hard_balance", PrefsManager.prefsContainer.premiumBalance, false);
			if (instance != null)
			{
				instance.CanAffordNextCar();
			}
		}
	}
}

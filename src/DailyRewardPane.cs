/*
 * Runs the daily reward wheel. It lays out six reward segments and a seven-day strip from the
 * day's data, picks a weighted random segment, spins the wheel onto it, then grants and shows the
 * reward. Open reads the saved day and calls SetRewards, which fills angles and clamps the data
 * index. Spin draws the result at once, then spreads the rest over timed Invoke calls: the sound
 * and wheel tween at 1.5 s, the reveal at 5.7 s, the grant and particles at 8 s (which clears
 * spinning) and the buy button at 10 s. The first spin is free, the second and third cost premium
 * currency, and each grant saves the day as claimed.
 */
using UnityEngine;

public class DailyRewardPane : MonoBehaviour {

	/// <summary>
	/// Set in Start and cleared in OnDestroy.
	/// </summary>
	public static DailyRewardPane instance;
	public GameObject pane;

	public GameObject wheel;
	public WheelOfRewards wheelOfRewards;
	public Reward_display reward_display;

	public GameObject freeSpinBtn;
	public GameObject buyBtn;
	public TextMesh buyBtnText;
	public TextMesh buyBtn2Text;

	public Transform[] divider;
	public SpriteRenderer[] rewardSprite;
	/// <summary>
	/// Boundary angle of each of the six segments, filled by SetRewards with -60, -120 and so on
	/// down to -360 degrees; Spin reads a segment's range from these.
	/// </summary>
	float[] angles = new float[6];
	public Transform[] rewardTr;
	public GameObject[] dayOrange;
	public GameObject[] dayGray;
	public SpriteRenderer[] dayRewards;
	public TextMesh[] rewardText;
	public SpriteRenderer currentReward;
	public TextMesh currentRewardText;
	public GameObject[] dayCheck;
	public TextMesh[] dayText;
	
	/// <summary>
	/// The saved day index read in Open; dailyDay holds the same value clamped to the reward table.
	/// </summary>
	int currentDay;
	int dailyDay;

	public Sprite coins;
	public Sprite premium;
	public Sprite freeUpgrade;
	public Sprite coinMagnet;
	public Sprite turbo;
	public Sprite fasterNitroRefill;
	public Sprite cashMultiplier;
	public Sprite coinsBag;
	public Sprite premiumBag;

	public Material coinsMat;
	public Material premiumMat;
	public Material freeUpgradeMat;
	public Material coinMagnetMat;
	public Material turboMat;
	public Material fasterNitroRefillMat;
	public Material cashMultiplierMat;
	public Material coinsBagMat;
	public Material premiumBagMat;

	public GameObject btnFreeSpinDark;
	public GameObject btnPremiumSpinDark;
	public GameObject btnContinue;
	public GameObject btnContinueDark;

	/// <summary>
	/// Label of the previous reward, sent with paid-spin analytics; it stays empty until a reward
	/// has been shown.
	/// </summary>
	string lastReward = "";

	/// <summary>
	/// Index of the segment won by the current spin. Spin chooses it, and ShowReward and
	/// ShowParticles use it later.
	/// </summary>
	int rewardNum;
	/// <summary>
	/// True from the start of Spin until ShowParticles; while set, it blocks new spins, buying and
	/// closing.
	/// </summary>
	bool spinning;
	/// <summary>
	/// Random offset of the last spin, in wheel turns. The next spin adds it back so the offsets do
	/// not pile up.
	/// </summary>
	float lastRewardAngle;
	/// <summary>
	/// Number of spins made, counted up by Spin. It sets the next price and limits currency
	/// analytics to the first spin.
	/// </summary>
	int spinCount;
	/// <summary>
	/// Set by SetBuyBtn to the price of the next paid spin.
	/// </summary>
	int currentPrice;
	/// <summary>
	/// Today's slot in the seven-day strip, found by SetRewards and ticked by DailyFinish.
	/// </summary>
	int currentCheckNum;


	void Start () {
		instance = this;
		pane.SetActive(false);
	}

	void OnDestroy () {
		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}

	/// <summary>
	/// While the wheel turns, resets each icon's world rotation to zero every frame, so the icons
	/// stay upright instead of turning with their segments.
	/// </summary>
	void Update () {
		if(spinning) {
			for(int i=0; i<6; i++) {
				rewardSprite[i].transform.rotation = Quaternion.Euler(0, 0, 0);
			}
		}
	}

	public void Open () {
		SwrveEvents.instance.SendEvent("navigation.daily_rewards.show");
		// currentDay comes from prefs; DailyFinish stores currentDay + 1 back.
		currentDay = PrefsManager.prefsContainer.dailyDay;
		pane.SetActive(true);
		MenuController2.instance.HideUpperBelt();
		SetRewards();
		btnFreeSpinDark.SetActive(false);
		btnPremiumSpinDark.SetActive(false);
		btnContinue.SetActive(false);
		btnContinueDark.SetActive(true);
	}

	/// <summary>
	/// Ticks today's slot, moves the saved day on by one and saves a timestamp of the claim. It
	/// writes currentDay + 1 using the value read in Open, so extra spins in the same session store
	/// the same day instead of skipping ahead.
	/// </summary>
	public void DailyFinish() {
		dayCheck[currentCheckNum].SetActive(true);
		PrefsManager.prefsContainer.dailyDay = currentDay + 1;
		PrefsManager.prefsContainer.dailyReward = System.DateTime.Now.ToString();
		PrefsManager.instance.SavePrefs();
	}

	public void Close () {
		SwrveEvents.instance.SendEvent("navigation.daily_rewards.continue");
		pane.SetActive(false);
		MenuController2.instance.HideUpperBelt();
	}

	/// <summary>
	/// Closing is allowed only after at least one spin has been made and the wheel has stopped.
	/// </summary>
	public bool CanClose () {
		return !spinning && spinCount > 0;
	}
	
	public void SetRewards () {
		float boundaryAngle = 0;
		// Finds which seven-day block holds the current day, counting from 1: days 0 to 6 give
		// week 1, and day 7 gives CeilToInt(8/7) = 2.
		int week = Mathf.CeilToInt((currentDay+1) / 7f);

		dailyDay = currentDay;
		// Days beyond the end of the table reuse its last entry.
		if(dailyDay >= DailyRewardData.instance.daily.Length) {
			dailyDay = DailyRewardData.instance.daily.Length - 1;
		}

		currentRewardText.text = "???";
		for(int i=0; i<6; i++) {
			float segmentAngle = 360f / 6f;
			// Each icon sits in the middle of its segment, half a segment before the boundary:
			// slot 0 at -30, slot 1 at -90 and so on, with dividers at -60, -120 and onward.
			rewardTr[i].localRotation = Quaternion.Euler(0, 0, boundaryAngle - segmentAngle/2f);
			boundaryAngle -= segmentAngle;
			divider[i].localRotation = Quaternion.Euler(0, 0, boundaryAngle); 
			angles[i] = boundaryAngle;
			SetRewrdSprite(i, DailyRewardData.instance.daily[dailyDay].rewardType[i]);
			dayRewards[i].sprite = rewardSprite[i].sprite;
			rewardText[i].text = DailyRewardData.instance.daily[dailyDay].rewardValue[i].ToString();
			currentReward.gameObject.SetActive(false);
			rewardSprite[i].transform.rotation = Quaternion.Euler(0, 0, 0);
		}

		for(int i=0; i<7; i++) {
			// Strip labels start from the first day of the week, so week 2 reads DAY 8 to DAY 14.
			// Today's slot is orange, earlier slots are ticked and later ones are plain gray.
			int day = (week-1)*7+i+1;
			dayText[i].text = "DAY " + day;
			if(day == currentDay+1) {
				dayOrange[i].SetActive(true);
				dayGray[i].SetActive(false);
				dayCheck[i].SetActive(false);
				currentCheckNum = i;
			}else {
				if(day < currentDay+1) {
						dayCheck[i].SetActive(true);
				}else {
					dayCheck[i].SetActive(false);
				}
				dayOrange[i].SetActive(false);
				dayGray[i].SetActive(true);
			}
		}
	}

	/// <summary>
	/// Weighted pick: rolls 0 to 99 and adds up the six chances until the roll falls below the
	/// running total. With chances 40, 30, 20, 5, 3, 2 and a roll of 55, the total reaches 40 and
	/// then 70, so slot 1 wins. If the chances add up to less than 100 and the roll passes them
	/// all, slot 0 is returned.
	/// </summary>
	public int GetReward() {
		int roll = Random.Range(0, 100);
		int chanceTotal = 0;
		int rewardNum = 0;
		for(int i=0; i<6; i++) {
			chanceTotal += DailyRewardData.instance.daily[dailyDay].rewardChance[i];
			if(roll < chanceTotal) {
				rewardNum = i;
				// Setting i to 6 ends the loop at the first match.
				i = 6;
			}
		}

		return rewardNum;
	}

	public void StartWheelAnims() {
		SoundManager.instance.PlayDailyRewardSound();
		wheelOfRewards.SpinStart(0f);
	}

	/// <summary>
	/// Runs 5.7 seconds after Spin. It reveals the icon and text for the won slot and starts the
	/// reward display animations.
	/// </summary>
	public void ShowReward() {
		currentReward.sprite = rewardSprite[rewardNum].sprite;
		currentReward.gameObject.SetActive(true);
		SetCurrentReward(rewardNum);

		reward_display.StartCoroutine("CirclesRotation");
		reward_display.GlowBrushMoveLeft();
		reward_display.StartCoroutine("GlowBrushFadeInOut");
		reward_display.BoostElementScaleUp();
		reward_display.RewardBoardToRight();
		reward_display.CyclesScaleUp();
		reward_display.BoostTextColorToWhite();
	}

	/// <summary>
	/// Runs 8 seconds after Spin. GetRewardParticleMat grants the reward as well as choosing its
	/// material, so the grant happens here, and only after it is spinning cleared.
	/// </summary>
	public void ShowParticles () {
		reward_display.SetParticleMaterial(GetRewardParticleMat(rewardNum));
		reward_display.StartCoroutine("CoinsRain");
		spinning = false;
	}

	/// <summary>
	/// Runs 10 seconds after Spin. After the first spin it offers a second at SpinPrice2, after the
	/// second a third at SpinPrice3, and after any later spin it hides the buy button. The continue
	/// button becomes active in every case.
	/// </summary>
	public void SetBuyBtn (){
		buyBtn.SetActive(true);

		if(spinCount == 1) {
			currentPrice = DailyRewardData.instance.daily[dailyDay].SpinPrice2;
			buyBtnText.text = currentPrice + " for SPIN";
			buyBtn2Text.text = currentPrice + " for SPIN";
		}else if(spinCount == 2){
			currentPrice = DailyRewardData.instance.daily[dailyDay].SpinPrice3;
			buyBtnText.text = currentPrice + " for SPIN";
			buyBtn2Text.text = currentPrice + " for SPIN";
		}else {
			buyBtn.SetActive(false);
		}
		btnFreeSpinDark.SetActive(false);
		btnPremiumSpinDark.SetActive(false);
		btnContinueDark.SetActive(false);
		btnContinue.SetActive(true);
	}

	public void Spin (){
		if(!spinning) {
			// Whether the buy button is showing decides if this spin is logged as free or paid; a
			// paid spin is logged only once a previous reward has a label.
			if(!buyBtn.activeSelf) {
				SwrveEvents.instance.SendEvent("navigation.daily_rewards.free_spin");
			}else{
				if(lastReward != "") {
					SwrveEvents.instance.SendEvent("navigation.daily_rewards.paid_spin", "prevReward", lastReward);
					SwrveEvents.instance.SendEvent("navigation.daily_rewards.paid_spin"+spinCount, "prevReward", lastReward);
				}
			}
			spinCount++;
			freeSpinBtn.SetActive(false);
			buyBtn.SetActive(false);
			freeSpinBtn.SetActive(false);
			if(spinCount == 1) {
				btnFreeSpinDark.SetActive(true);
				btnPremiumSpinDark.SetActive(false);
			}else {
				btnFreeSpinDark.SetActive(false);
				btnPremiumSpinDark.SetActive(true);
			}
			btnContinueDark.SetActive(true);
			btnContinue.SetActive(false);
			// The timed steps are all measured from this call, which keeps them in order: wheel at
			// 1.5 s, reveal at 5.7 s, grant at 8 s, buy button at 10 s.
			Invoke("SetBuyBtn", 10f);
			
			currentRewardText.text = "???";
			currentReward.gameObject.SetActive(false);
			reward_display.HideCycles();
			
			spinning = true;
			Invoke("StartWheelAnims", 1.5f);
			Invoke("ShowReward", 5.7f);
			Invoke("ShowParticles", 8f);
			// The reward is decided before the wheel moves; the spin only displays it.
			rewardNum = GetReward();

			float segmentStart = 0;
			float segmentEnd = 0;
			float targetTurns = 0;
			segmentEnd = angles[rewardNum];
			if(rewardNum > 0) {
				segmentStart = angles[rewardNum-1];
			}else{
				segmentStart = 0;
			}

			// Narrows the segment by 3 degrees on each side (the angles run negative, so 0 to -60
			// becomes -3 to -57).
			segmentStart = segmentStart -3;
			segmentEnd = segmentEnd +3;

			// Picks a random point inside the narrowed segment and converts it to wheel turns. For
			// slot 2 the range is -177 to -123, so a pick of -150 gives about -0.417.
			targetTurns = (Random.Range(segmentEnd, segmentStart))/360f;
			// iTween's RotateBy works in whole turns, so this spins ten full turns in the negative
			// direction plus the offset. Adding lastRewardAngle cancels the previous spin's
			// offset. The wheel's total rotation is then a multiple of 360 degrees minus the pick,
			// which brings the picked point (-150 in the example) round to 0.
			iTween.RotateBy(wheel, iTween.Hash("z", -10f - targetTurns + lastRewardAngle, "time", 6f, "easetype", "easeInOutQuint"));
			lastRewardAngle = targetTurns;
		}
	}

	/// <summary>
	/// Buys a spin only if the premium balance covers currentPrice, and debits the balance before
	/// Spin runs. The balance properties are sent whether or not the purchase went through.
	/// </summary>
	public void TryBuySpin () {
		if(!spinning) {
			if(ShopManager.instance.GetPremium() >= currentPrice ) {
				// A nonzero "newPurchase" value is reported once with this use and then cleared.
				if(PlayerPrefs.GetInt("newPurchase", 0) != 0) {
					SwrveEvents.instance.SendEvent("navigation.shop.premium.used"+PlayerPrefs.GetInt("newPurchase", 0), "usedToBuy", "extraSpin");
					PlayerPrefs.SetInt("newPurchase", 0);
				}
				SwrveEvents.instance.SendItemVirtual("Spin(" + spinCount +")", "premium", currentPrice, 1);
				ShopManager.instance.DebitPremiumBalance(currentPrice);
				Spin();
			}else{
				MenuController2.instance.ShowNoPremiumDaily();
			}
			UserProperties.instance.SendUserProperties("monetization_soft_balance", PrefsManager.prefsContainer.moneyBalance);
			UserProperties.instance.SendUserProperties("monetization_hard_balance", PrefsManager.prefsContainer.premiumBalance);
			if(GaragePane.instance != null) {
				GaragePane.instance.CanAffordNextCar();
			}
		}
	}

	/// <summary>
	/// Sets the shown text and the lastReward label. Bag types use the same text and labels as
	/// plain coins and premium.
	/// </summary>
	public void SetCurrentReward (int rewardNum) {
		DailyRewardData.RewardType rewardType = DailyRewardData.instance.daily[dailyDay].rewardType[rewardNum];
		if(rewardType == DailyRewardData.RewardType.cashMultiplier) {
			currentRewardText.text = "1 x Cash Multiplier";
			lastReward = "Cash_Multiplier.1";
		}else if(rewardType == DailyRewardData.RewardType.coinMagnet) {
			currentRewardText.text = "1 x Coin Magnet";
			lastReward = "Coin_Magnet.1";
		}else if(rewardType == DailyRewardData.RewardType.coins) {
			currentRewardText.text = DailyRewardData.instance.daily[dailyDay].rewardValue[rewardNum].ToString() + " cash";
			lastReward = "Coins."+DailyRewardData.instance.daily[dailyDay].rewardValue[rewardNum];
		}else if(rewardType == DailyRewardData.RewardType.fasterNitroRefill) {
			currentRewardText.text = "1 x Faster Nitro Refill";
			lastReward = "Faster_Nitro_Refill.1";
		}else if(rewardType == DailyRewardData.RewardType.freeUpgrade) {
			currentRewardText.text = "1 x Free Upgrade";
			lastReward = "Free_Upgrade.1";
		}else if(rewardType == DailyRewardData.RewardType.premium) {
			currentRewardText.text = DailyRewardData.instance.daily[dailyDay].rewardValue[rewardNum].ToString() + " Gold";
			lastReward = "Premium."+DailyRewardData.instance.daily[dailyDay].rewardValue[rewardNum];
		}else if(rewardType == DailyRewardData.RewardType.turbo) {
			currentRewardText.text = "1 x Turbo";
			lastReward = "Turbo.1";
		}else if(rewardType == DailyRewardData.RewardType.coinsBag) {
			currentRewardText.text = DailyRewardData.instance.daily[dailyDay].rewardValue[rewardNum].ToString() + " cash";
			lastReward = "Coins."+DailyRewardData.instance.daily[dailyDay].rewardValue[rewardNum];
		}else if(rewardType == DailyRewardData.RewardType.premiumBag) {
			currentRewardText.text = DailyRewardData.instance.daily[dailyDay].rewardValue[rewardNum].ToString() + " Gold";
			lastReward = "Premium."+DailyRewardData.instance.daily[dailyDay].rewardValue[rewardNum];
		}
	}
	
	/// <summary>
	/// Chooses the icon for one slot by reward type; a type not listed leaves the sprite unchanged.
	/// </summary>
	public void SetRewrdSprite(int spriteNum, DailyRewardData.RewardType rewardType) {
		if(rewardType == DailyRewardData.RewardType.cashMultiplier) {
			rewardSprite[spriteNum].sprite = cashMultiplier;
		}else if(rewardType == DailyRewardData.RewardType.coinMagnet) {
			rewardSprite[spriteNum].sprite = coinMagnet;
		}else if(rewardType == DailyRewardData.RewardType.coins) {
			rewardSprite[spriteNum].sprite = coins;
		}else if(rewardType == DailyRewardData.RewardType.fasterNitroRefill) {
			rewardSprite[spriteNum].sprite = fasterNitroRefill;
		}else if(rewardType == DailyRewardData.RewardType.freeUpgrade) {
			rewardSprite[spriteNum].sprite = freeUpgrade;
		}else if(rewardType == DailyRewardData.RewardType.premium) {
			rewardSprite[spriteNum].sprite = premium;
		}else if(rewardType == DailyRewardData.RewardType.turbo) {
			rewardSprite[spriteNum].sprite = turbo;
		}else if(rewardType == DailyRewardData.RewardType.coinsBag) {
			rewardSprite[spriteNum].sprite = coinsBag;
		}else if(rewardType == DailyRewardData.RewardType.premiumBag) {
			rewardSprite[spriteNum].sprite = premiumBag;
		}
	}

	/// <summary>
	/// Despite returning only a material, this grants the reward: item rewards go to
	/// DailyRewardData and currency goes to ShopManager. Currency analytics are sent only for the
	/// first spin, and the soft-currency event names depend on the doubleMoney flag. It then
	/// refreshes the balances and calls DailyFinish to save the day as claimed. An unlisted type
	/// keeps the coins material and grants nothing.
	/// </summary>
	public Material GetRewardParticleMat(int rewardNum) {
		DailyRewardData.RewardType rewardType = DailyRewardData.instance.daily[dailyDay].rewardType[rewardNum];
		int rewardValue = DailyRewardData.instance.daily[dailyDay].rewardValue[rewardNum];
		Material rewardParticleMat = coinsMat;
		
		if(rewardType == DailyRewardData.RewardType.cashMultiplier) {
			rewardParticleMat = cashMultiplierMat;
			DailyRewardData.instance.IncreaseCashMultiplier();
		}else if(rewardType == DailyRewardData.RewardType.coinMagnet) {
			rewardParticleMat = coinMagnetMat;
			DailyRewardData.instance.IncreaseCoinMagnet();
		}else if(rewardType == DailyRewardData.RewardType.coins) {
			rewardParticleMat = coinsMat;
			ShopManager.instance.CreditBalance(rewardValue);
			if(spinCount <= 1) {
				if(PrefsManager.prefsContainer.doubleMoney == 0) {
					SwrveEvents.instance.SendCurrencyGiven("soft", rewardValue);
					SwrveEvents.instance.SendCurrencyGiven("soft+Video", rewardValue);
				}else{
					SwrveEvents.instance.SendCurrencyGiven("soft po x2", rewardValue);
					SwrveEvents.instance.SendCurrencyGiven("soft+Video po x2", rewardValue);
				}
			}
		}else if(rewardType == DailyRewardData.RewardType.fasterNitroRefill) {
			rewardParticleMat = fasterNitroRefillMat;
			DailyRewardData.instance.IncreaseFasterNitroRefill();
		}else if(rewardType == DailyRewardData.RewardType.freeUpgrade) {
			rewardParticleMat = freeUpgradeMat;
			DailyRewardData.instance.IncreaseFreeUpgrade();
		}else if(rewardType == DailyRewardData.RewardType.premium) {
			rewardParticleMat = premiumMat;
			ShopManager.instance.CreditPremiumBalance(rewardValue);
			if(spinCount <= 1) {
				SwrveEvents.instance.SendCurrencyGiven("premium", rewardValue);
				SwrveEvents.instance.SendCurrencyGiven("premium+Video", rewardValue);
			}
		}else if(rewardType == DailyRewardData.RewardType.turbo) {
			rewardParticleMat = turboMat;
			DailyRewardData.instance.IncreaseTurbo();
		}else if(rewardType == DailyRewardData.RewardType.coinsBag) {
			rewardParticleMat = coinsBagMat;
			ShopManager.instance.CreditBalance(rewardValue);
			if(spinCount <= 1) {
				if(PrefsManager.prefsContainer.doubleMoney == 0) {
					SwrveEvents.instance.SendCurrencyGiven("soft", rewardValue);
					SwrveEvents.instance.SendCurrencyGiven("soft+Video", rewardValue);
				}else{
					SwrveEvents.instance.SendCurrencyGiven("soft po x2", rewardValue);
					SwrveEvents.instance.SendCurrencyGiven("soft+Video po x2", rewardValue);
				}
			}
		}else if(rewardType == DailyRewardData.RewardType.premiumBag) {
			rewardParticleMat = premiumBagMat;
			ShopManager.instance.CreditPremiumBalance(rewardValue);
			if(spinCount <= 1) {
				SwrveEvents.instance.SendCurrencyGiven("premium", rewardValue);
				SwrveEvents.instance.SendCurrencyGiven("premium+Video", rewardValue);
			}
		}

		UserProperties.instance.SendUserProperties("monetization_soft_balance", PrefsManager.prefsContainer.moneyBalance);
		UserProperties.instance.SendUserProperties("monetization_hard_balance", PrefsManager.prefsContainer.premiumBalance);
		if(GaragePane.instance != null) {
			GaragePane.instance.CanAffordNextCar();
		}
		DailyFinish();
		return rewardParticleMat;
	}
}

/*
 * Runs the garage customisation screen for the active car. It steps through body colours, decals
 * and decal colours, previews each one on the car's material, and lets the player buy or equip
 * decals. OnEnable loads the car data through RefreshCarInfo, copies the active car's stored
 * colour, decal and decal colour into the selected indices, and then redraws through SelectColor
 * and SelectDecal. The Next and Previous methods change one index, gated by the tutorial step, and
 * call those redraw methods again. A purchase goes from TryBuyDecal to a confirmation popup, then
 * to BuyDecal, then to FinishBuyDecal, and OnDisable reports the final choices and balances to
 * analytics.
 */
using UnityEngine;
using System;
using MIVEFEN.ExtendedInput;

public class CustomizeController : MonoBehaviour {

    /// <summary>
    /// Set in Start and cleared in OnDestroy. Unity runs OnEnable before Start, so this is still
    /// unassigned during the first OnEnable.
    /// </summary>
    public static CustomizeController instance;

    public GameObject lArrowColor;
    public GameObject rArrowColor;
    public GameObject lArrowDecal;
    public GameObject rArrowDecal;
    public GameObject lArrowDecalColor;
    public GameObject rArrowDecalColor;
    public GameObject decalsBuyBtn;
    public GameObject decalsBuyPremiumBtn;
    public GameObject decalsEquipBtn;

    public GameObject colorBall;
    public Material colorBallMat;
    public GameObject decalColorBall;
    public SpriteRenderer decalBall;
    public Sprite[] decalsSprite;

    public GameObject buyDecal;
    public GameObject buyPremiumDecal;
    public GameObject selectBtn;
    public GameObject selectedBtn;
    public TextMesh BuyDecalBtnPrice;
    public TextMesh BuyDecalPremiumBtnPrice;
    /// <summary>
    /// Slot 0 stands for no decal, and slot i + 1 stands for decal i.
    /// </summary>
    public SpriteRenderer[] pagination;

    public SpriteRenderer decalSkill;
    public TextMesh decalSkillText;

    private float price;
    /// <summary>
    /// Holds one loaded entry per car except the last one in CarsData.instance.cars. It is rebuilt
    /// on every enable, so the screen always starts from saved data.
    /// </summary>
    private CarInfo[] carsInfo;

    private int selectedColorIndex;
    /// <summary>
    /// -1 means no decal, so the valid range runs from -1 to decalsNum - 1.
    /// </summary>
    private int selectedDecalIndex;
    private int selectedDecalColorIndex;
    private int colorsNum;
    private int decalsNum;

    private int activeCarNr;
    private GarageCar selectedCar;

    /// <summary>
    /// The colour the car had when the screen opened. OnDisable sends a colour event only if
    /// selectedColorIndex ends up different.
    /// </summary>
    private int startColor;

    void OnEnable()
    {
        RefreshCarInfo();
        colorBallMat = colorBall.renderer.material;

        activeCarNr = PrefsManager.prefsContainer.activeCarNr;
        selectedColorIndex = carsInfo[activeCarNr].color;
        startColor = selectedColorIndex;
        selectedDecalIndex = carsInfo[activeCarNr].decal;
        selectedDecalColorIndex = carsInfo[activeCarNr].decalColor;

        // Every preview call tints this car's renderer material.
        selectedCar = GaragePane.instance.cars[activeCarNr].GetComponent<GarageCar>();

        colorsNum = CarsData.instance.colors.Length;
        decalsNum = CarsData.instance.decals.Length;

        // A negative stored colour leaves the car's current material untouched on open, and
        // SelectDecal below does not index the colour arrays with it either.
        if (selectedColorIndex >= 0)
        {
            SelectColor();
        }

        SelectDecal();
        GaragePane.instance.UpdateCarText();
    }

    void OnDisable()
    {
        // A decal value of -1 is sent as is, because it has no swrveId entry to look up.
        if (carsInfo[GaragePane.instance.activeCarNr].decal < 0)
            UserProperties.instance.SendUserProperties("decal_selected", -1);
        else
            UserProperties.instance.SendUserProperties("decal_selected", DecalsData.instance.swrveId[carsInfo[GaragePane.instance.activeCarNr].decal]);
        if (selectedColorIndex != startColor)
            SwrveEvents.instance.SendEvent("navigation.customize.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".colour.selected", "colourID", "id_" + selectedColorIndex);

        // Both balances are reported every time the screen closes, whether or not anything was
        // bought.
        UserProperties.instance.SendUserProperties("monetization_soft_balance", PrefsManager.prefsContainer.moneyBalance);
        UserProperties.instance.SendUserProperties("monetization_hard_balance", PrefsManager.prefsContainer.premiumBalance);
        if (GaragePane.instance != null)
            GaragePane.instance.CanAffordNextCar();
    }

    //Use this for initialization
    void Start () {
        instance = this;
    }
	
	//Update is called once per frame
	void Update () {
        // The decal arrows double as range checks, because each key works only while its arrow is
        // shown. Since this is an else-if, a left press while lArrowDecal is hidden falls through
        // to the right-key test.
        if (GameInput.IsKeyDown(GameKey.MenuLeft) && lArrowDecal.activeSelf)
        {
            if (!MenuController2.instance.IsAnyPopupEnabled())
                PreviousDecal();
        }
        else if (GameInput.IsKeyDown(GameKey.MenuRight))
        {
            if (rArrowDecal.activeSelf && !MenuController2.instance.IsAnyPopupEnabled())
                NextDecal();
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
    #region COLOR

    public void SelectColor()
    {
        // Hides the left arrow at the first colour and the right arrow at the last colour. The
        // Next and Previous methods do not clamp the index themselves.
        if (selectedColorIndex == 0)
        {
            lArrowColor.SetActive(false);
            rArrowColor.SetActive(true);
        }
        else if (selectedColorIndex == colorsNum - 1)
        {
            lArrowColor.SetActive(true);
            rArrowColor.SetActive(false);
        }
        else
        {
            lArrowColor.SetActive(true);
            rArrowColor.SetActive(true);
        }

        selectedCar.carRenderer.material.SetColor("_Color", CarsData.instance.colors[selectedColorIndex]);
		selectedCar.carRenderer.material.SetColor("_SpecColor", CarsData.instance.specularColors[selectedColorIndex]);
        colorBallMat.SetColor("_Color", CarsData.instance.colors[selectedColorIndex]);

        // Stepping through colours also stores each one in carsInfo. During the tutorial the save
        // is skipped, so the change stays in memory only.
        carsInfo[GaragePane.instance.activeCarNr].color = selectedColorIndex;
        if (!GarageTutorial.instance.isCustomizeTutorial)
            carsInfo[GaragePane.instance.activeCarNr].Save();
    }

    public void SelectDecal()
    {
        // Same arrow logic as for colours, except that the range starts at -1 (no decal).
        if (selectedDecalIndex == -1)
        {
            lArrowDecal.SetActive(false);
            rArrowDecal.SetActive(true);
        }
        else if (selectedDecalIndex == decalsNum - 1)
        {
            lArrowDecal.SetActive(true);
            rArrowDecal.SetActive(false);
        }
        else
        {
            lArrowDecal.SetActive(true);
            rArrowDecal.SetActive(true);
        }

        // The decal-colour bounds use colorsNum, the body-colour count.
        if (selectedDecalColorIndex == 0)
        {
            lArrowDecalColor.SetActive(false);
            rArrowDecalColor.SetActive(true);
        }
        else if (selectedDecalColorIndex == colorsNum - 1)
        {
            lArrowDecalColor.SetActive(true);
            rArrowDecalColor.SetActive(false);
        }
        else
        {
            lArrowDecalColor.SetActive(true);
            rArrowDecalColor.SetActive(true);
        }

        // Marks the selected page with sprite 0 for no decal or a soft-currency decal, and sprite
        // 3 for any other currency. For example, selectedDecalIndex 2 with currency[2] == 1 sets
        // pagination[3] to sprite 3.
        if (selectedDecalIndex == -1)
        {
            pagination[selectedDecalIndex + 1].sprite = GaragePane.instance.paginationSprite[0];
        }
        else if (DecalsData.instance.currency[selectedDecalIndex] == 0)
        {
            pagination[selectedDecalIndex + 1].sprite = GaragePane.instance.paginationSprite[0];
        }
        else
        {
            pagination[selectedDecalIndex + 1].sprite = GaragePane.instance.paginationSprite[3];
        }

        // Redraws every unselected decal page, using sprite 1 for soft currency and sprite 2
        // otherwise. The loop covers slots 1 to pagination.Length - 1 and never slot 0, which
        // NextDecal and PreviousDecal reset when moving off no decal.
        for (int i = 0; i < pagination.Length - 1; i++)
        {
            if (DecalsData.instance.currency[i] == 0 && i != selectedDecalIndex)
            {
                pagination[i + 1].sprite = GaragePane.instance.paginationSprite[1];
            }
            else if (i != selectedDecalIndex)
            {
                pagination[i + 1].sprite = GaragePane.instance.paginationSprite[2];
            }
        }

        // The decal texture is applied only when a decal is picked and selectedColorIndex is below
        // decalColors.Length. Otherwise the texture is cleared.
        if (selectedDecalIndex >= 0 && selectedColorIndex < CarsData.instance.decalColors.Length)
        {
            selectedCar.carRenderer.material.SetTexture("_Decal", CarsData.instance.decals[selectedDecalIndex]);
        }
        else
        {
            selectedCar.carRenderer.material.SetTexture("_Decal", null);
        }

        // A negative colour skips the body tint, matching the check in OnEnable.
        if (selectedColorIndex >= 0)
        {
            selectedCar.carRenderer.material.SetColor("_Color", CarsData.instance.colors[selectedColorIndex]);
            selectedCar.carRenderer.material.SetColor("_SpecColor", CarsData.instance.specularColors[selectedColorIndex]);
        }
		selectedCar.carRenderer.material.SetColor("_DecalColor", CarsData.instance.decalColors[selectedDecalColorIndex]);
        // With a time of 0, the tween sets the ball to the decal colour at once instead of fading
        // it.
        iTween.ColorTo(decalColorBall, iTween.Hash("color", CarsData.instance.decalColors[selectedDecalColorIndex], "time", 0f, "easetype", "linear"));

        // Exactly one of the four buttons ends up active. Selected shows when this decal is
        // equipped, and select shows for no decal, an owned decal or a free one. Otherwise buy
        // shows for soft currency and buy premium for any other currency.
        if (carsInfo[activeCarNr].decal == selectedDecalIndex)
        {
            selectedBtn.SetActive(true);
            selectBtn.SetActive(false);
            buyDecal.SetActive(false);
            buyPremiumDecal.SetActive(false);
        }
        else if (selectedDecalIndex == -1 || carsInfo[GaragePane.instance.activeCarNr].decals[selectedDecalIndex] || CarsData.instance.cars[GaragePane.instance.activeCarNr].decalPrice[selectedDecalIndex] == 0)
        {
            selectedBtn.SetActive(false);
            selectBtn.SetActive(true);
            buyDecal.SetActive(false);
            buyPremiumDecal.SetActive(false);
        }
        else if (DecalsData.instance.currency[selectedDecalIndex] == 0)
        {
            selectedBtn.SetActive(false);
            selectBtn.SetActive(false);
            buyDecal.SetActive(true);
            buyPremiumDecal.SetActive(false);

            // Shows FREE in the tutorial because TryBuyDecal at step 14 completes the purchase
            // without charging.
            if (GarageTutorial.instance.isCustomizeTutorial)
                BuyDecalBtnPrice.text = "FREE";
            else
                BuyDecalBtnPrice.text = Global.NumbersDivider(CarsData.instance.cars[activeCarNr].decalPrice[selectedDecalIndex]);
        }
        else
        {
            selectedBtn.SetActive(false);
            selectBtn.SetActive(false);
            buyDecal.SetActive(false);
            buyPremiumDecal.SetActive(true);

            BuyDecalPremiumBtnPrice.text = Global.NumbersDivider(CarsData.instance.cars[activeCarNr].decalPrice[selectedDecalIndex]);
        }

        // Extra time takes priority over the cash bonus when a decal has both.
        if (selectedDecalIndex >= 0)
        {
            if (DecalsData.instance.extraTime[selectedDecalIndex] > 0)
            {
                decalSkill.sprite = SpritesContainer.instance.extraTime;
                decalSkillText.text = "Fuel for extra\n" + DecalsData.instance.extraTime[selectedDecalIndex] + " seconds!";
            }
            else if (DecalsData.instance.cashModifier[selectedDecalIndex] > 1)
            {
                decalSkill.sprite = SpritesContainer.instance.cashMultiplier;
                // For example, a cashModifier of 1.25 gives (1.25 - 1) * 100 = 25, shown as "+25%
                // cash in every race". Convert.ToInt32 rounds to the nearest integer.
                decalSkillText.text = "+" + Convert.ToInt32((DecalsData.instance.cashModifier[selectedDecalIndex] - 1) * 100) + "% cash in every race";
            }
            else
            {
                decalSkill.sprite = SpritesContainer.instance.emptySkill;
                decalSkillText.text = "BUY DECAL FOR CAR\nTO UNLOCK BONUS";
            }
        }
        else
        {
            decalSkill.sprite = SpritesContainer.instance.emptySkill;
            decalSkillText.text = "BUY DECAL FOR CAR\nTO UNLOCK BONUS";
        }

        // Only the decal colour is stored here. The equipped decal changes only through
        // EquipColor, EquipDecal, FinishBuyDecal or SelectDecal(int).
        carsInfo[GaragePane.instance.activeCarNr].decalColor = selectedDecalColorIndex;
        if (!GarageTutorial.instance.isCustomizeTutorial)
            carsInfo[GaragePane.instance.activeCarNr].Save();
    }

    public void NextColor()
    {
        // Outside the tutorial this always works. Inside the tutorial it works only at step 9,
        // which then moves the tutorial on to its decal step.
        if (!GarageTutorial.instance.isCustomizeTutorial || (GarageTutorial.instance.step == 9))
        {
            selectedColorIndex++;
            SelectColor();

            if (GarageTutorial.instance.step == 9)
                GarageTutorial.instance.ShowDecal();
        }
    }

    public void PreviousColor()
    {
        // Stepping backwards is disabled for the whole tutorial.
        if (!GarageTutorial.instance.isCustomizeTutorial)
        {
            selectedColorIndex--;
            SelectColor();
        }
    }

    public void NextDecal()
    {
        if (!GarageTutorial.instance.isCustomizeTutorial || (GarageTutorial.instance.step == 11))
        {
            // Resets the page being left to its unselected sprite before the index moves. This
            // reset is the only way slot 0 loses its selected look, because the redraw loop in
            // SelectDecal skips that slot.
            if (selectedDecalIndex == -1)
            {
                pagination[selectedDecalIndex + 1].sprite = GaragePane.instance.paginationSprite[1];
            }
            else if (DecalsData.instance.currency[selectedDecalIndex] == 0)
            {
                pagination[selectedDecalIndex + 1].sprite = GaragePane.instance.paginationSprite[1];
            }
            else
            {
                pagination[selectedDecalIndex + 1].sprite = GaragePane.instance.paginationSprite[2];
            }
            selectedDecalIndex++;
            SelectDecal();

            // Inside the tutorial this code is reached only at step 11, so the tutorial moves on
            // to the decal-colour step.
            if (GarageTutorial.instance.isCustomizeTutorial)
            {
                GarageTutorial.instance.ShowChangeDecalColor();
            }
        }
    }

    public void PreviousDecal()
    {
        if (!GarageTutorial.instance.isCustomizeTutorial)
        {
            // Resets the page being left, as in NextDecal.
            if (selectedDecalIndex == -1)
            {
                pagination[selectedDecalIndex + 1].sprite = GaragePane.instance.paginationSprite[1];
            }
            else if (DecalsData.instance.currency[selectedDecalIndex] == 0)
            {
                pagination[selectedDecalIndex + 1].sprite = GaragePane.instance.paginationSprite[1];
            }
            else
            {
                pagination[selectedDecalIndex + 1].sprite = GaragePane.instance.paginationSprite[2];
            }
            selectedDecalIndex--;
            SelectDecal();
        }
    }

    public void NextDecalColor()
    {
        // In the tutorial this works only at step 12, which then shows the decal-skill step.
        if (!GarageTutorial.instance.isCustomizeTutorial || (GarageTutorial.instance.step == 12))
        {
            selectedDecalColorIndex++;
            SelectDecal();

            if (GarageTutorial.instance.isCustomizeTutorial && GarageTutorial.instance.step == 12)
                GarageTutorial.instance.ShowDecalSkill();
        }
    }

    public void PreviousDecalColor()
    {
        if (!GarageTutorial.instance.isCustomizeTutorial)
        {
            selectedDecalColorIndex--;
            SelectDecal();
        }
    }

    public void TryBuyColor()
    {
    }

    public void BuyColor()
    {
    }

    public void EquipColor()
    {
        // Equipping a colour also sets the equipped decal to -1, unequipping any decal, and marks
        // the colour as owned.
        carsInfo[GaragePane.instance.activeCarNr].color = selectedColorIndex;
        carsInfo[GaragePane.instance.activeCarNr].decal = -1;
        carsInfo[GaragePane.instance.activeCarNr].colors[selectedColorIndex] = true;
        if (!GarageTutorial.instance.isCustomizeTutorial)
            carsInfo[GaragePane.instance.activeCarNr].Save();

        SelectColor();
    }
    #endregion
    #region DECAL
    public void TryBuyDecal()
    {
        // Tutorial step 14 completes the purchase directly, with no popup and no charge. At any
        // other tutorial step, nothing happens.
        if (GarageTutorial.instance.isCustomizeTutorial && GarageTutorial.instance.step == 14)
        {
            FinishBuyDecal();
            GarageTutorial.instance.ShowDecalBuyed();
        }
        else if (!GarageTutorial.instance.isCustomizeTutorial)
        {
            if (DecalsData.instance.currency[selectedDecalIndex] == 0)
            {
                // The balance is checked here only to choose which popup to show. The actual
                // charge happens in BuyDecal, which is passed as the confirm callback.
                if (ShopManager.instance.GetMoney() >= (decimal)CarsData.instance.cars[GaragePane.instance.activeCarNr].decalPrice[selectedDecalIndex])
                {
                    MenuController2.instance.ShowBuyPopup("Confirmation required", "buy this decal", CarsData.instance.cars[GaragePane.instance.activeCarNr].decalPrice[selectedDecalIndex], BuyDecal);
                }
                else
                {
                    // The shortfall is the price minus the balance. For example, a price of 5000
                    // with 3200 in the balance shows 1800.
                    MenuController2.instance.ShowNoMoneyPopup(Convert.ToInt32((decimal)CarsData.instance.cars[GaragePane.instance.activeCarNr].decalPrice[selectedDecalIndex] - ShopManager.instance.GetMoney()), CarsData.instance.cars[GaragePane.instance.activeCarNr].decalPrice[selectedDecalIndex]);
                    Global.shopTrigger = "buyDecalMissing";
                }
            }
            else
            {
                if (ShopManager.instance.GetPremium() >= (decimal)CarsData.instance.cars[GaragePane.instance.activeCarNr].decalPrice[selectedDecalIndex])
                {
                    MenuController2.instance.ShowBuyPopup2("Confirmation required", "buy this decal", CarsData.instance.cars[GaragePane.instance.activeCarNr].decalPrice[selectedDecalIndex], BuyDecal);
                }
                else
                {
                    MenuController2.instance.ShowNoPremiumPopup(Convert.ToInt32((decimal)CarsData.instance.cars[GaragePane.instance.activeCarNr].decalPrice[selectedDecalIndex] - ShopManager.instance.GetPremium()));
                    Global.shopTrigger = "buyDecalMissing";

                }
            }
        }
    }

    public void BuyDecal()
    {
        // Runs as the confirmation callback. The decal's currency decides whether DebitBalance or
        // DebitPremiumBalance charges the price, and when the debit returns false, nothing else
        // happens.
        if (DecalsData.instance.currency[selectedDecalIndex] == 0)
        {
            if (ShopManager.instance.DebitBalance((decimal)CarsData.instance.cars[GaragePane.instance.activeCarNr].decalPrice[selectedDecalIndex]))
            {
                // A nonzero newPurchaseSoft value is appended to the event name and then reset to
                // 0. The event is therefore not sent again until that value is set once more.
                if (PlayerPrefs.GetInt("newPurchaseSoft", 0) != 0)
                {
                    SwrveEvents.instance.SendEvent("navigation.shop.soft.used" + PlayerPrefs.GetInt("newPurchaseSoft", 0), "usedToBuy", "decal");
                    PlayerPrefs.SetInt("newPurchaseSoft", 0);
                }
                FinishBuyDecal();

                SwrveEvents.instance.SendItemVirtual("Decal(" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ")(" + DecalsData.instance.swrveId[selectedDecalIndex] + ")", "soft", CarsData.instance.cars[GaragePane.instance.activeCarNr].decalPrice[selectedDecalIndex], 1);
            }
        }
        else
        {
            if (ShopManager.instance.DebitPremiumBalance((decimal)CarsData.instance.cars[GaragePane.instance.activeCarNr].decalPrice[selectedDecalIndex]))
            {
                // Same handling as the soft-currency branch, using the newPurchase key.
                if (PlayerPrefs.GetInt("newPurchase", 0) != 0)
                {
                    SwrveEvents.instance.SendEvent("navigation.shop.premium.used" + PlayerPrefs.GetInt("newPurchase", 0), "usedToBuy", "decal");
                    PlayerPrefs.SetInt("newPurchase", 0);
                }
                FinishBuyDecal();
                SwrveEvents.instance.SendItemVirtual("Decal(" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ")(" + DecalsData.instance.swrveId[selectedDecalIndex] + ")", "premium", CarsData.instance.cars[GaragePane.instance.activeCarNr].decalPrice[selectedDecalIndex], 1);
            }
        }
    }

    public void FinishBuyDecal()
    {
        // Marks the decal as equipped and owned, and saves it unless the tutorial is running.
        SwrveEvents.instance.SendEvent("navigation.customize.car" + CarsData.instance.cars[GaragePane.instance.activeCarNr].swrveId + ".decal.bought", "decalID", "id_" + DecalsData.instance.swrveId[selectedDecalIndex]);

        carsInfo[GaragePane.instance.activeCarNr].decal = selectedDecalIndex;
        carsInfo[GaragePane.instance.activeCarNr].decals[selectedDecalIndex] = true;

        if (!GarageTutorial.instance.isCustomizeTutorial)
            carsInfo[GaragePane.instance.activeCarNr].Save();

        // Refreshes the upper belt after the purchase.
        UpperBelt.instance.UpdateBelt();

        // Redraws the screen. Because the equipped decal now equals selectedDecalIndex, the
        // selected button shows.
        SelectDecal();
    }

    public void EquipDecal()
    {
        if (!GarageTutorial.instance.isCustomizeTutorial)
        {
            // -1 has no ownership flag, so only a real decal is marked as owned.
            carsInfo[GaragePane.instance.activeCarNr].decal = selectedDecalIndex;
            if (selectedDecalIndex >= 0)
            {
                carsInfo[GaragePane.instance.activeCarNr].decals[selectedDecalIndex] = true;
            }

            if (!GarageTutorial.instance.isCustomizeTutorial)
                carsInfo[GaragePane.instance.activeCarNr].Save();

            SelectDecal();

        }
    }
    #endregion
    #region OTHER
    // Service methods
    public void SelectDecal(int decalIndex)
    {
        // Special cars ignore this call and keep their current decal.
        if (selectedCar.special)
            return;

        selectedDecalIndex = decalIndex;

        carsInfo[GaragePane.instance.activeCarNr].decal = selectedDecalIndex;
        if (!GarageTutorial.instance.isCustomizeTutorial)
            carsInfo[GaragePane.instance.activeCarNr].Save();

        // Sets the material directly, without updating the arrows, pagination or buttons. It
        // expects both selectedColorIndex and decalIndex to be valid array indexes, because
        // neither -1 case is handled here.
        selectedCar.carRenderer.material.SetColor("_Color", CarsData.instance.colors[selectedColorIndex]);
		selectedCar.carRenderer.material.SetColor("_SpecColor", CarsData.instance.specularColors[selectedColorIndex]);
		selectedCar.carRenderer.material.SetTexture("_Decal", CarsData.instance.decals[selectedDecalIndex]);
    }

    public void RefreshCarInfo()
    {
        // The array is one shorter than the car list. For example, with 6 cars only cars 0 to 4
        // get loaded entries.
        carsInfo = new CarInfo[CarsData.instance.cars.Length - 1];

        for (int i = 0; i < carsInfo.Length; i++)
        {
            carsInfo[i] = CarInfo.Load(CarsData.instance.cars[i]);
        }
    }

    public void SaveCarInfo()
    {
        // Saves only the entry for GaragePane's active car, with no tutorial check.
        carsInfo[GaragePane.instance.activeCarNr].Save();
    }
	#endregion
}

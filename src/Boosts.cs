/*
 * Runs the pre-race boost pane. Start pauses the game and fills the price labels. In tutorial mode
 * it then waits for the loader and goes straight to Race without waiting for a choice. Each
 * boost-select method first calls Random, which refreshes the labels from DailyRewardData and the
 * current stage's prices and checks the count of boosts already picked. Each then hides that
 * boost's buy objects, shows its check mark and adds one to activeBoosts. InfoButton switches the
 * icons between a dimmed view with descriptions and the normal view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Boosts : MonoBehaviour {
	
	// The static instance property to facilitate access from all other objects and scripts
	public static Boosts instance;
	
	//basement
	public GameObject[] coinMagnetBuy;
	public GameObject[] cashMultiplierBuy;
	public GameObject[] turboBuy;
	public GameObject[] fasterNitroRefillBuy;
	public GameObject[] randomBuy;
	
	//chosen
	public GameObject coinMagnetCheck;
	public GameObject cashMultiplierCheck;
	public GameObject turboCheck;
	public GameObject fasterNitroRefillCheck;
	public GameObject randomCheck;
	
	//prices or FREE!
	public TextMesh coinMagnetPrice;
	public TextMesh cashMultiplierPrice;
	public TextMesh turboPrice;
	public TextMesh fasterNitroRefillPrice;
	public TextMesh randomPrice;

    /// <summary>
    /// icons and descriptions are read with the same index in InfoButton, so descriptions needs at
    /// least as many entries as icons.
    /// </summary>
    public SpriteRenderer[] icons;
    public GameObject[] descriptions;
	
	/// <summary>
	/// Counts boost selections made through the four select methods; Random reads it before the
	/// current selection is added.
	/// </summary>
	public int activeBoosts;
	public bool locked;
	
	public Boost_Pane_Animations animations;
	
	/// <summary>
	/// Indexed 0 coin magnet, 1 cash multiplier, 2 turbo, 3 faster nitro refill; an icon is shown
	/// only while that boost has to be paid for.
	/// </summary>
	public GameObject[] cashIcon;
	public TextMesh cashMultiDescription;
	
	/// <summary>
	/// Current InfoButton state: true while descriptions are shown and icons are dimmed.
	/// </summary>
	private bool info;
	/// <summary>
	/// These four counts are copied from DailyRewardData on every UpdateFreeBoosts call, so they
	/// reflect the latest free uses.
	/// </summary>
	private int coinMagnetCount;
	private int cashMultiplierCount;
	private int turboCount;
	private int fasterNitroRefillCount;
	
	/// <summary>
	/// GameController, DailyRewardData, BoostsData and TracksData instances must already exist,
	/// because Start reaches all of them through UpdateFreeBoosts.
	/// </summary>
	void Start () {
		instance=this;
		GameController.instance.isPaused=true;
		UpdateFreeBoosts();
		
		if(Global.tutorial){
			StartCoroutine("WaitForLoader");
		}
	}

    /// <summary>
    /// Polls once per frame until Global.loaderDone is set, then calls Race by name with no delay.
    /// </summary>
    IEnumerator WaitForLoader() {

        while (!Global.loaderDone) {

            yield return null;
        }

        Invoke("Race", 0f);
    }
		
	// Clean up when destroyed
	void OnDestroy () {
		// Clearing the static reference keeps other scripts from reaching a destroyed pane through
		// Boosts.instance.
		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}
	
	/// <summary>
	/// Rebuilds every price label. A boost with free uses shows "Free !", otherwise its price comes
	/// from the stage entry chosen by Global.currentMode. The random boost never has a free count
	/// and always shows its stage price.
	/// </summary>
	public void UpdateFreeBoosts(){

        coinMagnetCount = DailyRewardData.instance.coinMagnetCount;

        cashMultiplierCount = DailyRewardData.instance.cashMultiplierCount;

        turboCount = DailyRewardData.instance.turboCount;

        fasterNitroRefillCount = DailyRewardData.instance.fasterNitroRefillCount;

        // With a multiplier value of 2, this reads "+100% cash in this race!".
        cashMultiDescription.text = "+" + ((BoostsData.instance.cashMultiplierValue - 1) * 100).ToString() + "% cash in this race!";

        //coinMagnet
        if (coinMagnetCount > 0) {

            // With free uses the cash icon hides; the count is appended only above one, so 3 gives
            // "Free ! (3)" and 1 gives "Free !".
            cashIcon[0].SetActive(false);

            if (coinMagnetCount > 1) {
                coinMagnetPrice.text = "Free ! (" + coinMagnetCount + ")";
            } else {
                coinMagnetPrice.text = "Free !";
            }

        } else {
            cashIcon[0].SetActive(true);
            // Global.currentMode starts at -1, so it must hold a valid stage index before this
            // runs.
            coinMagnetPrice.text = TracksData.instance.stage[ Convert.ToInt32(Global.currentMode)].coinMagnetPrice.ToString();
        }

        //cashMultiplier
        if (cashMultiplierCount > 0) {

            cashIcon[1].SetActive(false);

            if (cashMultiplierCount > 1) {
                cashMultiplierPrice.text = "Free ! (" + cashMultiplierCount + ")";
            } else {
                cashMultiplierPrice.text = "Free !";
            }

        } else {
            cashIcon[1].SetActive(true);
            cashMultiplierPrice.text = TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].cashMultiplierPrice.ToString();
        }

        //bigTurbo
        if (turboCount > 0) {

            cashIcon[2].SetActive(false);

            if (turboCount > 1)
            {
                turboPrice.text = "Free ! (" + turboCount + ")";
            }
            else {
                turboPrice.text = "Free !";
            }

        } else {
            cashIcon[2].SetActive(true);
            turboPrice.text = TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].turboPrice.ToString();
        }

        //fasterNitroRefill
        if (fasterNitroRefillCount > 0) {

            cashIcon[3].SetActive(false);

            if (fasterNitroRefillCount > 1)
            {
                fasterNitroRefillPrice.text = "Free ! (" + fasterNitroRefillCount + ")";
            }
            else {
                fasterNitroRefillPrice.text = "Free !";
            }

        } else {
            cashIcon[3].SetActive(true);
            fasterNitroRefillPrice.text = "     " + TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].fasterNitroRefillPrice.ToString();
        }


        //random
        randomPrice.text = TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].randomBoostPrice.ToString();

	}
	
	/// <summary>
	/// Random runs before the increment, so its activeBoosts check sees the count of earlier picks
	/// only.
	/// </summary>
	public void CoinMagnet(){
		Random();
		for(int i=0;i<coinMagnetBuy.Length;i++){
			coinMagnetBuy[i].SetActive(false);
		}
		coinMagnetCheck.SetActive(true);
		activeBoosts+=1;
	}
	
	/// <summary>
	/// Same sequence as CoinMagnet, applied to the cash multiplier buy objects and check mark.
	/// </summary>
	public void DoubleCombo(){
		Random();
		for(int i=0;i<cashMultiplierBuy.Length;i++){
			cashMultiplierBuy[i].SetActive(false);
		}
		cashMultiplierCheck.SetActive(true);
		activeBoosts+=1;
	}
	
	/// <summary>
	/// Same sequence as CoinMagnet, applied to the turbo buy objects and check mark.
	/// </summary>
	public void LessTraffic(){
		Random();
		for(int i=0;i<turboBuy.Length;i++){
			turboBuy[i].SetActive(false);
		}
		turboCheck.SetActive(true);
		activeBoosts+=1;
	}
	
	/// <summary>
	/// Same sequence as CoinMagnet, applied to the faster nitro refill buy objects and check mark.
	/// </summary>
	public void EasyCombo(){
		Random();
		for(int i=0;i<fasterNitroRefillBuy.Length;i++){
			fasterNitroRefillBuy[i].SetActive(false);
		}
		fasterNitroRefillCheck.SetActive(true);
		activeBoosts+=1;
	}
	
	/// <summary>
	/// Marks the random boost as taken once two boosts were already picked. Because callers
	/// increment afterwards, picks see counts 0, 1, 2, so the third pick triggers it.
	/// </summary>
	public void Random(){
		
		UpdateFreeBoosts();
		
		if(activeBoosts>=2){
			for(int i=0;i<randomBuy.Length;i++){
				randomBuy[i].SetActive(false);
			}
			randomCheck.SetActive(true);
		}
	}
	
	/// <summary>
	/// Reached through Invoke by its string name, so renaming it breaks WaitForLoader. In tutorial
	/// mode it only hides the pane and does not start the race.
	/// </summary>
	void Race () {
		if(!Global.tutorial){
		GameController.instance.FirstStart();
		GameInterface.instance.SetBoosts();
		GameInterface.instance.EnableInterface();
		}
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Alpha 0.2 dims each icon while its description is shown; the second press restores full
	/// alpha and hides the descriptions.
	/// </summary>
	public void InfoButton (){
        if (!info) {
            for (int i = 0; i < icons.Length; i++) {
                icons[i].color = new Color(1f, 1f, 1f, 0.2f);
                descriptions[i].SetActive(true);
            }
            info = true;
        } else {
            for (int i = 0; i < icons.Length; i++) {
                icons[i].color = new Color(1f, 1f, 1f, 1f);
                descriptions[i].SetActive(false);
            }
            info = false;
        }
    }
    
}

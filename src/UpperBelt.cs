/*
 * Drives the top menu bar. Once the global loader finishes, UpdateBelt fills money, premium,
 * player level, stars, the level-progress bar and the active car's tier and name from shared game
 * state. Every frame the progress bar's texture is rescaled and scrolled. A coroutine sweeps a
 * shop-button shader value from 0 to -1, waits one second and starts again. The static instance
 * lets other code reach the bar, for example to refresh it or swap the back and options buttons.
 */
using UnityEngine;
using System.Collections;

public class UpperBelt : MonoBehaviour
{
	public static UpperBelt instance;
	public GameObject backBtn;
	public GameObject optionsBtn;
	public SpriteRenderer tierSprite;
	public TextMesh tierShort;
	public TextMesh tierText;
	public TextMesh carsName;
	public GameObject levelBar;
	public TextMesh levelNr;
	public TextMesh allStars;
	public TextMesh money;
	public TextMesh premium;
	public GameObject shopButton;
	public Renderer ScaleProgressPattern;
	float patternOffset;
	
	// Use this for initialization
	void Start ()
	{
		// The instance is set in Start, so other scripts can reach it only after this object has
		// started.
		instance = this;
		
		StartCoroutine("ShopButtonShine");
		
		StartCoroutine("WaitForLoader");
	}
	
	void OnDestroy()
	{
		instance = null;
		
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}
	
	IEnumerator WaitForLoader()
	{
		while(!Global.loaderDone)
		{
			yield return null;
		}
		// The short delay lets other objects finish reacting to the loader before the bar reads
		// shared values.
		Invoke("UpdateBelt",0.1f);
	}
	
	public void SetBackBtn()
	{
		backBtn.SetActive(true);
		optionsBtn.SetActive(false);
	}
	
	public void SetOptionsBtn()
	{
		backBtn.SetActive(false);
		optionsBtn.SetActive(true);
	}
	
	void Update()
	{
		// Texture repeats grow with the bar's width, up to 7 at full scale, so the pattern keeps
		// its proportions instead of stretching.
		ScaleProgressPattern.material.SetTextureScale("_MainTex",new Vector2(levelBar.transform.localScale.x * 7, 1f));
		
		patternOffset += 1f * Time.deltaTime;
		ScaleProgressPattern.material.SetTextureOffset("_MainTex", new Vector2(patternOffset * -1, 1f));
	}
	
	IEnumerator ShopButtonShine()
	{
		yield return null;
		float shineShopButtonProgress = 0;
		while(shineShopButtonProgress > -1)
		{
			yield return null;
			// At -0.5 per second, one sweep from 0 to -1 takes about two seconds.
			shineShopButtonProgress += Time.deltaTime * -0.5f;
			shopButton.renderer.material.SetFloat("_Progress",shineShopButtonProgress);
		}
		
		yield return new WaitForSeconds(1);
		// Restarting by name keeps the shine looping for as long as the object is alive.
		StartCoroutine ("ShopButtonShine");
	}
	
	public void UpdateBelt()
	{
		//Money
		money.text = Global.NumbersDivider(System.Convert.ToInt32(ShopManager.instance.GetMoney()));
		
		//Premium
		premium.text = Global.NumbersDivider(System.Convert.ToInt32(ShopManager.instance.GetPremium()));
		
		//Player Level
		levelNr.text = (Global.playerLevel + PrefsManager.prefsContainer.playerLevelDif).ToString();
		
		
		allStars.text = Global.starsCollected.ToString();
		
		// The bar's width is the share of experience earned between the current and the next level
		// threshold. With thresholds 100 and 300 and 200 experience, the width is 0.5. This needs
		// playerLevel to be at least 1 and levelLock to have an entry at playerLevel.
		levelBar.transform.localScale = new Vector3((Global.playerExp - PlayerLevelController.instance.levelLock[Global.playerLevel-1]) / System.Convert.ToSingle(PlayerLevelController.instance.levelLock[Global.playerLevel] - PlayerLevelController.instance.levelLock[Global.playerLevel-1]),1,1);
		
		//Car
		int carNr = PrefsManager.prefsContainer.activeCarNr;
		
		bool multipleTiers = false;
		// A car with more than one tier entry shows sprite 7 and a range built from its first two
		// entries. A single tier t uses sprite t-1 and a Roman numeral, so tier 3 uses sprite 2
		// and "III".
		if(CarsData.instance.cars[carNr].tier.Length > 1)
		{
			multipleTiers = true;
		}
		
		int tier = CarsData.instance.cars[carNr].tier[0];
		
		if(!multipleTiers)
		{
			tierSprite.sprite = SpritesContainer.instance.tier[tier - 1];
			tierText.text = "TIER " + tier;
			tierShort.text = Global.IntToRom(tier);
		}
		else
		{
			tierSprite.sprite = SpritesContainer.instance.tier[7];
			tierText.text = "TIERS " + tier + " - " + CarsData.instance.cars[carNr].tier[1];
			tierShort.text = string.Empty;
		}
		
		carsName.text=CarsData.instance.cars[carNr].garageName;
	}
}

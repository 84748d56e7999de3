/*
 * Plays the level-up popup and pays out its reward. OnEnable builds a column of level numbers from
 * the current level down to the last one and sums the premium coins for each level gained. It then
 * starts a scroll through the list, timed swish sounds and a delayed circle animation, which all
 * share moveSpeed so they end together. Update animates the shine and the spinning circles each
 * frame. Collect credits the reward, reports balances and goes back in the menu.
 */
using System.Collections;
using UnityEngine;

public class LevelUpPopup : MonoBehaviour
{
    public TextMesh levelList;
    public TextMesh rewardText;
    public Transform downBelt;
    public Transform levels;
    public Renderer levelShine;
    public GameObject winCircle;
    public GameObject selectCircle;
    public GameObject particleStar;
    private int reward;
    private int lastLvl;
    private int currentLvl;
    /// <summary>
    /// The shine runs from 1.5 down to 0 at shineSpeed per second and then restarts at 1.5, giving
    /// a 1.5 second loop.
    /// </summary>
    private float shineProgress = 1.5f;
    private float shineSpeed = 1f;
    private float moveSpeed = 0.3f;

    public void Collect()
    {
        SwrveEvents.instance.SendEvent("level_up.ok", "levelNr", this.currentLvl.ToString());
        ShopManager.instance.CreditPremiumBalance((decimal) this.reward);
        SwrveEvents.instance.SendCurrencyGiven("premium", this.reward);
        SwrveEvents.instance.SendCurrencyGiven("premium+Video", this.reward);
        UserProperties.instance.SendUserProperties("monetization_soft_balance", PrefsManager.prefsContainer.moneyBalance, false);
        UserProperties.instance.SendUserProperties("monetization_hard_balance", PrefsManager.prefsContainer.premiumBalance, false);
        // GaragePane may not exist outside the garage, hence the null check before refreshing its
        // affordability.
        if (GaragePane.instance != null)
        {
            GaragePane.instance.CanAffordNextCar();
        }
        MenuController2.instance.Back();
    }

    private void levelAnim()
    {
        iTween.ScaleTo(this.winCircle, iTween.Hash(new object[] { "time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f) }));
        iTween.ScaleTo(this.selectCircle, iTween.Hash(new object[] { "time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(0.6f, 0.6f, 0.6f) }));
        this.particleStar.particleSystem.emissionRate = 20f;
    }

    /// <summary>
    /// When a new star was earned or the mode is bonus, the map pins are refreshed as the popup
    /// closes.
    /// </summary>
    private void OnDisable()
    {
        if (Global.newStar || (Global.playModeType == Global.PlayModeType.bonus))
        {
            MainMap.instance.UpdatePins();
        }
    }

    private void OnEnable()
    {
        this.lastLvl = PlayerLevelController.instance.lastLvl;
        this.currentLvl = Global.playerLevel;
        this.levelList.text = string.Empty;
        this.reward = 0;
        SwrveEvents.instance.SendEvent("level_up.show", "levelNr", this.currentLvl.ToString());
        // Levels are listed top-down from currentLvl to lastLvl. Each level above lastLvl adds
        // premiumCoins[i - 1], so for lastLvl 3 and currentLvl 5 the reward is premiumCoins[4] +
        // premiumCoins[3]. The shown number is i plus playerLevelDif.
        for (int i = this.currentLvl; i >= this.lastLvl; i--)
        {
            if (i != this.currentLvl)
            {
                this.levelList.text = this.levelList.text + "\n";
            }
            if (i > this.lastLvl)
            {
                this.reward += PlayerLevelController.instance.premiumCoins[i - 1];
            }
            this.levelList.text += (i + PrefsManager.prefsContainer.playerLevelDif).ToString();
        }
        this.rewardText.text = this.reward.ToString();
        // Each gained level is 80 units of scroll taking moveSpeed seconds after a one-second
        // delay. For two levels the list scrolls 160 units in 0.6 s, and levelAnim and the belt
        // start at 1.6 s.
        iTween.MoveBy(this.levels.gameObject, iTween.Hash(new object[] { "y", -80f * (this.currentLvl - this.lastLvl), "delay", 1f, "time", this.moveSpeed * (this.currentLvl - this.lastLvl), "easetype", "linear" }));
        base.Invoke("levelAnim", 1f + (this.moveSpeed * (this.currentLvl - this.lastLvl)));
        iTween.MoveBy(this.downBelt.gameObject, iTween.Hash(new object[] { "y", -48f, "delay", 1f + (this.moveSpeed * (this.currentLvl - this.lastLvl)), "time", 0.3f, "easetype", "linear" }));
        base.StartCoroutine("PlayLevelUpSounds");
    }

    /// <summary>
    /// One swish per gained level at moveSpeed intervals after the same one-second delay, then the
    /// level-up and reward sounds when the scroll ends. For two levels the swishes play at 1.0 and
    /// 1.3 s and the final sounds at 1.6 s.
    /// </summary>
    private IEnumerator PlayLevelUpSounds()
    {
        int levelsLeft = this.currentLvl - this.lastLvl;
        yield return new WaitForSeconds(1f);
        SoundManager.instance.PlayLevelUpSwishSound();
        for (levelsLeft--; levelsLeft > 0; levelsLeft--)
        {
            yield return new WaitForSeconds(this.moveSpeed);
            SoundManager.instance.PlayLevelUpSwishSound();
        }
        yield return new WaitForSeconds(this.moveSpeed);
        SoundManager.instance.PlayLevelUpSound();
        SoundManager.instance.PlayLevelUpRewardSound();
    }

    private void Start()
    {
        this.downBelt.localPosition = new Vector3(11f, -40f, 0f);
    }

    private void Update()
    {
        if (InstantVideo.instance.canShow)
        {
            InstantVideo.CanShowPromo(false);
        }
        if (this.shineProgress > 0f)
        {
            this.shineProgress -= this.shineSpeed * Time.deltaTime;
        }
        else
        {
            this.shineProgress = 1.5f;
        }
        this.levelShine.material.SetFloat("_Progress", this.shineProgress);
        this.selectCircle.transform.Rotate(0f, 0f, 30f * Time.deltaTime);
        this.winCircle.transform.Rotate(0f, 0f, -45f * Time.deltaTime);
    }
}

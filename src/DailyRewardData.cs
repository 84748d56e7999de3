/*
 * Loads the daily reward table and keeps the player's counts of free upgrades and boost items.
 * Start sets the static instance, keeps the object across scene loads and copies the stored counts
 * from PrefsManager.prefsContainer through UpdateRewards. It then starts the same wait-then-load
 * coroutine: poll SwrveController.IsReady until ready or until Global.contentWaitTime passes, then
 * call LoadData. LoadData prefers a file in the persistent data folder over the bundled asset and
 * builds one DailyReward per data row, letting CheckBags relabel repeated coin and premium slots.
 * Each Increase and Decrease method changes one count, writes it back to prefsContainer and saves.
 */
using UnityEngine;
using System.Collections;

public class DailyRewardData : MonoBehaviour {
    /// <summary>
    /// coinsBag and premiumBag never come from GetRewardType; only CheckBags sets them, on slots
    /// that were read as coins or premium.
    /// </summary>
    public enum RewardType {coins, premium, freeUpgrade, coinMagnet, turbo, fasterNitroRefill, cashMultiplier, coinsBag, premiumBag};
    [System.Serializable]
    public class DailyReward
    {
        public int day;
        /// <summary>
        /// Six slots per day, one per type, value and chance triple in a row; slot j lines up
        /// across all three arrays.
        /// </summary>
        public RewardType[] rewardType = new RewardType[6];
        public int[] rewardValue = new int[6];
        public int[] rewardChance = new int[6];
        public int SpinPrice2;
        public int SpinPrice3;
    }

    public static DailyRewardData instance;

    public DailyReward[] daily;

    /// <summary>
    /// These counts mirror PrefsManager.prefsContainer: UpdateRewards copies them in, and each
    /// Increase or Decrease writes its count back.
    /// </summary>
    public int freeUpgradeCount;

    public int coinMagnetCount;
    public int turboCount;
    public int fasterNitroRefillCount;
    public int cashMultiplierCount;

    bool initialized;

    // Use this for initialization
    void Start () {
        instance = this;
        DontDestroyOnLoad(gameObject);
        // Called before loading starts, so the counts are ready while the table is still pending.
        // It requires PrefsManager.prefsContainer to exist already.
        UpdateRewards();
        TryLoadData();
    }

    void TryLoadData()
    {
        StartCoroutine("WaitForSwrve");
    }

    IEnumerator WaitForSwrve()
    {
        float startTime = Time.time;
        while (!SwrveController.IsReady() && Time.time - startTime < Global.contentWaitTime)
        {
            yield return new WaitForSeconds(0.01f);
        }
        yield return 0;
        LoadData();
    }

    void LoadData()
    {
        if (initialized) return;

        var path = Application.persistentDataPath + "/DAILY_REWARD.txt";
        string[] rows;
        if (System.IO.File.Exists(path))
        {
            var data = System.IO.File.ReadAllText(path);
            rows = data.TrimEnd('\r', '\n').Split('\n');
        }
        else
        {
            path = "text/DAILY_REWARD";
            TextAsset data = (TextAsset)Resources.Load(path);
            rows = data.text.TrimEnd('\r', '\n').Split('\n');
        }

        // Row 0 is a header, so N rows give N - 1 days; trailing line breaks were trimmed before
        // the split.
        daily = new DailyReward[rows.Length - 1];
        for (int i = 1; i < rows.Length; i++)
        {
            daily[i - 1] = new DailyReward();
            string[] columns = rows[i].Split('\t');
            daily[i - 1].day = System.Convert.ToInt32(columns[0]);
            // Slot j reads columns 3j + 1, 3j + 2 and 3j + 3: slot 0 uses columns 1 to 3 and slot
            // 5 uses 16 to 18.
            for (int j = 0; j < 6; j++)
            {
                daily[i - 1].rewardType[j] = GetRewardType(columns[j*3 + 1]);
                daily[i - 1].rewardValue[j] = System.Convert.ToInt32(columns[j*3 + 2]);
                daily[i - 1].rewardChance[j] = System.Convert.ToInt32(columns[j*3 + 3]);
            }
            // Spin prices follow the six triples in columns 19 and 20, so a row needs at least 21
            // cells.
            daily[i - 1].SpinPrice2 = System.Convert.ToInt32(columns[19]);
            daily[i - 1].SpinPrice3 = System.Convert.ToInt32(columns[20]);

            // Check if there are bags to add
            CheckBags(i - 1);
        }
    }

    /// <summary>
    /// Labels must match exactly, including case and spaces. An unknown label falls back to coins,
    /// which CheckBags may then turn into coinsBag.
    /// </summary>
    public RewardType GetRewardType(string rewardString)
    {
        RewardType rewardType = RewardType.coins;
        switch (rewardString)
        {
            case "Premium":
                rewardType = RewardType.premium;
                break;
            case "Coins":
                rewardType = RewardType.coins;
                break;
            case "Free Upgrade":
                rewardType = RewardType.freeUpgrade;
                break;
            case "Coin Magnet":
                rewardType = RewardType.coinMagnet;
                break;
            case "Turbo":
                rewardType = RewardType.turbo;
                break;
            case "Faster Nitro Refill":
                rewardType = RewardType.fasterNitroRefill;
                break;
            case "Cash Multiplier":
                rewardType = RewardType.cashMultiplier;
                break;
        }
        return rewardType;
    }

    /// <summary>
    /// Within one day, the first coins slot is the reference, and each later coins slot is compared
    /// with it: the larger becomes coinsBag, and on a tie the reference does. Example: 100 at slot
    /// 0 and 500 at slot 2 make slot 2 coinsBag, while 500 then 100 makes slot 0 coinsBag. With
    /// 100, 500 and 300, both later slots beat 100, so two slots become bags and slot 0 stays
    /// coins.
    /// </summary>
    public void CheckBags(int dailyNum)
    {
        int firstSlotIndex = -1;
        for (int i = 0; i < 6; i++)
        {
            if (daily[dailyNum].rewardType[i] == RewardType.coins)
            {
                if (firstSlotIndex >= 0)
                {
                    if (daily[dailyNum].rewardValue[i] > daily[dailyNum].rewardValue[firstSlotIndex])
                        daily[dailyNum].rewardType[i] = RewardType.coinsBag;
                    else
                        daily[dailyNum].rewardType[firstSlotIndex] = RewardType.coinsBag;
                }
                else
                    firstSlotIndex = i;
            }
        }

        // Reset so the premium pass finds its own reference slot; it follows the same rule with
        // premiumBag.
        firstSlotIndex = -1;
        for (int i = 0; i < 6; i++)
        {
            if (daily[dailyNum].rewardType[i] == RewardType.premium)
            {
                if (firstSlotIndex >= 0)
                {
                    if (daily[dailyNum].rewardValue[i] > daily[dailyNum].rewardValue[firstSlotIndex])
                        daily[dailyNum].rewardType[i] = RewardType.premiumBag;
                    else
                        daily[dailyNum].rewardType[firstSlotIndex] = RewardType.premiumBag;
                }
                else
                    firstSlotIndex = i;
            }
        }
    }

    /// <summary>
    /// Overwrites the in-memory counts with the stored ones.
    /// </summary>
    public void UpdateRewards()
    {
        freeUpgradeCount = PrefsManager.prefsContainer.freeUpgradeCount;

        coinMagnetCount = PrefsManager.prefsContainer.coinMagnetCount;
        turboCount = PrefsManager.prefsContainer.turboCount;
        fasterNitroRefillCount = PrefsManager.prefsContainer.fasterNitroRefillCount;
        cashMultiplierCount = PrefsManager.prefsContainer.cashMultiplierCount;
    }

    /// <summary>
    /// Every change is saved at once through SavePrefs rather than batched.
    /// </summary>
    public void IncreaseFreeUpgrade()
    {
        freeUpgradeCount++;
        PrefsManager.prefsContainer.freeUpgradeCount = freeUpgradeCount;
        PrefsManager.instance.SavePrefs();
    }
    public void DecreaseFreeUpgrade()
    {
        // There is no lower bound: calling this at 0 stores -1. The other Decrease methods behave
        // the same way.
        freeUpgradeCount--;
        PrefsManager.prefsContainer.freeUpgradeCount = freeUpgradeCount;
        PrefsManager.instance.SavePrefs();
    }

    public void IncreaseCoinMagnet()
    {
        coinMagnetCount++;
        PrefsManager.prefsContainer.coinMagnetCount = coinMagnetCount;
        PrefsManager.instance.SavePrefs();
    }
    public void DecreaseCoinMagnet()
    {
        coinMagnetCount--;
        PrefsManager.prefsContainer.coinMagnetCount = coinMagnetCount;
        PrefsManager.instance.SavePrefs();
    }

    public void IncreaseTurbo()
    {
        turboCount++;
        PrefsManager.prefsContainer.turboCount = turboCount;
        PrefsManager.instance.SavePrefs();
    }
    public void DecreaseTurbo()
    {
        turboCount--;
        PrefsManager.prefsContainer.turboCount = turboCount;
        PrefsManager.instance.SavePrefs();
    }

    public void IncreaseFasterNitroRefill()
    {
        fasterNitroRefillCount++;
        PrefsManager.prefsContainer.fasterNitroRefillCount = fasterNitroRefillCount;
        PrefsManager.instance.SavePrefs();
    }
    public void DecreaseFasterNitroRefill()
    {
        fasterNitroRefillCount--;
        PrefsManager.prefsContainer.fasterNitroRefillCount = fasterNitroRefillCount;
        PrefsManager.instance.SavePrefs();
    }

    public void IncreaseCashMultiplier()
    {
        cashMultiplierCount++;
        PrefsManager.prefsContainer.cashMultiplierCount = cashMultiplierCount;
        PrefsManager.instance.SavePrefs();
    }
    public void DecreaseCashMultiplier()
    {
        cashMultiplierCount--;
        PrefsManager.prefsContainer.cashMultiplierCount = cashMultiplierCount;
        PrefsManager.instance.SavePrefs();
    }
}

using UnityEngine;
using System.Collections;

/// <summary>
/// Achievement progress. Names, targets and prizes come from AchievementsData (ACHIEVEMENTS);
/// progress and claims are saved in PrefsContainer.achievementValue / achievementClaimed under the
/// same index. Each kind of achievement is a run of rows in the table, every row of a run fed by
/// the same call:
///   0-5 cash earned in total (AddCash)          6-11 stars picked up in total (AddCoins)
///  12-17 combo in one race (AddCombo)          18-23 distance in total (AddDistance)
///  24-29 nitro without a break (NitroTime)     30-35 race time without braking (NoBrakesTime)
///  36-41 near miss speed (SetNearMiss)         42-47 score in one race (SetScore)
///  48-52 stars on the map (SetAllStars)        53-59 stars in tier 1..7 (SetTierStars)
///  60-65 tier 2..7 unlocked (UnlockTier)
/// A value never goes past its target. The race's frequent calls only update the values; the
/// result screen saves them through ReportLateAchievs.
/// </summary>
public class AchievementsManager : MonoBehaviour {

	public static AchievementsManager instance;

	// Runs of the table: first row and row count of each kind
	private const int CASH = 0, CASH_COUNT = 6;
	private const int COINS = 6, COINS_COUNT = 6;
	private const int COMBO = 12, COMBO_COUNT = 6;
	private const int DISTANCE = 18, DISTANCE_COUNT = 6;
	private const int NITRO = 24, NITRO_COUNT = 6;
	private const int NO_BRAKES = 30, NO_BRAKES_COUNT = 6;
	private const int NEAR_MISS = 36, NEAR_MISS_COUNT = 6;
	private const int SCORE = 42, SCORE_COUNT = 6;
	private const int ALL_STARS = 48, ALL_STARS_COUNT = 5;
	private const int TIER_STARS = 53;		// + tier - 1, tiers 1..7
	private const int UNLOCK_TIER = 60;		// + tier - 2, tiers 2..7

	// Set once the table and the saved progress are in
	public bool achievLoaded = false;
	// An achievement has reached its target and waits to be claimed
	public bool newAchiev = false;

	public bool[] achievementClaimed;
	public int[] achievementMax;
	public int[] achievementValue;

	void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	void Start() {
		StartCoroutine("WaitForData");
	}

	/// <summary>
	/// Waits for the saved prefs and for AchievementsData to have read its table.
	/// </summary>
	IEnumerator WaitForData() {
		while (!Global.prefsLoaded || !TableLoaded()) {
			yield return null;
		}
		LoadAchievements();
	}

	private bool TableLoaded() {
		AchievementsData data = AchievementsData.instance;
		return data != null && data.maxValue != null && data.maxValue.Length > 0;
	}

	/// <summary>
	/// Uses the table's targets and the saved values as they are (so progress goes into the prefs
	/// as it is made) and reads the claims from the saved flags.
	/// </summary>
	private void LoadAchievements() {
		PrefsContainer prefs = PrefsManager.prefsContainer;

		achievementMax = AchievementsData.instance.maxValue;
		achievementValue = prefs.achievementValue;
		achievementClaimed = new bool[achievementMax.Length];

		newAchiev = false;
		for (int i = 0; i < achievementMax.Length; i++) {
			achievementClaimed[i] = prefs.achievementClaimed[i] != 0;
			if (Reached(i) && !achievementClaimed[i]) {
				newAchiev = true;
			}
		}

		achievLoaded = true;
	}

	private bool Reached(int id) {
		return achievementValue[id] >= achievementMax[id];
	}

	/// <summary>
	/// Moves the rows first..first+count-1 to value (or adds it), capped at each row's target.
	/// Returns true when anything changed. A row reaching its target marks newAchiev.
	/// </summary>
	private bool Progress(int first, int count, int value, bool add) {
		if (!achievLoaded) {
			return false;
		}
		bool changed = false;
		for (int id = first; id < first + count; id++) {
			if (Reached(id)) {
				continue;
			}
			long next = add ? (long)achievementValue[id] + value : value;
			if (next > achievementMax[id]) {
				next = achievementMax[id];
			}
			if (next <= achievementValue[id]) {
				continue;
			}
			achievementValue[id] = (int)next;
			changed = true;
			if (Reached(id) && !achievementClaimed[id]) {
				newAchiev = true;
			}
		}
		return changed;
	}

	private void Save(bool changed) {
		if (changed) {
			PrefsManager.instance.SavePrefs();
		}
	}

	// Totals, added once a race

	public void AddCash(int v) {
		Save(Progress(CASH, CASH_COUNT, v, true));
	}

	public void AddCoins(int v) {
		Save(Progress(COINS, COINS_COUNT, v, true));
	}

	public void AddDistance(int v) {
		Save(Progress(DISTANCE, DISTANCE_COUNT, v, true));
	}

	// Bests of one race; called many times during the race, saved by ReportLateAchievs

	public void AddCombo(int v) {
		Progress(COMBO, COMBO_COUNT, v, false);
	}

	public void NitroTime(int seconds) {
		Progress(NITRO, NITRO_COUNT, seconds, false);
	}

	public void NoBrakesTime(int seconds) {
		Progress(NO_BRAKES, NO_BRAKES_COUNT, seconds, false);
	}

	public void SetNearMiss(int speed) {
		Progress(NEAR_MISS, NEAR_MISS_COUNT, speed, false);
	}

	public void SetScore(int score) {
		Save(Progress(SCORE, SCORE_COUNT, score, false));
	}

	/// <summary>
	/// At the start of a race the one-race achievements not reached yet start again from 0, so
	/// their bars show this race's progress.
	/// </summary>
	public void ResetOneGameAchievs() {
		if (!achievLoaded) {
			return;
		}
		ResetRun(COMBO, COMBO_COUNT);
		ResetRun(NITRO, NITRO_COUNT);
		ResetRun(NO_BRAKES, NO_BRAKES_COUNT);
		ResetRun(NEAR_MISS, NEAR_MISS_COUNT);
		ResetRun(SCORE, SCORE_COUNT);
	}

	private void ResetRun(int first, int count) {
		for (int id = first; id < first + count; id++) {
			if (!Reached(id)) {
				achievementValue[id] = 0;
			}
		}
	}

	// Map progress

	public void SetAllStars(int stars) {
		Save(Progress(ALL_STARS, ALL_STARS_COUNT, stars, false));
	}

	/// <summary>
	/// tier is 1-based.
	/// </summary>
	public void SetTierStars(int tier, int stars) {
		Save(Progress(TIER_STARS + tier - 1, 1, stars, false));
	}

	/// <summary>
	/// tier is 1-based, 2..7; tier 1 is open from the start.
	/// </summary>
	public void UnlockTier(int tier) {
		Save(Progress(UNLOCK_TIER + tier - 2, 1, 1, false));
	}

	// Play Games

	/// <summary>
	/// Leaderboards 0 score, 1 total score, 2 best combo, 3 near misses, 4 total near misses,
	/// 5 distance, 6 total distance. The best score of each board is kept in
	/// PrefsContainer.leaderboard; the Play Games plugin here offers sign-in and the leaderboard
	/// screen only, so there is no score to send.
	/// </summary>
	public void ReportScore(int board, int score) {
		PrefsContainer prefs = PrefsManager.prefsContainer;
		if (score > prefs.leaderboard[board]) {
			prefs.leaderboard[board] = score;
		}
	}

	/// <summary>
	/// Called on the result screen: saves the race's achievement progress.
	/// </summary>
	public void ReportLateAchievs() {
		PrefsManager.instance.SavePrefs();
	}
}

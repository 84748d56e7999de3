using UnityEngine;
using System;

/// <summary>
/// The rival of a boss race. The boss scores in the stage's first goal (distance, combo, near
/// misses or points, whatever ConditionsChecker counts in currentValue[0]) and ends its run on
/// bossEndValue, the stage's score to beat. It runs for as long as the player's full tank lasts,
/// on the player's own driving clock (GameController.totalTime, which stops while the game is
/// paused or over), gaining evenly from its start value to bossEndValue. The component sits in
/// every race scene and only works in a boss race; in any other race instance stays null.
/// </summary>
public class BossRace : MonoBehaviour {

	public static BossRace instance;

	/// <summary>
	/// The standings panel of the race HUD, refreshed every frame while it is shown.
	/// </summary>
	public BossRaceInteface raceInterface;

	[NonSerialized]
	public int bossEndValue;
	[NonSerialized]
	public float currentBossValue;
	/// <summary>
	/// The player is strictly ahead; on equal values the boss leads.
	/// </summary>
	[NonSerialized]
	public bool playerFirst;
	[NonSerialized]
	public bool positionsDraw;

	private float startValue;
	private float runTime;
	private bool racing;

	void Awake () {
		raceInterface.gameObject.SetActive(Global.isBoss);
		if (!Global.isBoss) {
			enabled = false;
			return;
		}
		instance = this;
		bossEndValue = Global.scoreToBeat;
	}

	void OnDestroy () {
		if (instance == this) {
			instance = null;
		}
	}

	/// <summary>
	/// Called when the player's car is set up. A car's head start counts toward a distance goal, so
	/// the boss starts level with the player there; every other goal starts at 0.
	/// </summary>
	public void UpdateStartValue () {
		startValue = 0f;
		if (TracksData.instance.stage[(int)Global.currentMode].scoreToBeatReq[0] == TracksData.scoreReq.distance) {
			startValue = GameController.instance.distanceTravelled;
		}
		if (startValue > bossEndValue) {
			startValue = bossEndValue;
		}
		currentBossValue = startValue;
	}

	/// <summary>
	/// Called when the launch ends; from here the boss runs for one full tank of the player's car.
	/// </summary>
	public void StartRace () {
		currentBossValue = startValue;
		runTime = GameController.instance.startMaxTime;
		racing = true;
		UpdatePositions();
	}

	void Update () {
		if (!racing) {
			return;
		}
		float progress = Mathf.Clamp01(GameController.instance.totalTime / runTime);
		currentBossValue = startValue + (bossEndValue - startValue) * progress;
		UpdatePositions();
	}

	/// <summary>
	/// Compares the player's value with the boss's, both as whole numbers the way the panels show
	/// them.
	/// </summary>
	private void UpdatePositions () {
		int bossValue = Convert.ToInt32(currentBossValue);
		int playerValue = ConditionsChecker.instance.currentValue[0];
		positionsDraw = playerValue == bossValue;
		playerFirst = playerValue > bossValue;

		if (raceInterface.gameObject.activeInHierarchy) {
			raceInterface.Show();
		}
	}
}

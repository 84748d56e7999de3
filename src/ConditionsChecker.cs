/*
 * Holds up to three objectives for the current stage and tracks progress toward them during a run.
 * Start registers the static instance and reads requirements: one objective from TracksData for
 * boss stages, three from TracksData for normal stages, or one from DailyRaceData for bonus runs.
 * It builds their texts, pushes them to GameInterface, then starts a polling coroutine.
 * UpdateConditions turns GameController and OverTake counters into current values and calls
 * ShowStar once for each objective newly met. ConditionInterface reads the public arrays and also
 * calls UpdateConditions directly.
 */
using UnityEngine;
using System.Collections;

public class ConditionsChecker : MonoBehaviour 
{
	/// <summary>
	/// Set in Start and cleared in OnDestroy; readers must null-check it because it is unset until
	/// Start runs.
	/// </summary>
	public static ConditionsChecker instance;
	/// <summary>
	/// Guards a one-time adjustment of coin4Collected, shared by all three slots.
	/// </summary>
	private bool starsChecked;
	/// <summary>
	/// Each array has one entry per slot; boss and bonus runs use only slot 0.
	/// </summary>
	public bool[] star = new bool[3];
	public string[] conditionText = new string[3];
	public string[] conditionShortText = new string[3];
	public int[] currentValue = new int[3];
	public int[] valueReq = new int[3];
	/// <summary>
	/// req serves normal and boss stages, and dailyReq serves bonus runs; UpdateConditions picks
	/// the one matching the mode.
	/// </summary>
	private TracksData.scoreReq[] req = new TracksData.scoreReq[3];
	private DailyRaceData.scoreReq[] dailyReq = new DailyRaceData.scoreReq[3];
	/// <summary>
	/// Seconds between polls after the initial 2 s delay.
	/// </summary>
	private float checkInterval = 1;
	
	void Start()
	{
		instance = this;
		
		// Besides the objective texts, boss stages set the boss banner and objectives texts. The
		// letters, gears and logos cases leave those two texts unchanged.
		if(Global.isBoss)
		{
			req[0] = TracksData.instance.stage[(int)Global.currentMode].scoreToBeatReq[0];
			valueReq[0] = TracksData.instance.stage[(int)Global.currentMode].scoreToBeat[0];
			
			switch(req[0])
			{
			case TracksData.scoreReq.distance:
				conditionText[0] = "Drive for "+Global.NumbersDivider(valueReq[0])+" meters or more!";	
				conditionShortText[0] = "DISTANCE: ";
				GameInterface.instance.bossCondition.text = "Achieve as great <color=#ffa400ff>distance</color> as you can!";
				GameInterface.instance.bossObjectivesText.text = "Achieve as great distance as you can!";
				break;
			case TracksData.scoreReq.maxCombo:
				conditionText[0] = "Achieve "+Global.NumbersDivider(valueReq[0])+" combo or bigger!";	
				conditionShortText[0] = "MAX COMBO: ";
				GameInterface.instance.bossCondition.text = "Achieve the biggest <color=#ffa400ff>combo</color> you can!";
				GameInterface.instance.bossObjectivesText.text = "Achieve the biggest combo you can!";
				break;
			case TracksData.scoreReq.nearMiss:
				conditionText[0] = "Make "+Global.NumbersDivider(valueReq[0])+" near misses or more!";	
				conditionShortText[0] = "NEAR MISSES: ";
				GameInterface.instance.bossCondition.text = "Make as many <color=#ffa400ff>near misses</color> as you can!";
				GameInterface.instance.bossObjectivesText.text = "Make as many near misses as you can!";
				break;
			case TracksData.scoreReq.points:
				conditionText[0] = "Score "+Global.NumbersDivider(valueReq[0])+" points or more!";	
				conditionShortText[0] = "SCORE: ";
				GameInterface.instance.bossCondition.text = "Score as many <color=#ffa400ff>points</color> as you can!";
				GameInterface.instance.bossObjectivesText.text = "Score as many points as you can!";
				break;
			case TracksData.scoreReq.stars:
				conditionText[0] = "Form a "+Global.NumbersDivider(valueReq[0])+"-letter word!";	
				conditionShortText[0] = "LETTERS: ";
				break;
			case TracksData.scoreReq.gears:
				conditionText[0] = "Collect "+Global.NumbersDivider(valueReq[0])+" gears!";	
				conditionShortText[0] = "GEARS: ";
				break;
			case TracksData.scoreReq.tbulls:
				conditionText[0] = "Collect "+Global.NumbersDivider(valueReq[0])+" ObraTia logos!";	
				conditionShortText[0] = "LOGOS: ";
				break;
			}
		}
		else if(Global.playModeType != Global.PlayModeType.bonus)
		{
			for(int a = 0; a < 3; a++)
			{
				req[a] = TracksData.instance.stage[(int)Global.currentMode].scoreToBeatReq[a];
				valueReq[a] = TracksData.instance.stage[(int)Global.currentMode].scoreToBeat[a];
				
				// Saved progress is flattened at three entries per stage, e.g. mode 2, objective 1
				// gives index 7. A star counts as already earned when the best score reaches the
				// requirement or a nonzero star is saved. Such a star is lit from the start, and
				// because of the !star checks in UpdateConditions, ShowStar is never called for it
				// again.
				if(PrefsManager.prefsContainer.bestScore[(int)Global.currentMode*3+a] >= valueReq[a] || PrefsManager.prefsContainer.star[(int)Global.currentMode*3+a] != 0)
				{
					star[a] = true;
					GameInterface.instance.star[a].SetActive(true);
				}
				else
				{
					star[a] = false;
					GameInterface.instance.star[a].SetActive(false);
				}
				
				switch(req[a])
				{
				case TracksData.scoreReq.distance:
					conditionText[a] = "Drive for "+Global.NumbersDivider(valueReq[a])+" meters or more!";
					conditionShortText[a] = "DISTANCE: ";
					break;
				case TracksData.scoreReq.maxCombo:
					conditionText[a] = "Achieve "+Global.NumbersDivider(valueReq[a])+" combo or bigger!";
					conditionShortText[a] = "MAX COMBO: ";
					break;
				case TracksData.scoreReq.nearMiss:
					conditionText[a] = "Make "+Global.NumbersDivider(valueReq[a])+" near misses or more!";
					conditionShortText[a] = "NEAR MISSES: ";
					break;
				case TracksData.scoreReq.points:
					conditionText[a] = "Score "+Global.NumbersDivider(valueReq[a])+" points or more!";
					conditionShortText[a] = "SCORE: ";
					break;
				case TracksData.scoreReq.stars:
					conditionText[a] = "Form a "+Global.NumbersDivider(valueReq[a])+"-letter word!";
					conditionShortText[a] = "LETTERS: ";
					break;
				case TracksData.scoreReq.gears:
					conditionText[a] = "Collect "+Global.NumbersDivider(valueReq[a])+" gears!";
					conditionShortText[a] = "GEARS: ";
					break;
				case TracksData.scoreReq.tbulls:
					conditionText[a] = "Collect "+Global.NumbersDivider(valueReq[a])+" ObraTia logos!";
					conditionShortText[a] = "LOGOS: ";
					break;
				}
				
				GameInterface.instance.objectivesText[a].text = conditionText[a];
			}
		}
		else
		{
			// Bonus runs take a single objective from the daily race data.
			int a = 0;
			
			dailyReq[a] = DailyRaceData.instance.stage[(int)Global.currentMode].scoreToBeatReq;
			valueReq[a] = DailyRaceData.instance.stage[(int)Global.currentMode].scoreToBeat;
			
			// Hides the containers of star slots 1 and 2, and the star in slot 0 starts unlit
			// because bonus runs never preload earned stars.
			GameInterface.instance.star[1].transform.parent.gameObject.SetActive(false);
			GameInterface.instance.star[2].transform.parent.gameObject.SetActive(false);
			
			GameInterface.instance.star[0].SetActive(false);
			
			switch(dailyReq[a])
			{
			case DailyRaceData.scoreReq.distance:
				conditionText[a] = "Drive for "+Global.NumbersDivider(valueReq[a])+" meters or more!";
				conditionShortText[a] = "DISTANCE: ";
				break;
			case DailyRaceData.scoreReq.maxCombo:
				conditionText[a] = "Achieve "+Global.NumbersDivider(valueReq[a])+" combo or bigger!";
				conditionShortText[a] = "MAX COMBO: ";
				break;
			case DailyRaceData.scoreReq.nearMiss:
				conditionText[a] = "Make "+Global.NumbersDivider(valueReq[a])+" near misses or more!";
				conditionShortText[a] = "NEAR MISSES: ";
				break;
			case DailyRaceData.scoreReq.points:
				conditionText[a] = "Score "+Global.NumbersDivider(valueReq[a])+" points or more!";
				conditionShortText[a] = "SCORE: ";
				break;
			case DailyRaceData.scoreReq.stars:
				conditionText[a] = "Form a "+Global.NumbersDivider(valueReq[a])+"-letter word!";
				conditionShortText[a] = "LETTERS: ";
				break;
			}
			
			GameInterface.instance.objectivesText[a].text = conditionText[a];
			
			// Blanks the other two objective lines, so objectivesText needs at least three
			// entries.
			GameInterface.instance.objectivesText[a+1].text = string.Empty;
			GameInterface.instance.objectivesText[a+2].text = string.Empty;
		}
		
		// Starts the polling coroutine, which shares its name with the coroutine in
		// ConditionInterface but belongs to this class.
		StartCoroutine(CheckConditions());
	}
	
	void OnDestroy()
	{
		// Clears instance so ConditionInterface's null checks wait for a new checker.
		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
		
	}
	
	IEnumerator CheckConditions()
	{
		// The first check waits 2 s, then repeats every checkInterval seconds.
		yield return new WaitForSeconds(2);
		while(true)
		{
			yield return new WaitForSeconds(checkInterval);
			
			// Updates only while GameController and OverTake exist and the Boosts panel is hidden.
			// Boosts.instance is dereferenced without a null check, so it must exist.
			if(GameController.instance != null && !Boosts.instance.gameObject.activeSelf && OverTake.instance != null)
			{
				UpdateConditions();
			}
		}
	}
	
	public void UpdateConditions()
	{		
		// Branches in the order bonus, boss, normal, and each one needs OverTake to exist.
		if(Global.playModeType == Global.PlayModeType.bonus && OverTake.instance != null)
		{
			int a = 0;

			switch(dailyReq[a])
			{
			case DailyRaceData.scoreReq.distance:
				currentValue[a] = (int)GameController.instance.distanceTravelled;
				// The !star test makes ShowStar fire at most once per objective.
				if(currentValue[a] >= valueReq[a] && !star[a])
				{
					ShowStar(a);
				}
				break;
			case DailyRaceData.scoreReq.maxCombo:
				currentValue[a] = (int)OverTake.instance.maxCombo;
				if(currentValue[a] >= valueReq[a] && !star[a])
				{
					ShowStar(a);
				}
				break;
			case DailyRaceData.scoreReq.nearMiss:
				currentValue[a] = OverTake.instance.overTaked;
				if(currentValue[a] >= valueReq[a] && !star[a])
				{
					ShowStar(a);
				}
				break;
			case DailyRaceData.scoreReq.points:
				// Points are five terms, each rounded to an int, summed, then multiplied by
				// stageBonus − 1 + pointsModifier. For example, a sum of 1000 with stageBonus 1
				// and pointsModifier 2 gives 2000.
				currentValue[a] = System.Convert.ToInt32((System.Convert.ToInt32(GameController.instance.scoreOverTake) + System.Convert.ToInt32(GameController.instance.distanceOver100*GameParameters.instance.pointsForEachMeterOver100Kmh) + System.Convert.ToInt32(GameController.instance.distanceTravelled*GameParameters.instance.pointsForDistance)+System.Convert.ToInt32(GameController.instance.scoreWrongWay*GameParameters.instance.pointsForWrongWay)+System.Convert.ToInt32(GameController.instance.maxSpeedDistance*GameParameters.instance.pointsForEachMeterOnMaxSpeed))*(Global.stageBonus-1+GameController.instance.pointsModifier));
				if(currentValue[a] >= valueReq[a] && !star[a])
				{
					ShowStar(a);
				}
				break;
			case DailyRaceData.scoreReq.stars:
				
				// The letters objective counts coin4Collected.
				currentValue[a] = GameController.instance.coin4Collected;
				if(currentValue[a] >= valueReq[a] && !star[a])
				{
					ShowStar(a);
				}
				break;
			}
		}
		else if(Global.isBoss && OverTake.instance != null)
		{
			// Boss stages only record progress and never award a star. There are no letters, gears
			// or logos cases, so for those currentValue[0] keeps its value.
			switch(req[0])
			{
			case TracksData.scoreReq.distance:
				currentValue[0] = (int)GameController.instance.distanceTravelled;
				break;
			case TracksData.scoreReq.maxCombo:
				currentValue[0] = (int)OverTake.instance.maxCombo;
				break;
			case TracksData.scoreReq.nearMiss:
				currentValue[0] = OverTake.instance.overTaked;
				break;
			case TracksData.scoreReq.points:
				currentValue[0] = System.Convert.ToInt32((System.Convert.ToInt32(GameController.instance.scoreOverTake) + System.Convert.ToInt32(GameController.instance.distanceOver100*GameParameters.instance.pointsForEachMeterOver100Kmh) + System.Convert.ToInt32(GameController.instance.distanceTravelled*GameParameters.instance.pointsForDistance)+System.Convert.ToInt32(GameController.instance.scoreWrongWay*GameParameters.instance.pointsForWrongWay)+System.Convert.ToInt32(GameController.instance.maxSpeedDistance*GameParameters.instance.pointsForEachMeterOnMaxSpeed))*(Global.stageBonus-1+GameController.instance.pointsModifier));
				break;
			}
		}
		else if(OverTake.instance != null)
		{
			for(int a = 0; a < 3; a++)
			{				

				switch(req[a])
				{
				case TracksData.scoreReq.distance:
					currentValue[a] = (int)GameController.instance.distanceTravelled;
					if(currentValue[a] >= valueReq[a] && !star[a])
					{
						ShowStar(a);
					}
					break;
				case TracksData.scoreReq.maxCombo:
					currentValue[a] = (int)OverTake.instance.maxCombo;
					if(currentValue[a] >= valueReq[a] && !star[a])
					{
						ShowStar(a);
					}
					break;
				case TracksData.scoreReq.nearMiss:
					currentValue[a] = OverTake.instance.overTaked;
					if(currentValue[a] >= valueReq[a] && !star[a])
					{
						ShowStar(a);
					}
					break;
				case TracksData.scoreReq.points:
					currentValue[a] = System.Convert.ToInt32((System.Convert.ToInt32(GameController.instance.scoreOverTake) + System.Convert.ToInt32(GameController.instance.distanceOver100*GameParameters.instance.pointsForEachMeterOver100Kmh) + System.Convert.ToInt32(GameController.instance.distanceTravelled*GameParameters.instance.pointsForDistance)+System.Convert.ToInt32(GameController.instance.scoreWrongWay*GameParameters.instance.pointsForWrongWay)+System.Convert.ToInt32(GameController.instance.maxSpeedDistance*GameParameters.instance.pointsForEachMeterOnMaxSpeed))*(Global.stageBonus-1+GameController.instance.pointsModifier));
					if(currentValue[a] >= valueReq[a] && !star[a])
					{
						ShowStar(a);
					}
					break;
				case TracksData.scoreReq.stars:

					currentValue[a] = GameController.instance.coin4Collected;
					if(currentValue[a] >= valueReq[a] && !star[a])
					{
						ShowStar(a);
					}
					else if(star[a] && !starsChecked)
					{
						starsChecked = true;
						GameController.instance.coin4Collected = valueReq[a];
					}
					break;
				case TracksData.scoreReq.gears:
					
					currentValue[a] = GameController.instance.coin4Collected;
					if(currentValue[a] >= valueReq[a] && !star[a])
					{
						ShowStar(a);
					}
					else if(star[a] && !starsChecked)
					{
						starsChecked = true;
						GameController.instance.coin4Collected = valueReq[a];
					}
					break;
				case TracksData.scoreReq.tbulls:

					currentValue[a] = GameController.instance.coin4Collected;
					if(currentValue[a] >= valueReq[a] && !star[a])
					{
						ShowStar(a);
					}
					else if(star[a] && !starsChecked)
					{
						starsChecked = true;
						GameController.instance.coin4Collected = valueReq[a];
					}
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Marks the slot as met, lights its icon in GameInterface and shows the completion notice.
	/// starNum must be 0–2.
	/// </summary>
	public void ShowStar(int starNum)
	{
		star[starNum] = true;
		GameInterface.instance.star[starNum].SetActive(true);
		GameInterface.instance.ShowObjectiveCompleted();
	}
}

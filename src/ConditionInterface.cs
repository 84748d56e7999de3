/*
 * Shows up to three stage objectives on screen as text, progress bars, passed/failed star icons
 * and value labels, all read from ConditionsChecker.instance. In bonus mode, Start hides slots 1
 * and 2, and only slot 0 is filled. With continous set, a coroutine waits for GameController to
 * allow updates, then refreshes every 0.1 s until the result window appears. Otherwise the display
 * refreshes once each time the object is enabled, waiting frame by frame if the checker does not
 * exist yet. In boss mode a refresh updates the checker and spins the rays but fills no slot.
 */
using UnityEngine;
using System.Collections;

public class ConditionInterface : MonoBehaviour
{	
	/// <summary>
	/// Every array is indexed by objective slot 0–2, matching ConditionsChecker's arrays. Most
	/// writes check Length and null first, but conditionBar and conditionValueText are indexed
	/// unchecked in CheckConditions, so they need an entry for each shown slot.
	/// </summary>
	public GameObject[] starChecked;
	public GameObject[] starFail;
	public TextMesh[] conditionText;
	public TextMesh[] conditionShortText;
	public Transform[] conditionBar;
	public TextMesh[] conditionValueText;
	/// <summary>
	/// Optional; when set, each refresh that reaches the checker starts SumRaysRotation.
	/// </summary>
	public GameObject raysWheel;
	public GameObject raysWheel2;
	/// <summary>
	/// Chooses between polling for the whole run and a single refresh on enable.
	/// </summary>
	public bool continous;

	void Start()
	{
		if(Global.playModeType == Global.PlayModeType.bonus)
		{
			// Starts at 1 so slot 0 stays visible, because bonus runs have a single objective.
			for(int a = 1; a < 3; a++)
			{
				if(starChecked.Length > a)
				{
					starChecked[a].SetActive(false);
				}
				
				if(starFail.Length > a && starFail[a] != null)
				{
					starFail[a].SetActive(false);
				}
				
				if(conditionText.Length > a && conditionText[a] != null)
				{
					conditionText[a].gameObject.SetActive(false);
				}
				
				if(conditionShortText.Length > a && conditionShortText[a] != null)
				{
					conditionShortText[a].gameObject.SetActive(false);
				}
				
				
				if(conditionBar.Length > a && conditionBar[a] != null)
				{
					conditionBar[a].gameObject.SetActive(false);
				}

				if(conditionBar.Length > a && conditionBar[a] != null)
				{
					// Hides the bar's parent too, so the bar's frame disappears along with the
					// fill.
					conditionBar[a].transform.parent.gameObject.SetActive(false);
				}
				
				if(conditionValueText.Length > a && conditionValueText[a] != null)
				{
					conditionValueText[a].gameObject.SetActive(false);
				}
			}
		}

		if(continous)
		{
			StartCoroutine("WaitForStart");
		}
	}

	IEnumerator WaitForStart()
	{
		// Polls the GameController flag every 0.1 s before the first refresh.
		while( !GameController.instance.canUpdateConditions)
		{
			yield return new WaitForSeconds(0.1f);
		}

		// Stops refreshing once the result window is active, so the last drawn values stay on
		// screen.
		while(!GameInterface.instance.resultWindow.activeSelf)
		{
			CheckConditions();
			yield return new WaitForSeconds(0.1f);
		}

		yield return 0;
	}

	void OnEnable()
	{
		// Continuous instances skip this, because the coroutine started in Start does their
		// refreshing.
		if(!continous)
		{
			CheckConditions();
		}
	}

	void CheckConditions()
	{
		// Tutorial runs empty the first three bars and show nothing else, so conditionBar needs
		// three entries here.
		if(Global.tutorial)
		{
			for(int a = 0; a < 3; a++)
			{
				conditionBar[a].localScale = new Vector3(0, conditionBar[a].localScale.y, conditionBar[a].localScale.z);
			}
			return;
		}

		// The checker sets instance in its own Start, which may not have run yet. A single-refresh
		// instance starts WaitForChecker so its only refresh is not lost, while a polling instance
		// just tries again 0.1 s later.
		if(ConditionsChecker.instance == null)
		{
			if(!continous)
			{
				StartCoroutine(WaitForChecker());
			}
			return;
		}
		// Pulls fresh values first, so the display does not lag behind the checker's own
		// once-per-second timer.
		ConditionsChecker.instance.UpdateConditions();

		if(raysWheel != null)
		{
			StartCoroutine("SumRaysRotation");
		}

		if(Global.playModeType == Global.PlayModeType.bonus)
		{
			int a = 0;
			
			if(conditionShortText.Length > a && conditionShortText[a] != null)
			{
				conditionShortText[a].text = ConditionsChecker.instance.conditionShortText[a];
			}
			
			if(conditionText.Length > a && conditionText[a] != null)
			{
				conditionText[a].text = ConditionsChecker.instance.conditionText[a];
			}
			
			// A met objective shows a full bar and the checked star instead of the fail icon.
			if(ConditionsChecker.instance.star[a])
			{
				conditionBar[a].localScale = new Vector3(1, conditionBar[a].localScale.y, conditionBar[a].localScale.z);
				
				if(starChecked.Length > a && starChecked[a] != null)
				{
					starChecked[a].SetActive(true);
				}
				
				if(starFail.Length > a && starFail[a] != null)
				{
					starFail[a].SetActive(false);
				}
				
				if(continous)
				{
					conditionValueText[a].text = Global.NumbersDivider(ConditionsChecker.instance.currentValue[a]);
				}
				else
				{
					// A completed objective reads required over required, e.g. "500 / 500", even
					// when the current value has gone past it.
					conditionValueText[a].text = Global.NumbersDivider(ConditionsChecker.instance.valueReq[a])+" / "+Global.NumbersDivider(ConditionsChecker.instance.valueReq[a]);
				}
			}
			else
			{
				// Bar width is current over required, e.g. 300 of 500 gives an x scale of 0.6. The
				// float conversion keeps this from being integer division, which would give 0.
				conditionBar[a].localScale = new Vector3(ConditionsChecker.instance.currentValue[a]/System.Convert.ToSingle(ConditionsChecker.instance.valueReq[a]), conditionBar[a].localScale.y, conditionBar[a].localScale.z);
				
				if(starChecked.Length > a && starChecked[a] != null)
				{
					starChecked[a].SetActive(false);
				}
				
				if(starFail.Length > a && starFail[a] != null)
				{
					starFail[a].SetActive(true);
				}
				
				if(continous)
				{
					conditionValueText[a].text = Global.NumbersDivider(ConditionsChecker.instance.currentValue[a]);
				}
				else
				{
					// Unmet non-continuous display, e.g. "300 / 500"; continuous display shows
					// only the current value.
					conditionValueText[a].text = Global.NumbersDivider(ConditionsChecker.instance.currentValue[a])+" / "+Global.NumbersDivider(ConditionsChecker.instance.valueReq[a]);
				}
			}

		}
		else if(!Global.isBoss)
		{
			// Normal stages fill all three slots with the same met/unmet logic as the bonus
			// branch.
			for(int a = 0; a < 3; a++)
			{
				if(conditionText.Length > a && conditionText[a] != null)
				{				
					conditionText[a].text = ConditionsChecker.instance.conditionText[a];	
				}
				
				if(conditionShortText.Length > a && conditionShortText[a] != null)
				{
					conditionShortText[a].text = ConditionsChecker.instance.conditionShortText[a];
				}
				
				
				if(ConditionsChecker.instance.star[a])
				{
					conditionBar[a].localScale = new Vector3(1, conditionBar[a].localScale.y, conditionBar[a].localScale.z);
					
					if(starChecked.Length > a && starChecked[a] != null)
					{
						starChecked[a].SetActive(true);
					}
					
					if(starFail.Length > a && starFail[a] != null)
					{
						starFail[a].SetActive(false);
					}
					
					if(continous)
					{
						conditionValueText[a].text = Global.NumbersDivider(ConditionsChecker.instance.currentValue[a]);
					}
					else
					{
						conditionValueText[a].text = Global.NumbersDivider(ConditionsChecker.instance.valueReq[a])+" / "+Global.NumbersDivider(ConditionsChecker.instance.valueReq[a]);
					}
				}
				else
				{
					conditionBar[a].localScale = new Vector3(ConditionsChecker.instance.currentValue[a]/System.Convert.ToSingle(ConditionsChecker.instance.valueReq[a]), conditionBar[a].localScale.y, conditionBar[a].localScale.z);
					
					if(starChecked.Length > a && starChecked[a] != null)
					{
						starChecked[a].SetActive(false);
					}
					
					if(starFail.Length > a && starFail[a] != null)
					{
						starFail[a].SetActive(true);
					}

					if(continous)
					{
						conditionValueText[a].text = Global.NumbersDivider(ConditionsChecker.instance.currentValue[a]);
					}
					else
					{
						conditionValueText[a].text = Global.NumbersDivider(ConditionsChecker.instance.currentValue[a])+" / "+Global.NumbersDivider(ConditionsChecker.instance.valueReq[a]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Polls every frame until the checker's Start has set instance, then does the postponed
	/// refresh.
	/// </summary>
	private IEnumerator WaitForChecker()
	{
		while(ConditionsChecker.instance == null)
		{
			yield return null;
		}
		CheckConditions();
	}

	/// <summary>
	/// Rotates raysWheel by −6 degrees per second, and raysWheel2 by 1.5 times that angle in the
	/// opposite direction. For example, after 10 s they sit at −60 and 90 degrees. It loops until
	/// the object is disabled or destroyed.
	/// </summary>
	IEnumerator SumRaysRotation()
	{
		yield return null;
		float angle = 0;
		float count2 = 0;
		while(true)
		{
			yield return null;
			angle -= Time.deltaTime*6;
			count2 += Time.deltaTime*6;
			raysWheel.transform.eulerAngles = new Vector3(0, 0, angle);
			if(raysWheel2 != null)
			{
				raysWheel2.transform.eulerAngles = new Vector3(0, 0, -1.5f*angle);
			}
		}
	}
}

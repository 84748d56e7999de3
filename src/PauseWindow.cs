/*
 * Drives the race pause panel. Start stores the singleton and fills in the stage number, the tier
 * sprite and three condition texts. Each time the panel is enabled, OnEnable refreshes the
 * conditions, sets the options and exit buttons by tutorial state, picks which element groups to
 * show by play mode, and draws progress text and bars. The controller popups are opened by public
 * methods, and the private actions close them.
 */
using UnityEngine;
using System;

public class PauseWindow : MonoBehaviour
{
	public static PauseWindow instance;

	public SpriteRenderer stageSprite;

	public TextMesh stageNr;

	public TextMesh[] condition;

	public TextMesh[] currentValue;

	public Transform[] bar;

	public Sprite[] tierSprite;

	public GameObject[] stageElements;
	public GameObject[] bonusElements;
	
	public GameObject optiionsBtnEnabled;

	public GameObject optiionsBtnDisabled;

	public GameObject exitBtnEnabled;

	public GameObject exitBtnDisabled;
	
	public GameObject standardRace;
	
	public GameObject bossRace;

	private int tempCurrentValue, tempReq;

	void Start()
	{
		instance = this;
		
		stageNr.text = (Global.currentMode + 1).ToString();
		// mapNr counts from one, so one is subtracted to index tierSprite.
		stageSprite.sprite = tierSprite[TracksData.instance.stage[Convert.ToInt32(Global.currentMode)].mapNr-1];

		// Three condition texts are always copied, so both arrays need at least three entries.
		for(int i=0; i<3; i++) condition[i].text = ConditionsChecker.instance.conditionText[i];
	}

	/// <summary>
	/// Destroy instance of the class
	/// </summary>
	private void OnDestroy()
	{
		instance = null;
		
		Destroy(gameObject.rigidbody); //Remove rigidbody from the object
		Destroy(gameObject.collider); //Remove collider from the object
		Destroy (gameObject); // Destroy the object itself
		Destroy(this);	// Destroy script component
	}
	
	void OnEnable () 
	{
		// Conditions are refreshed first so the values read in the loop below are current.
		ConditionsChecker.instance.UpdateConditions();

		if(Global.tutorial)
		{
			 optiionsBtnEnabled.SetActive(false);
			 optiionsBtnDisabled.SetActive(true);
			 exitBtnEnabled.SetActive(false);
			 exitBtnDisabled.SetActive(true);
		}
		else
		{
			 optiionsBtnEnabled.SetActive(true);
			 optiionsBtnDisabled.SetActive(false);
			 exitBtnEnabled.SetActive(true);
			 exitBtnDisabled.SetActive(false);
		}

		// Bonus and boss races show one condition and normal stages three; this count bounds the
		// loop over currentValue and bar.
		int numOfConditions = 0;
		
		if( Global.playModeType == Global.PlayModeType.bonus )
		{
			numOfConditions = 1;
			
			for( int j = 0; j < stageElements.Length; ++j )
			{
				stageElements[ j ].SetActive( false );
			}
			
			for( int j = 0; j < bonusElements.Length; ++j )
			{
				bonusElements[ j ].SetActive( true );
			}
			
			bossRace.SetActive( false );
			standardRace.SetActive( true );
		}
		else if( Global.isBoss )
		{
			// The boss branch does not touch stageElements or bonusElements, so they keep their
			// last state.
			numOfConditions = 1;
			
			bossRace.SetActive( true );
			standardRace.SetActive( false );
		}
		else
		{
			numOfConditions = 3;
			
			for( int j = 0; j < stageElements.Length; ++j )
			{
				stageElements[ j ].SetActive( true );
			}
			
			for( int j = 0; j < bonusElements.Length; ++j )
			{
				bonusElements[ j ].SetActive( false );
			}
			
			bossRace.SetActive( false );
			standardRace.SetActive( true );
		}
		
		for(int i = 0; i < numOfConditions; ++i)
		{
			tempCurrentValue = ConditionsChecker.instance.currentValue[i];

			// In a boss race every requirement comes from BossRace rather than valueReq.
			if(Global.isBoss)
				tempReq = Convert.ToInt32(BossRace.instance.currentBossValue);
			else
				tempReq = ConditionsChecker.instance.valueReq[i];

			// An earned star shows the condition as fully met, so the bar is full.
			if(ConditionsChecker.instance.star[i] == true)
			{
				tempCurrentValue = tempReq;
			}
			
			currentValue[i].text = Global.NumbersDivider(tempCurrentValue)+" / "+Global.NumbersDivider(tempReq);
			// Bar width is value over requirement, for example 150 of 300 gives 0.5, and it is not
			// clamped at 1.
			bar[i].localScale = new Vector3(tempCurrentValue/Convert.ToSingle(tempReq),1,1);
		}
	}
	
	
	public GameObject	controllerConnectedPopup;
	
	public void ShowControllerConnectedPopup()
	{
		controllerConnectedPopup.SetActive( true );
	}
	
	private void IgnoreControllerAction()
	{
		controllerConnectedPopup.SetActive( false );
		
		GameInterface.instance.Pause();
	}
	
	private void SetControllerAction()
	{
		GameInterface.instance.optionsPane.SetSteering5();
		
		controllerConnectedPopup.SetActive( false );
		
		GameInterface.instance.Pause();
		
		// The flag is set only after the steering change has been applied.
		Global.canAskAboutController = true;
	}
	
	public GameObject	controllerDisconnectedPopup;
	
	public void ShowControllerDisconnectedPopup()
	{
		controllerDisconnectedPopup.SetActive( true );
	}
	
	public void HideControllerDisconnectedPopup()
	{
		controllerDisconnectedPopup.SetActive( false );
	}
	
	private void GoToSteeringSettingsAction()
	{
		// The disconnect popup is hidden before the options screen opens.
		HideControllerDisconnectedPopup();
		GameInterface.instance.OpenOptions();
	}
}

/*
 * Runs the end-of-race screen that compares the player with the boss. OnEnable reads the race
 * state from BossRace and ConditionsChecker, fills the fuel bar and scores, and places the two
 * avatars. Resign then plays ShowBossScore, which counts the boss score up while draining the
 * fuel. When the boss catches the player, ChangePositions swaps the places through PlayerFirst or
 * PlayerLast. Finish then hands control back to GameController.
 */
using UnityEngine;
using System.Collections;
using System;

public class EndGameBoss : MonoBehaviour {

	public Transform place1Player;
	public Transform place2Boss;

	public Transform fuelBar;

	public TextMesh playerScore;
	public TextMesh bossScore;

	public TextMesh[] condition;

	public SpriteRenderer playerAvatar;
	public SpriteRenderer bossAvatar;

	public GameObject raysWheel;
	public GameObject raysWheel2;	

	public GameObject colliderLock;

	/// <summary>
	/// True while the player holds the upper place (startY1); ChangePositions flips it.
	/// </summary>
	bool playerFirst;
	/// <summary>
	/// Share of the boss race still left, from 0 to 1; it also sets the fuel bar's x scale.
	/// </summary>
	float bossFuel;

	/// <summary>
	/// Set on the first Resign call, so later calls do nothing.
	/// </summary>
	bool resign;

	ContinueTimer continueTimer;
	
	private float moveSpeed = 4.0f;
	private float startY1 = 312.0f;
	private float startY2 = 200.0f;
	
	void Start () {

		for(int i=0; i<condition.Length; i++) {
			condition[i].text = ConditionsChecker.instance.conditionShortText[0];
		}

		playerAvatar.sprite = SpritesContainer.instance.playerAvatar;
		bossAvatar.sprite = SpritesContainer.instance.bossAvatar;

		continueTimer = gameObject.GetComponent<ContinueTimer>();
	}

	void OnEnable() {

		colliderLock.SetActive(false);

		// For example, bossEndValue 1000 and currentBossValue 250 give 0.75.
		bossFuel = (BossRace.instance.bossEndValue - BossRace.instance.currentBossValue) / Convert.ToSingle(BossRace.instance.bossEndValue);
		fuelBar.localScale = new Vector3(bossFuel, fuelBar.localScale.y, fuelBar.localScale.z);

		playerFirst = BossRace.instance.playerFirst;
		playerScore.text = Global.NumbersDivider(ConditionsChecker.instance.currentValue[0]);

		bossScore.text = Global.NumbersDivider(Convert.ToInt32(BossRace.instance.currentBossValue));

		// The leader sits at the higher Y (312) and the other at 200.
		if(playerFirst) {
			place1Player.position = new Vector3(place1Player.position.x, startY1, place1Player.position.z);
			place2Boss.position = new Vector3(place2Boss.position.x, startY2, place2Boss.position.z);
		}
		else {
			place1Player.position = new Vector3(place1Player.position.x, startY2, place1Player.position.z);
			place2Boss.position = new Vector3(place2Boss.position.x, startY1, place2Boss.position.z);
		}

		if(raysWheel != null) {
			StartCoroutine("SumRaysRotation");
		}
	}

	void OnDisable() {

		if(raysWheel != null) {
			StopCoroutine("SumRaysRotation");
		}
	}

	/// <summary>
	/// Stops both movement coroutines first, so two of them never pull the avatars in opposite
	/// directions.
	/// </summary>
	public void ChangePositions() {

		StopCoroutine("PlayerFirst");
		StopCoroutine("PlayerLast");

		playerFirst = !playerFirst;
		
		if(playerFirst) {
			StartCoroutine("PlayerFirst");
		}
		else {
			StartCoroutine("PlayerLast");
		}
	}
	
	public IEnumerator PlayerFirst() {

		// Moves 4 units per step until the player is at or above 312 and the boss at or below 200.
		// For example, 112 units take 28 steps.
		while((place1Player.position.y < startY1) || (place2Boss.position.y > startY2)) {
		
			if(place1Player.position.y < startY1) {
				place1Player.position = new Vector3(place1Player.position.x, place1Player.position.y + moveSpeed, place1Player.position.z);
			}
			
			if(place2Boss.position.y > startY2) {
				place2Boss.position = new Vector3(place2Boss.position.x, place2Boss.position.y - moveSpeed, place2Boss.position.z);
			}

			yield return new WaitForSeconds(0.01f);
		}
		
		yield return null;
	}
	
	public IEnumerator PlayerLast() {

		while((place1Player.position.y > startY2) || (place2Boss.position.y < startY1)) {
		
			if(place1Player.position.y > startY2) {
				place1Player.position = new Vector3(place1Player.position.x, place1Player.position.y - moveSpeed, place1Player.position.z);
			}
			
			if(place2Boss.position.y < startY1) {
				place2Boss.position = new Vector3(place2Boss.position.x, place2Boss.position.y + moveSpeed, place2Boss.position.z);
			}

			yield return new WaitForSeconds(0.01f);
		}
		
		yield return null;
	}

	IEnumerator ShowBossScore() {

		// Both rates are per 100 steps, about three seconds of 0.01-second waits for the full
		// range. Fuel starts at the remaining share, so both counters end on the same step. For
		// example, end 900 and current 600 give fuel 1/3 and a value step of 3, and both take 100
		// steps.
		float fuelPerSecond = 1.0f / 3.0f;
		float valuePerSecond = BossRace.instance.bossEndValue / 3.0f;

		float bossCurrentValue = BossRace.instance.currentBossValue;

		while((bossCurrentValue < BossRace.instance.bossEndValue) || (bossFuel > 0f)) {

			if(bossCurrentValue < BossRace.instance.bossEndValue) {
				bossCurrentValue += valuePerSecond / 100;
					
				if(bossCurrentValue > BossRace.instance.bossEndValue) {
					bossCurrentValue = BossRace.instance.bossEndValue;
				}
					
				bossScore.text = Global.NumbersDivider(Convert.ToInt32(bossCurrentValue));

				// This fires only once, because ChangePositions clears playerFirst.
				if((Convert.ToInt32(bossCurrentValue) >= ConditionsChecker.instance.currentValue[0]) && playerFirst) {
					ChangePositions();
				}
			}

			if(bossFuel > 0f) {
				bossFuel -= fuelPerSecond / 100;
						
				if(bossFuel < 0f) {
					bossFuel = 0f;
				}
					
				fuelBar.localScale = new Vector3(bossFuel, fuelBar.localScale.y, fuelBar.localScale.z);
			}

			yield return new WaitForSeconds(0.01f);
		}

		// Pulses the score up to scale 8, then back to 6 after the first tween's 0.25 seconds.
		iTween.ScaleTo(bossScore.gameObject, iTween.Hash("x", 8f, "y", 8f, "time", 0.25f, "easetype", "linear"));
		iTween.ScaleTo(bossScore.gameObject, iTween.Hash("x", 6f, "y", 6f, "time", 0.25f, "delay", 0.25f, "easetype", "linear"));
		
		yield return null;

		Invoke("Finish", 1.0f);
	}
	
	public void Resign() {
		
		if(!resign) {

			if(continueTimer != null) {
				continueTimer.StopTimer();
			}

			resign = true;
			colliderLock.SetActive(true);
		
			// With no fuel left there is nothing to animate, so Finish follows after half a
			// second.
			if(bossFuel > 0f) {
				StartCoroutine("ShowBossScore");
			}
			else {
				Invoke("Finish", 0.5f);
			}
		}
		
	}
	
	public void Finish() {
		GameController.instance.FinishGame();
	}
	
	IEnumerator SumRaysRotation() {

		yield return null;
		float angle = 0;
		
		while(true) {

			yield return null;
			
			// Turns at 6 degrees per second; the second wheel turns the opposite way at 1.5 times
			// that rate.
			angle -= Time.deltaTime * 6.0f;
			
			raysWheel.transform.eulerAngles = new Vector3(0, 0, angle);
			raysWheel2.transform.eulerAngles = new Vector3(0, 0, angle * -1.5f);
		}
	}
	
}

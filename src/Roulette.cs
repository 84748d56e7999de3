/*
 * Runs the idle animations of the reward wheel screen. Start launches looping coroutines for the
 * rotating rays, the pulsing free-spin button, the shader shine and the blinking button color, and
 * starts the letter blink on the letters component. Update then drives the LED chase on
 * WheelOfRewards each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Roulette : MonoBehaviour
{
public Reward_display reward_display;
public WheelOfRewards_Letters wheel_of_rewards_letters;
public WheelOfRewards wheel_of_rewards;
public GameObject dailyRewards;
public GameObject raysWheel;
public GameObject raysWheel2;
public GameObject buttonFreeSpin;
public GameObject buttonFreeSpinSilver;
float shineProgress;
[Range(10, 20)]
public float koko = 15;


	void Start()
	{    
		StartCoroutine("RaysRotation");
		StartCoroutine("FreeSpinBtnSine");
		StartCoroutine("DailyRewardsShine");
		StartCoroutine("FreeSpinBtnColor");
		// The letter coroutine is started on the letters component itself, so it runs and stops
		// with that object rather than this one.
		wheel_of_rewards_letters.StartCoroutine("WoR_Anim");
	}
	
	void Update()
	{	    
		// Order matters: RangePercent reads the newNumber that ToOneHundred stored on the previous
		// frame, so the LEDs trail ledPercent by one frame.
		wheel_of_rewards.ledPercentAdd();
		wheel_of_rewards.RangePercent(100);
		wheel_of_rewards.LedLoop();	
		wheel_of_rewards.ToOneHundred(wheel_of_rewards.ledPercent);			
	}	
	
	IEnumerator FreeSpinBtnSine() {
		yield return null;
		float pulsePhase = 0;
		float value = 1;		
		while (gameObject.activeSelf) {
			yield return null;		
			pulsePhase += Time.deltaTime * 15;
			// Scale swings between 1.07 and 1.13, and the phase advances 15 radians a second,
			// about 2.4 pulses a second.
			value = 1.1f + 0.03f * Mathf.Sin(pulsePhase);
			buttonFreeSpin.transform.localScale = new Vector3(value, value, 1);
		}
	}	
	
	IEnumerator RaysRotation() {
		yield return null;
		float angle = 0;		
		while (gameObject.activeSelf) {
			yield return null;	
			angle -= Time.deltaTime * 6;
			raysWheel.transform.eulerAngles = new Vector3(0, 0, angle);
			// The second ray layer spins the opposite way at 1.5 times the speed. At 6 degrees a
			// second the first layer turns once every 60 seconds.
			raysWheel2.transform.eulerAngles = new Vector3(0, 0, -1.5f * angle);
		}
	}
	
	
	IEnumerator DailyRewardsShine() {
		yield return null;		
		float count = 0;	
		while (gameObject.activeSelf) {
			yield return null;			
			count += Time.deltaTime * 5;
			// The current value is sent before it grows, and it rises by 0.05 a second with no
			// upper limit.
			dailyRewards.renderer.material.SetFloat("_Progress", shineProgress);			
			shineProgress += .05f * Time.deltaTime;
		}
	}		
	
	IEnumerator FreeSpinBtnColor() {
		yield return null;
		buttonFreeSpinSilver.GetComponent<SpriteRenderer>().color = new Color(.7f, 1, .2f, 1);
		yield return new WaitForSeconds(.35f);
		buttonFreeSpinSilver.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);	
		yield return new WaitForSeconds(.35f);
		// Each pass takes 0.7 seconds, green-tinted then white, and then starts a fresh copy of
		// itself by name to repeat.
		StartCoroutine ("FreeSpinBtnColor");		
	}		
}

/*
 * Animates a prize wheel and its LED ring. WheelSpinStart rotates the wheel to a random angle over
 * 7 seconds, while two chained 3.5-second tweens fade the blur sprites up to 0.5 alpha and back
 * down. SpinStart instead runs a speed tween from 0 to 7 and back to 0 that feeds MotionUpdate.
 * For the 24 LEDs, Roulette's Update lowers ledPercent each frame, ToOneHundred wraps it into
 * newNumber, RangePercent scales that into activeRange, and LedLoop lights each LED at its own
 * offset.
 */
using UnityEngine;

public class WheelOfRewards : MonoBehaviour {
	public GameObject wheelBlur;

	public SpriteRenderer wheelBlurSR;

	float rotTarget;	
	
    public GameObject rWheel;
	float activeRange;
	float newNumber;
	float speed;
	float rSpeed;
	float internalProgress;
	public float ledProg;
	public GameObject[] reward = new GameObject[2];
	public GameObject[] dividerBlur = new GameObject[2];
	[Range(0, 300)]
	public float ledPercent = 1;
    public GameObject[] led = new GameObject[24];
	
	
	public void WheelSpinStart() {
		// This gives an angle between -3000 and -2000 degrees, about 5.6 to 8.3 full turns.
		rotTarget = Random.Range(-2000f, -3000f);
		iTween.RotateTo(rWheel, iTween.Hash("time", 7f, "easetype","easeInOutQuart", "isLocal", true, "rotation", new Vector3(0f, 0f, rotTarget)));
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 0.5f, "time", 3.5f, "easetype","easeInQuart", "onupdate", "MotionBlurAlphaUpdate", "onupdatetarget", gameObject, "oncomplete", "MotionBlurAlphaFadeOut", "oncompletetarget", gameObject));
	}

	public void SpinStart(float targetValue)
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 7f, "time", 0.7f, "onupdate", "MotionUpdate","easetype","easeInOutQuint", "oncomplete", "SpinStop", "oncompletetarget", gameObject, "oncompleteparams", targetValue));
	}

	void SpinStop(float targetValue) {
		iTween.ValueTo(gameObject, iTween.Hash("from", 7f, "to", 0f, "time", 4.5f, "onupdate", "MotionUpdate","easetype","easeInOutQuint"));
	}	

	public void MotionUpdate(float value) {
		speed = value;		
		rSpeed += 1.0f * speed * 1f;

		//alpha 0-0.5f
		for (int a = 0; a < dividerBlur.Length; a++) {
			// Speed peaks at 7, so value/14 gives the blur a maximum alpha of 0.5.
			dividerBlur[a].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, value / 14f);
		}
		wheelBlurSR.color = new Color(1f, 1f, 1f, value / 14f);          		
    }
	
	public void MotionBlurAlphaUpdate(float value) {	
		for (int a = 0; a < dividerBlur.Length; a++) {
			dividerBlur[a].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, value);
		}
		wheelBlurSR.color = new Color(1f, 1f, 1f, value);            
	}
	
		
	
	public void RangePercent(float rangePercent) {
        // With rangePercent 100 the factor is 1. Smaller values stretch newNumber, and anything
        // past 100 resets to 0.
        activeRange = newNumber * (100 / rangePercent);
        if (activeRange > 100) {
            activeRange = 0;
        }
    }
	
	public void ledPercentAdd() {
		// ledPercent falls 50 a second with no floor. ToOneHundred wraps it later.
		ledPercent += Time.deltaTime * -50;	
	}
	
	public void ToOneHundred(float percent) {
        float hundreds = 0;

        //formula liczy ile razy 100 jest w danej liczbie.         
        hundreds = Mathf.Floor(percent / 100);

        // The fractional part is kept, so the result lies in [0,100) even for negatives. For
        // example, -30 gives floor -1 and then (-0.3 + 1)·100 = 70, and 250 gives 50.
        newNumber = ((percent / 100) - hundreds);
        newNumber = newNumber * 100;
    }
	
	void LedsGlow(GameObject led, float fromPercent, float toPercent, float progressIn) {
		float hundreds = 0;
		float progress = 0;

        //formula liczy ile razy 100 jest w danej liczbie.         
        hundreds = Mathf.Floor(progressIn / 100);

        progress = ((progressIn / 100) - hundreds);
		progress = progress * 100;

		// With the 0–100 range that LedLoop passes, internalProgress equals progress.
		internalProgress = (progress - fromPercent) * (100 / (toPercent - fromPercent));
		
		// Inside the range, under 10 fades in (progress 5 gives alpha 0.5), 10 to 50 is fully lit
		// and above 50 is hidden. Outside the range the LED is transparent black.
		if (progress > fromPercent && progress < toPercent)
		{		
			if (internalProgress < 10)
			{
				led.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, internalProgress / 10);
			}
			else if (internalProgress > 50)
			{
				led.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			}
			else
			{
				led.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
			}
		}
		else
		{
			led.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
		}
	}

	public void LedLoop() {
		for(int a = 0; a < 8; a++) {
			// Each group of eight LEDs steps 12.5 per LED across one full cycle, and all three
			// groups share the same phase. For example, activeRange 40 gives LED 0 a value of 40
			// (lit), LED 1 52.5 (hidden) and LED 7 127.5, which wraps to 27.5 (lit).
			LedsGlow(led[a], 0, 100, activeRange + a * 12.5f);
		}
		for(int b = 8; b < 16; b++) {
			LedsGlow(led[b], 0, 100, activeRange + (b - 8) * 12.5f);
		}
		for(int c = 16; c < 24; c++) {
			LedsGlow(led[c], 0, 100, activeRange + (c - 16) * 12.5f);
		}
	}
	
	public void LedTest(float alpha)
	{
		// This touches only LEDs 1 and 5, one through the material tint and one through the sprite
		// colour.
		led[1].GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1f, 0, 1f, alpha));
		
		led[5].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
	}
	
	public void MotionBlurAlphaFadeOut() {
		// Together with the 3.5-second rise, the blur lasts the same 7 seconds as the wheel
		// rotation.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.5f, "to", 0f, "time", 3.5f, "easetype","easeOutQuart", "onupdate", "MotionBlurAlphaUpdate", "onupdatetarget", gameObject));
	}
}

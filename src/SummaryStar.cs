/*
 * Plays the entrance of up to three result stars, each picked by index with a delay. A sequence
 * shows the matching check mark, drops the star from scale 7 with the ScaleClass bounce and fades
 * in its alpha. It then bursts particles for 0.07 seconds, plays a sound, wave-pulses nearby stars
 * or backgrounds and finally sweeps the shader _Progress value. A rays object rotates in the
 * background the whole time.
 */
using UnityEngine;
using System.Collections;

public class SummaryStar : MonoBehaviour
{	
	public ScaleClass scaleClass;

	public GameObject StarAnim;	

	public GameObject star1;
	public GameObject gameStarHuge1;
	public GameObject gameStarHugeBg1;
	public GameObject starParticle1;
	
	public GameObject star2;
	public GameObject gameStarHuge2;
	public GameObject gameStarHugeBg2;
	public GameObject starParticle2;
	
	public GameObject star3;
	public GameObject gameStarHuge3;
	public GameObject gameStarHugeBg3;
	public GameObject starParticle3;
	
	public GameObject[] gameCheck;
	public GameObject raysWheel;
	
	Transform raysWheelTr;
	
	void Start ()
	{
		// The transform is cached once here for the per-frame rotation loop.
		raysWheelTr = raysWheel.transform;
		StartCoroutine("SumRaysRotation");
	}	

	public void SetStar(int starNum, float delay)
	{
		// Star indices other than 0, 1 and 2 start nothing.
		switch (starNum) {
		case 0:
			StartCoroutine (StarInOne (delay));
			break;
		case 1:
			StartCoroutine (StarInTwo (delay));
			break;
		case 2:
			StartCoroutine (StarInThree (delay));
			break;
		}
	}
	
	
	IEnumerator StarInOne(float delay)
	{
		yield return new WaitForSeconds(delay);
		StartCoroutine (GameCheckIn(0));

		gameStarHuge1.transform.localScale = new Vector3(7, 7, 1);
		scaleClass.ScaleDownPartA(gameStarHuge1);
		// iTween sends StarValueOnUpdate to gameStarHuge1 itself, so that object needs a component
		// with that method. SymmaryStarClass has one that sets sprite alpha from 0 to 1 over 0.05
		// seconds.
		iTween.ValueTo(gameStarHuge1, iTween.Hash("from", 0f, "to", 1f, "time", 0.05f, "easetype", "linear",  "onupdate", "StarValueOnUpdate"));
				
		yield return new WaitForSeconds(0.12f);
		gameStarHugeBg1.SetActive(false);
		// Emission stays at 800 for the 0.07 seconds until the next step sets it back to 0, which
		// gives a short burst.
		starParticle1.particleSystem.emissionRate = 800;

		SoundManager.instance.PlayStar();

		scaleClass.ScaleWavePartA(gameStarHugeBg1);
		
		yield return new WaitForSeconds(0.07f);
		scaleClass.ScaleWavePartA(gameStarHugeBg2);
		starParticle1.particleSystem.emissionRate = 0;
		
		yield return new WaitForSeconds(0.04f);
		scaleClass.ScaleWavePartA(gameStarHugeBg3);
		// The shine runs from 0.2 down to -0.32 in 0.4 seconds, a distance of 0.52 at 1.3 a
		// second.
		StartCoroutine(ValueMoverShine(0.2f, -0.32f, 0.4f, (a=>gameStarHuge1.GetComponent<Renderer>().material.SetFloat("_Progress",a))));
	}
	
	IEnumerator StarInTwo(float delay)
	{
		yield return new WaitForSeconds(delay);
		StartCoroutine (GameCheckIn(1));
		
		gameStarHuge2.transform.localScale = new Vector3(7, 7, 1);
		scaleClass.ScaleDownPartA(gameStarHuge2);
		iTween.ValueTo(gameStarHuge2, iTween.Hash("from", 0f, "to", 1f, "time", 0.05f, "easetype", "linear", "onupdate", "StarValueOnUpdate"));	
		
		yield return new WaitForSeconds(0.12f);
		gameStarHugeBg2.SetActive(false);
		starParticle2.particleSystem.emissionRate = 800;

		SoundManager.instance.PlayStar();
		
		yield return new WaitForSeconds(0.07f);
		// The second star pulses the first star and the third background, not its own background.
		scaleClass.ScaleWavePartA(gameStarHuge1);
		starParticle2.particleSystem.emissionRate = 0;
		scaleClass.ScaleWavePartA(gameStarHugeBg3);
		StartCoroutine(ValueMoverShine(0.2f, -0.32f, 0.4f, (a=>gameStarHuge2.GetComponent<Renderer>().material.SetFloat("_Progress",a))));
	}	
	
	IEnumerator StarInThree(float delay)
	{
		yield return new WaitForSeconds(delay);
		StartCoroutine (GameCheckIn(2));
		
		gameStarHuge3.transform.localScale = new Vector3(7, 7, 1);
		scaleClass.ScaleDownPartA(gameStarHuge3);
		iTween.ValueTo(gameStarHuge3, iTween.Hash("from", 0f, "to", 1f, "time", 0.05f, "easetype", "linear", "onupdate", "StarValueOnUpdate"));	

		yield return new WaitForSeconds(0.12f);
		gameStarHugeBg3.SetActive(false);
		starParticle3.particleSystem.emissionRate = 800;

		SoundManager.instance.PlayStar();
		// The third star pulses its own background, then star two after 0.07 seconds and star one
		// after 0.04 more, so the wave runs backward across the row.
		scaleClass.ScaleWavePartA(gameStarHugeBg3);
		
		yield return new WaitForSeconds(0.07f);
		scaleClass.ScaleWavePartA(gameStarHuge2);
		starParticle3.particleSystem.emissionRate = 0;
		
		yield return new WaitForSeconds(0.04f);
		scaleClass.ScaleWavePartA(gameStarHuge1);
		StartCoroutine(ValueMoverShine(0.2f, -0.32f, 0.4f, (a=>gameStarHuge3.GetComponent<Renderer>().material.SetFloat("_Progress",a))));
	}	

	IEnumerator GameCheckIn(int checkNum)
	{
		// In bonus mode the check index is shifted down by one, so star index 1 animates
		// gameCheck[0].
		if (Global.playModeType == Global.PlayModeType.bonus) {
			checkNum--;						
		}

		yield return null;
		iTween.ScaleTo(gameCheck[checkNum], iTween.Hash("time",0.7f, "scale",new Vector3(0.4f, 0.4f, 1f), "easetype","easeOutElastic"));
		
		yield return new WaitForSeconds(0.1f);
		// The lambda captures checkNum after the bonus shift, so the shine goes to the same check
		// that was scaled.
		StartCoroutine(ValueMoverShine(0.6f, 0.12f, 0.4f, (a=>gameCheck[checkNum].GetComponent<Renderer>().material.SetFloat("_Progress",a))));
	}


	/// <summary>
	/// Moves linearly from fromValue toward toValue in AnimDuration seconds. Example: 0.6 to 0.12
	/// gives distance 0.48 at 1.2 per second. With no clamp, the last value can pass toValue by one
	/// frame's step. Equal from and to values never call toMove.
	/// </summary>
	IEnumerator ValueMoverShine(float fromValue, float toValue, float AnimDuration, System.Action<float> toMove)
	{
		yield return null;

		float multiSign = 1;
		
		float valMove = 0;
		float distance = Mathf.Abs(fromValue - toValue);

		if (fromValue < toValue) {
			multiSign = 1f;
		} else {
			multiSign = -1f;
		}

		while (valMove < distance) {
			yield return null;
			valMove += Time.deltaTime * (distance / AnimDuration);
			float valToMove = valMove * multiSign + fromValue;
			
			if (toMove != null) {
				toMove(valToMove);
			}			
		}
	}

	
	IEnumerator SumRaysRotation() {
		yield return null;
		float angle = 0;		
		while (gameObject.activeSelf) {
			yield return null;	
			angle -= Time.deltaTime * 6;
			// Angle falls 6 degrees a second, one turn every 60 seconds, until the object is
			// deactivated.
			raysWheelTr.eulerAngles = new Vector3(0, 0, angle);
		}
	}
}

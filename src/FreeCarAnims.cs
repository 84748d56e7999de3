/*
 * Each frame this spins the circle and pushes a rising shader progress value to the free-car text.
 * FreeCarShineBg, a coroutine started by name, sweeps a shine across the background, pulses its
 * glow, pauses, and then starts itself again.
 */
using UnityEngine;
using System.Collections;

public class FreeCarAnims : MonoBehaviour
{
	public GameObject freeCar;
	public GameObject circle;
	public GameObject freeCarText;
	public GameObject freeCarBg;

	private Transform circleTr;
	private float shineProgress;

	// Use this for initialization
	void Start () {	
		
		circleTr = circle.transform;
	}

	private Vector3 cTemp;
	
	// Update is called once per frame
	void Update () {
	
		cTemp = circleTr.eulerAngles;
		// This decreases the circle's z angle by 20 degrees per second, frame-rate independent.
		cTemp.z += -20f * Time.deltaTime;
		circleTr.eulerAngles = cTemp;

		freeCarText.renderer.material.SetFloat("_Progress", shineProgress);

		// Nothing here resets shineProgress, so the text material gets a value that keeps rising
		// by 0.05 per second.
		shineProgress += 0.05f * Time.deltaTime;
	}


	IEnumerator FreeCarShineBg()
	{
		yield return null;

		float shineBgProgress = 0f;
		float shineBgGlow = 0f;

		// Progress falls by 0.5 per second, so the sweep from 0 to -1 takes about two seconds. The
		// glow, -2·sin(3.14·p), starts at 0, peaks near 2 at p = -0.5 and returns to about 0.
		while (shineBgProgress > -1f)
		{
			yield return null;

			shineBgProgress += Time.deltaTime * -0.5f;
			freeCarBg.renderer.material.SetFloat ("_Progress", shineBgProgress);

			// Determines the flash in/out, should be zero at start/end
			shineBgGlow = -Mathf.Sin (3.14f * shineBgProgress);
			shineBgGlow *= 2f;
			freeCarBg.renderer.material.SetFloat ("_ShineAmp", shineBgGlow);

		}

		yield return new WaitForSeconds(1.5f);

		// Starting a fresh instance by name after a 1.5 s pause keeps the shine looping until it
		// is stopped by that name.
		StartCoroutine("FreeCarShineBg");
	}
}

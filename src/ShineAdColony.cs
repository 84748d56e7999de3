/*
 * Sweeps the shader's _Progress from 1.4 toward 0 over shineTime, parks it at -0.4, then repeats
 * after three seconds unless stop is set.
 */
using UnityEngine;
using System.Collections;

public class ShineAdColony : MonoBehaviour {

	public float shineTime;
	public bool stop = false;
	public bool started = false;
	float val = 0f;
	public void StartShining()
	{
		StartCoroutine ("StartShiningCoroutine");
		if (!started) {
			started = true;		
				}
	}
	public void StopShining()
	{
		CancelInvoke ("StartShining");
	}

	IEnumerator StartShiningCoroutine()
	{
		float timePassed = 0f;
		while (timePassed < shineTime) {
			// At half of shineTime, val is 0.7.
			val = 1.4f - (timePassed / shineTime) * 1.4f;
			renderer.material.SetFloat ("_Progress", val);
			timePassed += Time.deltaTime;
			yield return null;
				}
		renderer.material.SetFloat ("_Progress", -0.4f);
		if(!stop)
		Invoke ("StartShining", 3f);
	}
}

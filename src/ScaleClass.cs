/*
 * Plays three-step bounce effects on any object through chained iTween scale tweens. Each step's
 * oncomplete names the next private method, with this component's GameObject as the callback
 * target and the animated object passed on as the parameter. The down bounce goes 0.6, then 1.25,
 * then 1 over 0.36 seconds, and the wave goes 0.9, then 1.05, then 1.
 */
using UnityEngine;


public class ScaleClass : MonoBehaviour
{

	public ScaleClass()
	{

	}

	void Start()
	{
	}

	public void ScaleDownPartA(GameObject gameObj)
	{
		// oncompletetarget must be this object because the follow-up methods live here and not on
		// gameObj. oncompleteparams carries gameObj into the next step.
		iTween.ScaleTo(gameObj, iTween.Hash("time",0.15f, "scale",new Vector3(0.6f, 0.6f, 1f), "easetype","easeOutSine","oncomplete","ScaleDownPartB","oncompleteparams", gameObj, "oncompletetarget", gameObject));
	}
	
	void ScaleDownPartB(GameObject gameObj)
	{		
		iTween.ScaleTo(gameObj, iTween.Hash("time",0.12f, "scale",new Vector3(1.25f, 1.25f, 1f), "easetype","easeInOutSine","oncomplete","ScaleDownPartC", "oncompleteparams", gameObj, "oncompletetarget", gameObject));
	}
	
	void ScaleDownPartC(GameObject gameObj)
	{	
		// The last step has no oncomplete, so the chain ends at a scale of 1.
		iTween.ScaleTo(gameObj, iTween.Hash("time",0.09f, "scale",new Vector3(1.0f, 1.0f, 1f), "easetype","easeInOutSine"));		
	}


	public void ScaleWavePartA(GameObject gameObj)
	{
		iTween.ScaleTo(gameObj, iTween.Hash("time",0.15f, "scale",new Vector3(0.9f, 0.9f, 1f), "easetype","easeOutSine","oncomplete","ScaleWavePartB","oncompleteparams", gameObj, "oncompletetarget", gameObject));
	}
	
	void ScaleWavePartB(GameObject gameObj)
	{		
		iTween.ScaleTo(gameObj, iTween.Hash("time",0.12f, "scale",new Vector3(1.05f, 1.05f, 1f), "easetype","easeInOutSine","oncomplete","ScaleWavePartC", "oncompleteparams", gameObj, "oncompletetarget", gameObject));		
	}
	
	void ScaleWavePartC(GameObject gameObj)
	{	
		iTween.ScaleTo(gameObj, iTween.Hash("time",0.09f, "scale",new Vector3(1.0f, 1.0f, 1f), "easetype","easeInOutSine"));		
	}
}

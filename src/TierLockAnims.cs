/*
 * Plays the tier-unlock animation. TierUnlockSeq times the stages: the lock bounce at once, the
 * locked texts dissolving at 0.5 seconds, the emblem moving up with the star and locked objects
 * fading at 1.0, and the unlocked texts fading in at 2.0. The lock bounce is an iTween callback
 * chain, TierUnlock then LockScaleDown then BoomStarParticle then LockAndPinPlate. Each step is
 * named in oncomplete with this object as the target, and the chain swaps the closed lock for the
 * open one and bursts particles.
 */
using UnityEngine;
using System.Collections;

public class TierLockAnims : MonoBehaviour
{		
	public GameObject tier;
	public GameObject tierEmblem;
	public GameObject lock_group;
	public GameObject lockSmall;	
	public GameObject lockSmallOpen;
	public GameObject particleUnlock;
	public GameObject tierStar;
	public GameObject[] tierLockedObj;
	public GameObject[] tierLockedTexts = new GameObject[2];
	public GameObject[] tierUnlockedTexts = new GameObject[2];
	

	void Start ()
	{	
		
	}
	
	/// <summary>
	/// This is an iterator, so it does nothing unless passed to StartCoroutine.
	/// </summary>
	public IEnumerator TierUnlockSeq()
	{
		yield return null;
		TierUnlock();
		yield return new WaitForSeconds(0.5f);	
		StartCoroutine("TierLockedTextsDissolve");
		yield return new WaitForSeconds(0.5f);	
		TierEmblemMoveUp();	
		StartCoroutine("TierStarFadeOut");
		StartCoroutine("TierLockedObjFadeOut");
		yield return new WaitForSeconds(1.0f);
		StartCoroutine("TierUnlockedTextsAppear");
	}
	
	void TierEmblemMoveUp()
	{
		iTween.MoveTo(tierEmblem, iTween.Hash("time", 1.5f, "easetype","easeInOutQuart", "islocal", true, "position", new Vector3(0f, 200f, 0f)));
		iTween.ScaleTo(tierEmblem, iTween.Hash("time", 1.5f, "easetype","easeInOutQuart", "scale", new Vector3(0.8f, 0.8f, 1f)));
	}

	IEnumerator TierStarFadeOut()
	{
		yield return null;		
		float alpha = 1;
		while (alpha > 0) {
			yield return new WaitForSeconds(0.1f);
			// Alpha goes 0.82, 0.64, 0.46, 0.28, 0.1, then -0.08, so the loop ends after six
			// steps, about 0.6 seconds, with a negative last alpha.
			alpha -= 0.18f;
			tierStar.renderer.material.color = new Color(1f, 1f, 1f, alpha);	
		}
	}
	
	IEnumerator TierLockedObjFadeOut()
	{
		yield return null;		
		float alpha = 1;
		while (alpha > 0) {
			yield return new WaitForSeconds(0.1f);
			alpha -= 0.18f;
			for (int i = 0; i < tierLockedObj.Length; i++) {
				tierLockedObj[i].renderer.material.color = new Color(1f, 1f, 1f, alpha);	
			}			
		}
	}	
	
	IEnumerator TierLockedTextsDissolve()
	{
		yield return null;
		
		for (int i = 0; i < tierLockedTexts.Length; i++) {
			// The waits add up, so text i starts after 0 + 0.05 + … + i·0.05 seconds. With two
			// texts they start at 0 and 0.05.
			yield return new WaitForSeconds(i * 0.05f);
			Coroutine tierTxtDissolve = StartCoroutine(TierTextFadeOut(i));
		}
	}
	
	
	IEnumerator TierTextFadeOut(int i)
	{
		yield return null;
		
		float alpha = 1;
		while (alpha > 0) {
			yield return null;
			// At 1.8 a second the fade takes about 0.56 seconds. The last value set can be
			// slightly below zero.
			alpha -= Time.deltaTime * 1.8f;
			tierLockedTexts[i].GetComponent<TextMesh>().color = new Color(0, 0, 0, alpha);
		}
	}	
	
	
	IEnumerator TierUnlockedTextsAppear()
	{
		yield return null;		

		for (int i = 0; i < tierUnlockedTexts.Length; i++) {
			yield return new WaitForSeconds(i * 0.05f);
			Coroutine tierTxtAppear = StartCoroutine(TierTextFadeIn(i));
			
		}
	}
	
	IEnumerator TierTextFadeIn(int i)
	{
		yield return null;
		
		float alpha = 0;
		while (alpha < 1) {
			yield return null;
			
			alpha += Time.deltaTime * 1.8f;
			tierUnlockedTexts[i].GetComponent<TextMesh>().color = new Color(0, 0, 0, alpha);
		}
	}	
	
	
		
	public void TierUnlock()
	{
		lockSmall.SetActive(true);
		lockSmallOpen.SetActive(false);
		
		// The lock scales up to 3.9 in 0.2 seconds, and LockScaleDown then returns it to 1 in 0.1
		// seconds.
		iTween.ScaleTo(lock_group, iTween.Hash("time",0.2f,"easetype","easeOutBack","scale",new Vector3(3.9f, 3.9f, 1f),
							  "oncomplete","LockScaleDown","oncompletetarget",gameObject));
	}
	

	void LockScaleDown()
	{
		iTween.ScaleTo(lock_group, iTween.Hash("time",0.1f,"easetype","easeOutBack","scale",new Vector3(1f, 1f, 1f),
							  				  "oncomplete","BoomStarParticle","oncompletetarget",gameObject));
		
	}
	
	
	void BoomStarParticle()
	{
		// The closed lock is swapped for the open one at the moment the lock group is back at
		// normal size.
		lockSmall.SetActive(false);
		lockSmallOpen.SetActive(true);
		
		iTween.ScaleTo(tierEmblem, iTween.Hash("time",0.15f,"easetype","easeOutBack","scale",new Vector3(0.9f, 0.9f, 0.9f),
							  "oncomplete","LockAndPinPlate","oncompletetarget",gameObject));
		
		StartCoroutine("BoomParticles");
	}
	
	
	void LockAndPinPlate()
	{
		LockScaleFadeOut();
		PinPlateBack();
	}
	
	void LockScaleFadeOut()
	{
		iTween.ScaleTo(lock_group, iTween.Hash("time",0.7f,"easetype","easeOutBack","scale",new Vector3(3f, 3f, 3f)));
		
		// Tint alpha is reset to 1 first, so ColorTo fades from fully visible, after 0.2 seconds
		// and over 0.3 seconds.
		lockSmallOpen.renderer.material.SetColor("_TintColor", new Color(1f, 1f, 1f, 1f));
		iTween.ColorTo(lockSmallOpen, iTween.Hash("a",0f,"delay",0.2f, "time",0.3f, "easetype","linear"));
	}
	
	void PinPlateBack()
	{
		iTween.ScaleTo(tierEmblem, iTween.Hash("time",0.25f,"easetype","easeOutBack","scale",new Vector3(1f, 1f, 1f)));
	}
	
	
	IEnumerator BoomParticles()
	{
		yield return null;			
		// Turning the object off and then on restarts its particle system from scratch.
		particleUnlock.SetActive(false);	
		particleUnlock.SetActive(true);	
		float counterTemp = 0;
		
		// Emission holds at 350 for about 0.1 seconds of frame time, then stops.
		while (counterTemp < 0.1f) {
			yield return null;			
			counterTemp += 1 * Time.deltaTime;	
			particleUnlock.particleSystem.emissionRate = 350;
		}
		
		particleUnlock.particleSystem.emissionRate = 0;
	}
	
}

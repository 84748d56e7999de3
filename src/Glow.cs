/*
 * Pulses material alpha forever via iTween, starting from transparent white and alternating fades
 * of glowTime/2 each.
 */
using UnityEngine;

public class Glow : MonoBehaviour
{
	public float glowTime;

	// Use this for initialization
	void Start () {
		renderer.material.color = new Color(1f, 1f, 1f, 0f);
		FadeIn();
	}
	
	private void FadeIn(){
		// Callbacks are looked up by name, so renaming FadeIn or FadeOut breaks the loop.
		iTween.FadeTo (this.gameObject, iTween.Hash ("alpha", 1f, "time", glowTime / 2, "oncompletetarget", this.gameObject, "oncomplete", "FadeOut"));
	}
	private void FadeOut(){
		iTween.FadeTo (this.gameObject, iTween.Hash ("alpha", 0f, "time", glowTime / 2, "oncompletetarget", this.gameObject, "oncomplete", "FadeIn"));
	}
}

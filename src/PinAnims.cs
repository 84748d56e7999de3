/*
 * Drives a level pin's unlock, star award and reset animations. iTween tweens pass control along
 * by naming their completion callbacks on this object. The unlock chain runs PinUnlock,
 * LockScaleDown, BoomStarParticle, LockAndPinPlate, then LockScaleFadeOut with StarsEmptyOn.
 * starIn separately pops in a filled star and bumps the pin. Two coroutines emit short particle
 * bursts, and _EffectAmount on colorImage is tweened to 0 on unlock and back to 1 on reset.
 * Renaming a private callback breaks its chain, because iTween finds it by string.
 */
using System.Collections;
using UnityEngine;


public class PinAnims : MonoBehaviour
{
	public GameObject pin;
	public Renderer colorImage;
	public GameObject lock_g;
	public GameObject lockSmall;
	public GameObject lockSmallOpen;
	public GameObject pinCircleImage;
	public GameObject particleUnlock;
	public GameObject pinPlate;
	public GameObject starEmpty1;
	public GameObject starEmpty2;
	public GameObject starEmpty3;
	public GameObject star;
	public GameObject starFullSmall;
	public GameObject starFullSmall2;
	public GameObject starFullSmall3;
	public GameObject starParticle;

	void Start ()
	{
	}

	public void PinUnActive()
	{
		// This stops particle emission and shrinks the circle to zero over 0.7 s. It also stops
		// any coroutines started under those two names.
		particleUnlock.particleSystem.emissionRate = 0;
		PinCircleScaleDown();
		StopCoroutine("PinSine");
		StopCoroutine("CircleScaleSine");
	}

	public void PinUnlock()
	{
		// The color tween waits 1.8 s. By then the star outlines, which fade in at about 0.95 to
		// 1.45 s into the chain, have appeared.
		ColorOn();
		lockSmall.SetActive(true);
		lockSmallOpen.SetActive(false);
		// The lock grows to 1.9 over 0.2 s, and its completion continues the chain on this object.
		iTween.ScaleTo(lock_g, iTween.Hash("time", .2f, "easetype", "easeOutBack", "scale", new Vector3(1.9f, 1.9f, 1.9f), "oncomplete", "LockScaleDown", "oncompletetarget", gameObject));	
		Invoke("PinSinStart", 2.5f);
	}

	public void PinReset()
	{
		// Returns the pin to its locked look: _EffectAmount goes 0 to 1 over 0.3 s, the lock scale
		// goes back to 1, and filled stars are hidden while empty ones drop to zero alpha.
		ColorOff();
		lockSmallOpen.SetActive(true);
		lock_g.transform.localScale = new Vector3(1f, 1f, 1f);
		lockSmall.SetActive(true);
		starFullSmall.SetActive(false);
		iTween.ColorTo(lockSmallOpen, iTween.Hash("a", 1f, "time", 0.2f, "easetype", "linear"));
		lockSmallOpen.SetActive(false);
		starFullSmall2.SetActive(false);
		starFullSmall3.SetActive(false);
		starEmpty1.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0f);
		starEmpty2.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0f);
		starEmpty3.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0f);
	}

	
	IEnumerator BoomParticles()
	{
		yield return null;
		// The object is switched off and on before emitting.
		particleUnlock.SetActive(false);
		particleUnlock.SetActive(true);
		float elapsed = 0f;

		
		// Emission stays at 350 until at least 0.1 s of frame time has accumulated, which is
		// usually several frames, and is then set to 0.
		while(elapsed < 0.1f)
		{
			yield return null;
			elapsed += 1 * Time.deltaTime;
			particleUnlock.particleSystem.emissionRate = 350;
		}
		particleUnlock.particleSystem.emissionRate = 0;
	}

	private void StarsEmptyOn()
	{
		// The alphas start at 0 so the fade-ins below begin from invisible.
		starEmpty1.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0f);
		starEmpty2.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0f);
		starEmpty3.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0f);
		starEmpty1.SetActive(true);
		starEmpty2.SetActive(true);
		starEmpty3.SetActive(true);
		// Each star goes from alpha 0 to 1 over 0.3 s. The delays put star 1 at 0.5–0.8 s and star
		// 3 at 0.7–1.0 s after this call.
		iTween.ValueTo(gameObject, iTween.Hash("from", new Color(1f,1f,1f,0f), "to", new Color(1f,1f,1f,1f), "time", 0.3f, "delay", 0.5f, "onupdate", "OnColorUpdatedStar1", "easetype", "linear"));
		// The three stars fade in 0.1 seconds apart; the second one's completion
		// continues the chain.
		iTween.ValueTo(gameObject, iTween.Hash("from", new Color(1f,1f,1f,0f), "to", new Color(1f,1f,1f,1f), "time", 0.3f, "delay", 0.6f, "onupdate", "OnColorUpdatedStar2",  "easetype", "linear", "oncomplete", "PinScaleUp", "oncompletetarget", gameObject));
		iTween.ValueTo(gameObject, iTween.Hash("from", new Color(1f,1f,1f,0f), "to", new Color(1f,1f,1f,1f), "time", 0.3f, "delay", 0.7f, "onupdate", "OnColorUpdatedStar3",  "easetype", "linear"));
	}
	
	private void OnColorUpdatedStar1(Color color)
	{
		// Each frame this receives the tweened color from the first ValueTo in StarsEmptyOn. The
		// next two handlers do the same for stars 2 and 3.
		starEmpty1.GetComponent<SpriteRenderer>().color = color;
	}
	
	private void OnColorUpdatedStar2(Color color)
	{
		starEmpty2.GetComponent<SpriteRenderer>().color = color;
	}
	
	private void OnColorUpdatedStar3(Color color)
	{
		starEmpty3.GetComponent<SpriteRenderer>().color = color;
	}

	private void PinCircleScaleDown()
	{
		iTween.ScaleTo(pinCircleImage, iTween.Hash("time", 0.7f, "easetype", "easeInBack", "scale", new Vector3(0f, 0f, 0f)));
	}

	private void ColorOff()
	{
		// This uses the same shader property as ColorOn, run the other way: 0 to 1 with no delay.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.3f, "delay", 0f, "onupdate", "OffColor",  "easetype", "linear"));
	}
	private void OffColor(float value)
	{
		colorImage.renderer.material.SetFloat("_EffectAmount", value);
	}
	private void ColorOn()
	{
		// This runs 1 to 0 over 0.3 s, starting after a 1.8 s delay.
		iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.3f, "delay", 1.8f, "onupdate", "OnColor",  "easetype", "linear"));
	}
	private void OnColor(float value)
	{
		colorImage.renderer.material.SetFloat("_EffectAmount", value);
	}

    IEnumerator BoomStarParticles()
    {
        yield return null;
        starParticle.SetActive(false);
        starParticle.SetActive(true);
        float elapsed = 0f;

        while (elapsed < 0.1f)
        {
            yield return null;
            elapsed += 1 * Time.deltaTime;
            // This is the same burst as BoomParticles, played on the star particle object.
            starParticle.particleSystem.emissionRate = 350;
        }
        starParticle.particleSystem.emissionRate = 0;
    }

	public void starIn()
	{
		starFullSmall.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
		// The star starts invisible and 50 times too large. The 0.45 s elastic shrink to 1 and the
		// 0.15 s fade-in run together, and the fade's completion fires the BoomStarParticles
		// burst.
		starFullSmall.transform.localScale = new Vector3(50f, 50f, 50f);
		starFullSmall.SetActive(true);
		iTween.ScaleTo(starFullSmall, iTween.Hash("time", 0.45f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f)));
		PinStarInBackOut();
		iTween.ValueTo(gameObject, iTween.Hash("from", new Color(1,1,1,0), "to", new Color(1,1,1,1), "time", 0.15f, "easetype", "linear", "onupdate", "StarAlphaUpdate", "oncomplete", "BoomStarParticles", "oncompletetarget", gameObject));
	}
	private void StarAlphaUpdate(Color color)
	{
		starFullSmall.GetComponent<SpriteRenderer>().color = color;
	}

	private void PinStarInBackOut()
	{
		// The pin grows to 1.05 after 0.2 s over 0.15 s. PinStarInBackIn then springs it to 1.2,
		// so it stays at 1.2 until something else rescales it.
		iTween.ScaleTo(pin, iTween.Hash("time", 0.15f, "easetype", "easeOutQuad", "scale", new Vector3(1.05f, 1.05f, 1.05f), "delay", 0.2f, "oncomplete", "PinStarInBackIn", "oncompletetarget", gameObject));
	}

	private void PinStarInBackIn()
	{
		iTween.ScaleTo(pin, iTween.Hash("time", 0.45f, "easetype", "easeOutElastic", "scale", new Vector3(1.2f, 1.2f, 1.2f)));
	}

	private void LockScaleDown()
	{
		// The completion target here is BoomStarParticle (singular), the next lock-chain step. It
		// is a separate method from the BoomStarParticles coroutine that starIn fires.
		iTween.ScaleTo(lock_g, iTween.Hash("time", .1f, "easetype", "easeOutBack", "scale", new Vector3(1f, 1f, 1f), "oncomplete", "BoomStarParticle", "oncompletetarget", gameObject));	
	}
 
	private void BoomStarParticle()
	{
		// In one frame this swaps the closed small lock for the open one, dips the plate to 0.9
		// and starts the unlock burst.
		lockSmall.SetActive(false);
		lockSmallOpen.SetActive(true);
		iTween.ScaleTo(pinPlate, iTween.Hash("time", 0.15f, "easetype", "easeOutBack", "scale", new Vector3(0.9f, 0.9f, 0.9f), "oncomplete", "LockAndPinPlate", "oncompletetarget", gameObject));	
		StartCoroutine("BoomParticles");
	}

	private void LockScaleFadeOut ()
	{
		iTween.ScaleTo(lock_g, iTween.Hash("time", .7f, "easetype", "easeOutBack", "scale", new Vector3(3f, 3f, 3f)));	
		// Tint alpha is forced to 1 first, so the open lock always fades from fully opaque, 0.2 s
		// later over 0.3 s, whatever a previous run left.
		lockSmallOpen.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1f, 1f, 1f, 1f));
		iTween.ColorTo(lockSmallOpen, iTween.Hash("a", 0f, "delay", 0.2f, "time", 0.3f, "easetype", "linear"));
		StarsEmptyOn();
	}

	private void PinPlateBack()
	{
		iTween.ScaleTo(pinPlate, iTween.Hash("time", 0.25f, "easetype", "easeOutBack", "scale", new Vector3(1f, 1f, 1f)));
	}

	private void LockAndPinPlate ()
	{
		// Both tweens start together: the lock swells to 3 over 0.7 s while the plate springs back
		// to 1 over 0.25 s.
		LockScaleFadeOut();
		PinPlateBack();
	}


}

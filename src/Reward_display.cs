/*
 * Animates a reward screen with coroutines and public iTween calls. Coroutines rain coins while
 * stepping down star-blink emission, fade a glow brush, and spin two selection circles.
 * GlowBrushMoveLeft starts a chain by callback name. The flare reaches its target and fires a
 * short speed-star burst, while the brush reaches its mark and calls GlowBrushMoveRight. That
 * sweeps both back and ends in RewardBack. RewardBack reverses the board, boost elements, circles
 * and text color, and stops CirclesRotation by name.
 */
using UnityEngine;
using System.Collections;

public class Reward_display : MonoBehaviour
{
	public GameObject boostElements;
	public GameObject boostsReward;
	public GameObject select_circle1;
	public GameObject select_circle2;
	public GameObject glowBrush;
	public GameObject glowBrush1;
	public GameObject glowBrush2;
	public GameObject glowBrushFlare;
	public GameObject fortuneRewardBoard;
	public GameObject rewardText;
	public GameObject particleSpeedStar;
	public GameObject particleSlowStar;
	public GameObject particleCoinRain;
	public GameObject particleStarBlink;

	void Start ()
	{
	}

	IEnumerator CoinsRain()
	{
		// After one frame, both particle objects turn on. Star-blink emission then steps to 150,
		// 80 and 35 at 0.5 s intervals. At 2.2 s the coin rain turns off and emission drops to 0,
		// and 2 s later the star-blink object turns off, about 4.2 s in all.
		yield return null;
		
		particleCoinRain.SetActive(true);
		particleStarBlink.SetActive(true);
		
		yield return new WaitForSeconds(0.5f);
			
		particleStarBlink.particleSystem.emissionRate = 150f;
		
		yield return new WaitForSeconds(0.5f);
			
		particleStarBlink.particleSystem.emissionRate = 80;
		
		yield return new WaitForSeconds(0.5f);
		
		particleStarBlink.particleSystem.emissionRate = 35;
		
		yield return new WaitForSeconds(0.7f);
		
		particleCoinRain.SetActive(false);
		particleStarBlink.particleSystem.emissionRate = 0;
		
		yield return new WaitForSeconds(2f);
		
		particleStarBlink.SetActive(false);
		
		StopCoroutine("CoinsRain");
	}

	public void SetParticleMaterial(Material newMaterial)
	{
		// Only the coin-rain material is replaced; star blink keeps its own.
		particleCoinRain.particleSystem.renderer.material = newMaterial;
	}
	
	public IEnumerator GlowBrushFadeInOut ()
	{
		yield return null;

		glowBrush.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
		glowBrush1.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
		glowBrush2.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
		glowBrushFlare.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);


		// Only the main brush is switched on here; the other three sprites just get the zero
		// alpha.
		glowBrush.SetActive(true);

		float alphaSprite = 0f;

		// Alpha rises 4 per second, so it reaches 0.55 or a little more in about 0.14 s, depending
		// on frame time. After a 0.2 s hold it falls 1 per second for about 0.55 s, and the last
		// frame can leave it slightly below 0.
		while(alphaSprite < 0.55f)
		{
			yield return null;

			alphaSprite += Time.deltaTime * 4;

			glowBrush.GetComponent<SpriteRenderer>().color = new Color(1,1,1,alphaSprite);
			glowBrush1.GetComponent<SpriteRenderer>().color = new Color(1,1,1,alphaSprite);
			glowBrush2.GetComponent<SpriteRenderer>().color = new Color(1,1,1,alphaSprite);
			glowBrushFlare.GetComponent<SpriteRenderer>().color = new Color(1,1,1,alphaSprite);
		}
		yield return new WaitForSeconds(0.2f);

		while(alphaSprite > 0f)
		{
			yield return null;
			
			alphaSprite -= Time.deltaTime;
			
			glowBrush.GetComponent<SpriteRenderer>().color = new Color(1,1,1,alphaSprite);
			glowBrush1.GetComponent<SpriteRenderer>().color = new Color(1,1,1,alphaSprite);
			glowBrush2.GetComponent<SpriteRenderer>().color = new Color(1,1,1,alphaSprite);
			glowBrushFlare.GetComponent<SpriteRenderer>().color = new Color(1,1,1,alphaSprite);
		}
	}

	public void GlowBrushMoveLeft()
	{
		glowBrushFlare.SetActive(true);
		// The brush reaches (0,-8,8) over 0.7 s and then calls GlowBrushMoveRight. The flare
		// reaches (571,-8,8) over 0.6 s and then calls BoomParticleOn, so the burst starts 0.1 s
		// before the return sweep.
		iTween.MoveTo(glowBrush, iTween.Hash("islocal", true, "easetype", "easeInOutQuad", "oncomplete", "GlowBrushMoveRight", "oncompletetarget", gameObject, "time", 0.7f, "position", new Vector3(0f, -8f, 8f)));
		iTween.MoveTo(glowBrushFlare, iTween.Hash("islocal", true, "easetype", "easeInOutQuad", "time", 0.6f, "position", new Vector3(571, -8, 8), "oncomplete", "BoomParticleOn", "oncompletetarget", gameObject));
	}

	public void GlowBrushMoveRight()
	{
		glowBrushFlare.SetActive(false);
		// The flare is hidden first. After 0.3 s both sweep for 1 s: the brush to x 571 and the
		// flare to x 19. The brush tween names GlowBrushFadeInOut as its start callback and
		// RewardBack as its completion, so RewardBack runs about 1.3 s after this call.
		iTween.MoveTo(glowBrush, iTween.Hash("islocal", true, "delay", 0.3f, "oncomplete", "RewardBack", "oncompletetarget", gameObject, "onstart", "GlowBrushFadeInOut", "onstarttarget", gameObject, "easetype", "easeInOutQuad", "time", 1f, "position", new Vector3(571, -8, 8)));
		iTween.MoveTo(glowBrushFlare, iTween.Hash("islocal", true, "delay", 0.3f, "easetype", "easeInOutQuad", "time", 1f, "position", new Vector3(19, -8, 8)));
	}

	public void BoostElementScaleUp()
	{
		// After 0.5 s the elements move to x -160 and grow to 3 in x and y over 1.2 s.
		// BoostElementScaleDown returns them to x -184.9 and scale 1 with no delay.
		iTween.MoveTo(boostElements, iTween.Hash("islocal", true, "delay", 0.5f, "easetype", "easeInOutSine", "time", 0.4f, "position", new Vector3(-160f, 0, -160)));	
		iTween.ScaleTo(boostElements, iTween.Hash("islocal", true, "delay", 0.5f,"easetype", "easeOutElastic", "time", 1.2f, "scale", new Vector3(3f, 3f, 1f)));
	}
	public void BoostElementScaleDown()
	{
		iTween.MoveTo(boostElements, iTween.Hash("islocal", true, "delay", 0f, "easetype", "easeInOutQuad", "time", 0.4f, "position", new Vector3(-184.9f, 0, -160)));
		iTween.ScaleTo(boostElements, iTween.Hash("islocal", true, "delay", 0f, "easetype", "easeInOutQuart", "time", 0.8f, "scale", new Vector3(1f, 1f, 1f)));
	}

	public void RewardBoardToRight()
	{
		// The board moves to x 100 after 0.5 s, and RewardBoardToLeft brings it back to x 40.
		iTween.MoveTo(fortuneRewardBoard, iTween.Hash("islocal", true, "delay", 0.5f, "easetype", "easeOutElastic", "time", 0.7f, "position", new Vector3(100, 0, -134)));
	}

	public void RewardBoardToLeft()
	{
		iTween.MoveTo(fortuneRewardBoard, iTween.Hash("islocal", true, "delay", 0.1f, "easetype", "easeOutQuad", "time", 0.4f, "position", new Vector3(40, 0, -134)));
	}
	
	public IEnumerator CirclesRotation()
	{
		yield return null;

		float angle = 0f;	
		// The loop never exits on its own. Angle grows 50 degrees per second, so circle 1 turns at
		// 100 deg/s and circle 2 at 50 deg/s the other way.
		while(true)
		{
			yield return null;

			angle += Time.deltaTime * 50f;
			select_circle1.transform.eulerAngles = new Vector3(0, 0, angle * 2f);
			select_circle2.transform.eulerAngles = new Vector3(0, 0, -angle);
		}
	}

	public void CyclesScaleUp()
	{
		select_circle1.SetActive(true);
		select_circle2.SetActive(true);
		// Both circles grow after 0.5 s, with circle 2 keeping z at 1. CyclesScaleDown shrinks
		// them to 0.1 but leaves them active, while HideCycles only deactivates them.
		iTween.ScaleTo(select_circle1, iTween.Hash("islocal", true, "delay", 0.5f, "easetype", "easeOutElastic", "time", 1.2f, "scale", new Vector3(0.27f, 0.27f, 0.27f)));
		iTween.ScaleTo(select_circle2, iTween.Hash("islocal", true, "delay", 0.5f, "easetype", "easeOutElastic", "time", 1.2f, "scale", new Vector3(0.4f, 0.4f, 1f)));
	}

	public void HideCycles()
	{
		select_circle1.SetActive(false);
		select_circle2.SetActive(false);
	}

	public void CyclesScaleDown()
	{
		iTween.ScaleTo(select_circle1, iTween.Hash("islocal", true, "delay", 0.2f, "easetype", "easeInQuad", "time", 0.8f, "scale", new Vector3(0.1f, 0.1f, 0.1f)));
		iTween.ScaleTo(select_circle2, iTween.Hash("islocal", true, "delay", 0.2f, "easetype", "easeInQuad", "time", 0.8f, "scale", new Vector3(0.1f, 0.1f, 1f)));
	}


	public void BoostTextColorToWhite()
	{
		// The text goes from orange to white after 1.4 s, taking 0.1 s. Completion then runs
		// BoostTextColorToFFA400, which fades back to orange after 0.5 s over 1 s. Both feed
		// ColorUpdate, which needs a TextMesh on rewardText.
		iTween.ValueTo (gameObject, iTween.Hash ("from", new Color(1, 0.643f, 0f, 1f), "to", new Color(1, 1, 1, 1), "delay", 1.4f, "onupdate", "ColorUpdate", "oncomplete", "BoostTextColorToFFA400", "oncompletetarget", gameObject, "time", 0.1f));
	}

	public void BoostTextColorToFFA400()
	{
		iTween.ValueTo (gameObject, iTween.Hash ("from", new Color(1, 1, 1, 1), "to", new Color(1, 0.643f, 0f, 1f), "delay", 0.5f, "onupdate", "ColorUpdate", "time", 1f));
	}

	public void ColorUpdate(Color color)
	{
		rewardText.GetComponent<TextMesh>().color = color;
	}

	public void BoomParticleOn()
	{
		particleSpeedStar.SetActive(true);
		// The speed-star particles stay on for 0.7 s.
		Invoke("BoomParticleOff", 0.7f);
	}

	public void BoomParticleOff()
	{
		particleSpeedStar.SetActive(false);
	}

	public void RewardBack()
	{
		CyclesScaleDown();
		RewardBoardToLeft();
		BoostElementScaleDown();
		BoostTextColorToFFA400();
		// A stop by name ends a CirclesRotation that was started by the same string name.
		StopCoroutine("CirclesRotation");
	}
}

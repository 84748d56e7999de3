/*
 * Runs the cloud-clearing effect. ParticleAndClouds, which must be run with StartCoroutine, turns
 * on the cloud particles and moves the emitter down. It then calls CloudsDissolve to slide the
 * four clouds outward and fade them out through CloudAlphaDissolve, and starts DarkCloudsDissolve
 * after 0.5 s. 1.5 s later it stops emission and snaps the emitter back up. CloudsUnDissolve
 * slides the clouds back and fades them in again.
 */
using UnityEngine;
using System.Collections;

public class Clouds_anims : MonoBehaviour 
{
  public GameObject cloudA, cloudB, cloudC, cloudD;
  public SpriteRenderer[] darkClouds;
  public GameObject cloudsParticle;

	void Start () 
  {
		StartCoroutine("FlyingClouds");
	}

  /// <summary>
  /// Lowers darkClouds[i]'s alpha from 0.1 by 1.8 per second, reaching 0 after about 0.056 s; the
  /// loop ends once alpha is no longer above 0.
  /// </summary>
  IEnumerator DarkCloudFadeOut(int i)
  {
    yield return null;
    var alpha = 0.1f;
    while (alpha > 0f)
    {
      yield return null;
      alpha = alpha - (Time.deltaTime * 1.8f);
      darkClouds[i].color = new Vector4(1f, 1f, 1f, alpha);
    }
  }
	
	/// <summary>
	/// Pauses i × 0.07 s before each index i, so the pauses add up: four entries take 0 + 0.07 +
	/// 0.14 + 0.21 = 0.42 s.
	/// </summary>
	IEnumerator DarkCloudsDissolve()
	{
		yield return null;
		for (var i = 0; i < darkClouds.Length; i++)
		{
			yield return new WaitForSeconds(i * 0.07f);
		}
	}

  public IEnumerator ParticleAndClouds()
  {
    yield return null;
    cloudsParticle.particleSystem.emissionRate = 12;
    iTween.MoveTo(cloudsParticle, iTween.Hash("time", 1.5f, "easetype", "linear", "islocal", true , 
    "position", new Vector3(40f, -800f, -40f)));
    CloudsDissolve();
    // Emission stops 2 s after the first frame, once the 1.5 s move has ended, while the cloud
    // fade (0.5 s delay plus 2 s) is still running.
    yield return new WaitForSeconds(0.5f);
    StartCoroutine("DarkCloudsDissolve");
		yield return new WaitForSeconds(1.5f);
    cloudsParticle.particleSystem.emissionRate = 0;
    iTween.MoveTo(cloudsParticle, iTween.Hash("time", 0.1f, "easetype", "linear", "islocal", true , 
    "position", new Vector3(40f, 600f, -40f)));
  }

	/// <summary>
	/// Runs for the life of the component, adding 50 per second to a local count.
	/// </summary>
	IEnumerator FlyingClouds()
	{
		yield return null;
		var count = 0f;
		while (true)
		{
			yield return null;
			count = count + Time.deltaTime * 50;
		}
	}

  /// <summary>
  /// easeInQuart starts slow and speeds up, so the clouds leave quickly at the end; no
  /// onupdatetarget is given, so iTween sends CloudAlphaDissolve to this object.
  /// </summary>
  void CloudsDissolve()
  {
    iTween.MoveTo(cloudA, iTween.Hash("time", 2.5f, "easetype", "easeInQuart", "islocal", true , 
    "position", new Vector3(400f, 89f, 0f)));
    iTween.MoveTo(cloudB, iTween.Hash("time", 2.5f, "easetype", "easeInQuart", "islocal", true , 
    "position", new Vector3(-400f, 59f, 0f)));
    iTween.MoveTo(cloudC, iTween.Hash("time", 2.5f, "easetype", "easeInQuart", "islocal", true , 
    "position", new Vector3(-236f, -21f, 0f)));
    iTween.MoveTo(cloudD, iTween.Hash("time", 2.5f, "easetype", "easeInQuart", "islocal", true , 
    "position", new Vector3(240f, -53f, 0f)));

    iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "delay", 0.5f, "time", 2f, "easetype", "easeInQuad", "onupdate", "CloudAlphaDissolve"));
  }

  /// <summary>
  /// Reverses CloudsDissolve in 1.5 s with easeOutQuart, fast at first, and fades alpha from 0 to 1
  /// after a 0.5 s delay.
  /// </summary>
  void CloudsUnDissolve()
  {

    iTween.MoveTo(cloudA, iTween.Hash("time", 1.5f, "easetype", "easeOutQuart", "islocal", true , 
    "position", new Vector3(122f, 89f, 0f)));
    iTween.MoveTo(cloudB, iTween.Hash("time", 1.5f, "easetype", "easeOutQuart", "islocal", true , 
    "position", new Vector3(1f, 59f, 0f)));
    iTween.MoveTo(cloudC, iTween.Hash("time", 1.5f, "easetype", "easeOutQuart", "islocal", true , 
    "position", new Vector3(-41f, -21f, 0f)));
    iTween.MoveTo(cloudD, iTween.Hash("time", 1.5f, "easetype", "easeOutQuart", "islocal", true , 
    "position", new Vector3(74f, -53f, 0f)));

		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "delay", 0.5f, "time", 1f, "easetype", "easeOutQuad", "onupdate", "CloudAlphaDissolve"));
	}

	/// <summary>
	/// Sets a white tint with the given alpha on all four clouds; renderer.material gives each
	/// cloud its own material copy, so other users of the shared material keep theirs.
	/// </summary>
	void CloudAlphaDissolve(float alpha)
	{
    cloudA.renderer.material.color = new Vector4(1f, 1f, 1f, alpha);
		cloudB.renderer.material.color = new Vector4(1f, 1f, 1f, alpha);
		cloudC.renderer.material.color = new Vector4(1f, 1f, 1f, alpha);
		cloudD.renderer.material.color = new Vector4(1f, 1f, 1f, alpha);
	}
}

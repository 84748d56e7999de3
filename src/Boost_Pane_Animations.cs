/*
 * Drives the four-boost lottery pane. A click squashes and springs the random button, then a tween
 * carries a number from 100 to a fixed end for the chosen boost. Each frame that number is reduced
 * to a 0–100 sweep position, which lights and swells whichever boosts' windows it falls in. When
 * the tween finishes, the winner gets circle, scale, particle and shader animations. RandomClick
 * must come first; StopAnims ends the sweep early and shows the same boost directly. Per-frame
 * work runs only while the Boosts instance object is active.
 */
using UnityEngine;
using System.Collections;

public class Boost_Pane_Animations : MonoBehaviour 
{
	/// <summary>
	/// Index i of each of these four arrays belongs to the same boost; the loops and winner indices
	/// use 0 to 3, so each array needs four assigned objects.
	/// </summary>
	public GameObject[] selectCircle = new GameObject[4];
	public GameObject[] boost = new GameObject[4];
	public GameObject[] particle = new GameObject[4];
	public GameObject[] winCircle = new GameObject[4];
	public GameObject selectCircleB5;
	public GameObject sfera;
	public GameObject randomBtn;
	/// <summary>
	/// Position of the sweep inside the window of the boost being evaluated, rescaled to 0 at the
	/// window's start and 100 at its end; rewritten by every LotteryGlow call.
	/// </summary>
	private float internalProgress;
	/// <summary>
	/// Holds the last frame's Time.deltaTime, written by LotteryRun.
	/// </summary>
	private float lottRun;
	/// <summary>
	/// Remainder of iTweenNumber past its last whole hundred, as 0 to 100; recomputed each active
	/// frame by ToOneHundred.
	/// </summary>
	private float sweepPercent;
  /// <summary>
  /// Set by RandomClick and cleared by WinnerAnim; ScaleAndGlow does nothing while it is false.
  /// </summary>
  private bool sweepGlowOn = false;
	/// <summary>
	/// 1-based boost number from the last RandomClick, reused by StopAnims.
	/// </summary>
	private int currentBoost;
	/// <summary>
	/// Overwritten once by LottAuto in Start, so the inspector value does not survive.
	/// </summary>
	[Range(0f,2000f)]
	public float lotteryPercent = 100f;
	private bool lotteryOn = true;
	/// <summary>
	/// Value moved by the sweep tween through tweenOnUpdateCallBack; 100 is the resting value and
	/// maps to sweep position 0.
	/// </summary>
	private float iTweenNumber = 100f;

  void Start () 
  {
		StartCoroutine("LotteryRun");
		// LotteryRun yields before it first assigns lottRun, so LottAuto here reads lottRun's
		// default 0.
		LottAuto();
  }

  void Update () 
  {
		// activeSelf checks only the Boosts object's own flag, not its parents. ToOneHundred runs
		// before ScaleAndGlow so the glow uses this frame's sweep position.
		if (Boosts.instance.gameObject.activeSelf)
		{
			WinCircleRot();
			ToOneHundred(iTweenNumber);
			ScaleAndGlow();
		}
  }

	/// <summary>
	/// Named as the onupdate handler in BoostHit's ValueTo; iTween calls it with each interpolated
	/// value.
	/// </summary>
	void tweenOnUpdateCallBack(float newValue)
	{
		iTweenNumber = newValue;
	}
	

	/// <summary>
	/// Maps progress into the window between fromPercent and toPercent. Over the first 45 of that
	/// window the circle's tint and the boost's scale rise, alpha holds at 0.5 from 45 to 55, and
	/// both fall after 55. Example: window 13–62 with progress 37.5 gives internalProgress 24.5 ×
	/// 100/49 = 50, the held band. Progress equal to either bound counts as outside and only clears
	/// the alpha; scale is left as last set.
	/// </summary>
	void LotteryGlow(GameObject circle, GameObject boost, float fromPercent, float toPercent, float progress)
	{
		internalProgress = (progress - fromPercent) * (100/(toPercent-fromPercent));
		if (progress > fromPercent && progress < toPercent)
		{
			if (internalProgress < 45)
			{
				circle.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1f, 1f, 1f, internalProgress / 90));
				boost.transform.localScale = new Vector3(1f + internalProgress / 270, 1f + internalProgress / 270, 1f + internalProgress / 270);
			}
			else if (internalProgress > 55)
			{
				var cross = 0f;
				// cross starts at 100 when internalProgress is 55 and drops by 2.22 per unit,
				// reaching about 0.1 at 100, so alpha falls from 0.5 and scale from about 1.167,
				// the values the rising branch ends on.
				cross = 100f-((internalProgress-55)*2.22f);
				circle.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1f, 1f, 1f, cross / 200));
				boost.transform.localScale = new Vector3(1f + cross / 600, 1f + cross / 600, 1f + cross / 600);
			}
			else
			{
				// The held band keeps alpha at 0.5 and leaves the boost at the scale the rising
				// branch reached.
				circle.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1f, 1f, 1f, 0.5f));
			}
		}
		else
		{
			circle.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1f, 1f, 1f, 0f));
		}
	}

	/// <summary>
	/// Runs for the life of the component, replacing lottRun each frame with that frame's delta
	/// time rather than accumulating it. Started by name, so StopCoroutine with the same string can
	/// end it.
	/// </summary>
	IEnumerator LotteryRun()
	{
		yield return null;
		lottRun = 0f;
		while (true)
		{
			yield return null;
			lottRun = Time.deltaTime;
		}
	}

  private void LottAuto () 
  {
    // Only called from Start; with lotteryOn false the percent is fixed at 62.5.
    if (lotteryOn == true) 
    {
        lotteryPercent = lottRun;
    }
    else
    {
        lotteryPercent = 62.5f;
    }
  }

	/// <summary>
	/// Shows all four select circles so the sweep glow in LotteryGlow has visible targets.
	/// </summary>
	public void CircleOn()
	{
		for (int i = 0; i < 4; i++)
		{
			selectCircle[i].SetActive(true);
		}
	}

	/// <summary>
	/// Keeps only the part of value beyond whole hundreds, scaled to 0–100: 537.5 gives floor 5,
	/// remainder 0.375, result 37.5. A sweep from 100 to 537.5 therefore runs 0 to 100 four times
	/// and stops at 37.5.
	/// </summary>
	private void ToOneHundred(float value)
	{
		var wholeHundreds = 0f;
    wholeHundreds = Mathf.Floor(value/100);
    sweepPercent = value/100 - wholeHundreds;
    sweepPercent = sweepPercent * 100f;
	}

	/// <summary>
	/// iTween.Stop on this object ends the sweep ValueTo, so WinnerAnim is not called, and
	/// SelectBoost shows the result at once. currentBoost must already be 1 to 4 from RandomClick,
	/// since SelectBoost indexes particle with it minus one.
	/// </summary>
	public void StopAnims()
	{
		iTween.Stop(transform.gameObject);
		SelectBoost(currentBoost);
	}

  /// <summary>
  /// bstNumber (1 to 4) is the boost that will win; the caller decides it. The button squashes to
  /// half scale in 0.05 s and iTween then calls LotterySpring on this object with the same number.
  /// </summary>
  public void RandomClick (int bstNumber) 
  {
		sweepGlowOn = true;
		currentBoost = bstNumber;
		CircleOn();
    iTween.ScaleTo(randomBtn, iTween.Hash("time", 0.05f, "easetype", "easeOutBack", "scale", new Vector3(0.5f, 0.5f, 0.5f),
		"oncomplete","LotterySpring", "oncompleteparams", bstNumber, "oncompletetarget", gameObject));
  }

	/// <summary>
	/// Shrinks selectCircleB5 to zero over 0.4 s; bstNumber is not read.
	/// </summary>
	void RandomBtnCircle (int bstNumber)
	{
		iTween.ScaleTo(selectCircleB5, iTween.Hash("time", 0.4f, "easetype", "easeInSine", "scale", new Vector3(0f, 0f, 0f)));
	}

	/// <summary>
	/// Springs the button back to full scale while the sweep starts.
	/// </summary>
	void LotterySpring (int bstNumber)
	{
    iTween.ScaleTo(randomBtn, iTween.Hash("time", 1f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f)));
		BoostHit(bstNumber);
		// BoostHit has already passed 100 as the tween's start, so this 200 gives the same sweep
		// position 0 until the first update callback overwrites it.
		iTweenNumber = 200;
	}

	/// <summary>
	/// Picks the sweep end and winner index for bstNumber and tweens iTweenNumber there over 2.0 to
	/// 2.7 s with easeOutQuad. The sweep slows into the winner and then calls WinnerAnim with the
	/// 0-based index. Any other number keeps sweepEnd 0 and index 0, so the tween runs down from
	/// 100 to 0 and still ends in WinnerAnim(0).
	/// </summary>
	private void BoostHit(int bstNumber)
	{
		var sweepEnd = 0f;
		var tweenDur = 0f;
		var ranNumber = Random.Range(0f, 7f);
		tweenDur = 2f + ranNumber / 10;
		var winnerIndex = 0;
		switch (bstNumber)
		{
			case 1:
				// Each end value leaves sweepPercent at the centre of that boost's window: 512.5
				// gives 12.5, 537.5 gives 37.5, 562.5 gives 62.5, 587.5 gives 87.5.
				sweepEnd = 512.5f;
				winnerIndex = 0;
			break;
			
			case 2:
				winnerIndex = 1;
				sweepEnd = 537.5f;
			break;

			case 3:
				winnerIndex = 2;
				sweepEnd = 562.5f;
			break;

			case 4:
				winnerIndex = 3;
				sweepEnd = 587.5f;
			break;
		}


		// Resetting the start to 100 makes every sweep cover the same distance whatever the
		// previous run left behind.
		iTweenNumber = 100f;
		iTween.ValueTo(gameObject, iTween.Hash("from", iTweenNumber, "to", sweepEnd, "time", tweenDur, "oncomplete", "WinnerAnim", 
		"oncompleteparams", winnerIndex, "oncompletetarget", gameObject, "onupdatetarget", gameObject, "onupdate", "tweenOnUpdateCallBack", "easetype", "easeOutQuad"));
	}

	/// <summary>
	/// Paired with the rate of 20 set by the caller: emission runs for one second and then stops.
	/// </summary>
	IEnumerator HideParticles(int particleNum)
	{
		yield return new WaitForSeconds(1.0f);
		particle[particleNum].GetComponent<ParticleSystem>().emissionRate = 0f;
	}

  /// <summary>
  /// Takes a 1-based boost number and hides every select circle. It then shows and animates only
  /// the chosen one, using the scale sequence WinnerAnim uses but without the shader move. A number
  /// outside 1 to 4 fails at the particle index before the switch is reached.
  /// </summary>
  public void SelectBoost (int boostNum) 
  {
		for (int i = 0; i < 4; i++)
		{
			selectCircle[i].SetActive(false);
		}
    particle[boostNum - 1].GetComponent<ParticleSystem>().emissionRate = 20f;
    StartCoroutine(HideParticles(boostNum - 1));

		switch (boostNum)
		{
			case 1 :
				selectCircle[0].SetActive(true);
          selectCircle[0].GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1, 1, 1, 0.5f));
				iTween.ScaleTo(winCircle[0], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f)));
				iTween.ScaleTo(selectCircle[0], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(0.77f, 0.77f, 0.77f)));
        // The boost grows toward 1.4 and, after a 1 s delay, a second tween takes it back to 1;
        // the select circle likewise pops to 0.77 and settles to 0.6 after 1 s.
        iTween.ScaleTo(boost[0], iTween.Hash("time", 2f, "easetype", "easeOutElastic", "scale", new Vector3(1.4f, 1.4f, 1.4f)));
        iTween.ScaleTo(boost[0], iTween.Hash("time", 1f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f), "delay", 1f));
        iTween.ScaleTo(selectCircle[0], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(0.6f, 0.6f, 0.6f), "delay", 1f));
			break;
			case 2 :
				selectCircle[1].SetActive(true);
				selectCircle[1].GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1, 1, 1, 0.5f));
				iTween.ScaleTo(winCircle[1], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f)));
				iTween.ScaleTo(selectCircle[1], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(0.77f, 0.77f, 0.77f)));
        iTween.ScaleTo(boost[1], iTween.Hash("time", 2f, "easetype", "easeOutElastic", "scale", new Vector3(1.4f, 1.4f, 1.4f)));
        iTween.ScaleTo(boost[1], iTween.Hash("time", 1f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f), "delay", 1f));
        iTween.ScaleTo(selectCircle[1], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(0.6f, 0.6f, 0.6f), "delay", 1f));
			break;
			case 3 :
				selectCircle[2].SetActive(true);
				selectCircle[2].GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1, 1, 1, 0.5f));
				iTween.ScaleTo(winCircle[2], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f)));
				iTween.ScaleTo(selectCircle[2], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(0.77f, 0.77f, 0.77f)));
        iTween.ScaleTo(boost[2], iTween.Hash("time", 2f, "easetype", "easeOutElastic", "scale", new Vector3(1.4f, 1.4f, 1.4f)));
        iTween.ScaleTo(boost[2], iTween.Hash("time", 1f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f), "delay", 1f));
        iTween.ScaleTo(selectCircle[2], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(0.6f, 0.6f, 0.6f), "delay", 1f));
			break;
			case 4 :
        selectCircle[3].SetActive(true);
				selectCircle[3].GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1, 1, 1, 0.5f));
				iTween.ScaleTo(winCircle[3], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f)));
				iTween.ScaleTo(selectCircle[3], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(0.77f, 0.77f, 0.77f)));
        iTween.ScaleTo(boost[3], iTween.Hash("time", 2f, "easetype", "easeOutElastic", "scale", new Vector3(1.4f, 1.4f, 1.4f)));
        iTween.ScaleTo(boost[3], iTween.Hash("time", 1f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f), "delay", 1f));
        iTween.ScaleTo(selectCircle[3], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(0.6f, 0.6f, 0.6f), "delay", 1f));
			break;
		}
	}

	/// <summary>
	/// Receives the 0-based winner index from BoostHit's oncomplete.
	/// </summary>
	void WinnerAnim(int selWin)
	{
		// Turning sweepGlowOn off stops ScaleAndGlow, so the glow no longer overrides the win scaling.
		sweepGlowOn = false;
		iTween.ScaleTo(winCircle[selWin], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f)));
		iTween.ScaleTo(selectCircle[selWin], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(0.77f, 0.77f, 0.77f)));
		iTween.ScaleTo(boost[selWin], iTween.Hash("time", 2f, "easetype", "easeOutElastic", "scale", new Vector3(1.4f, 1.4f, 1.4f)));
		iTween.ScaleTo(boost[selWin], iTween.Hash("time", 1f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f), "delay", 1f));
		iTween.ScaleTo(selectCircle[selWin], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(0.6f, 0.6f, 0.6f), "delay", 1f));
		particle[selWin].GetComponent<ParticleSystem>().emissionRate = 20f;
    StartCoroutine(HideParticles(selWin));
		// Each case lowers that boost's material _Progress over 0.7 s from its own starting value,
		// by 0.18 to 0.21.
		switch (selWin)
		{
			case 0 :
        StartCoroutine(ValueMover(-0.08f, -0.28f, 0.7f, (a)=>
        {
          boost[0].GetComponent<Renderer>().material.SetFloat("_Progress", a);
        }));
			break;
			case 1 :

			StartCoroutine(ValueMover(0.05f, -0.16f, 0.7f, (a)=>
			{
				boost[1].GetComponent<Renderer>().material.SetFloat("_Progress", a);
			}));
      break;
			case 2 :
        StartCoroutine(ValueMover(-0.53f, -0.71f, 0.7f, (a)=>
        {
          boost[2].GetComponent<Renderer>().material.SetFloat("_Progress", a);
        }));
			break;
			case 3 :
        StartCoroutine(ValueMover(0.42f, 0.22f, 0.7f, (a)=>
        {
          boost[3].GetComponent<Renderer>().material.SetFloat("_Progress", a);
        }));
			break;
		}
	}

	/// <summary>
	/// Returns the pane to rest: sweep position 0, boosts at scale 1, win circles shrunk to
	/// nothing, select circles hidden and particles off.
	/// </summary>
	void CircleScaleReset()
	{
		iTweenNumber = 100f;
		for (int i = 0; i < 4; i++)
		{
			iTween.ScaleTo(boost[i], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(1f, 1f, 1f)));
			iTween.ScaleTo(winCircle[i], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(0f, 0f, 0f)));
      selectCircle[i].SetActive(false);
			iTween.ScaleTo(selectCircle[i], iTween.Hash("time", 0.35f, "easetype", "easeOutElastic", "scale", new Vector3(0.7f, 0.7f, 0.7f)));
			particle[i].GetComponent<ParticleSystem>().emissionRate = 0f;
		}
	}

	/// <summary>
	/// Spins each select circle at 30 degrees per second and each win circle at 45 the opposite way
	/// around local Z, scaled by frame time so speed does not depend on frame rate.
	/// </summary>
	private void WinCircleRot()
	{
		for (var i = 0; i < 4; i++)
    {
      selectCircle[i].transform.Rotate(0f, 0f, 30f * Time.deltaTime);
      winCircle[i].transform.Rotate(0f, 0f, -45f * Time.deltaTime);
    }
	}

	/// <summary>
	/// The four windows overlap, so every sweep position strictly between 0 and 100 lights one or
	/// two boosts and the glow hands over smoothly; at exactly 0, which whole hundreds give, none
	/// is lit.
	/// </summary>
	private void ScaleAndGlow () 
  {
    if (sweepGlowOn == true)
    {
      LotteryGlow(selectCircle[0], boost[0], 0f, 37f, sweepPercent);
      LotteryGlow(selectCircle[1], boost[1], 13f, 62f, sweepPercent);
      LotteryGlow(selectCircle[2], boost[2], 38f, 87f, sweepPercent);
      LotteryGlow(selectCircle[3], boost[3], 63f, 100f, sweepPercent);
    }
	}

  /// <summary>
  /// Waits one frame, then each frame adds deltaTime × distance / AnimDuration to the distance
  /// covered and passes toMove the value fromValue moved that far toward toValue. Example: -0.08 to
  /// -0.28 over 0.7 s covers 0.2 at about 0.286 per second. Equal from and to values make distance
  /// 0, so the loop never runs and toMove is never called.
  /// </summary>
  private IEnumerator ValueMover (float fromValue, float toValue, float AnimDuration, System.Action<float> toMove)
  {
		yield return null;
		var multiSign = 1f;
		var valMove = 0f;
		var distance = Mathf.Abs(fromValue - toValue);
		
		if (fromValue < toValue)
		{
			multiSign = 1f;
		}
		else
		{
			multiSign = -1f;
		}
		
		while (valMove < distance)
    {
			yield return null;
      valMove = valMove + Time.deltaTime * (distance / AnimDuration);
      var valToMove = valMove * multiSign + fromValue;
      if (toMove != null)
      {
        toMove(valToMove);
      }
		}
  }

	/// <summary>
	/// Steps from fromValue toward toValue with the same rate rule as ValueMover but writes each
	/// value straight into boost[0]'s _Progress.
	/// </summary>
	IEnumerator ValueAdd(float valToMove, float fromValue, float toValue, float AnimDuration)
	{
		var boostMat = new Material[boost.Length];
		for (var i = 0; i < boost.Length; i++)
		{
			boostMat[i] = boost[i].GetComponent<Renderer>().material;
		}
		yield return null;
		var multiSign = 1f;
		var valMove = 0f;
		var distance = Mathf.Abs(fromValue - toValue);
		
		if (fromValue < toValue)
		{
			multiSign = 1f;
		}
		else
		{
			multiSign = -1f;
		}
		
		while (valMove < distance)
		{
			yield return null;
			valMove = valMove + Time.deltaTime * (distance / AnimDuration);
			valToMove = valMove * multiSign + fromValue;
			boost[0].GetComponent<Renderer>().material.SetFloat("_Progress", valToMove);
		}
	}
}

/*
 * Plays a reward animation made of chained coroutines. GameCheckIn squashes the claim button, pops
 * the check object in, drives its material's "_Progress" float through ValueMoverShine, and then
 * starts CoinsPremiumRain. CoinsPremiumRain turns on coin and star particles, steps the star
 * emission rate down, and turns them off again.
 */
using UnityEngine;
using System.Collections;

public class AchievenentsAnims : MonoBehaviour
{
    public GameObject particleCoinPremiumRain;
    public GameObject particleStarsBlink;
    public GameObject gameCheck;
    public GameObject claimButton;
    // Use this for initialization
    void Start()
    {
	
    }

    IEnumerator CoinsPremiumRain() {
		
        yield return null;

        particleCoinPremiumRain.SetActive(true);

        particleStarsBlink.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        particleStarsBlink.particleSystem.emissionRate = 150;

        yield return new WaitForSeconds(0.5f);

        particleStarsBlink.particleSystem.emissionRate = 80;

        yield return new WaitForSeconds(0.5f);

        particleStarsBlink.particleSystem.emissionRate = 35;

        yield return new WaitForSeconds(0.7f);

        particleCoinPremiumRain.SetActive(false);

        particleStarsBlink.particleSystem.emissionRate = 0;

        yield return new WaitForSeconds(2f);

        particleStarsBlink.SetActive(false);


        StopCoroutine("CoinsRain");
    }

    IEnumerator GameCheckIn()
    {
        yield return null;

        // Scaling X to 0 collapses the button horizontally while Y and Z stay at 1.
        iTween.ScaleTo(claimButton, iTween.Hash("time", 0.7f, "scale", new Vector3(0f, 1f, 1f), "easetype", "easeInElastic"));

        yield return new WaitForSeconds(0.8f);

        iTween.ScaleTo(gameCheck, iTween.Hash("time", 0.7f, "scale", new Vector3(0.9f, 0.9f, 1f), "easetype", "easeOutElastic"));

        yield return new WaitForSeconds(0.3f);

        StartCoroutine(ValueMoverShine(0.6f, 0.12f, 0.4f, (progress) =>
        {

            gameCheck.GetComponent<Renderer>().material.SetFloat("_Progress", progress);


        }));

        yield return new WaitForSeconds(0.5f);

        // Started by string name, so this text must match the method name exactly.
        StartCoroutine("CoinsPremiumRain");
    }


    /// <summary>
    /// Calls toMove once per frame with a value that moves linearly from fromValue toward toValue
    /// over AnimDuration seconds. For example, 0.6 to 0.12 over 0.4 s gives a distance of 0.48, a
    /// sign of -1 and a speed of 1.2 per second, so after 0.1 s it passes 0.48. Because valMove is
    /// not clamped, the last value can go slightly past toValue.
    /// </summary>
    IEnumerator ValueMoverShine(float fromValue, float toValue, float AnimDuration, System.Action<float> toMove)
    {

        yield return null;


        float multiSign = 1;
        float valMove = 0;

        float distance = Mathf.Abs(fromValue - toValue);

        if (fromValue < toValue)
        {
            multiSign = 1;
        }
        else
        {
            multiSign = -1;
        }

        // The loop ends on the first frame where the accumulated distance reaches or exceeds the
        // full distance.
        while (valMove < distance)
        {
            yield return null;

            valMove += Time.deltaTime * (distance / AnimDuration);

            float valToMove = (valMove * multiSign) + fromValue;

            if (toMove != null)
                toMove(valToMove);

        }


    }
}

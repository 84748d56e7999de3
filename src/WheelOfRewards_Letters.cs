/*
 * Blinks the letter objects in a loop. They are revealed one by one 0.2 seconds apart, then the
 * whole set flashes off and on three times at 0.2-second steps. The coroutine then restarts itself
 * by name and runs until its component stops it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class WheelOfRewards_Letters : MonoBehaviour
{
	
	[Range(0, 300)]
	public float lettersPercent;	
	
	public GameObject[] letter = new GameObject[5];	
	
	
	void Start()
	{    
            
	}
	
		
	
	IEnumerator WoR_Anim() {
		yield return null;	          		
		
		for(int i = 0; i < letter.Length ; i++)
		{	
			letter[i].SetActive(false);
			// Each letter is hidden and then shown again 0.2 seconds later, so n letters take
			// n·0.2 seconds to reveal.
			yield return new WaitForSeconds(0.2f);
			letter[i].SetActive(true);			
		}
		
		for(int i = 0; i < letter.Length ; i++)
		{	
			letter[i].SetActive(false);
		}
		
		yield return new WaitForSeconds(0.2f);
		
		for(int i = 0; i < letter.Length ; i++)
		{	
			letter[i].SetActive(true);			
		}
		
		yield return new WaitForSeconds(0.2f);
		
		for(int i = 0; i < letter.Length ; i++)
		{	
			letter[i].SetActive(false);			
		}
		
		yield return new WaitForSeconds(0.2f);
		
		for(int i = 0; i < letter.Length ; i++)
		{	
			letter[i].SetActive(true);			
		}
		
		yield return new WaitForSeconds(0.2f);
		
		for(int i = 0; i < letter.Length ; i++)
		{	
			letter[i].SetActive(false);			
		}
		
		yield return new WaitForSeconds(0.2f);
		
		for(int i = 0; i < letter.Length ; i++)
		{	
			letter[i].SetActive(true);			
		}
		
		yield return new WaitForSeconds(0.2f);
		// With five letters one cycle lasts 1.0 seconds of reveal plus 1.2 seconds of flashing
		// before it starts over.
		StartCoroutine("WoR_Anim");
	}
}

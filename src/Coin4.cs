using UnityEngine;
using System.Collections;

/// <summary>
/// A gear or logo pickup, the word pickup of stages that collect gears or logos. It spins, the
/// player collects it through PlayerCarControl (which counts it), and it removes itself once passed
/// or collected.
/// </summary>
public class Coin4 : MonoBehaviour
{
	public bool collected;
	
	private Transform tr;
	
	private void Start ()
	{
		tr = transform;
		StartCoroutine("RotateCoin");
	}
	
	private IEnumerator RotateCoin()
	{
		while(true)
		{
			tr.Rotate(Vector3.up, 2);
			
			// Passed more than 14 units behind the car's rear, as a missed Coin.
			if(GameController.instance.playerObj != null && GameController.instance.playerObj.carCollider.bounds.min.x - tr.position.x - 4 > 10f)
			{
				Destroy(gameObject);
			}
			
			yield return new WaitForSeconds(0.01f);
		}
	}
	
	public void LetterCollected()
	{
		collected = true;
		
		StopCoroutine("RotateCoin");
		SoundManager.instance.PlayCoinCollectSound();
		StartCoroutine("CollectCoin");
	}
	
	private IEnumerator CollectCoin()
	{
		// Rises, spins and shrinks by 10% per step until it is gone.
		while (tr.localScale.x > 0.05)
		{
			tr.Rotate(Vector3.up, 14);
			tr.Translate(Vector3.up * 0.4f);
			tr.localScale = new Vector3(tr.localScale.x * 0.9f, tr.localScale.y * 0.9f, tr.localScale.z * 0.9f);
			yield return new WaitForSeconds(0.01f);
		}
		Destroy(gameObject);
	}
}

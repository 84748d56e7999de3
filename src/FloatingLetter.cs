using UnityEngine;
using System.Collections;

/// <summary>
/// A letter pickup of the word stages. It hovers above the road showing one letter; WordProgress
/// sets that letter to the next one the word needs. The player collects it through PlayerCarControl
/// (which counts it), and it removes itself once passed or collected.
/// </summary>
public class FloatingLetter : MonoBehaviour
{
	/// <summary>
	/// One object per letter, in GameController.SetWord's numbering: A, C, E, G, I, N, R, W, D.
	/// </summary>
	public GameObject[] letters;
	public bool collected;
	
	private Transform tr;
	private float startY;
	private float time;
	
	private void Start ()
	{
		tr = transform;
		startY = tr.position.y;
		StartCoroutine("FloatLetter");
	}
	
	/// <summary>
	/// Shows only the given letter.
	/// </summary>
	public void SetLetter(int letter)
	{
		for(int i = 0; i < letters.Length; i++)
		{
			letters[i].SetActive(i == letter);
		}
	}
	
	private IEnumerator FloatLetter()
	{
		while(true)
		{
			// Bobs 0.25 up and down, about once every two seconds.
			time += Time.deltaTime;
			tr.position = new Vector3(tr.position.x, startY + Mathf.Sin(time * 3f) * 0.25f, tr.position.z);
			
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
		
		StopCoroutine("FloatLetter");
		SoundManager.instance.PlayCoinCollectSound();
		StartCoroutine("CollectLetter");
	}
	
	private IEnumerator CollectLetter()
	{
		// Rises and shrinks by 10% per step until it is gone.
		while (tr.localScale.x > 0.05)
		{
			tr.Translate(Vector3.up * 0.4f);
			tr.localScale = new Vector3(tr.localScale.x * 0.9f, tr.localScale.y * 0.9f, tr.localScale.z * 0.9f);
			yield return new WaitForSeconds(0.01f);
		}
		Destroy(gameObject);
	}
}

/*
 * Builds and animates a row of collectible symbols under the letters parent. The row holds either
 * one instance per character of a word, or Global.wordSize gear or Tbulls icons. Each instance is
 * centred horizontally with fixed spacing and starts with _EffectAmount 1. CollectLetter slides
 * the row down and back up. Meanwhile ShowLetter fades the item at coin4Collected − 1 to 0 with a
 * scale pulse. The parameterless SetLetters gives every floating Coin4 pickup the next letter of
 * GameController's word.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WordProgress : MonoBehaviour {
	
	// The static instance property to facilitate access from all other objects and scripts
	public static WordProgress instance;
	
	
	public GameObject letterA ;
	public GameObject letterC ;
	public GameObject letterE ;
	public GameObject letterG ;
	public GameObject letterI ;
	public GameObject letterN ;
	public GameObject letterR ;
	public GameObject letterW ;
	public GameObject letterD ;
	public GameObject coin4Gear;
	public GameObject coin4Tbulls;
	public GameObject[] word;
	public GameObject letters ;
	
	/// <summary>
	/// Used both as the tween duration and as the coroutine's first wait, so the fade starts just
	/// as the row finishes moving down.
	/// </summary>
	private float moveTime=0.5f;
	private float colorTime=0.1f;
	private float scaleSize=5f;
	
	
	/// <summary>
	/// The row starts 80 units up; CollectLetter moves it by −80 and then +80, so it ends back
	/// here.
	/// </summary>
	void Start(){
		instance = this;
		letters.transform.localPosition=new Vector3(0f,80f,0f);
	}
	
	// Clean up when destroyed
	void OnDestroy () {
		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}
	
	/// <summary>
	/// Centres the characters 50 units apart: a five-letter word starts at (4/2) × −50 = −100,
	/// giving x = −100, −50, 0, 50, 100. Only A, C, E, G, I, N, R, W and D have a prefab here.
	/// </summary>
	public void SetLetters(string newWord){
		
		int newWordSize=newWord.Length;
		
		word=new GameObject[newWordSize];
		
		float spawnX = ((newWordSize-1)/2f)*-50f;
		
		for(int i=0;i<newWordSize;i++){
			
			switch(newWord.Substring(i,1)){
				
			case "A":
				word[i] = Instantiate(letterA) as GameObject;
				break;
				
			case "C":
				word[i] = Instantiate(letterC) as GameObject;
				break;
				
			case "E":
				word[i] = Instantiate(letterE) as GameObject;
				break;
				
			case "G":
				word[i] = Instantiate(letterG) as GameObject;
				break;
				
			case "I":
				word[i] = Instantiate(letterI) as GameObject;
				break;
				
			case "N":
				word[i] = Instantiate(letterN) as GameObject;
				break;
				
			case "R":
				word[i] = Instantiate(letterR) as GameObject;
				break;
				
			case "W":
				word[i] = Instantiate(letterW) as GameObject;
				break;
				
			case "D":
				word[i] = Instantiate(letterD) as GameObject;
				break;
			}
			
			word[i].transform.parent = letters.transform;
			
			word[i].transform.localPosition=new Vector3(spawnX,0f,0f);
			
			word[i].renderer.material.SetFloat("_EffectAmount",1);
			
			spawnX += 50f ;
		}
	}

	/// <summary>
	/// Same layout as SetLetters, with gear instances spaced 60 apart and the count taken from
	/// Global.wordSize.
	/// </summary>
	public void SetGears(){
		
		int newWordSize=Global.wordSize;
		
		word=new GameObject[newWordSize];

		float spawnX = ((newWordSize-1)/2f)*-60f;
		
		for(int i=0;i<newWordSize;i++){
			
			
			word[i] = Instantiate(coin4Gear) as GameObject;

			
			word[i].transform.parent = letters.transform;
			
			word[i].transform.localPosition=new Vector3(spawnX,0f,0f);
			
			word[i].renderer.material.SetFloat("_EffectAmount",1);
			
			spawnX += 60f ;
		}
	}

	
	/// <summary>
	/// Same as SetGears, using the Tbulls prefab.
	/// </summary>
	public void SetTbulls(){
		
		int newWordSize=Global.wordSize;
		
		word=new GameObject[newWordSize];
		
		float spawnX = ((newWordSize-1)/2f)*-60f;
		
		for(int i=0;i<newWordSize;i++){
			
			
			word[i] = Instantiate(coin4Tbulls) as GameObject;
			

			
			word[i].transform.parent = letters.transform;
			
			word[i].transform.localPosition=new Vector3(spawnX,0f,0f);
			
			word[i].renderer.material.SetFloat("_EffectAmount",1);
			
			spawnX += 60f ;
		}
	}

	
	/// <summary>
	/// The return tween is delayed by moveTime × 2. With 0.5 s the row moves down over 0–0.5 s,
	/// holds, then rises over 1.0–1.5 s.
	/// </summary>
	public void CollectLetter(){
		
		StartCoroutine(ShowLetter());
		
		iTween.MoveBy(letters,iTween.Hash("y",-80f,"time",moveTime,"easetype","easeInOutCirc"));
		iTween.MoveBy(letters,iTween.Hash("y",80f,"time",moveTime,"easetype","easeInOutCirc","delay",moveTime*2));
	
	}
	
	
	
	private IEnumerator ShowLetter(){
		
		yield return new WaitForSeconds(moveTime);
		
		// coin4Collected must already count this pickup, since the collected item is at that count
		// minus one.
		int letterNum = GameController.instance.coin4Collected-1;
		
		float effect=1f;
		
		// Lowers the effect by 0.1 about every 0.01 s: it grows by scaleSize while the effect
		// stays above 0.5, then shrinks, giving roughly ten steps.
		while(effect>0){
			
			word[letterNum].renderer.material.SetFloat("_EffectAmount",effect);
			
			effect-=colorTime;
			
			if(effect>0.5){
				word[letterNum].transform.localScale = new Vector3(word[letterNum].transform.localScale.x+scaleSize,word[letterNum].transform.localScale.y+scaleSize,word[letterNum].transform.localScale.z+scaleSize); 
			}else{
				word[letterNum].transform.localScale = new Vector3(word[letterNum].transform.localScale.x-scaleSize,word[letterNum].transform.localScale.y-scaleSize,word[letterNum].transform.localScale.z-scaleSize); 
			}
			
			yield return new WaitForSeconds(0.01f);
		}
		
		
		// Forces the final scale to 50, whatever number of grow and shrink steps the float loop
		// ran.
		word[letterNum].transform.localScale = new Vector3(50f,50f,50f); 
		
	}
	
	/// <summary>
	/// Gives each Coin4-tagged FloatingLetter the letter at coin4Collected modulo wordSize, the
	/// next one to collect. With wordSize 5 and 5 collected, the index wraps to 0.
	/// </summary>
	public void SetLetters(){
		
		GameObject[] floatingLetters = GameObject.FindGameObjectsWithTag("Coin4");
		foreach(GameObject letter in floatingLetters){
			FloatingLetter letterScript = letter.GetComponent<FloatingLetter>();
			if(letterScript!=null){
				letterScript.SetLetter(GameController.instance.wordArray[(GameController.instance.coin4Collected%Global.wordSize)]);
			}
		}
	}
}

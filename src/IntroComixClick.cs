/*
 * Plays an intro comic. One sound starts at once and a second after 10.5 seconds, and the animator
 * is triggered once Global.loaderDone turns true. Text bubbles bob together every frame. Each
 * click outside an animator transition fires the next page trigger or, after the last page, starts
 * loading the main menu through the loader scene.
 */
using UnityEngine;
using System.Collections;

public class IntroComixClick : MonoBehaviour
{
	public AudioSource source1;
	public AudioSource source2;
	public AudioSource source3;

	private float amplitudeBubble = 5f;
	private float frequencyBubble = 3f;

	private float sinY;
	private float bubblePhase = 0;

	private float delaySnd = 10.5f;

	public Animator animator;
	private int pageNumber = 1;

	public GameObject[] textBubble;

	void Start () 
	{	
		StartCoroutine("SoundPlayDelay");


		source1.Play();

		StartCoroutine("WaitForLoader");
	}

	
	IEnumerator WaitForLoader()
	{
		// This polls once per frame. If the flag never turns true, the Start trigger is never set.
		while(!Global.loaderDone)
		{
			yield return null;
		}

		Invoke("StartAnim", 0f);
	}

	
	void StartAnim()
	{
		animator.SetTrigger("Start");
	}

	void Update ()
	{	
		bubblePhase += (frequencyBubble * Time.deltaTime);

		sinY = Mathf.Sin(bubblePhase) / 1f;

		for(int i = 0; i < textBubble.Length; i++)
		{
			Vector3 bubblePos = textBubble[i].transform.localPosition;
			// All bubbles share one phase, so each y swings between -5 and 5 at about 0.48 cycles
			// per second (3 rad/s).
			bubblePos.y = (sinY) * amplitudeBubble;
			textBubble[i].transform.localPosition = bubblePos;
		}

		// Clicks during a layer-0 transition are ignored, so a page cannot advance mid-blend.
		if(Input.GetMouseButtonDown (0) && !animator.IsInTransition(0))
		{
			source3.Play();

			if(pageNumber < 8)
			{
				// Pages 1 to 7 fire ComicState01 through ComicState07, since the modulo leaves
				// values below 8 unchanged. When pageNumber reaches 8, the next click loads the
				// menu instead.
				animator.SetTrigger("ComicState0" + (pageNumber % 8));
				pageNumber++;
			}
			else
			{
				Global.sceneToLoad = "NewMainMenu";
				Global.loadingOperation = Application.LoadLevelAsync("loader_scene");
			}
		}
	}

	public void SetPageToTwo()
	{
		// Setting the counter to 2 makes the next click fire ComicState02.
		pageNumber = 2;
	}

	IEnumerator SoundPlayDelay()
	{
		yield return new WaitForSeconds(delaySnd);

		source2.Play();

		StopCoroutine("SoundPlayDelay");
	}
}

/*
 * Sets the alpha of its own SpriteRenderer and keeps the colour, for iTween ValueTo in SummaryStar
 * to call by name on each update.
 */
using UnityEngine;

public class SymmaryStarClass : MonoBehaviour
{

	public SymmaryStarClass()
	{
		
	}
	
	void Start()
	{
	}

	public void StarValueOnUpdate(float value)
	{
		gameObject.GetComponent<SpriteRenderer>().color = new Color(gameObject.GetComponent<SpriteRenderer>().color.r, gameObject.GetComponent<SpriteRenderer>().color.g, gameObject.GetComponent<SpriteRenderer>().color.b, value);
	}
}

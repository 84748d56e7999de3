/*
 * Drifts one cloud sideways at a speed drawn from its cloudNr's range in CloudsBackground, in a
 * direction chosen 50/50, and wraps it to the opposite bound once its local x passes minX or maxX.
 */
using UnityEngine;

public class CloudMove : MonoBehaviour 
{
	public int cloudNr = 0; //0 - cloud1, 1 - cloud2, 2 - cloud3
	float speed;
	public enum TurnSite {left, right};
	public TurnSite turnSite;
	bool initialized;
	Transform tr;
	float minX, maxX;

	// Use this for initialization
	void Start () 
	{
		tr = transform;
		// Any cloudNr other than 0 or 1 takes the third cloud's settings.
		// CloudsBackground.instance must be set first; clones it spawns in its Start begin after
		// that assignment.
		if (cloudNr == 0)
		{
			speed = Random.Range(CloudsBackground.instance.cloud1MinSpeed, CloudsBackground.instance.cloud1MaxSpeed);
			minX = CloudsBackground.instance.cloud1MinX;
			maxX = CloudsBackground.instance.cloud1MaxX;
		}
		else if (cloudNr == 1)
		{
			speed = Random.Range(CloudsBackground.instance.cloud2MinSpeed, CloudsBackground.instance.cloud2MaxSpeed);
			minX = CloudsBackground.instance.cloud2MinX;
			maxX = CloudsBackground.instance.cloud2MaxX;
		}
		else
		{
			speed = Random.Range(CloudsBackground.instance.cloud3MinSpeed, CloudsBackground.instance.cloud3MaxSpeed);
			minX = CloudsBackground.instance.cloud3MinX;
			maxX = CloudsBackground.instance.cloud3MaxX;
		}

		if (Random.Range (0.0f, 100.0f) < 50.0f)
		{
			turnSite = TurnSite.left;
		}
		else 
		{
			turnSite = TurnSite.right;	
		}

		initialized = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Nothing moves until Start has read the settings.
		if (initialized)
		{
			if (turnSite == TurnSite.left)
			{
				// Translate moves along the cloud's own axis while the wrap tests localPosition.x;
				// keeping y and z holds the cloud at its height.
				transform.Translate(Vector3.left * speed * Time.deltaTime);
				if (tr.localPosition.x < minX)
				{
					tr.localPosition = new Vector3(maxX, tr.localPosition.y, tr.localPosition.z);
				}
			}
			else
			{
				transform.Translate(Vector3.right * speed * Time.deltaTime);
				if (tr.localPosition.x > maxX)
				{
					tr.localPosition = new Vector3(minX, tr.localPosition.y, tr.localPosition.z);
				}
			}
		}
	}
}

/*
 * Spawns the configured number of copies of three cloud prefabs as children, each at a random
 * local x inside its band while keeping the prefab's y and z. It also exposes the speed and x
 * ranges that each CloudMove reads through the static instance.
 */
using UnityEngine;

public class CloudsBackground : MonoBehaviour 
{
	/// <summary>
	/// Set in Start rather than Awake, and cleared in OnDestroy.
	/// </summary>
	public static CloudsBackground instance;
	public GameObject cloudDownMoving1;
	public GameObject cloudDownMoving2;
	public GameObject cloudDownMoving3;
	
	public int cloud1Nr = 0;
	public int cloud2Nr = 0;
	public int cloud3Nr = 0;

	public float cloud1MinX;
	public float cloud1MaxX;
	public float cloud2MinX;
	public float cloud2MaxX;
	public float cloud3MinX;
	public float cloud3MaxX;

	public float cloud1MinSpeed;
	public float cloud1MaxSpeed;
	public float cloud2MinSpeed;
	public float cloud2MaxSpeed;
	public float cloud3MinSpeed;
	public float cloud3MaxSpeed;

	int currentCloud1;
	int currentCloud2;
	int currentCloud3;

	// Use this for initialization
	void Start () 
	{
		instance = this;
		// The counters start at 0, so each loop spawns exactly its Nr count; zero or a negative
		// count spawns none.
		while (currentCloud1 < cloud1Nr)
		{
			GameObject cloudDown = Instantiate(cloudDownMoving1) as GameObject;
			// Parenting first makes the x that follows local to this object; assigning parent
			// keeps the world position, so y and z are the clone's converted local values.
			cloudDown.transform.parent = transform;
			currentCloud1 += 1;
			cloudDown.transform.localPosition = new Vector3(Random.Range(cloud1MinX, cloud1MaxX), cloudDown.transform.localPosition.y, cloudDown.transform.localPosition.z);
		}
		
		while (currentCloud2 < cloud2Nr)
		{
			GameObject cloudDown = Instantiate(cloudDownMoving2) as GameObject;
			cloudDown.transform.parent = transform;
			currentCloud2 += 1;
			cloudDown.transform.localPosition = new Vector3(Random.Range(cloud2MinX, cloud2MaxX), cloudDown.transform.localPosition.y, cloudDown.transform.localPosition.z);
		}
		
		while (currentCloud3 < cloud3Nr)
		{
			GameObject cloudDown = Instantiate(cloudDownMoving3) as GameObject;
			cloudDown.transform.parent = transform;
			currentCloud3 += 1;
			cloudDown.transform.localPosition = new Vector3(Random.Range(cloud3MinX, cloud3MaxX), cloudDown.transform.localPosition.y, cloudDown.transform.localPosition.z);
		}
	}
	
	void OnDestroy ()
	{
		// Clearing the static reference keeps it from pointing at a destroyed component.
		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}
}

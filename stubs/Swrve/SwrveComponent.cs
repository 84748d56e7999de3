// Stand-in for the Swrve Unity SDK (analytics, remote resources, in-app messages, push): the SwrveComponent that holds the SDK.
using UnityEngine;

public class SwrveComponent : MonoBehaviour
{
	static SwrveComponent instance;

	public SwrveSDK SDK = new SwrveSDK();

	// The one in the scene; if the scene has none, one is made (kept across scene loads).
	public static SwrveComponent Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<SwrveComponent>();
				if (instance == null)
				{
					new GameObject("SwrveComponent").AddComponent<SwrveComponent>();
				}
			}
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
		if (transform.parent == null)
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	// The SDK counts as initialised once the component has started.
	void Start()
	{
		SDK.Initialised = true;
	}
}

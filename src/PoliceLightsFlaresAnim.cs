/*
 * Flashes a red and a blue light in opposite phase by writing their _TintColor alpha every frame.
 * On start, vignette objects are switched off when Device.HasLowFillrate() is true. Public methods
 * toggle the vignette and camera object sets.
 */
using UnityEngine;

public class PoliceLightsFlaresAnim : MonoBehaviour
{
	public Renderer policeRed;
	public Renderer policeBlue;
	public GameObject[] vignetteObjects;
	public GameObject[] cameraObjects;
	
	[Range(0f, 1f)]
	public float redAlpha = 0.5f;
	[Range(0f, 1f)]
	public float blueAlpha = 0.5f;
	
	string propName = "_TintColor";
	
	// Use this for initialization
	void Start ()
	{
		if (Device.HasLowFillrate())
		{
			foreach (GameObject go in vignetteObjects)
			{
				go.SetActive(false);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// sin(2π + 7t) equals sin(7t), and sin(π + 7t) equals -sin(7t). The lights therefore
		// alternate about every 0.45 s in a 0.9 s cycle, and each alpha is negative half the time.
		// The inspector values of both fields are overwritten every frame.
		redAlpha = Mathf.Sin(2f * Mathf.PI + (7f * Time.timeSinceLevelLoad));
		blueAlpha = Mathf.Sin(Mathf.PI + (7f * Time.timeSinceLevelLoad));
		policeRed.material.SetColor(propName, new Color(1f, 0f, 0f, redAlpha));
		policeBlue.material.SetColor(propName, new Color(0f, 0f, 1f, blueAlpha));
	}
	
	void OnEnable()
	{
	}
	
	public void ToggleVignettes()
	{
		// Each object flips its own activeSelf, so a set with mixed states stays mixed, just
		// inverted.
		foreach (GameObject go in vignetteObjects)
		{
			if (go.activeSelf)
			{
				go.SetActive(false);
			}
			else
			{
				go.SetActive(true);
			}
		}
	}
	public void TogglePoliceCam()
	{
		foreach (GameObject go in cameraObjects)
		{
			if (go.activeSelf)
			{
				go.SetActive(false);
			}
			else
			{
				go.SetActive(true);
			}
		}
	}
}

/*
 * Pops the object in each time it is enabled. It snaps to a 40 degree tilt at half scale, then
 * tweens upright and to full size. PopUpOut tweens back to the tilt and to zero scale.
 */
using UnityEngine;

public class PopUpOn : MonoBehaviour
{
	void OnEnable ()
	{
		// Only runs the pop-in when the game clock runs at normal speed on enabling.
		if(Time.timeScale == 1)
			PopUpIn();
	}

	void PopUpIn()
	{
		// The rotation settles in 0.2 s while the elastic scale takes 0.7 s, so the wobble
		// outlasts the turn.
		gameObject.transform.eulerAngles = new Vector3(0, 0, 40);
		gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		iTween.RotateTo(gameObject, iTween.Hash("time", 0.2f, "easetype", "easeOutQuad", "rotation", new Vector3(0, 0, 0)));
		iTween.ScaleTo(gameObject, iTween.Hash("time", 0.7f, "easetype", "easeOutElastic", "scale", new Vector3(1, 1, 1)));
	}

	void PopUpOut()
	{
		// Both tweens run 0.25 s and finish together at zero scale.
		iTween.ScaleTo(gameObject, iTween.Hash("time", 0.25f, "easetype", "easeInSine", "scale", new Vector3(0, 0, 0)));
		iTween.RotateTo(gameObject, iTween.Hash("time", 0.25f, "easetype", "easeInSine", "rotation", new Vector3(0, 0, 40)));
	}

}

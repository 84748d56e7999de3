/*
 * Base class for touch-driven elements. A touch-down plays the button sound when a SoundManager
 * exists, and the other hooks do nothing.
 */
using UnityEngine;

public class Touchable : MonoBehaviour {

	public virtual void OnTouchDown (Vector2 touchPosition) {
		if (SoundManager.instance != null) SoundManager.instance.PlayButtonSound();
	}

	public virtual void OnTouchUp () {

	}

	public virtual void OnTouchDrag (Vector2 touchPosition) {
		
	}
}

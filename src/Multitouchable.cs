using UnityEngine;

/// <summary>
/// Base for the race's on-screen buttons. MultiTouchManager calls these for the finger that landed
/// on the button: down once, drag every frame while that finger stays, up when it lifts. Nothing
/// happens by default.
/// </summary>
public class Multitouchable : MonoBehaviour {

	public virtual void OnTouchDown (Vector3 touchPosition) {

	}

	public virtual void OnTouchUp () {

	}

	public virtual void OnTouchDrag (Vector3 touchPosition) {

	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The race's touch input: every finger is routed on its own, by fingerId, to the Multitouchable it
/// first lands on, so steering, nitro and brake can be held at the same time. That button gets the
/// finger's drags until the finger lifts, then OnTouchUp. A finger that lands on nothing is tried
/// again each frame, as TouchManager does for one finger.
/// </summary>
public class MultiTouchManager : MonoBehaviour {
	public static MultiTouchManager instance;
	[System.NonSerialized]
	public Camera interfaceCamera;

	// The button each finger holds; null while the finger has not hit one yet.
	private Dictionary<int, Multitouchable> fingers = new Dictionary<int, Multitouchable>();
	private List<int> lifted = new List<int>();

	void Awake () {
		instance = this;

		interfaceCamera = GetComponent<Camera>();
	}

	void OnDestroy () {
		instance = null;
	}

	Ray ray;
	RaycastHit hit;

	void Update () {
		Touch[] touches = Input.touches;

		// Fingers that are gone, or report that they ended, release their buttons first.
		lifted.Clear();
		foreach (int fingerId in fingers.Keys) {
			bool down = false;
			for (int i = 0; i < touches.Length; i++) {
				if (touches[i].fingerId == fingerId && touches[i].phase != TouchPhase.Ended && touches[i].phase != TouchPhase.Canceled) {
					down = true;
				}
			}
			if (!down) {
				lifted.Add(fingerId);
			}
		}
		for (int i = 0; i < lifted.Count; i++) {
			Multitouchable button = fingers[lifted[i]];
			fingers.Remove(lifted[i]);
			if (button != null) {
				button.OnTouchUp();
			}
		}

		for (int i = 0; i < touches.Length; i++) {
			if (touches[i].phase == TouchPhase.Ended || touches[i].phase == TouchPhase.Canceled) {
				continue;
			}
			Vector3 position = new Vector3(touches[i].position.x, touches[i].position.y, 0f);
			Multitouchable button;
			if (fingers.TryGetValue(touches[i].fingerId, out button) && button != null) {
				button.OnTouchDrag(position);
			} else {
				button = null;
				ray = interfaceCamera.ScreenPointToRay(position);
				// Only colliders on this object's own layer, within 300 units of the camera.
				if (Physics.Raycast(ray, out hit, 300, 1 << gameObject.layer)) {
					button = hit.collider.gameObject.GetComponent<Multitouchable>();
				}
				fingers[touches[i].fingerId] = button;
				if (button != null) {
					button.OnTouchDown(position);
				}
			}
		}
	}
}

/*
 * Shifts a UI element's local x once in Awake so it fits the current screen width range, and then
 * removes this component. Relative mode moves the element by the difference between
 * `Device.UIRange` and the 16:9 limit, scaled by the camera's orthographic size. Proportional mode
 * rescales x.
 */
using UnityEngine;

public class UIFloatingElement : MonoBehaviour {

	public Camera cam;
	public UIFloatSide side;
	public UIFloatType type;
	private float designLimit = 1.7777f; //16:9 design limit

	void Awake () {
		AdjustPosition();
	}

	public void AdjustPosition () {
		Vector3 pos = transform.localPosition;

		if(cam == null)
			cam = Camera.main;

		if(type == UIFloatType.Relative) {
			float sign = (side == UIFloatSide.Left) ? -1 : 1;
			float relativeByScreenSize = Device.UIRange * sign;
			
			// For Left, sign is -1 and the shift is (1.7777 - UIRange) × orthographicSize. With
			// UIRange 1.3333 and size 5, that moves x by about +2.22.
			pos.x = transform.localPosition.x + (-designLimit * sign +relativeByScreenSize) * cam.orthographicSize;
		} else {
			pos.x = transform.localPosition.x / designLimit * Device.UIRange;
		}
		transform.localPosition = pos;

		Destroy(this);
	}

	public enum UIFloatSide {
		Left = 0,
		Right = 1
	}
	
	public enum UIFloatType {
		Relative = 0,
		Proportional = 1
	}
}
